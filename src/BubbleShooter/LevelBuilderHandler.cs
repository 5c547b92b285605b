/*
 * Drives a bubble-shooter level editor in Unity. UI callbacks apply type ids to the grid cells
 * selected with the mouse. Save and load move the board, the objective slots and the rule fields
 * between the scene and a JSON object, which is stored either as a numbered file under the
 * project's data path or posted to a web endpoint. Both save paths read the objective UI and run
 * isObjectsValid before serializing. Validation scans every grid cell, applies per-cell placement
 * rules, sorts cells into per-object lists and hands those lists to the group checks in a fixed
 * order, stopping at the first failure. The cells' validationInt field is shared scratch state:
 * isObjectsValid zeroes it, and the wind, conveyor and big-spinner checks use it to mark visited
 * cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using BubbleShooter;
using SimpleJSON;

namespace BubbleShooter
{
    public class LevelBuilderHandler : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. SyncFromUi and SyncUiFromList reach the dropdowns and count fields through
        /// this static rather than through this, so they read whichever handler ran Awake last.
        /// </summary>
        public static LevelBuilderHandler instance;

        public bool FromWeb;
        public static int UserId;
        /// <summary>
        /// Its text is sent unparsed as the UID form field in both web requests.
        /// </summary>
        public InputField UserInputField;
        /// <summary>
        /// Parsed as an integer level number that becomes the file name or the LVL form field.
        /// LoadLevelNext rewrites it with the next number before loading.
        /// </summary>
        public InputField LevelInputField;
        public InputField WebLevelInputField;
        public GameObject SaveBlocker;
        public bool JumpLevels;

        public string filePath;

        /// <summary>
        /// Holds the result of the last SearchUnconnectedBalls call made by IsAllConnected.
        /// </summary>
        private bool isConnected;
        public int RawStart;
        public int RawCount;

        /// <summary>
        /// Parallel to objectivesCount by index. SyncFromUi walks this array's length, while
        /// SyncUiFromList always addresses slots 0 to 3, so both arrays need at least four entries.
        /// </summary>
        public Dropdown[] objectivesDropDowns;
        public InputField[] objectivesCount;
        /// <summary>
        /// Filled and sorted by id in InitObjectivesDropDown. GetData searches it to turn a stored
        /// type id into the button that describes that object's placement rules.
        /// </summary>
        public LevelBuilderItemButton[] ButtonsArray;

        /// <summary>
        /// Must parse as an integer during validation, and its value must lie between 4 and 6 and
        /// be at least the highest forceMinColors of any object on the board.
        /// </summary>
        public InputField ColorsInputField;
        public InputField ScoreInputField;
        public InputField MovesInputField;

        public Text ErrorText;
        public Text BlockMessageText;

        /// <summary>
        /// Prefix joined with the two relative script paths in GetLevelWebR and SaveLevelWebR.
        /// </summary>
        const string baseUrl = "https://levels.example/";

        /// <summary>
        /// Runs through Invoke by name from Awake, one second after startup, so renaming it breaks
        /// that call silently. It gathers every LevelBuilderItemButton in the scene, orders them by
        /// id and rebuilds each objective dropdown from the objective buttons.
        /// </summary>
        void InitObjectivesDropDown()
        {
            LevelBuilderItemButton[] dataArray = FindObjectsOfType<LevelBuilderItemButton>();
            // ButtonsArray and dataArray refer to the same array, so the in-place sort below also
            // leaves ButtonsArray ordered by id.
            ButtonsArray = dataArray;

            // Bubble sort that sweeps from the end toward the front, swapping adjacent pairs out
            // of id order, until a sweep makes no swap. For ids [3,1,2], the first sweep gives
            // [1,3,2], the second gives [1,2,3], and the third finds nothing to swap and ends the
            // loop.
            bool isSwapped = false;
            do
            {
                isSwapped = false;
                for (int i = dataArray.Length - 1; i >= 1; i--)
                {
                    LevelBuilderItemButton current = dataArray[i];
                    LevelBuilderItemButton previous = dataArray[i - 1];
                    if (current.id < previous.id)
                    {
                        dataArray[i] = previous;
                        dataArray[i - 1] = current;
                        isSwapped = true;
                    }
                }
            }
            while (isSwapped);

            // Every dropdown gets an identical option list. The list starts with option "0" and
            // the empty editor image, meaning no objective, followed by each objective button in
            // ascending id order. The option text is the id itself, which SyncFromUi and
            // SyncUiFromList parse back into a type.
            for (int i = 0; i < objectivesDropDowns.Length; i++)
            {
                Dropdown dropdown = objectivesDropDowns[i];

                List<Dropdown.OptionData> optionsList = new List<Dropdown.OptionData>();
                Dropdown.OptionData option = new Dropdown.OptionData();
                option.text = "0";
                option.image = ReferanceHandler.instance.EditorEmpty;
                optionsList.Add(option);

                for (int j = 0; j < dataArray.Length; j++)
                {
                    if (!dataArray[j].isObjective) continue;

                    option = new Dropdown.OptionData();
                    option.text = dataArray[j].id.ToString();
                    // Uses the button's dedicated objective sprite when one is set, and otherwise
                    // its normal sprite.
                    option.image = dataArray[j].objectiveSprite == null ? dataArray[j].sprite : dataArray[j].objectiveSprite;
                    optionsList.Add(option);
                }

                dropdown.ClearOptions();
                dropdown.AddOptions(optionsList);
            }
        }

        public LevelBuilderHandler()
        { }

        /// <summary>
        /// The dropdowns and ButtonsArray are only filled by the delayed call, so until it runs,
        /// GetData and the objective dropdowns see only what the inspector assigned.
        /// </summary>
        private void Awake()
        {
            Invoke("InitObjectivesDropDown",1);
            FromWeb = false;
            instance = this;
        }

        void Start()
        {

        }

        /// <summary>
        /// Applies the type id to each cell currently selected through LevelBuilderMouseInput. With
        /// an empty selection nothing changes. This layer is what the board JSON stores as "M".
        /// </summary>
        public void SetCellMainTypeOnClick(int index)
        {
            foreach (LevelBuilderGridCell item in LevelBuilderMouseInput.instance.SelectedCells)
            {
                item.SetMainType(index);
            }
        }

        /// <summary>
        /// Same as the main-type handler but for the front layer, stored as "S" in the board JSON.
        /// </summary>
        public void SetCellSubTypeOnClick(int index)
        {
            foreach (LevelBuilderGridCell item in LevelBuilderMouseInput.instance.SelectedCells)
            {
                item.SetFrontType(index);
            }
        }

        /// <summary>
        /// Back-layer counterpart, stored as "B". The spinner and conveyor checks read this layer.
        /// </summary>
        public void SetCellBackTypeOnClick(int index)
        {
            foreach (LevelBuilderGridCell item in LevelBuilderMouseInput.instance.SelectedCells)
            {
                item.SetBackType(index);
            }
        }

        /// <summary>
        /// Copies the three rule fields as raw strings with no parsing. The color limit is only
        /// checked as a number later, inside isObjectsValid.
        /// </summary>
        JSONClass rulesFromUi()
        {
            var json = new JSONClass();

            json["score"] = ScoreInputField.text;
            json["colors"] = ColorsInputField.text;
            json["moves"] = MovesInputField.text;
            return json;
        }
        /// <summary>
        /// Reverse of rulesFromUi, used by both LoadLevel and GetLevelWeb, and it writes the stored
        /// strings back into the fields unchanged.
        /// </summary>
        void rulesUiFromJson(JSONClass json)
        {
            ScoreInputField.text = json["score"];
            ColorsInputField.text = json["colors"];
            MovesInputField.text = json["moves"];
        }

        /// <summary>Whether the last SaveLevel wrote the file.</summary>
        bool levelSaved;

        public void SaveAndLoadNext()
        {
            SaveLevel();
            // Nothing was saved: the board stays for the edits to be mended.
            if (!levelSaved)
                return;
            // The next level is loaded 0.1 seconds later through Invoke by name, so LoadLevelNext
            // must keep that name.
            Invoke("LoadLevelNext", 0.1f);
        }
        /// <summary>
        /// Order matters here. The flag is cleared, the objective UI is parsed, the board is
        /// validated, the level number is parsed and only then is the file written. templateIndex
        /// is stored as the "tm" value.
        /// </summary>
        public void SaveLevel(int templateIndex = 0)
        {
            // Cleared first so that every early return below leaves levelSaved false, which
            // SaveAndLoadNext uses to stay on the current board.
            levelSaved = false;
            // The returned list is not used here. Its int.Parse calls throw on an empty or
            // non-numeric count field, which leaves the save before anything is written and with
            // levelSaved still false.
            SyncFromUi();
            bool isValid = isObjectsValid();
            if (!isValid)
            {
                return;
            }
            int level = 0;
            try
            {
                // Any parse failure, such as an empty field, letters or a number beyond Int32
                // range, is logged with the raw text between bars and ends the save.
                level = Int32.Parse(LevelInputField.text);
            }

            catch
            {
                Debug.LogError("save level catch |" + LevelInputField.text + "|");
                return;
            }
            string directoryPath = Application.dataPath + "/JsonBubbles/";

            // ReadFile yields the string "null" when no level is stored under this number. An
            // existing level is only logged, and the save still goes on to write the same file
            // name.
            string readFile = SaveAndReadFromFile.ReadFile(level, directoryPath, string.Empty);
            if (readFile != "null")
            {
                Debug.LogError("level Exist");
            }
            // Level layout shared with SaveLevelWeb: "tm", "board", "objs", "rules", plus the
            // fixed "Hmode" and "Mease" entries. LoadLevel and GetLevelWeb read back only board,
            // rules and objs.
            JSONClass data = new JSONClass();

            data["tm"] = templateIndex.ToString();
            data["board"] = ConvertBoardToTileDataJson();
            // The objectives block is the fixed set built by ConvertObjectivesToJson. The list
            // produced by SyncFromUi above is not written into it.
            data["objs"] = ConvertObjectivesToJson();
            data["rules"] = rulesFromUi();
            data.Add("Hmode", "m");
            data.Add("Mease", "0");
            string dataString = data.ToString();

            // The file is named by the level number in decimal, so level 12 is written as "12" in
            // the JsonBubbles folder.
            string fileName = level.ToString();
            SaveAndReadFromFile.instance.WritingToFile(fileName, dataString, directoryPath, string.Empty);
            levelSaved = true;
        }
        /// <summary>
        /// Steps the level field by one and loads that level. For example, "7" becomes "8" and
        /// level 8 is loaded. An empty field is left alone and LoadLevel then returns at once. Text
        /// that isn't a number throws from Int32.Parse.
        /// </summary>
        public void LoadLevelNext()
        {
            int level = 0;
            if (LevelInputField.text.Length > 0)
            {
                level = Int32.Parse(LevelInputField.text);
                LevelInputField.text = (level + 1).ToString();
            }
            LoadLevel();
        }
        /// <summary>
        /// Returns without a message when the field is empty or no file exists. Otherwise it
        /// replaces the whole board, then the rule fields, then the objective slots.
        /// </summary>
        public void LoadLevel()
        {
            int level = 0;
            if (LevelInputField.text.Length > 0)
            {
                level = Int32.Parse(LevelInputField.text);
            }
            else
            {
                return;
            }

            string directoryPath = Application.dataPath + "/JsonBubbles/";
            string readFile = SaveAndReadFromFile.ReadFile(level, directoryPath, string.Empty);
            if (readFile == "null")
            {
                return;
            }

            // Assumes the stored text is a JSON object. A parse failure or a missing "board",
            // "rules" or "objs" key surfaces as an exception in the calls below.
            JSONClass levelDetails = JSONNode.Parse(readFile).AsObject;

            ConvertJsonToTileData(levelDetails["board"].AsObject);
            rulesUiFromJson(levelDetails["rules"].AsObject);

            var ObjectivesDataList = GetObjectivesDataFromLevelJson(levelDetails["objs"].AsObject);
            SyncUiFromList(ObjectivesDataList);

            // Validation only reports here. The loaded level stays on the board even when it
            // breaks the rules, with the reason shown in the message panel.
            bool isValid = isObjectsValid();
            if (!isValid)
            {
                Debug.LogError("level error");
            }
        }

        /// <summary>
        /// Reads entries by position, not by key, and returns them in stored order. Each entry
        /// needs "type" and "count" values that parse as integers, or int.Parse throws.
        /// </summary>
        public static List<ObjectiveData> GetObjectivesDataFromLevelJson(JSONClass json)
        {
            List<ObjectiveData> ObjectivesDataList = new List<ObjectiveData>();
            for (int i = 0; i < json.Count; i++)
            {
                ObjectiveData data = new ObjectiveData();
                data.type = int.Parse(json[i]["type"]);
                data.count = int.Parse(json[i]["count"]);
                ObjectivesDataList.Add(data);
            }
            return ObjectivesDataList;
        }

        /// <summary>
        /// Builds four slots keyed "0" to "3". Slot 0 holds type 50 and slots 1 to 3 hold type 0,
        /// each with count 0. None of this is read from the UI.
        /// </summary>
        public JSONClass ConvertObjectivesToJson()
        {
            JSONClass json = new JSONClass();
            JSONClass objData = new JSONClass();

            objData["type"] = "50";
            objData["count"] = "0";
            json["0"] = objData;

            objData = new JSONClass();
            objData["type"] = "0";
            objData["count"] = "0";
            json["1"] = objData;

            // Slots 1, 2 and 3 all hold the same node object, so they serialize with identical
            // content.
            json["2"] = objData;
            json["3"] = objData;
            return json;
        }

        /// <summary>
        /// Builds one ObjectiveData per dropdown. The type is the selected option's text parsed as
        /// an id, and the count is the paired count field. For example, selected option "17" with
        /// count "3" gives type 17 and count 3, while the leading "0" option gives type 0.
        /// </summary>
        public List<ObjectiveData> SyncFromUi()
        {
            List<ObjectiveData> ObjectivesDataList = new List<ObjectiveData>();
            for (int i = 0; i < objectivesDropDowns.Length; i++)
            {
                Dropdown dropdown = objectivesDropDowns[i];
                InputField input = instance.objectivesCount[i];

                ObjectiveData data = new ObjectiveData();
                data.type = int.Parse(dropdown.options[dropdown.value].text);
                data.count = int.Parse(input.text);
                ObjectivesDataList.Add(data);
            }

            return ObjectivesDataList;
        }

        /// <summary>
        /// Expects at least four entries, since the first loop indexes 0 to 3 of the list, and no
        /// more entries than there are dropdowns. The first pass fills the four counts and resets
        /// each dropdown to option 0. The second pass selects, for each entry, the first option
        /// whose text parses to the entry's type.
        /// </summary>
        public void SyncUiFromList(List<ObjectiveData> ObjectivesDataList)
        {
            for (int i = 0; i < 4; i++)
            {
                Dropdown dropdown = instance.objectivesDropDowns[i];
                InputField count = instance.objectivesCount[i];
                count.text = ObjectivesDataList[i].count.ToString();
                dropdown.value = 0;
            }

            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                Dropdown dropdown = instance.objectivesDropDowns[i];
                InputField count = instance.objectivesCount[i];
                count.text = ObjectivesDataList[i].count.ToString();

                // If no option's id matches the stored type, the dropdown keeps option 0 from the
                // first pass, so that objective reads back as type 0.
                for (int j = 0; j < dropdown.options.Count; j++)
                {
                    if (int.Parse(dropdown.options[j].text) == ObjectivesDataList[i].type)
                    {
                        dropdown.value = j;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one entry per non-null cell, keyed by the cell's index in AllCells, with grid X/Y
        /// and the three layer ids as strings. Null cells are skipped, so keys can have gaps such
        /// as "0","2". This does no harm because ConvertJsonToTileData reads entries by position.
        /// </summary>
        public static JSONClass ConvertBoardToTileDataJson()
        {
            var mList = LevelBuilderGrid.instance.AllCells;

            JSONClass jsonClass = new JSONClass();

            for (int i = 0; i < mList.Count; i++)
            {
                if (LevelBuilderGrid.instance.AllCells[i] == null) continue;

                JSONClass data = new JSONClass();
                data["X"] = LevelBuilderGrid.instance.AllCells[i].IndexX.ToString();
                data["Y"] = LevelBuilderGrid.instance.AllCells[i].IndexY.ToString();
                data["M"] = LevelBuilderGrid.instance.AllCells[i].MainType.ToString();
                data["S"] = LevelBuilderGrid.instance.AllCells[i].FrontType.ToString();
                data["B"] = LevelBuilderGrid.instance.AllCells[i].BackType.ToString();
                jsonClass.Add(i.ToString(), data);
            }
            return jsonClass;
        }
        /// <summary>
        /// Clears every cell's three layers to 0 and redraws it, then applies each stored entry to
        /// the cell with matching grid coordinates. Entries whose coordinates match no cell are
        /// dropped. Clearing first means cells absent from the JSON end up empty rather than
        /// keeping their previous contents.
        /// </summary>
        public static void ConvertJsonToTileData(JSONClass json)
        {
            var mList = LevelBuilderGrid.instance.AllCells;

            for (int i = 0; i < mList.Count; i++)
            {
                if (LevelBuilderGrid.instance.AllCells[i] == null) continue;

                LevelBuilderGrid.instance.AllCells[i].MainType = 0;
                LevelBuilderGrid.instance.AllCells[i].FrontType = 0;
                LevelBuilderGrid.instance.AllCells[i].BackType = 0;
                LevelBuilderGrid.instance.AllCells[i].SetGraphics();
            }

            for (int i = 0; i < json.Count; i++)
            {
                int indexX = int.Parse(json[i]["X"]);
                int indexY = int.Parse(json[i]["Y"]);
                int main = int.Parse(json[i]["M"]);
                int front = int.Parse(json[i]["S"]);
                // A missing or empty "B" value becomes back type 0, so entries without a back
                // layer still load. "X", "Y", "M" and "S" must be numeric.
                int back = string.IsNullOrEmpty(json[i]["B"].Value) ? 0 : int.Parse(json[i]["B"]);

                // Linear search per entry, so loading costs entries times cells comparisons. The
                // break below applies the entry to the first matching cell only.
                for (int j = 0; j < LevelBuilderGrid.instance.AllCells.Count; j++)
                {
                    if (LevelBuilderGrid.instance.AllCells[j] == null) continue;

                    if (LevelBuilderGrid.instance.AllCells[j].IndexX == indexX && LevelBuilderGrid.instance.AllCells[j].IndexY == indexY)
                    {
                        LevelBuilderGrid.instance.AllCells[j].MainType = main;
                        LevelBuilderGrid.instance.AllCells[j].FrontType = front;
                        LevelBuilderGrid.instance.AllCells[j].BackType = back;
                        LevelBuilderGrid.instance.AllCells[j].SetGraphics();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// SearchUnconnectedBalls' result is treated as true when every ball hangs from the top row
        /// or a floating ball. On false the shared message panel is opened with the explanation.
        /// </summary>
        public bool IsAllConnected()
        {
            isConnected = LevelBuilderGrid.instance.SearchUnconnectedBalls();
            if (!isConnected)
            {
                SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                SaveAndReadFromFile.instance.MessegeDisplayText.text = "the balls are seperated and not all of them are connected to the top row or to floating ball";

                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns false at the first rule broken and leaves its reason in SaveAndReadFromFile's
        /// message panel. The per-cell rules run in row order, then the color-limit and
        /// rescue-count rules, then the group checks. ColorsInputField must hold an integer, or
        /// int.Parse throws partway through.
        /// </summary>
        public bool isObjectsValid()
        {
            int forceMinColors = 0;
            int chickenCount = 0;

            // AllCellsDic is indexed first by row and then by position in that row, and may hold
            // null slots.
            var allcell = LevelBuilderGrid.instance.AllCellsDic;
            for (int y = 0; y < allcell.Count; y++)
            {
                for (int x = 0; x < allcell[y].Count; x++)
                {
                    var cell = allcell[y][x];
                    if (cell == null) continue;

                    // Zeroes the scratch marks on every cell before the group checks below compare
                    // them against their own group numbers. The conveyor and big-spinner numbering
                    // starts at 2 and the wind check uses 1, so none of them match this reset
                    // value.
                    cell.validationInt = 0;
                }
            }

            List<LevelBuilderGridCell> windRedFan = new List<LevelBuilderGridCell>();
            List<LevelBuilderGridCell> windBlueFan = new List<LevelBuilderGridCell>();
            List<LevelBuilderGridCell> locks = new List<LevelBuilderGridCell>();
            List<LevelBuilderGridCell> chains = new List<LevelBuilderGridCell>();
            List<LevelBuilderGridCell> spinners = new List<LevelBuilderGridCell>();
            List<LevelBuilderGridCell> conveyorBelts = new List<LevelBuilderGridCell>();

            List<LevelBuilderGridCell> spinnerCenter = new List<LevelBuilderGridCell>();
            List<LevelBuilderGridCell> spinnerEdge = new List<LevelBuilderGridCell>();

            for (int y = 0; y < allcell.Count; y++)
            {
                for (int x = 0; x < allcell[y].Count; x++)
                {
                    var cell = allcell[y][x];
                    if (cell == null) continue;

                    bool onlyOnNormalOrBalloon = false, aloneInTile = false;

                    // Each layer id is turned into its button. An id with no matching button
                    // counts as an empty layer for every rule below.
                    var main = GetData(cell.MainType);
                    var front = GetData(cell.FrontType);
                    var back = GetData(cell.BackType);

                    // A cell whose three layers all resolve to nothing takes part in none of the
                    // checks.
                    if (main == null && front == null && back == null) continue;

                    if (front != null && front.id == (int)BallBaseLogic.BallObjectType.RESCUE)
                    {
                        chickenCount++;
                    }

                    if (main != null && main.id == (int)BallBaseLogic.BallObjectType.WIND_FAN)
                    {
                        windRedFan.Add(cell);
                    }
                    if (front != null && front.id == (int)BallBaseLogic.BallObjectType.WIND_FAN_WIND)
                    {
                        windBlueFan.Add(cell);
                    }
                    if (front != null && front.id == 17)
                    {
                        locks.Add(cell);
                    }
                    if (front != null && front.id == 18)
                    {
                        chains.Add(cell);
                    }
                    // && binds tighter than ||, so each back != null test pairs with its own id
                    // test. The cell qualifies with any of the three small-spinner variants, and
                    // the conveyor test below works the same way.
                    if (back != null && back.id == (int)BallBaseLogic.BallObjectType.SPINNER_SMALL_A || back != null && back.id == (int)BallBaseLogic.BallObjectType.SPINNER_SMALL_B || back != null && back.id == (int)BallBaseLogic.BallObjectType.SPINNER_SMALL_C)
                    {
                        spinners.Add(cell);
                    }
                    if (back != null && back.id == (int)BallBaseLogic.BallObjectType.CONVEYOR_BELT_A ||back != null && back.id == (int)BallBaseLogic.BallObjectType.CONVEYOR_BELT_B ||back != null && back.id == (int)BallBaseLogic.BallObjectType.CONVEYOR_BELT_C)
                    {
                        conveyorBelts.Add(cell);
                    }
                    if (main != null && main.id == (int)BallBaseLogic.BallObjectType.SPINNER_BIG_CENTER)
                    {
                        spinnerCenter.Add(cell);
                    }
                    if (front != null && front.id == (int)BallBaseLogic.BallObjectType.SPINNER_BIG_EDGE)
                    {
                        spinnerEdge.Add(cell);
                    }

                    // forceMinColors ends as the largest requirement across all layers of all
                    // cells. For example, a front needing 5 and a main needing 4 leave 5, so a
                    // color limit of 4 then fails.
                    if (front != null && front.forceMinColors > forceMinColors)
                    {
                        forceMinColors = front.forceMinColors;
                    }
                    if (main != null && main.forceMinColors > forceMinColors)
                    {
                        forceMinColors = main.forceMinColors;
                    }
                    if (back != null && back.forceMinColors > forceMinColors)
                    {
                        forceMinColors = back.forceMinColors;
                    }

                    // The flag is true if any of the three layers sets it. The ternary keeps an
                    // earlier true, and both flags are declared inside the loop, so they restart
                    // for each cell.
                    onlyOnNormalOrBalloon = onlyOnNormalOrBalloon ? onlyOnNormalOrBalloon : main != null && main.OnlyOnNormalOrBalloon;
                    onlyOnNormalOrBalloon = onlyOnNormalOrBalloon ? onlyOnNormalOrBalloon : front != null && front.OnlyOnNormalOrBalloon;
                    onlyOnNormalOrBalloon = onlyOnNormalOrBalloon ? onlyOnNormalOrBalloon : back != null && back.OnlyOnNormalOrBalloon;

                    aloneInTile = aloneInTile ? aloneInTile : main != null && main.AloneInTile;
                    aloneInTile = aloneInTile ? aloneInTile : front != null && front.AloneInTile;
                    aloneInTile = aloneInTile ? aloneInTile : back != null && back.AloneInTile;

                    // Main ids 1 to 7 and 231 to 236 satisfy the normal-or-balloon rule. The
                    // rescue and change-color rules below accept only 1 to 7.
                    bool mainIsNormal = main != null && main.id >= 1 && main.id <= 7;
                    bool mainIsSpecial = main != null && main.id >= 231 && main.id <= 231 + 5;
                    // Counts how many layers resolved to a button. An object that must be alone in
                    // its tile passes only when this count is 1, meaning the object itself.
                    int count = 0;
                    count += main == null ? 0 : 1;
                    count += front == null ? 0 : 1;
                    count += back == null ? 0 : 1;

                    if (onlyOnNormalOrBalloon &&
                        !mainIsNormal &&
                        !mainIsSpecial)
                    {
                        SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                        SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - must be on normall ball or balloon";
                        return false;
                    }
                    if (aloneInTile && count != 1)
                    {
                        SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                        SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - must be on alone in cell";
                        return false;
                    }
                    if (front != null && front.id == (int)BallBaseLogic.BallObjectType.RESCUE)
                    {
                        if (main == null || main.id < 1 || main.id > 7)
                        {
                            SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                            SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - rescue must be on normal bubble";
                            return false;
                        }
                    }
                    if (front != null && front.id == (int)BallBaseLogic.BallObjectType.CHANGE_COLOR)
                    {
                        if (main == null || main.id < 1 || main.id > 7)
                        {
                            SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                            SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - change color must be on normal bubble";
                            return false;
                        }
                    }
                }
            }

            // Compared before the 4 to 6 range check, so a board needing more colors than the
            // field gives reports that message first.
            if (int.Parse(ColorsInputField.text) < forceMinColors)
            {
                SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - object in board requierd higher color limit";
                return false;
            }
            // Inclusive range: 4, 5 and 6 pass, while 3 or 7 fail.
            if (int.Parse(ColorsInputField.text) < 4 || int.Parse(ColorsInputField.text) > 6)
            {
                SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                SaveAndReadFromFile.instance.MessegeDisplayText.text = "color limit need to be between 4 - 6";
                return false;
            }

            // Counts front-layer RESCUE objects over the whole board, so fewer than three fails
            // even on an otherwise valid board.
            if (chickenCount < 3)
            {
                SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - must be atleast 3 chickens in board - they are the goal of the level";
                return false;
            }

            // The ternaries stop calling later checks once one fails, so only the first failure's
            // message is shown. The wind check runs before the conveyor and big-spinner checks,
            // and each stamps validationInt marks that the later ones compare against their own
            // group numbers.
            bool valid = true;

            valid = valid ? IsAllConnected() : valid;
            valid = valid ? CheckWinds(windRedFan, windBlueFan) : valid;
            valid = valid ? CheckChainsAndLocks(chains, locks) : valid;
            valid = valid ? CheckSpinnersSmall(spinners) : valid;
            valid = valid ? CheckConveyorBelt(conveyorBelts) : valid;
            valid = valid ? CheckSpinnerBig(spinnerEdge, spinnerCenter) : valid;

            return valid;
        }

        /// <summary>
        /// Linear search over the sorted buttons that returns the first with the given id, or null.
        /// It depends on ButtonsArray having been filled by InitObjectivesDropDown.
        /// </summary>
        private LevelBuilderItemButton GetData(int index)
        {
            for (int i = 0; i < ButtonsArray.Length; i++)
            {
                if (ButtonsArray[i].id == index)
                {
                    return ButtonsArray[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Three passes. First, every center needs at least one edge next to it. Second, each
        /// edge's connected group of edges must touch exactly one distinct center. Third, each edge
        /// not itself next to a center must lie on a straight run of edges leading to a center. A
        /// board with edges but no centers fails in the second pass because zero centers are found.
        /// </summary>
        private bool CheckSpinnerBig(List<LevelBuilderGridCell> edge, List<LevelBuilderGridCell> center)
        {

            for (int i = 0; i < center.Count; i++)
            {
                int neighborsCount = 0;
                for (int k = 0; k < edge.Count; k++)
                {
                    if(center[i].Neighbors.Contains(edge[k]))
                    {
                        neighborsCount++;
                    }
                }
                if (neighborsCount == 0)
                {
                    SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - spinner center must have spinner part around it";
                    return false;
                }
            }
            for (int i = 0; i < edge.Count; i++)
            {
                // Flood fill: the group is rescanned against all edges until a pass adds nothing,
                // so it ends as every edge reachable through neighboring edges.
                List<LevelBuilderGridCell> groupOfConnected = new List<LevelBuilderGridCell>() { edge[i] };
                bool changed = true;

                while (changed)
                {
                    changed = false;
                    for (int k1 = 0; k1 < groupOfConnected.Count; k1++)
                    {
                        for (int k2 = 0; k2 < edge.Count; k2++)
                        {
                            if (groupOfConnected[k1].Neighbors.Contains(edge[k2]) &&!groupOfConnected.Contains(edge[k2]))
                            {
                                groupOfConnected.Add(edge[k2]);
                                changed = true;
                            }
                        }
                    }
                }

                List<LevelBuilderGridCell> connectedToCenter = new List<LevelBuilderGridCell>();
                for (int k1 = 0; k1 < groupOfConnected.Count; k1++)
                {
                    for (int k2 = 0; k2 < center.Count; k2++)
                    {
                        if (groupOfConnected[k1].Neighbors.Contains(center[k2]) && !connectedToCenter.Contains(center[k2]))
                        {
                            connectedToCenter.Add(center[k2]);
                        }
                    }
                }


                // Counts distinct centers touched by the whole group. A group next to two centers
                // fails just like one next to none.
                if (connectedToCenter.Count != 1)
                {
                    SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - spinner edge need to connect to 1 spinner center";
                    return false;
                }
            }

            // Each edge gets a fresh group number, starting at 2, so marks left by an earlier edge
            // never equal the current number and don't block this walk.
            int groupCount = 1;
            for (int i = 0; i < edge.Count; i++)
            {
                groupCount++;
                var cell = edge[i];
                cell.validationInt = groupCount;

                bool isNeighborCenter = false;
                for (int j = 0; j < center.Count && !isNeighborCenter; j++)
                {
                    if (cell.Neighbors.Contains(center[j]))
                    {
                        isNeighborCenter = true;
                    }
                }

                // An edge that is directly next to a center needs no straight-line check.
                if (isNeighborCenter)
                {
                    continue;
                }

                int neighborCount = 0;
                for (int k = 0; k < edge.Count; k++)
                {
                    var edgeOfCenter = edge[k];
                    if (!cell.Neighbors.Contains(edgeOfCenter)) continue;

                    edgeOfCenter.validationInt = groupCount;
                    neighborCount++;

                    // More than two neighboring edges fails before any walk starts from the third
                    // one.
                    if (neighborCount > 2)
                    {
                        SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - spinner edge have more then 2 near it";
                        return false;
                    }

                    // Unit vector pointing from the neighbor toward the current cell. The walk
                    // below moves away from the cell along this line and accepts a center only if
                    // it sits further along the same line.
                    Vector3 mainDir = (cell.transform.position - edgeOfCenter.transform.position).normalized;

                    while (edgeOfCenter != null && !isNeighborCenter)
                    {
                        LevelBuilderGridCell nextOfGroup = null;

                        for (int l = 0; !isNeighborCenter && l < center.Count; l++)
                        {
                            // A center counts when the direction from the center to the walked
                            // cell matches mainDir within 0.01, meaning center, walked cell and
                            // starting cell are in a row. For example, with the center at x=0,
                            // edges at x=1 and x=2, and the check starting at x=2, the walk
                            // reaches x=1, the center-to-x=1 direction is +x like mainDir, and the
                            // center is adjacent, so the edge passes.
                            var fromCenterDir = (edgeOfCenter.transform.position - center[l].transform.position).normalized;
                            float mag = Vector3.Distance(mainDir, fromCenterDir);
                            if (mag < 0.01f)
                            {
                                if (edgeOfCenter.Neighbors.Contains(center[l]))
                                {
                                    isNeighborCenter = true;
                                }
                            }
                        }
                        
                        // Marks every unvisited neighboring edge with the group number and keeps
                        // as the next step the one that continues the same direction. When none
                        // lines up, nextOfGroup stays null and the walk stops.
                        for (int l = 0; l < edge.Count; l++)
                        {
                            if (edgeOfCenter.Neighbors.Contains(edge[l]) && edge[l].validationInt != groupCount)
                            {
                                edge[l].validationInt = groupCount;
                                var fromNextDir = (edgeOfCenter.transform.position - edge[l].transform.position).normalized;
                                float diff = Vector3.Distance(mainDir, fromNextDir);

                                if (diff < 0.01f)
                                {
                                    nextOfGroup = edge[l];
                                }
                            }
                        }
                        edgeOfCenter = nextOfGroup;
                    }
                }

                // Once a center is found, the while conditions stop any further walking from the
                // remaining neighbors. If no walk found a center, the edge fails.
                if (!isNeighborCenter)
                {
                    SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - spinner edge must be in stright path to center";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Every belt cell must sit on a closed loop of adjacent cells with the same back type.
        /// Starting from each cell, the trace follows unvisited same-type neighbors one at a time
        /// and must end next to the start with nothing left to visit.
        /// </summary>
        private bool CheckConveyorBelt(List<LevelBuilderGridCell> conveyorBelts)
        {
            int groupCount = 1;
            for (int i = 0; i < conveyorBelts.Count; i++)
            {
                // A new group number for each starting cell, beginning at 2, so marks from earlier
                // traces never count as visited in this one.
                groupCount++;

                var cell = conveyorBelts[i];
                cell.validationInt = groupCount;

                //find conveyor belt neighbor
                LevelBuilderGridCell neighbor = null;
                for (int k = 0; k < conveyorBelts.Count; k++)
                {
                    // Takes the first adjacent belt of the same type in list order as the first
                    // step. A lone belt cell with no such neighbor fails at once.
                    if (cell.Neighbors.Contains(conveyorBelts[k]) && conveyorBelts[k].BackType == cell.BackType)
                    {
                        neighbor = conveyorBelts[k];
                        neighbor.validationInt = groupCount;
                        break;
                    }
                }

                if(neighbor == null)
                {
                    SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                    SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - conveyor belt must be in a closed shape like a circle";
                    return false;
                }
                // find next from cell until reaching back

                while (neighbor != null)
                {
                    //find how many neighbors this on has
                    LevelBuilderGridCell next = null;
                    int nextCount = 0;
                    bool isGoingToStart = false;

                    // Counts unvisited same-type neighbors of the current step and marks each as
                    // visited. The same scan notes whether the starting cell is adjacent.
                    for (int k = 0; k < conveyorBelts.Count; k++)
                    {
                        if (neighbor.Neighbors.Contains(conveyorBelts[k]) && conveyorBelts[k].validationInt != groupCount && conveyorBelts[k].BackType == cell.BackType)
                        {
                            nextCount++;
                            next = conveyorBelts[k];
                            conveyorBelts[k].validationInt = groupCount;
                        }
                        if (neighbor.Neighbors.Contains(conveyorBelts[k]) && conveyorBelts[k] == cell)
                        {
                            isGoingToStart = true;
                        }
                    }

                    //if only one its the next so continue
                    if (nextCount == 1)
                    {
                        // Exactly one way forward: the path continues. Two or more means a branch
                        // and zero means an end, both handled below.
                        neighbor = next;
                    }
                    // if it photed itself its valid
                    else
                    {
                        // A dead end next to the start closes the loop. For a ring of six cells A
                        // to F, the trace goes A, B, C, D, E, F, and F has no unvisited neighbor
                        // but touches A, so the check passes. A branch, or a dead end away from
                        // the start, fails.
                        if (isGoingToStart && nextCount == 0)
                        {
                            neighbor = null;
                            break;
                        }
                        SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                        SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - conveyor belt must be in a closed shape like a circle";
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Each small spinner needs exactly one adjacent spinner with the same back type, so
        /// same-type spinners must form separate pairs. Three in a row fail because the middle one
        /// has two matches. Spinners of different variants may touch without counting.
        /// </summary>
        private bool CheckSpinnersSmall(List<LevelBuilderGridCell> spinners)
        {
            for (int i = 0; i < spinners.Count; i++)
            {
                int count = 0;

                for (int k = 0; k < spinners.Count; k++)
                {
                    if (spinners[i].Neighbors.Contains(spinners[k])
                        && spinners[i].BackType == spinners[k].BackType)
                    {
                        count++;
                    }
                }

                if (count != 1)
                {
                    SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                    SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - small spinner must be near itself only once in pairs";
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Two rules. Every lock must touch at least one chain, and every chain's connected run of
        /// chains must touch at least one lock somewhere along it.
        /// </summary>
        private bool CheckChainsAndLocks(List<LevelBuilderGridCell> chains, List<LevelBuilderGridCell> locks)
        {
            for (int i = 0; i < locks.Count; i++)
            {
                bool ok = false;

                for (int k = 0; k < chains.Count; k++)
                {
                    if (locks[i].Neighbors.Contains(chains[k]))
                    {
                        ok = true;
                        break;
                    }
                }

                if (!ok)
                {
                    SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                    SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - lock must be near chain";
                    return false;
                }
            }

            for (int i = 0; i < chains.Count; i++)
            {
                List<LevelBuilderGridCell> groupOfConnected = new List<LevelBuilderGridCell>() { chains[i] };
                bool isConnectedToLock = false;
                bool changed = true;

                // Flood fill over chains. After one cell is added, the break moves on to the next
                // candidate, and the outer loop repeats until a pass adds nothing. For a run
                // C1-C2-C3 where only C1 touches a lock, the group grown from C3 reaches C1, so C3
                // passes.
                while (changed)
                {
                    changed = false;
                    for (int k1 = 0; k1 < chains.Count; k1++)
                    {
                        for (int k2 = 0; k2 < groupOfConnected.Count; k2++)
                        {
                            if (groupOfConnected[k2].Neighbors.Contains(chains[k1]) && !groupOfConnected.Contains(chains[k1]))
                            {
                                groupOfConnected.Add(chains[k1]);
                                changed = true;
                                break;
                            }
                        }
                    }
                }

                for (int k1 = 0; k1 < groupOfConnected.Count && !isConnectedToLock; k1++)
                {
                    for (int k2 = 0; k2 < locks.Count && !isConnectedToLock; k2++)
                    {
                        if (groupOfConnected[k1].Neighbors.Contains(locks[k2]))
                        {
                            isConnectedToLock = true;
                        }
                    }
                }

                if (!isConnectedToLock)
                {
                    SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                    SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - chains must be connected to locks";
                    return false;
                }

            }
            return true;
        }
        /// <summary>
        /// windFans are the main-layer fan cells and windFansWinds the front-layer wind cells. Each
        /// fan must touch exactly one wind cell and then trace a single unbranched path through
        /// wind cells. In the end every wind cell must lie on some fan's path.
        /// </summary>
        private bool CheckWinds(List<LevelBuilderGridCell> windFans, List<LevelBuilderGridCell> windFansWinds)
        {
            // Never incremented, so every fan's path is marked 1. groupWind is what tells this
            // fan's own cells apart from cells already claimed by another path.
            int groupCount = 1;
            for (int i = 0; i < windFans.Count; i++)
            {
                var windFanRed = windFans[i];
                LevelBuilderGridCell windFanRedConnected = null;

                List<LevelBuilderGridCell> groupWind = new List<LevelBuilderGridCell>();
                int count = 0;
                for (int k = 0; k < windFansWinds.Count; k++)
                {
                    var windFanBlueConnected = windFansWinds[k];

                    if (windFanRed.Neighbors.Contains(windFanBlueConnected))
                    {
                        windFanRedConnected = windFanBlueConnected;

                        // A wind cell next to this fan that is already marked belongs to an
                        // earlier path, so the paths would overlap.
                        if(windFanRedConnected.validationInt == groupCount)
                        {
                            SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                            SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - wind red fan path need to connect to blue fan and need to be separated from other path and not intersect with itself";
                            return false;
                        }
                        windFanRedConnected.validationInt = groupCount;
                        groupWind.Add(windFanRedConnected);
                        count++;
                    }
                }

                if (count != 1)
                {
                    SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                    SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - wind blue fan need to have 1 red fan next to it";
                    return false;
                }

                while (windFanRedConnected != null)
                {
                    int windCount = 0;
                    var currentWind = windFanRedConnected;
                    var nextWind = windFanRedConnected;

                    // Marks and collects this step's unvisited neighboring wind cells. A neighbor
                    // that is marked but not in this fan's own path belongs to another path and
                    // fails immediately.
                    for (int k = 0; k < windFansWinds.Count; k++)
                    {
                        var windFanBlueConnected = windFansWinds[k];

                        if (windFanRedConnected == windFanBlueConnected)
                        {
                            continue;
                        }
                        if (windFanRedConnected.Neighbors.Contains(windFanBlueConnected))
                        {

                            if (windFanBlueConnected.validationInt != groupCount)
                            {
                                nextWind = windFanBlueConnected;
                                windFanBlueConnected.validationInt = groupCount;

                                windCount++;
                                groupWind.Add(windFanBlueConnected);
                            }

                            if (!groupWind.Contains(windFanBlueConnected))
                            {
                                SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                                SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - wind red fan path need to connect to blue fan and need to be separated from other path and not intersect with itself";
                                return false;
                            }

                        }
                    }

                    // Moves to the last unvisited neighbor found. For a fan F next to W1 with
                    // W1-W2-W3 in a line, the steps go W1, W2, W3, and W3 finds nothing new, so
                    // the path ends.
                    windFanRedConnected = nextWind;

                    // More than one new neighbor means the path forks. The current cell's
                    // neighbors have their main graphic turned black to show the map maker where
                    // the fork is, and the check fails.
                    if (windCount > 1)
                    {
                        for (int j = 0; j < currentWind.Neighbors.Count; j++)
                        {
                            currentWind.Neighbors[j].main.color = Color.black;
                        }

                        SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                        SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - wind red fan path need to connect to blue fan and need to be separated from other path and not intersect with itself";
                        return false;
                    }
                    if (windCount == 0)
                    {
                        break;
                    }

                }
            }

            // Any wind cell left unmarked was reached by no fan's path.
            for (int p = 0; p < windFansWinds.Count; p++)
            {
                if (windFansWinds[p].validationInt != groupCount)
                {
                    SaveAndReadFromFile.instance.MessegeDisplayText.transform.parent.gameObject.SetActive(true);
                    SaveAndReadFromFile.instance.MessegeDisplayText.text = "object error - wind red fan need to be connected in a path to the blue fan";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Requests the level for the entered level number and UID field and applies it like
        /// LoadLevel, but without validation. An empty level field shows an error, and non-numeric
        /// text throws from Int32.Parse.
        /// </summary>
        public void GetLevelWeb()
        {
            int level = 0;
            if (LevelInputField.text.Length > 0)
            {
                level = Int32.Parse(LevelInputField.text);
            }
            else
            {
                ShowError("no level entered");
                return;
            }


            string jsonString = "null";
            Action<string> callback = (str) =>
            {
                jsonString = str;

                // IsNullOrEmpty is tested first so that reading jsonString[0] can't go out of
                // range. The reply must also start with '1' and be at least 10 characters long, or
                // it is treated as not found.
                if (string.IsNullOrEmpty(jsonString) ||
                    jsonString == "null" ||
                    jsonString[0] != '1' ||
                    jsonString.Length < 10)
                {
                    ShowError("level doesnt exist for level and user id");
                    return;
                }

                // Removes the "working..." blocker before the board changes. The error paths
                // remove it through ShowError.
                HideBlockMessage();

                JSONClass levelDetails = SimpleJSON.JSONNode.Parse(jsonString).AsObject;

                ConvertJsonToTileData(levelDetails["board"].AsObject);
                rulesUiFromJson(levelDetails["rules"].AsObject);


                var ObjectivesDataList = GetObjectivesDataFromLevelJson(levelDetails["objs"].AsObject);
                SyncUiFromList(ObjectivesDataList);

                return;
            };
            Action onError = () =>
            {
                ShowError("error");
                return;
            };
            GetLevelWebR(level, UserInputField.text, callback, onError);

            // The coroutine runs only up to its first yield inside StartCoroutine, so neither
            // callback can fire before this blocker is shown.
            ShowBlockMessage("working...");
        }
        /// <summary>
        /// Same checks and JSON layout as SaveLevel, but the template index is fixed at "0" and the
        /// result is posted to the server. The colors field is parsed here first so that a bad
        /// value gets its own message instead of throwing inside isObjectsValid.
        /// </summary>
        public void SaveLevelWeb()
        {
            SyncFromUi();

            int level = 0;
            try
            {
                level = Int32.Parse(LevelInputField.text);
            }
            catch
            {
                ShowError("no level entered");
                return;
            }
            int colors = 0;
            try
            {
                colors = Int32.Parse(ColorsInputField.text);
            }
            catch
            {
                ShowError("no colors limit entered");
                return;
            }

            bool isValid = isObjectsValid();
            if (!isValid)
            {
                return;
            }

            JSONClass data = new JSONClass();
            data["tm"] = "0";
            data["board"] = ConvertBoardToTileDataJson();
            data["objs"] = ConvertObjectivesToJson();
            data["rules"] = rulesFromUi();
            data.Add("Hmode", "m");
            data.Add("Mease", "0");

            Action<string> callback = (str) =>
            {
                // The server's reply "0" is shown as a missing level. Any other successful reply
                // is reported through the same error panel as a success message.
                if (str == "0")
                {
                    ShowError("level doesnt exist");
                    return;
                }

                ShowError("succsses");
                return;
            };
            Action onError = () =>
            {
                ShowError("error");
                return;
            };
            SaveLevelWebR(level, UserInputField.text, data.ToString(), callback, onError);

            ShowBlockMessage("working...");
        }

        /// <summary>
        /// Hides the blocker first so the message isn't covered, then shows the panel that is the
        /// parent of ErrorText.
        /// </summary>
        public void ShowError(string txt)
        {
            HideBlockMessage();
            ErrorText.text = txt;
            ErrorText.transform.parent.gameObject.SetActive(true);
        }
        /// <summary>
        /// Shows the text on the blocker panel, the parent object of BlockMessageText. The web
        /// calls use it while a request is in flight.
        /// </summary>
        public void ShowBlockMessage(string txt)
        {
            BlockMessageText.text = txt;
            BlockMessageText.transform.parent.gameObject.SetActive(true);
        }
        public void HideBlockMessage()
        {
            BlockMessageText.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Posts LVL and UID as form fields. The reply reaches onSucsses or onError through
        /// ServerCallNew.
        /// </summary>
        private void GetLevelWebR(int level, string userid, Action<string> onSucsses, Action onError)
        {

            string path = "bbls/lvlbldrbbls/lvl_get.php";
            string url = baseUrl + path;

            WWWForm form = new WWWForm();
            form.AddField("LVL", level.ToString());
            form.AddField("UID", userid);

            StartCoroutine(ServerCallNew(url, form, onSucsses, onError));
        }
        /// <summary>
        /// Same as the get request, plus the serialized level JSON in the JSON field.
        /// </summary>
        private void SaveLevelWebR(int level, string userid, string json, Action<string> onSucsses, Action onError)
        {
            string path = "bbls/lvlbldrbbls/lvl_set.php";
            string url = baseUrl + path;

            WWWForm form = new WWWForm();
            form.AddField("LVL", level.ToString());
            form.AddField("UID", userid);
            form.AddField("JSON", json);

            StartCoroutine(ServerCallNew(url, form, onSucsses, onError));
        }
        /// <summary>
        /// Coroutine that posts the form and hands the response body to callBack, or calls
        /// callBackError on a network or HTTP error, passing no details. Either callback may be
        /// null. The using block disposes the request after the callback returns, so callbacks must
        /// read what they need during the call.
        /// </summary>
        public IEnumerator ServerCallNew(string url, WWWForm form, Action<string> callBack = null, Action callBackError = null)
        {
            using (UnityWebRequest www = UnityWebRequest.Post(url, form))
            {
                // Disables chunked transfer encoding for the upload, so the form body is sent
                // whole rather than in chunks.
                www.chunkedTransfer = false;
                // Request and wait for the desired page.
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    if (callBackError != null)
                    {
                        callBackError();
                    }
                }
                else
                {
                    if (callBack != null)
                    {
                        callBack(www.downloadHandler.text);
                    }
                }
            }
        }
    }
}
