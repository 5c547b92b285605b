/*
 * Plays the block game through GameTest's Play commands and checks the results on
 * GameHandler.instance, Board.instance, the scene's named UI objects and PlayerPrefs. Most tests
 * start a level with Start, move with Tap, which lets 2 s of game time pass after each tap so the
 * asserts see the board after pieces fall and refill, and poll slower events with WaitFor. Some
 * tests set up state by hand instead, writing colours, pieces, objectives or the level JSON before
 * or after the scene loads. xUnit builds a new instance for every test, so the constructor's
 * settings are made again before each one.
 */
using System.Linq;
using System.Reflection;
using ObviNorTwo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Type = ObviNorTwo.PlayObjectBaseLogic.PlayObjectType;

namespace Tests
{
    // The block game, scene GameObviNorTwo: cell X Y of the board is at world point X-4 Y-4.
    public class BlocksTests : GameTest
    {
        /// <summary>
        /// Runs before every test; GetField returns null if LivesManager has no static non-public
        /// field named dirty, and SetValue then throws NullReferenceException.
        /// </summary>
        public BlocksTests()
        {
            Common.GAME_MODE = Common.EGAME_MODE.NORMAL;
            typeof(LivesManager).GetField("dirty", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        static ObviNorTwo.GameHandler Game => ObviNorTwo.GameHandler.instance;
        /// <summary>
        /// Takes cell indices, not world points, and returns the piece the board counts as the
        /// cell's main object.
        /// </summary>
        static PlayObjectBaseLogic At(int x, int y) => Board.GetTile(x, y).GetMainObject();
        static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;
        /// <summary>
        /// Reads the TextMesh on the child named Count of the object named Objective plus i, so
        /// Objective(1) reads Objective1/Count.
        /// </summary>
        static string Objective(int i) => GameObject.Find("Objective" + i).transform.Find("Count").GetComponent<TextMesh>().text;
        static int Count(Type type) => Board.instance.GetTilesOfMainType(type).Count;

        // Starts a level as the player's LEVEL argument does and closes the panels shown over it.
        void Start(int level)
        {
            Player.Scenes.Level = level;
            Play("scene GameObviNorTwo", "click CloseObjectivesButton", "click CloseTutorialButton");
        }

        /// <summary>
        /// Cell (4, 4) becomes tap 0 0 and cell (1, 7) becomes tap -3 3; the 2 s wait means every
        /// assert after a Tap sees the board 2 s of game time later.
        /// </summary>
        void Tap(int x, int y) => Play("tap " + (x - 4) + " " + (y - 4), "wait 2");

        /// <summary>
        /// Polls in steps of 0.1 s for at most 100 steps, 10 s of game time, and returns quietly if
        /// done never holds, so a timeout shows up as the caller's next assert failing.
        /// </summary>
        void WaitFor(System.Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Play("wait 0.1");
        }

        void TapAHint()
        {
            // Taps the first tile of the first hint group; First throws InvalidOperationException
            // if the board has no hint.
            var tile = Game.GetAllHints().First()[0];
            Tap(tile.GetX(), tile.GetY());
        }

        [Fact]
        public void TappingAGroupPopsItRefillsTheBoardAndCountsAMoveButALoneCubeDoesNothing()
        {
            Start(1);
            Tap(0, 0);
            // The tap on (0, 0) counts no move, and the game logs CANT CLICK instead.
            Assert.Equal(0, Game.MovesUsed);
            Assert.Contains("CANT CLICK", Output.ToString());

            Tap(4, 4);
            Assert.Equal(1, Game.MovesUsed);
            // Level 1 starts with 20 moves, as the pause test shows, so one move leaves 19.
            Assert.Equal("19", TextOf("Text - Moves"));
            Assert.Equal("4", Objective(1));
            Assert.True(Game.ScoreMade >= 20);
            // All 81 cells hold a normal cube again: the popped group was refilled and no boost
            // was made.
            for (int x = 0; x < 9; x++)
                for (int y = 0; y < 9; y++)
                    Assert.Equal(Type.NORMAL_CUBE, At(x, y).MainType);
        }

        [Fact]
        public void BigGroupsMakeMissileBombAndColourDestroyAndATappedMissileClearsItsRow()
        {
            // Indexed by level: level 2 makes a horizontal missile, and a vertical one also
            // passes, level 3 a bomb and level 4 a colour destroy.
            var made = new[] { Type.NON, Type.NON, Type.MISSLE_HORIZONTAL, Type.BOMB, Type.COLOR_DESTROY };
            for (int level = 2; level <= 4; level++)
            {
                Start(level);
                Tap(4, 4);
                // Single both fetches the boost and asserts that the tap made exactly one.
                var boost = Board.instance.GetTilesAllBoosts().Single().GetMainObject();
                Assert.True(boost.MainType == made[level] || level == 2 && boost.MainType == Type.MISSLE_VERTICAL);
            }

            Start(2);
            Tap(4, 4);
            var missile = Board.instance.GetTilesAllBoosts().Single();
            int score = Game.ScoreMade;
            Tap(missile.GetX(), missile.GetY());
            Assert.Empty(Board.instance.GetTilesAllBoosts());
            Assert.Equal(2, Game.MovesUsed);
            // The missile tap is the second move; it clears the boost and adds at least 90 to the
            // score.
            Assert.True(Game.ScoreMade - score >= 90);
        }

        [Fact]
        public void TwoTouchingBoostsCombineAndSetOffTheBoostsTheyReach()
        {
            Start(5);
            Assert.Equal(4, Board.instance.GetTilesAllBoosts().Count);
            Tap(1, 7);
            // Bomb and missile: the three rows 6-8 and columns 0-2, which reach the two missiles at
            // (6,7) and (7,7); the vertical one breaks the box in column 6 as well.
            Assert.Empty(Board.instance.GetTilesAllBoosts());
            // Objective 1 reads 5 after the blast.
            Assert.Equal("5", Objective(1));
            // The box at (3, 0) is in row 0 and column 3, outside rows 6-8, columns 0-2 and the
            // missiles' columns 6 and 7, so it stays.
            Assert.Equal(Type.BOX, At(3, 0).MainType);
            // No FRONT_ICE is left in (6, 1), a cell in the vertical missile's column 6.
            Assert.Null(Board.GetTile(6, 1).ObjectsInTile.FirstOrDefault(o => o.MainType == Type.FRONT_ICE));
        }

        [Fact]
        public void BreakingNextToObstaclesCountsTheirObjectiveDown()
        {
            Start(5);
            // Picks a group of two or more tiles with a tile in row 2; the ice count is taken
            // before the tap so that the drop can be compared after it.
            var group = Game.GetAllHints().First(g => g.Count > 1 && g.Any(t => t.GetY() == 2));
            int ice = Board.instance.GetAllTiles().Count(t => t.ObjectsInTile.Any(o => o.MainType == Type.FRONT_ICE));
            Tap(group[0].GetX(), group[0].GetY());
            int left = Board.instance.GetAllTiles().Count(t => t.ObjectsInTile.Any(o => o.MainType == Type.FRONT_ICE));
            Assert.True(left < ice);
            // Objective 2 shows the number of tiles still holding ice, so it falls by the ice that
            // was broken.
            Assert.Equal(left.ToString(), Objective(2));
        }

        [Fact]
        public void WinningFiresTheBoostsTurnsMovesIntoMissilesSavesAndShowsGameOver()
        {
            // The tutorial's group of nine makes a colour destroy; the objective needs it too.
            Start(4);
            Tap(4, 4);
            // Image - V does not exist after the first move and appears after the second tap at
            // (4, 2) wins the level.
            Assert.Null(GameObject.Find("Image - V"));
            Tap(4, 2);
            Assert.NotNull(GameObject.Find("Image - V"));
            Assert.Equal("Bonus!", TextOf("BonusText"));
            // The tap-to-skip button may take a while to appear after the win; clicking it runs
            // the end game at timeScale 5.
            WaitFor(() => Game.TapToSkipEndGameBoostButton.activeSelf);
            Play("click TapToSkipButton");
            Assert.Equal(5f, Time.timeScale);
            // The moves left turn into missiles on the board while the end game runs.
            WaitFor(() => Count(Type.MISSLE_HORIZONTAL) + Count(Type.MISSLE_VERTICAL) > 0);
            Assert.True(Count(Type.MISSLE_HORIZONTAL) + Count(Type.MISSLE_VERTICAL) > 0);
            Play("wait 20");
            Assert.Equal("0", TextOf("Text - Moves"));
            Assert.Equal("Level complete", TextOf("TitleText"));
            // After the 20 s wait the win has stored 4 under mlc, a positive value under lsta4 and
            // the final score under lsco4, and timeScale is back at 1.
            Assert.Equal(4, PlayerPrefs.GetInt("mlc"));
            Assert.True(PlayerPrefs.GetInt("lsta4") > 0);
            Assert.Equal(Game.ScoreMade, PlayerPrefs.GetInt("lsco4"));
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void OutOfMovesMoreMovesContinueAndGivingUpLoses()
        {
            PlayerPrefs.SetInt("cur", 100);
            Start(6);
            while (Game.MovesUsed < 8) TapAHint();
            // The loop above has used 8 moves, and the no-moves panel is polled for because it may
            // not show at once.
            WaitFor(() => GameObject.Find("NoMovesPanel") != null);
            Play("click BuyMovesButton", "wait 0.5");
            Assert.Null(GameObject.Find("NoMovesPanel"));
            // Buying moves hides the panel, shows 5 moves left and lets taps through again.
            Assert.Equal("5", TextOf("Text - Moves"));
            Assert.True(Game.CanClick);

            while (Game.MovesUsed < 8) TapAHint();
            WaitFor(() => GameObject.Find("NoMovesPanel") != null);
            Play("click GiveUpButton", "wait 0.5");
            Assert.Equal("Level failed", TextOf("TitleText"));
            Assert.Equal(6, PlayerPrefs.GetInt("looslvl"));
            Assert.Equal(1, PlayerPrefs.GetInt("looscou"));
        }

        [Fact]
        public void TheTutorialAndTheIdleHintShow()
        {
            Player.Scenes.Level = 2;
            // Without Start's clicks the tutorial panel of level 2 stays open, and its page is
            // checked after 1 s of its animation.
            Play("scene GameObviNorTwo", "wait 1");
            // The page's animation: the finger taps the row and the cube turns into a missile.
            Assert.True(GameObject.Find("MISSLE_T").transform.Find("Finger").gameObject.activeSelf);
            Assert.Equal("MISSLE_HORIZONTAL", GameObject.Find("2,0").GetComponent<Image>().sprite.name);
            Play("click CloseTutorialButton");
            Tap(4, 4);
            // After the first move the tutorial finger sits on the boost that the move made.
            Assert.Equal(Board.instance.GetTilesAllBoosts()[0].GetPosition(), GameObject.Find("TutorialFinger").transform.position);

            // The first pulse comes 10 s after the move.
            Play("wait 7.5");
            // Tap already waited 2 s, so 7.5 s more is 9.5 s after the move, just before the 10 s
            // pulse; the test takes a renderer at sortingOrder 20 as the sign of the pulse.
            Assert.DoesNotContain(Object.FindObjectsOfType<PlayObjectBaseUI>(), ui => ui.Renderer.sortingOrder == 20);
            // The pulse is due half a second later, well within WaitFor's 10 s.
            WaitFor(() => Object.FindObjectsOfType<PlayObjectBaseUI>().Any(ui => ui.Renderer.sortingOrder == 20));
            Assert.Contains(Object.FindObjectsOfType<PlayObjectBaseUI>(), ui => ui.Renderer.sortingOrder == 20);
        }

        [Fact]
        public void StartBoostsLandOnTheBoardAndAnInGameBoosterHitsTheTappedCell()
        {
            // The map with this game selected (its scene played last): the next level's StartGamePanel, the three start boosts owned and picked.
            for (int i = 1; i <= 3; i++) PlayerPrefs.SetInt(Keys.StartGameBoost + i, 1);
            // With 5 under mlc, the map's NextLevelButton opens level 6, which the FileLevel
            // assert below checks.
            PlayerPrefs.SetInt("mlc", 5);
            // The 0.5 s wait lets the StartGamePanel open before its boost and play buttons are
            // clicked.
            Play("scene GameObviNorTwo", "scene Map", "click NextLevelButton", "wait 0.5", "click StartBoost1", "click StartBoost2", "click StartBoost3", "click PlayButton");
            Play("wait 0.1", "click CloseObjectivesButton");
            Assert.Equal(("GameObviNorTwo", 6), (UnityEngine.Engine.CurrentScene, GameHandler.FileLevel));
            // Starting the level spends the owned start boosts, so the count of boost 3 drops from
            // 1 to 0.
            Assert.Equal(0, PlayerPrefs.GetInt(Keys.StartGameBoost + 3));
            // Each of the three start boosts puts one piece on the board: a missile of either
            // direction, a bomb and a colour destroy.
            Assert.Equal(1, Count(Type.MISSLE_HORIZONTAL) + Count(Type.MISSLE_VERTICAL));
            Assert.Equal(1, Count(Type.BOMB));
            Assert.Equal(1, Count(Type.COLOR_DESTROY));

            // The unit stored under boost2 is spent by the hammer hit below, and the last assert
            // sees it drop to 0.
            PlayerPrefs.SetInt("boost2", 1);
            Play("click HammerButton");
            Tap(4, 4);
            // The hammer hit on (4, 4) removes the JAIL there without counting a move.
            Assert.DoesNotContain(Board.GetTile(4, 4).ObjectsInTile, o => o.MainType == Type.JAIL);
            Assert.Equal(0, Game.MovesUsed);
            Assert.Equal(0, PlayerPrefs.GetInt("boost2"));
        }

        [Fact]
        public void PauseRestartsTheLevelOrExitsToTheMap()
        {
            Start(1);
            Tap(4, 4);
            // Each menu click is followed by a 0.5 s wait, so the next panel's button exists when
            // it is clicked; after the restart the level is back to 20 moves with none used.
            Play("click PauseButton", "wait 0.5", "click RestartButton", "wait 0.5", "click ActButton", "wait 0.5");
            Assert.Equal(0, Game.MovesUsed);
            Assert.Equal("20", TextOf("Text - Moves"));

            // The restarted level shows its objectives panel again, so it is closed before the
            // pause.
            Play("click CloseObjectivesButton", "click PauseButton", "wait 0.5", "click ExitButton", "wait 0.5", "click ActButton", "wait 0.5");
            Assert.Equal("Map", Engine.CurrentScene);
        }

        [Fact]
        public void AJailedCubeCannotBeTappedButItsGroupBreaksTheJailAndFreesIt()
        {
            Start(6);
            // In level 6 cell (4, 4) holds a jailed cube; its object is kept so it can be followed
            // after the fall.
            var jailed = At(4, 4);
            Tap(4, 4);
            Assert.Equal(0, Game.MovesUsed);

            // Its group: (4,3) and (5,3) of its colour; the jail does not let it spread further.
            Assert.Equal(3, Game.GetConnectedTiles(Board.GetTile(4, 3)).Count);
            Tap(4, 3);
            Assert.Equal("2", Objective(2));
            // Popping the group breaks the jail, and the same cube object falls one row to (4, 3)
            // without its jail.
            Assert.Same(jailed, At(4, 3));
            Assert.DoesNotContain(Board.GetTile(4, 3).ObjectsInTile, o => o.MainType == Type.JAIL);
        }

        [Fact]
        public void ABoardWithoutAMoveIsShuffledIntoOne()
        {
            Start(1);
            // Colours the cubes as a checkerboard of A and B, so no two neighbours match and the
            // board has no move.
            foreach (var tile in Board.instance.GetTilesAllColors(true))
                tile.GetMainObject().SubType = (tile.GetX() + tile.GetY()) % 2 == 0 ? PlayObjectBaseLogic.PlayObjectColor.A : PlayObjectBaseLogic.PlayObjectColor.B;
            Assert.Empty(Game.GetAllHints());
            // OnMoveFinish is called directly to run the end-of-move check, which finds no hint
            // and shuffles the board.
            Game.OnMoveFinish();
            Play("wait 0.5");
            Assert.NotEmpty(Game.GetAllHints());
            // 41 of the 81 cells have an even x + y and were set to A; the count is unchanged
            // after the shuffle, so the shuffle moves pieces without recolouring them.
            Assert.Equal(41, Board.instance.GetTilesAllColors(true).Count(t => t.GetMainObject().SubType == PlayObjectBaseLogic.PlayObjectColor.A));
            Assert.True(Game.CanClick);
        }

        [Fact]
        public void APieceTheGameDoesNotMakeIsLeftOutOfTheBoard()
        {
            // The level JSON is edited after SetLevel and before the scene loads, so the board is
            // built from the changed entry.
            ObviNorTwoOverRideEvents.SetLevel(1, 1, null);
            // S of the first board entry becomes 7, a value the game makes no piece for.
            ObviNorTwo.GameHandler.LevelJson["board"]["0"]["S"] = "7";
            Play("scene GameObviNorTwo");
            Assert.Equal(new[] { Type.NORMAL_CUBE }, Board.GetTile(0, 0).ObjectsInTile.Select(o => o.MainType));
            Assert.All(Board.instance.BoardTiles.SelectMany(c => c), t => Assert.NotNull(t.GetMainObject()));
        }

        [Fact]
        public void AToyThatFallsToTheBottomRowIsCollected()
        {
            Start(1);
            var tile = Board.GetTile(4, 1);
            // The cube at (4, 1) is removed without its effect and a TOY is made in its place; an
            // objective for one toy is added by hand.
            tile.GetMainObject().DestroySelfDisableEffect(true, true);
            Board.instance.CommonCreateNewPlayObject(tile, Type.TOY, PlayObjectBaseLogic.PlayObjectColor.NON, false, true);
            var toys = new ObjectiveCalculater { MainType = Type.TOY, Count = 1 };
            LevelObjectives.instance.AnalizedObjectives.Add(toys);

            PlayerPrefs.SetInt("boost2", 1);
            Play("click HammerButton");
            // The hammer clears (4, 0) under the toy, so the toy falls into the bottom row and is
            // collected.
            Tap(4, 0);
            Assert.Equal(0, Count(Type.TOY));
            Assert.Equal(1, toys.Collected);
        }
    }
}
