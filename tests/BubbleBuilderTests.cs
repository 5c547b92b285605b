/*
 * Tests the bubble level builder by selecting grid cells with taps, clicking piece buttons and
 * reading back cell layer values, check messages, saved level files and the level server's
 * replies. Each test instance builds its own temporary folder, server data file and loopback port
 * in the constructor, loads the builder scene, and removes the files in Dispose. Set and Check
 * wrap the common steps: Set selects cells, applies one piece and unselects them, and Check
 * returns the message the check button shows, or null. One test goes on to play a saved level in
 * scene GameBbl.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BubbleShooter;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The bubble level builder in scene BubbleLevelBuilder, saving into a temporary Assets folder
    /// and to an in-process level server.
    /// </summary>
    public class BubbleBuilderTests : GameTest, IDisposable
    {
        /// <summary>
        /// A new Guid names the folder and the server file of each instance, so instances do not
        /// share saved levels.
        /// </summary>
        readonly string assets = Path.Combine(Path.GetTempPath(), "game-assets-" + Guid.NewGuid().ToString("N"));
        readonly string serverData = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N") + ".json");
        readonly Server.LoopbackServer server = new Server.LoopbackServer();

        public BubbleBuilderTests()
        {
            Application.dataPath = assets;
            // Binding port 0 lets the OS pick a free loopback port; the probe is stopped so that
            // the level server can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Set before the scene loads, so the builder starts with the host levels.example
            // mapped to the server's port on 127.0.0.1.
            Environment.SetEnvironmentVariable("GAME_HOSTS", "levels.example=127.0.0.1:" + port);
            server.Start(port, serverData);
            Play("scene BubbleLevelBuilder", "wait 1.1");
        }

        /// <summary>
        /// Stops the server and deletes its file and the temporary Assets folder first; because
        /// this is an explicit interface member, the bare Dispose() call resolves to the inherited
        /// method, not to this one.
        /// </summary>
        void IDisposable.Dispose()
        {
            server.Stop();
            File.Delete(serverData);
            if (Directory.Exists(assets)) Directory.Delete(assets, true);
            Dispose();
        }

        /// <summary>
        /// AllCellsDic is indexed by row and then column, with row 1 at index 0.
        /// </summary>
        static LevelBuilderGridCell Cell(int x, int y) => LevelBuilderGrid.instance.AllCellsDic[y - 1][x];

        /// <summary>
        /// y is negated and even rows sit half a unit to the right: Tap(4, 4) gives tap 4.5 -4 and
        /// Tap(2, 3) gives tap 2 -3, the points in the show output below; InvariantCulture keeps
        /// the decimal point a dot.
        /// </summary>
        static string Tap(int x, int y) => string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", x + (y % 2 == 0 ? 0.5f : 0), -y);

        // Selects the cells, clicks the piece, unselects them.
        void Set(string piece, params int[] xy)
        {
            // Reads the numbers as x, y pairs; an odd last number is dropped by the integer
            // division.
            var taps = Enumerable.Range(0, xy.Length / 2).Select(i => Tap(xy[2 * i], xy[2 * i + 1])).ToArray();
            Play(taps);
            Play("click " + piece);
            // Tapping a selected cell unselects it, so the next Set starts with no cell selected.
            Play(taps);
        }

        // The message the check shows, or null; the message panel is closed again.
        string Check()
        {
            Play("click CheckButton");
            var text = SaveAndReadFromFile.instance.MessegeDisplayText;
            // The message text sits under the message panel; if the panel is inactive, the check
            // showed no message.
            if (!text.transform.parent.gameObject.activeSelf) return null;
            Play("click CloseMessageButton");
            return text.text;
        }

        // Three normal A bubbles with rescues in the top row: the smallest valid board.
        void ValidBoard()
        {
            Set("NORMAL_BUBBLE_A", 1, 1, 2, 1, 3, 1);
            Set("RESCUE", 1, 1, 2, 1, 3, 1);
        }

        static (int, int, int) Types(LevelBuilderGridCell c) => (c.MainType, c.FrontType, c.BackType);

        [Fact]
        public void ItemButtonsSetTheLayersOfTheSelectedCells()
        {
            // BOMB is clicked with nothing selected; then (2, 3) and (4, 4) get three layers, (4,
            // 4) is unselected by its second tap, and the last BOMB reaches only (2, 3).
            Play("click BOMB", Tap(2, 3), Tap(4, 4), "click NORMAL_BUBBLE_B", "click RESCUE", "click CONVEYOR_BELT_A",
                Tap(4, 4), "click BOMB", "show");
            // Main 3, front 50 and back 40 come from the NORMAL_BUBBLE_B, RESCUE and
            // CONVEYOR_BELT_A clicks; at (2, 3) the later BOMB turned main 3 into 9 and left the
            // other two layers.
            Assert.Equal((3, 50, 40), Types(Cell(4, 4)));
            Assert.Equal((9, 50, 40), Types(Cell(2, 3)));
            // Besides (4, 4), only (2, 3) has a main piece, so the first BOMB click set nothing.
            Assert.Single(LevelBuilderGrid.instance.AllCells, c => c != null && c.MainType != 0 && c != Cell(4, 4));
            var shown = Output.ToString().Split('\n').Select(l => l.Trim()).ToList();
            Assert.Contains("Main (2, -3) [BOMB]", shown);
            Assert.Contains("Front (4.5, -4) [RESCUE]", shown);
            Assert.Contains("Back (4.5, -4) [CONVEYOR_BELT_A]", shown);
            Assert.Single(shown, l => l.StartsWith("Selected "));
        }

        [Fact]
        public void CheckShowsTheMessageOfEachBoardRuleAndNoneForAValidBoard()
        {
            Set("NORMAL_BUBBLE_A", 1, 1, 2, 1, 3, 1);
            // Two rescues are one short of the three the first message asks for.
            Set("RESCUE", 1, 1, 2, 1);
            Assert.Equal("object error - must be atleast 3 chickens in board - they are the goal of the level", Check());
            Set("RESCUE", 3, 1);
            Assert.Null(Check());
            // 7 is outside the range 4 to 6.
            Play("type Colors 7");
            Assert.Equal("color limit need to be between 4 - 6", Check());
            Play("type Colors 4");
            // A limit of 4 is inside the range but too low for NORMAL_BUBBLE_F, as the next
            // message says.
            Set("NORMAL_BUBBLE_F", 4, 1);
            Assert.Equal("object error - object in board requierd higher color limit", Check());
            Play("type Colors 6");
            // The bubble at (5, 5) touches neither the top row nor anything joined to it; with a
            // balloon added next to it at (5, 6) the board passes, so the balloon serves as the
            // floating ball the message names.
            Set("NORMAL_BUBBLE_A", 5, 5);
            Assert.Equal("the balls are seperated and not all of them are connected to the top row or to floating ball", Check());
            Set("BALLOON_A", 5, 6);
            Assert.Null(Check());
        }

        [Fact]
        public void CheckShowsTheMessageOfEachPlacementRule()
        {
            ValidBoard();
            // The bomb at (4, 1) is the piece that each front layer below is tried on, and each
            // message names what that layer needs under it.
            Set("BOMB", 4, 1);
            Set("CHANGE_COLOR", 4, 1);
            Assert.Equal("object error - change color must be on normal bubble", Check());
            Set("RESCUE", 4, 1);
            Assert.Equal("object error - rescue must be on normal bubble", Check());
            Set("ICE_FRONT", 4, 1);
            Assert.Equal("object error - must be on normall ball or balloon", Check());
            // The balloon replaces the bomb and satisfies the ICE_FRONT set last.
            Set("BALLOON_B", 4, 1);
            Assert.Null(Check());
            Set("WIND_FAN_WIND", 5, 2);
            // The wind and then the BOMB in the same cell (5, 2) break the rule that the wind must
            // be alone in its cell.
            Set("BOMB", 5, 2);
            Assert.Equal("object error - must be on alone in cell", Check());
        }

        [Fact]
        public void SaveWritesTheLevelLoadReadsItBackAndItPlaysInGameBbl()
        {
            ValidBoard();
            // Gives (1, 1) and (2, 1) back layer 60, as the Types asserts below show; (3, 1) keeps
            // back 0.
            Set("SPINNER_SMALL_A", 1, 1, 2, 1);
            Play("type Score 500", "type Moves 10", "type Level 12", "click SaveButton");
            // The first saved board entry holds X and Y as the cell and M, S and B as main 2,
            // front 50 and back 60, all as strings.
            Assert.Equal("{\"X\":\"1\",\"Y\":\"1\",\"M\":\"2\",\"S\":\"50\",\"B\":\"60\"}",
                SimpleJSON.JSON.Parse(File.ReadAllText(Path.Combine(assets, "JsonBubbles", "12.json")))["board"][0].ToString());

            // Objective1 is set to option 3 before loading, so reading 50 below shows that the
            // load replaced it.
            Play("scene BubbleLevelBuilder", "wait 1.1", "pick Objective1 3", "type Level 12", "click LoadButton");
            Assert.Equal((2, 50, 60), Types(Cell(1, 1)));
            Assert.Equal((2, 50, 0), Types(Cell(3, 1)));
            Assert.Equal(3, LevelBuilderGrid.instance.AllCells.Count(c => c != null && c.MainType != 0));
            Assert.Equal(new[] { "4", "500", "10" }, new[] { "Colors", "Score", "Moves" }.Select(f => GameObject.Find(f).GetComponent<InputField>().text));
            var objective = GameObject.Find("Objective1").GetComponent<Dropdown>();
            Assert.Equal("50", objective.options[objective.value].text);

            // Lives are added and level 12 is chosen, so GameBbl plays the level just saved in the
            // temporary Assets folder.
            LivesManager.AddLives();
            Player.Scenes.Level = 12;
            Play("scene GameBbl", "wait 4");
            // The three RESCUE cells give the objective count 3 and three RESCUE sprites.
            Assert.Equal("3", LevelObjectives.instance.ObjectivesTextsUI[0].text);
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.sprite != null && r.sprite.name == "RESCUE"));
            // After the drag and 3 s the objective reaches 0 and the game is over.
            Play("drag 0 0 -1.7 3", "wait 3");
            Assert.Equal("0", LevelObjectives.instance.ObjectivesTextsUI[0].text);
            Assert.True(GameHandler.instance.IsGameOver);
        }

        [Fact]
        public void SaveAndNextSavesThenLoadsTheNextLevel()
        {
            ValidBoard();
            // Level 5 is saved with the valid board before level 4 gets its extra bubbles.
            Play("type Score 500", "type Moves 10", "type Level 5", "click SaveButton");
            // Level 4 gets two more bubbles; level 5 is loaded next, without them.
            Set("NORMAL_BUBBLE_B", 4, 1, 5, 1);
            // SaveNextButton saves level 4 and loads level 5, so the Level field shows 5 and (4,
            // 1) is empty again.
            Play("type Level 4", "click SaveNextButton", "wait 0.2");
            Assert.Equal("5", GameObject.Find("Level").GetComponent<InputField>().text);
            Assert.Equal(0, Cell(4, 1).MainType);
            // LoadNextButton with Level 3 loads level 4, bringing back main 3 at (4, 1).
            Play("type Level 3", "click LoadNextButton");
            Assert.Equal(3, Cell(4, 1).MainType);
            Assert.True(File.Exists(Path.Combine(assets, "JsonBubbles", "4.json")));

            // A board that fails the check is not saved, and stays for the edits to go on.
            Set("NORMAL_BUBBLE_A", 5, 5);
            // The failed check leaves Level at 8 and the bubble at (5, 5) with main 2, and no
            // 8.json is written.
            Play("type Level 8", "click SaveNextButton", "wait 0.2");
            Assert.Equal(("8", 2), (GameObject.Find("Level").GetComponent<InputField>().text, Cell(5, 5).MainType));
            Assert.False(File.Exists(Path.Combine(assets, "JsonBubbles", "8.json")));
        }

        [Fact]
        public void SaveToTheLevelServerAndGetItBackByUserAndLevel()
        {
            ValidBoard();
            Play("type Score 500", "type Moves 10", "type User maker1", "type Level 7", "click SaveWebButton");
            Assert.Equal("succsses", GameObject.Find("ErrorText").GetComponent<Text>().text);

            Play("scene BubbleLevelBuilder", "wait 1.1", "click GetWebButton");
            Assert.Equal("no level entered", GameObject.Find("ErrorText").GetComponent<Text>().text);
            // Levels are looked up by user and level: maker2 has no level 7.
            Play("type Level 7", "type User maker2", "click GetWebButton");
            Assert.Equal("level doesnt exist for level and user id", GameObject.Find("ErrorText").GetComponent<Text>().text);
            Play("type User maker1", "click GetWebButton");
            // The cell and the moves come back as maker1 saved them.
            Assert.Equal((2, 50, 0), Types(Cell(2, 1)));
            Assert.Equal("10", GameObject.Find("Moves").GetComponent<InputField>().text);
            Assert.Null(GameObject.Find("BlockMessageText"));
        }

        [Fact]
        public void WindPathsMustRunFromOneFanWithoutBranches()
        {
            ValidBoard();
            // The fan at (5, 1) and the wind at (5, 2) to (5, 4) form a single path.
            Set("WIND_FAN", 5, 1);
            Set("WIND_FAN_WIND", 5, 2, 5, 3, 5, 4);
            Assert.Null(Check());
            // The lone wind at (8, 6) joins no path; it stays on the board for the rest of the
            // test while the checks below report other messages.
            Set("WIND_FAN_WIND", 8, 6);
            Assert.Equal("object error - wind red fan need to be connected in a path to the blue fan", Check());
            // (6, 3) touches the path cells (5, 2), (5, 3) and (5, 4), so the path branches.
            Set("WIND_FAN_WIND", 6, 3);
            Assert.Equal("object error - wind red fan path need to connect to blue fan and need to be separated from other path and not intersect with itself", Check());
            // After EraseFront clears (6, 3), a second WIND_FAN at (8, 1) has no wind next to it.
            Set("EraseFront", 6, 3);
            Set("WIND_FAN", 8, 1);
            Assert.Equal("object error - wind blue fan need to have 1 red fan next to it", Check());
        }

        [Fact]
        public void LocksNeedChainsChainsNeedLocksAndSmallSpinnersComeInPairs()
        {
            ValidBoard();
            // Normal bubbles to carry the lock and chain pieces at (4, 1), (5, 1) and (7, 1).
            Set("NORMAL_BUBBLE_A", 4, 1, 5, 1, 7, 1);
            Set("CHAIN_LOCK", 4, 1);
            Assert.Equal("object error - lock must be near chain", Check());
            // The chain at (5, 1), next to the lock at (4, 1), satisfies both rules.
            Set("CHAIN_LOCK_A", 5, 1);
            Assert.Null(Check());
            // The chain at (7, 1), two cells from the lock, is connected to no lock.
            Set("CHAIN_LOCK_A", 7, 1);
            Assert.Equal("object error - chains must be connected to locks", Check());
            Set("EraseFront", 7, 1);
            // A single small spinner at (1, 1) has no partner.
            Set("SPINNER_SMALL_B", 1, 1);
            Assert.Equal("object error - small spinner must be near itself only once in pairs", Check());
            Set("SPINNER_SMALL_B", 2, 1);
            Assert.Null(Check());
            // A third spinner at (3, 1) gives (2, 1) two neighbours of its kind, so the pair rule
            // fails again.
            Set("SPINNER_SMALL_B", 3, 1);
            Assert.Equal("object error - small spinner must be near itself only once in pairs", Check());
        }

        [Fact]
        public void ConveyorBeltsCloseAndBigSpinnerEdgesRunStraightToOneCenter()
        {
            ValidBoard();
            // In Tap's points these are (4.5,-2), (5.5,-2), (6,-3), (5.5,-4) and (4.5,-4) around
            // cell (5, 3) at (5,-3), with a gap at (4, 3); adding (4, 3) closes the ring.
            Set("CONVEYOR_BELT_A", 4, 2, 5, 2, 6, 3, 5, 4, 4, 4);
            Assert.Equal("object error - conveyor belt must be in a closed shape like a circle", Check());
            Set("CONVEYOR_BELT_A", 4, 3);
            Assert.Null(Check());

            // A centre with no edge pieces around it fails first.
            Set("SPINNER_BIG_CENTER", 7, 1);
            Assert.Equal("object error - spinner center must have spinner part around it", Check());
            Set("SPINNER_BIG_EDGE", 8, 1, 7, 2, 8, 3);
            Assert.Null(Check());
            // In Tap's points the centre is (7,-1); (8, 3) at (8,-3) continues the line from it
            // through (7, 2) at (7.5,-2), while (7, 3) at (7,-3) continues no line from the
            // centre.
            Set("SPINNER_BIG_EDGE", 7, 3);
            Assert.Equal("object error - spinner edge must be in stright path to center", Check());
        }
    }
}
