using System.Collections.Generic;
using System.Linq;
using MatchThreeTwo;
using UnityEngine;
using Xunit;
using Type = MatchThreeTwo.PlayObjectBaseLogic.PlayObjectType;
using Color = MatchThreeTwo.PlayObjectBaseLogic.PlayObjectColor;

namespace Tests
{
    // Scene "Match": tile (x, y) lies at world (x - 4, y - 4). Level 1's row 0 holds A A D D B B D B C
    // and A at (2, 1); its setups are a four at row 0, an L at (0, 4..6)-(2, 6) and a five at row 6.
    public class MatchTests : GameTest
    {
        static PlayObjectBaseLogic Piece(int x, int y) => Board.GetTile(x, y).GetMainObject();
        static string Drag(int x1, int y1, int x2, int y2) => $"drag {x1 - 4} {y1 - 4} {x2 - 4} {y2 - 4}";
        static string Text(string name) => GameObject.Find(name).GetComponent<TextMesh>().text;
        static GameHandler Game => GameHandler.instance;

        // The objectives panel takes the input for its first two seconds.
        void Start(int level) { Player.Scenes.Level = level; Play("scene Match", "wait 2.5"); }
        // Cascades after the first fall have random refills, so their length varies.
        void WaitFor(System.Func<bool> done) { for (int i = 0; i < 60 && !done(); i++) Play("wait 0.5"); }

        [Fact]
        public void SwapIntoALineClearsCascadesRefillsAndCountsAMove()
        {
            Start(1);
            var d = Piece(3, 0);
            Play(Drag(3, 0, 4, 0), "wait 1");
            Assert.Same(d, Piece(3, 0));
            Assert.Equal(0, Game.MovesUsed);
            Play(Drag(2, 1, 2, 0), "wait 0.5");
            Assert.Equal(1, Game.MovesUsed);
            Assert.Equal("19", GameObject.Find("Text - Moves").GetComponent<UnityEngine.UI.Text>().text);
            WaitFor(() => Game.CanClick);
            // The columns that fall line up again, so the score passes the first three cubes'.
            Assert.True(Game.ScoreMade > 60);
            Assert.True(LevelObjectives.instance.AnalizedObjectives[0].collected >= 3);
            Assert.All(Board.instance.BoardTiles.SelectMany(c => c), t => Assert.NotNull(t.GetMainObject()));
        }

        [Fact]
        public void FourLAndFiveMakeTheirSpecials()
        {
            foreach (var (drag, x, y, type) in new[] { (Drag(6, 1, 6, 0), 6, 0, Type.MISSLE_VERTICAL),
                (Drag(0, 7, 0, 6), 0, 6, Type.BOMB), (Drag(6, 7, 6, 6), 6, 6, Type.COLOR_SWITCH) })
            {
                Start(1);
                Play(drag, "wait 0.6");
                Assert.Equal(type, Piece(x, y).MainType);
                Assert.Equal(1, Game.MovesUsed);
            }
        }

        [Fact]
        public void SwappedSpecialsGoOffAndTwoCombine()
        {
            // Level 2: a bomb at (4, 4) beside a missile at (5, 4), boxes at (3, 4) and (6, 4), a
            // colour switch (A) at (8, 0) beside a D cube; a D wall over (6..8, 7..8).
            Start(2);
            Play("click TutorialClose", Drag(4, 4, 5, 4), "wait 1.5");
            // Missile and bomb clear three rows and three columns: both boxes in row 4 went.
            Assert.True(int.Parse(Text("Count1")) <= 2);
            Start(2);
            int ds = Board.instance.GetTilesOfColor(Color.D).Count;
            var colourSwitch = Piece(8, 0);
            Play("click TutorialClose", Drag(8, 0, 7, 0), "wait 2.5");
            Assert.Equal(Color.D, colourSwitch.HitSubType);
            Assert.True(Game.ScoreMade >= 20 * ds);
            Assert.Null(colourSwitch.CurrentTile);
        }

        [Fact]
        public void MatchesBreakBoxesAndFillTheWall()
        {
            Start(2);
            Assert.Same(TutorialInGamePanel.instance, PanelController.instance.CurrentlyIn);
            Play("click TutorialClose", Drag(2, 1, 2, 0), "wait 0.6");
            Assert.Equal("2", Text("Count1"));
            Assert.Equal("6", Text("WallCount"));
            // The D cubes the colour switch clears fill the wall, which blows up.
            Start(2);
            Play("click TutorialClose", Drag(8, 0, 7, 0), "wait 4");
            Assert.True(LevelObjectives.instance.AnalizedObjectives[1].IsCompleted());
            Assert.Null(GameObject.Find("WALL_D"));
        }

        [Fact]
        public void WinFiresTheSpecialsTurnsMovesIntoMissilesAndSaves()
        {
            Start(3);
            var bomb = Piece(4, 4);
            Play(Drag(2, 1, 2, 0));
            // The skip button shows once the win message has gone; it runs the rest five times faster.
            WaitFor(() => Game.TapToSkipEndGameBoostButton.activeSelf);
            Play("click TapToSkip");
            Assert.Equal(5, Time.timeScale);
            WaitFor(() => BubbleShooter.GameOverPanel.instnace.gameObject.activeSelf);
            Assert.Null(bomb.CurrentTile);
            Assert.Equal("Level complete", GameObject.Find("GameOverTitle").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(Game.MaxMoves, Game.MovesUsed);
            Assert.Equal(3, PlayerPrefs.GetInt("mlc"));
            Assert.Equal(Game.GetStarsCount(), PlayerPrefs.GetInt("lsta3"));
            Assert.Equal(Game.ScoreMade, PlayerPrefs.GetInt("lsco3"));
        }

        [Fact]
        public void OutOfMovesOffersMovesOrLoses()
        {
            PlayerPrefs.SetInt("cur", 20);
            Start(4);
            Play(Drag(2, 1, 2, 0));
            WaitFor(() => BubbleShooter.NoMovesPanel.instnace.gameObject.activeSelf);
            Play("click BuyMovesButton", "wait 0.5");
            Assert.Equal(-4, Game.MovesUsed);
            Assert.True(Game.CanClick);
            Start(4);
            Play(Drag(2, 1, 2, 0));
            WaitFor(() => BubbleShooter.NoMovesPanel.instnace.gameObject.activeSelf);
            Play("click GiveUpButton");
            Assert.Equal("Level failed", GameObject.Find("GameOverTitle").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(4, PlayerPrefs.GetInt("looslvl"));
        }

        [Fact]
        public void IdleHintReshuffleAndFirstTimeTutorial()
        {
            Start(1);
            Play("wait 2.8");
            Assert.Contains(Board.instance.BoardTiles.SelectMany(c => c),
                t => Vector3.Distance(t.GetMainObject().GetUI().transform.localPosition, t.GetLocalPositionForPlayObject()) > 0.1f);
            // Level 6 has no swap that makes a line: it is shuffled before play.
            Start(6);
            Assert.NotEmpty(Game.GetAllHints());
            PlayerPrefs.SetInt("tutsenBOX", 1);
            Start(2);
            Assert.Null(PanelController.instance.CurrentlyIn);
        }

        [Fact]
        public void StartBoostsAppearAndAnInGameBoostStrikesTheChosenTile()
        {
            // The map with this game selected (its scene played last): the next level's StartGamePanel, the three start boosts owned and picked.
            for (int i = 1; i <= 3; i++) PlayerPrefs.SetInt(Keys.StartGameBoost + i, 1);
            Play("scene Match", "scene Map", "click NextLevelButton", "wait 0.5", "click StartBoost1", "click StartBoost2", "click StartBoost3", "click PlayButton");
            Play("wait 2.5");
            Assert.Equal(("Match", 1), (UnityEngine.Engine.CurrentScene, GameHandler.FileLevel));
            Assert.Equal(0, PlayerPrefs.GetInt(Keys.StartGameBoost + 3));
            var types = Board.instance.BoardTiles.SelectMany(c => c).Select(t => t.GetMainObject().MainType).ToList();
            Assert.Contains(types, t => t == Type.MISSLE_HORIZONTAL || t == Type.MISSLE_VERTICAL);
            Assert.Contains(Type.BOMB, types);
            Assert.Contains(Type.COLOR_SWITCH, types);
            Assert.True(Game.gameOverData.startedWithBooster);
            PlayerPrefs.SetInt("boost2", 1);
            var piece = Piece(0, 4);
            Play("click HammerButton", "tap -4 0", "wait 0.5");
            Assert.NotSame(piece, Piece(0, 4));
            Assert.Equal(0, PlayerPrefs.GetInt("boost2"));
            Assert.Equal(0, Game.MovesUsed);
        }

        [Fact]
        public void APieceTheGameDoesNotMakeIsLeftOutOfTheBoard()
        {
            MatchThreeTwoOverRideEvents.SetLevel(1, 1, null);
            GameHandler.LevelJson["board"]["0"]["S"] = "7";
            Play("scene Match", "wait 2.5");
            Assert.Equal(new[] { Type.NORMAL_CUBE }, Board.GetTile(0, 0).ObjectsInTile.Select(o => o.MainType));
            Assert.All(Board.instance.BoardTiles.SelectMany(c => c), t => Assert.NotNull(t.GetMainObject()));
        }

        [Fact]
        public void PauseRestartsTheLevelOrExitsToTheMap()
        {
            Start(1);
            var first = Game;
            Play(Drag(2, 1, 2, 0), "wait 6", "click PauseButton", "wait 0.5", "click RestartButton", "wait 0.5", "click LoseHeartButton", "wait 2.5");
            Assert.NotSame(first, Game);
            Assert.Equal(0, Game.MovesUsed);
            Play("click PauseButton", "wait 0.5", "click ExitButton", "wait 0.5", "click LoseHeartButton");
            Assert.Equal("Map", Engine.CurrentScene);
        }

        [Fact]
        public void ShapesAreFoundByTheirLinesOnly()
        {
            Start(1);
            // A T of C: three across row 8 from x 0 and two more down from (1, 8).
            void Paint(Color c, params (int x, int y)[] cells) { foreach (var (x, y) in cells) Piece(x, y).SubType = c; }
            Paint(Color.C, (0, 8), (1, 8), (2, 8), (1, 7), (1, 6));
            List<MatchResult> Shapes(int x, int y)
            {
                var group = new List<Tile>();
                MatchLogic.FindNearTilesByColor(Board.GetTile(x, y), Board.GetTile(x, y), group, ++MatchLogic.RecursiveSearchCounter, true);
                return MatchLogic.GetShapesMatchResults(group, group, true);
            }
            var t = Assert.Single(Shapes(1, 8));
            Assert.Equal((Board.GetTile(1, 8), MatchResult.EType.Horizontal_Three_Vertical_Three, Type.BOMB), (t.starter, t.matchType, t.changeMain));
            Assert.Equal(4, t.members.Count);
            // Rows 1..4 of columns 3..8 in C and D alone; then B three across with one B above its end.
            for (int x = 3; x < 9; x++)
                for (int y = 1; y < 5; y++)
                    Piece(x, y).SubType = (x + y) % 2 == 0 ? Color.C : Color.D;
            Paint(Color.B, (3, 2), (4, 2), (5, 2), (5, 3));
            var three = Assert.Single(Shapes(3, 2));
            Assert.Equal((MatchResult.EActionType.DestroyAll, 2), (three.actionType, three.members.Count));
            Paint(Color.B, (6, 2));
            Assert.Equal(Type.MISSLE_VERTICAL, Assert.Single(Shapes(3, 2)).changeMain);
            // A diagonal is no line.
            Paint(Color.A, (6, 1), (7, 2), (8, 3));
            Assert.Empty(Shapes(7, 2));
        }

        [Fact]
        public void SwapBoostsGoOffAloneOnlyOnAPlayersMove()
        {
            Start(2);
            var cs = Board.GetTile(8, 0);
            Assert.Single(MatchLogic.GetShapesMatchResults(new List<Tile>() { cs }, new List<Tile>() { cs }, false));
            Assert.Empty(MatchLogic.GetShapesMatchResults(new List<Tile>() { cs }, new List<Tile>() { cs }, true));
            // A missile swapped where it makes no line is swapped back at no move.
            var missile = Piece(5, 4);
            Play("click TutorialClose", Drag(5, 4, 5, 5), "wait 1");
            Assert.Same(missile, Piece(5, 4));
            Assert.Equal(0, Game.MovesUsed);
        }

        [Fact]
        public void AColourSwitchWithAMissileSetsOffAMissileOnEveryCubeOfItsColour()
        {
            // Level 2's D cube beside the colour switch at (8, 0) made a D missile.
            Start(2);
            Piece(7, 0).DestroySelfDisableEffect(true, true);
            Board.instance.CommonCreateNewPlayObject(Board.GetTile(7, 0), Type.MISSLE_VERTICAL, Color.D, false, true);
            int ds = Board.instance.GetTilesOfColor(Color.D).Count;
            var made = new List<PlayObjectBaseLogic>();
            LevelObjectives.instance.OnPlayobjectCreatedEvent += made.Add;
            Play("click TutorialClose", Drag(8, 0, 7, 0), "wait 2.5");
            // Each D piece became a missile, and each one went off on the switch's hit.
            var missiles = made.Take(ds).ToList();
            Assert.All(missiles, m => Assert.True(m.GetIsBoost()));
            Assert.All(missiles, m => Assert.Equal(0, m.objectLives));
        }
    }
}
