using System;
using System.Collections.Generic;
using System.Linq;
using BubbleShooter;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// "BubbleLevelBuilder": the bubble level builder. Cell X Y of the board (X 0-9, Y 1-50) lies
        /// at world point X -Y, X+0.5 on even rows; one item button per piece id of the game, each
        /// setting its piece on the layer it goes on; the rules, level and objective fields; the
        /// builder's buttons and message panels.
        /// </summary>
        static void BuildBubbleLevelBuilder()
        {
            var camera = Camera();
            camera.transform.position = new Vector3(4.75f, -25.5f, -10);
            camera.orthographicSize = 26;

            var cellPrefab = Prefab("Cell");
            cellPrefab.AddComponent<BoxCollider2D>();
            var cell = cellPrefab.AddComponent<LevelBuilderGridCell>();
            cell.back = Obj("Back", cellPrefab.transform).AddComponent<SpriteRenderer>();
            cell.main = Obj("Main", cellPrefab.transform).AddComponent<SpriteRenderer>();
            cell.front = Obj("Front", cellPrefab.transform).AddComponent<SpriteRenderer>();
            cell.selection = SpriteObj("Selected", cellPrefab.transform, active: false).gameObject;
            Obj("Grid").AddComponent<LevelBuilderGrid>().CellPrefab = cell;
            Obj("Input").AddComponent<LevelBuilderMouseInput>();
            Obj("ReferanceHandler").AddComponent<ReferanceHandler>().EditorEmpty = Sprite("EditorEmpty");

            var canvas = Obj("Canvas", rect: true);
            canvas.AddComponent<Canvas>();
            var handler = Obj("LevelBuilder").AddComponent<LevelBuilderHandler>();
            var palette = Obj("Palette", canvas.transform, new Vector3(12, 0)).transform;
            foreach (var (id, name) in BubblePieces())
            {
                int piece = id;
                Action click = FrontPieces.Contains(id) ? () => handler.SetCellSubTypeOnClick(piece)
                    : BackPieces.Contains(id) ? () => handler.SetCellBackTypeOnClick(piece)
                    : () => handler.SetCellMainTypeOnClick(piece);
                var button = Button(name, palette, click);
                var item = button.gameObject.AddComponent<LevelBuilderItemButton>();
                item.id = id;
                item.sprite = Sprite(name);
                var type = GameGrid.GetMainTypeFromLevelBuilderData(id);
                // The objectives are counted by game type; the colours of the coloured ids must be allowed.
                item.isObjective = id == (int)type;
                item.forceMinColors = item.isObjective ? 0 : (int)GameGrid.GetColorTypeFromLevelBuilderData(id);
                item.OnlyOnNormalOrBalloon = id is 17 or 18 or 20 or 35 or 46;
                item.AloneInTile = id is 30 or 38;
            }

            // Erasers: type 0 on a layer.
            Button("EraseMain", palette, () => handler.SetCellMainTypeOnClick(0));
            Button("EraseFront", palette, () => handler.SetCellSubTypeOnClick(0));
            Button("EraseBack", palette, () => handler.SetCellBackTypeOnClick(0));

            var fields = Obj("Fields", canvas.transform, new Vector3(-3, 0)).transform;
            handler.LevelInputField = Field("Level", fields);
            handler.UserInputField = Field("User", fields);
            handler.ColorsInputField = Field("Colors", fields, "4");
            handler.ScoreInputField = Field("Score", fields);
            handler.MovesInputField = Field("Moves", fields);
            handler.objectivesDropDowns = new Dropdown[4];
            handler.objectivesCount = new InputField[4];
            for (int i = 0; i < 4; i++)
            {
                handler.objectivesDropDowns[i] = Obj("Objective" + (i + 1), fields, rect: true).AddComponent<Dropdown>();
                handler.objectivesCount[i] = Field("ObjectiveCount" + (i + 1), fields, "0");
            }

            Button("SaveButton", fields, () => handler.SaveLevel());
            Button("SaveNextButton", fields, handler.SaveAndLoadNext);
            Button("LoadButton", fields, handler.LoadLevel);
            Button("LoadNextButton", fields, handler.LoadLevelNext);
            Button("CheckButton", fields, () => handler.isObjectsValid());
            Button("SaveWebButton", fields, handler.SaveLevelWeb);
            Button("GetWebButton", fields, handler.GetLevelWeb);

            var messagePanel = Obj("MessagePanel", canvas.transform, false, rect: true);
            Obj("SaveAndReadFromFile").AddComponent<SaveAndReadFromFile>().MessegeDisplayText = Text("MessageText", messagePanel.transform);
            Button("CloseMessageButton", messagePanel.transform, () => messagePanel.SetActive(false));
            var errorPanel = Obj("ErrorPanel", canvas.transform, false, rect: true);
            handler.ErrorText = Text("ErrorText", errorPanel.transform);
            Button("CloseErrorButton", errorPanel.transform, () => errorPanel.SetActive(false));
            handler.BlockMessageText = Text("BlockMessageText", Obj("BlockPanel", canvas.transform, false, rect: true).transform);
            Activate();
        }

        // The pieces that go on the front layer (the game's non-main pieces, bat aside) and on the back.
        static readonly int[] FrontPieces = { 14, 17, 18, 20, 30, 35, 38, 46, 50 };
        static readonly int[] BackPieces = { 40, 41, 42, 60, 61, 62 };

        static InputField Field(string name, Transform parent, string text = "")
        {
            var field = Obj(name, parent, rect: true).AddComponent<InputField>();
            field.text = text;
            return field;
        }

        /// <summary>
        /// The ids GameGrid.CreatePlayObject makes a piece of, named by their game type, with the
        /// colour for the coloured ids (e.g. 3 NORMAL_BUBBLE_B, 231 BALLOON_A).
        /// </summary>
        static IEnumerable<(int, string)> BubblePieces()
        {
            var extra = new[] { 2, 3, 4, 5, 6, 7, 18, 161, 162, 163, 164, 231, 232, 233, 234, 235, 236 };
            foreach (int id in Enum.GetValues(typeof(BallBaseLogic.BallObjectType)).Cast<int>().Where(i => i != 0).Concat(extra).OrderBy(i => i))
            {
                var type = GameGrid.GetMainTypeFromLevelBuilderData(id);
                yield return (id, id == (int)type ? type.ToString() : type + "_" + GameGrid.GetColorTypeFromLevelBuilderData(id));
            }
        }
    }
}
