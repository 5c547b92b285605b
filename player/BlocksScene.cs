/*
 * Builds the block-popping game's scene entirely in code. It first picks the level, then creates a
 * Managers object that holds the game's managers, the reference handler (colours, score text and
 * effect prefabs) and the graphics helper. It goes on to the 9x9 board and its tile prefab, the
 * game handler, and a canvas with the top panel, the boosters' bar and the menu and tutorial
 * panels. Prefabs, sprites and UI objects come from SceneKit by name, and each component's fields
 * are filled right after AddComponent. SceneKit.Activate runs only once everything is wired.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ObviNorTwo;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // The tap-to-pop block game (src/ObviNorTwo). The board's 9x9 cells are 1 unit wide with
        // cell X Y at world point X-4 Y-4; the top panel is above it and the boosters' bar below.
        static void BuildBlocks()
        {
            // A requested level number is passed to SetLevel in both of its first two arguments,
            // and Level is cleared so a later build does not load it again. With no request, level
            // 1 is loaded only when no level JSON is set yet, so a level loaded earlier stays.
            if (Level is int level)
            {
                ObviNorTwoOverRideEvents.SetLevel(level, level, null);
                Level = null;
            }
            else if (ObviNorTwo.GameHandler.LevelJson == null)
                ObviNorTwoOverRideEvents.SetLevel(1, 1, null);
            // A size of 8 shows world y from -8 to 8: the board's cells span -4 to 4, the top
            // panel sits at 6.5, the corner buttons at 7.5 and the boosters' bar at -6.5.
            SceneKit.Camera().orthographicSize = 8;

            var managers = SceneKit.Obj("Managers");
            var panels = managers.AddComponent<PanelController>();
            // The audio component gets an empty clip array rather than none.
            managers.AddComponent<Audio>().Sounds = new AudioClip[0];
            managers.AddComponent<AnalyticsHandler>();
            // The returned game object supplies BoostNames for the three booster buttons further
            // down.
            var game = AddGame(managers, ProjectSelector.GameType.ObviNorTwo);
            Ads();
            managers.AddComponent<TasksManager>();
            managers.AddComponent<LevelObjectives>();
            var boosts = managers.AddComponent<BoostsHandler>();
            managers.AddComponent<BoostCombineEffect>();
            var refs = managers.AddComponent<ReferanceHandler>();
            refs.TileColors = new[] { new Color(0.3f, 0.4f, 0.8f), new Color(0.2f, 0.3f, 0.7f) };
            refs.BoarderColor = Color.white;
            refs.TextColor = new[] { Color.white, Color.yellow };
            var score = SceneKit.Prefab("ScoreText");
            score.AddComponent<TextMesh>();
            score.AddComponent<Renderer>();
            refs.ScoreText = score;
            refs.ItemExplodePartical = Effect("ItemExplodePartical");
            refs.LightningItemHitIdleParticle = Effect("LightningItemHitIdleParticle");
            refs.LightningItemHitParticle = Effect("LightningItemHitParticle");
            refs.BoostsNearEffect = Effect("BoostsNearEffect");
            refs.EndGameBoostCreationEffect = Effect("EndGameBoostCreationEffect");
            refs.TwoBombsEffect = Effect("TwoBombsEffect");
            refs.HorizontalRocketEffect = Effect("HorizontalRocketEffect");
            refs.VerticalRocketEffect = Effect("VerticalRocketEffect");
            // The end-game trail prefab is both stored in the reference handler and kept here so
            // its CurveLerp and TrailRenderer can be added.
            var trail = refs.EndGameBoostTrailEffect = SceneKit.Prefab("EndGameBoostTrailEffect");
            trail.AddComponent<CurveLerp>();
            trail.AddComponent<TrailRenderer>();
            var lightning = refs.Lightning = SceneKit.Prefab("Lightning");
            // The lightning prefab draws its beam from two copies of the LightningPart sprite
            // prefab.
            var beam = lightning.AddComponent<ColorDestroyEffect>();
            beam.partPrefab = SceneKit.Prefab("LightningPart");
            beam.partPrefab.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("LightningPart");
            beam.partsAmount = 2;

            // The pieces' look: one prefab, and a sprite for each type, colour and cube sign.
            var graphics = managers.AddComponent<GraphicHelper>();
            graphics.PlayObjectPrefab = SceneKit.Prefab("Piece");
            var pieceUI = graphics.PlayObjectPrefab.AddComponent<PlayObjectBaseUI>();
            pieceUI.Renderer = graphics.PlayObjectPrefab.AddComponent<SpriteRenderer>();
            pieceUI.Renderer.sprite = SceneKit.Sprite("Piece");
            var sprites = new List<Sprite>();
            // For each piece type name this makes seven sprites: the plain name and the suffixes
            // _A to _F. A coloured NORMAL_CUBE is also followed by its three sign variants, so the
            // list runs NORMAL_CUBE_A, NORMAL_CUBE_A_S1, _S2, _S3, NORMAL_CUBE_B, and so on. That
            // gives NORMAL_CUBE 25 sprites, and the array keeps this loop order.
            foreach (var type in Enum.GetNames(typeof(PlayObjectBaseLogic.PlayObjectType)))
                foreach (var color in new[] { "", "_A", "_B", "_C", "_D", "_E", "_F" })
                {
                    sprites.Add(SceneKit.Sprite(type + color));
                    if (type == "NORMAL_CUBE" && color != "")
                        for (int s = 1; s <= 3; s++) sprites.Add(SceneKit.Sprite(type + color + "_S" + s));
                }
            graphics.Sprites = sprites.ToArray();

            var boardGo = SceneKit.Obj("Board");
            var board = boardGo.AddComponent<Board>();
            // BoardParent is a RectTransform sized 9x9, one unit per cell.
            board.BoardParent = (RectTransform)SceneKit.Obj("BoardParent", boardGo.transform, rect: true).transform;
            board.BoardParent.sizeDelta = new Vector2(9, 9);
            board.TilePrefab = SceneKit.Prefab("Tile");
            board.TilePrefab.AddComponent<ObviNorTwo.Tile>().TileImage = SceneKit.SpriteObj("TileImage", board.TilePrefab.transform, "Tile");
            board.EmptyImage = SceneKit.Prefab("EmptyImage");
            board.EmptyImage.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("Empty");

            var handlerGo = SceneKit.Obj("GameHandler");
            var handler = handlerGo.AddComponent<ObviNorTwo.GameHandler>();
            handlerGo.AddComponent<TouchListener>();
            // The tutorial finger is set through reflection on a non-public instance field. If no
            // field of that name exists, GetField returns null and the SetValue call throws.
            typeof(ObviNorTwo.GameHandler).GetField("tutorialFinger", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(handler, SceneKit.SpriteObj("TutorialFinger", null, active: false).gameObject);

            var canvasGo = SceneKit.Obj("Canvas", rect: true);
            canvasGo.AddComponent<Canvas>();
            var canvas = canvasGo.transform;

            // The top panel, found by GuiType, its widgets by name.
            var top = SceneKit.Obj("TopPanel_1", canvas, new Vector3(0, 6.5f, 0)).AddComponent<TopPanel>();
            // The three stars sit at x -1, 0 and 1, one unit above the panel's centre.
            for (int i = 1; i <= 3; i++) SceneKit.Image("Star" + i, top.transform).transform.localPosition = new Vector3(i - 2, 1, 0);
            SceneKit.Text("Text - Moves", top.transform).transform.localPosition = new Vector3(-3.5f, 0, 0);
            SceneKit.Image("BarFront", top.transform).transform.localPosition = new Vector3(0, 1, 0);
            for (int i = 1; i <= 4; i++)
            {
                var objective = SceneKit.Image("Objective" + i, top.transform).transform;
                // The four objective slots land at x -0.5, 0.5, 1.5 and 2.5. Each has a Count text
                // below it and a hidden V image.
                objective.localPosition = new Vector3(i - 1.5f, 0, 0);
                var count = SceneKit.Obj("Count", objective, new Vector3(0, -0.4f, 0));
                count.AddComponent<TextMesh>();
                count.AddComponent<Renderer>();
                SceneKit.Image("Image - V", objective, "V", active: false);
            }
            SceneKit.Image("Finger", top.transform, active: false).gameObject.AddComponent<FingerScript>();

            // The boosters' bar, the button that speeds up the end of a won level, and the way back to
            // the level builder.
            for (int i = 1; i <= 3; i++)
            {
                // The loop counter is copied so that each lambda captures its own value. Without
                // the copy, all three buttons would share the variable and see 4 when clicked.
                int id = i;
                // Button i is named after BoostNames[i-1] and placed at x -1.5, 0 and 1.5 for i =
                // 1 to 3.
                SceneKit.Button(game.BoostNames[i - 1] + "Button", canvas, () => boosts.OnClickBoost(id)).transform.localPosition = new Vector3(i * 1.5f - 3, -6.5f, 0);
            }
            // The skip button is made with false as its last argument, like the other objects here
            // that start hidden.
            handler.TapToSkipEndGameBoostButton = SceneKit.Button("TapToSkipButton", canvas, handler.TapToSkipEndGameBoostOnClick, false).gameObject;
            SceneKit.Button("BackToEditorButton", canvas, handler.BackToEditor).transform.localPosition = new Vector3(-3.5f, 7.5f, 0);
            var message = SceneKit.Obj("BeforeBoostsMessage", canvas, false);
            handler.BeforeBoostsMessagePanel = message.AddComponent<ObviNor.BeforeBoostsMessage>();
            SceneKit.Text("BonusText", message.transform, "Bonus!");

            // The panels, each switched off until shown.
            var pause = SceneKit.Obj("PauseGamePanel", canvas, false).AddComponent<PauseGamePanel>();
            panels.PauseGame = pause;
            pause.EventsLoseProgresWarning = SceneKit.Text("EventsWarning", pause.transform, "Event progress will be lost").gameObject;
            pause.RestartButton = SceneKit.Button("RestartButton", pause.transform, pause.RestartOnClick).gameObject;
            SceneKit.Button("ExitButton", pause.transform, pause.ExitOnClick);
            SceneKit.Button("HintButton", pause.transform, pause.OnClickDisableHint);
            pause.DisableHintButtonText = SceneKit.Text("HintText", pause.transform);
            SceneKit.Button("ClosePauseButton", pause.transform, pause.OnClickClosePanel);
            // The pause button is put on the canvas, not inside the pause panel, so it stays
            // reachable while the panel is switched off.
            SceneKit.Button("PauseButton", canvas, pause.OnClickMenu).transform.localPosition = new Vector3(3.5f, 7.5f, 0);

            var loseHeart = SceneKit.Obj("LoseHeartPanel", canvas, false).AddComponent<LoseHeartPanel>();
            loseHeart.ButtonText = SceneKit.Text("ActText", loseHeart.transform);
            SceneKit.Button("ActButton", loseHeart.transform, loseHeart.ActOnClick);
            SceneKit.Button("CloseLoseHeartButton", loseHeart.transform, loseHeart.OnClickClosePanel);
            ShopPanels(managers, canvas);

            // The game-over and no-moves panels are the BubbleShooter classes, shared with the
            // bubble scene.
            var over = SceneKit.Obj("GameOverPanel", canvas, false).AddComponent<BubbleShooter.GameOverPanel>();
            over.TitleText = SceneKit.Text("TitleText", over.transform);
            over.ScoreText = SceneKit.Text("ScoreText", over.transform);
            over.Reward = SceneKit.Image("Reward", over.transform).gameObject;
            over.RewardText = SceneKit.Text("RewardText", over.Reward.transform);
            SceneKit.Button("ContinueButton", over.transform, over.ContinueOnClick);

            var noMoves = SceneKit.Obj("NoMovesPanel", canvas, false).AddComponent<BubbleShooter.NoMovesPanel>();
            noMoves.PriceText = SceneKit.Text("PriceText", noMoves.transform);
            SceneKit.Button("BuyMovesButton", noMoves.transform, noMoves.BuyMovesOnClick);
            SceneKit.Button("GiveUpButton", noMoves.transform, noMoves.GiveUpOnClick);
            // Buying moves calls the handler's OnMoreMoves, and giving up calls OnGameLose.
            noMoves.MoreMoves.AddListener(handler.OnMoreMoves);
            noMoves.Lost.AddListener(handler.OnGameLose);

            var objectives = SceneKit.Obj("UIStartObjectivesPanel", canvas, false).AddComponent<ObviNor.UIStartObjectivesPanel>();
            SceneKit.Button("CloseObjectivesButton", objectives.transform, objectives.Close);

            // The tutorial pages: an animated 5x2 patch of cubes where the finger taps the middle of a
            // row, the row turns into the page's boost, and the cubes above fall.
            var tutorial = SceneKit.Obj("TutorialInGamePanel", canvas, false).AddComponent<ObviNorTwo.TutorialInGamePanel>();
            // Each pair is a page object's name and the sprite that the page's middle cube turns
            // into.
            foreach (var (page, boost) in new[] { ("MISSLE_T", "MISSLE_HORIZONTAL"), ("BOMB_T", "BOMB"), ("DISCO_T", "COLOR_DESTROY_A") })
            {
                var pageGo = SceneKit.Obj(page, tutorial.transform, false);
                var anim = SceneKit.Obj("Anim", pageGo.transform).AddComponent<TutorialAnimManager>();
                SceneKit.Image("Finger", pageGo.transform, active: false);
                for (int x = 0; x < 5; x++)
                    for (int y = 0; y < 2; y++)
                    {
                        // Cells are named "x,y". Row 0 uses the A cube and row 1 the B cube, laid
                        // out at local x -2 to 2.
                        var cell = SceneKit.Image(x + "," + y, anim.transform, y == 0 ? "NORMAL_CUBE_A" : "NORMAL_CUBE_B");
                        cell.transform.localPosition = new Vector3(x - 2, y, 0);
                        var item = cell.gameObject.AddComponent<TutorialAnimItem>();
                        // PhaseID is 0 for the tapped cell (2,0), 1 for the other cells of row 0
                        // and 2 for all of row 1. For example, (2,0) has phase 0 and both moves
                        // the finger and changes sprite. (0,0) has phase 1 and is set off. (3,1)
                        // has phase 2 and falls. (2,1) also has phase 2 but does not fall, and,
                        // like all of row 1, has FingerExit set.
                        item.PhaseID = y == 1 ? 2 : x == 2 ? 0 : 1;
                        item.FingerMove = y == 0 && x == 2;
                        item.ChangeSprite = y == 0 && x == 2;
                        // Every cell is given the page's boost sprite, but only the tapped cell
                        // has ChangeSprite set.
                        item.spr = SceneKit.Sprite(boost);
                        item.SetOff = y == 0 && x != 2;
                        item.FallDown = y == 1 && x != 2;
                        item.FingerExit = y == 1;
                    }
            }
            SceneKit.Button("CloseTutorialButton", tutorial.transform, tutorial.OnClickClosePanel);

            SceneKit.Activate();
        }

        // An effect prefab: a particle system that the code switches on and off.
        static GameObject Effect(string name)
        {
            // The prefab gets only a bare ParticleSystem, and the caller stores it in a reference
            // field.
            var go = SceneKit.Prefab(name);
            go.AddComponent<ParticleSystem>();
            return go;
        }
    }
}
