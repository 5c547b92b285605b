/*
 * Drives the bubble shooter end to end through typed player commands, then checks the scene, the
 * game handler's score, moves and objectives, and the saved PlayerPrefs. Each test loads a level
 * number into the player's scenes, opens GameBbl and shoots by dragging to a point. Small finders
 * then count sprites by name or read UI text. Several tests chain whole journeys, from the map
 * through a level to the game-over, shop or lose-heart panels. Their later assertions depend on
 * the state left by the commands before them.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using BubbleShooter;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The bubble shooter in scene GameBbl, on the shipped levels, all colour A so every ball dealt
    /// is A: 1 wins in one shot; 2 (3 moves) has a 14-ball block on the left, a pair at x 0.28 with
    /// two earths hanging from it, and rescues on the right; 3 a bat, a bomb, a bouncer and a
    /// balloon, 4 a spike, a cloud and an ice bubble, under a ceiling of earth.
    /// </summary>
    public class BubbleTests : GameTest
    {
        /// <summary>
        /// Points the asset folder at the Assets directory beside the tests folder and gives lives
        /// first. With them, a started level is expected to leave 4 lives, and four TakeLive calls
        /// to leave none.
        /// </summary>
        public BubbleTests()
        {
            Application.dataPath = Path.Combine(Path.GetDirectoryName(Source()), "..", "Assets");
            LivesManager.AddLives();
        }

        /// <summary>
        /// Yields the compile-time path of this source file, so the asset path does not depend on
        /// the working directory.
        /// </summary>
        static string Source([CallerFilePath] string path = "") => path;

        /// <summary>
        /// Sets the level before GameBbl loads, then lets 4 seconds of game time pass for the board
        /// to be built.
        /// </summary>
        void Level(int n)
        {
            Player.Scenes.Level = n;
            Play("scene GameBbl", "wait 4");
        }

        /// <summary>
        /// Formats with the invariant culture so a comma-decimal locale cannot turn -1.69 into
        /// -1,69 inside the command. The 3 seconds let the ball fly, pop and drop before the test
        /// looks.
        /// </summary>
        void Shoot(float x, float y) => Play(string.Format(CultureInfo.InvariantCulture, "drag 0 0 {0} {1}", x, y), "wait 3");

        // Holds the pointer at a world point, as a finger kept on the screen.
        static void Hold(float x, float y)
        {
            // Turns the world point into screen coordinates and queues it as a held press. The two
            // steps let the press be handled before the caller inspects the aim dots.
            Input.Queue(Camera.main.WorldToScreenPoint(new Vector3(x, y)), true);
            Engine.Step();
            Engine.Step();
        }

        /// <summary>
        /// Also counts renderers showing the player's own balls. Renderers with no sprite are
        /// skipped so reading the name cannot throw.
        /// </summary>
        static int Count(string sprite) =>
            Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.sprite != null && s.sprite.name == sprite);

        static bool Shown(string name) => GameObject.Find(name) != null;

        /// <summary>
        /// Throws if no object has that name, since GameObject.Find then returns null.
        /// </summary>
        static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

        static string Moves => GameHandler.instance.MovesText.text;

        /// <summary>
        /// Reads only the first objective's text.
        /// </summary>
        static string Objectives => LevelObjectives.instance.ObjectivesTextsUI[0].text;

        [Fact]
        public void AimShowsThePathBouncingOffTheSideWallAndNoneBelowTheShooter()
        {
            Level(2);
            // Aiming low and to the right sends the path into the right wall. The bounce shows as
            // the dot with the largest x, between 2.4 and 2.82.
            Hold(2.8f, -1f);
            var dots = Object.FindObjectsOfType<BallPathScript>().Select(d => d.transform.position).ToList();
            Assert.True(dots.Count > 5);
            float wall = dots.Max(d => d.x);
            Assert.InRange(wall, 2.4f, 2.82f);
            // A dot more than 0.5 left of the wall and higher than the wall dot shows the path
            // coming back after the bounce.
            Assert.Contains(dots, d => d.x < wall - 0.5f && d.y > dots.First(e => e.x == wall).y);
            // Moving the held point below the shooter clears every dot.
            Hold(1f, -4f);
            Assert.Empty(Object.FindObjectsOfType<BallPathScript>());
        }

        [Fact]
        public void ShotBallPopsItsColourGroupAndScoreBarAndStarsRise()
        {
            Level(2);
            Assert.Equal(22, Count("Ball_A"));
            // Aiming up-left joins the 14-ball block, so the shot ball makes the 15 that pop and
            // the counted A sprites drop from 22 to 8.
            Shoot(-1.69f, 2f);
            // 15 balls of 10 against the target 5000 * 3 / 50 = 300: stars at 90, 210 and 360.
            Assert.Equal(150, GameHandler.instance.ScoreMade);
            Assert.Equal(1, GameHandler.instance.GetStarsCount());
            Assert.Equal(150 / 450f, GameHandler.instance.TopBar.ScoreBar.fillAmount, 3);
            Assert.Equal(22 - 14, Count("Ball_A"));
            // One of the level's three moves is spent.
            Assert.Equal("2", Moves);
        }

        [Fact]
        public void BallsNoLongerHeldFromTheTopFallAndScore()
        {
            Level(2);
            // Aiming at the pair's x joins the shot ball to it.
            Shoot(0.28f, 3.4f);
            // The pair and the shot ball pop (30, and 40 for the rescue); the two earths below fall (80).
            Assert.Equal(9, Count("EARTH"));
            // 30 + 40 + 80 add up to the 150 asserted here.
            Assert.Equal(150, GameHandler.instance.ScoreMade);
            Assert.Equal("2", Objectives);
        }

        [Fact]
        public void SwitchSwapsTheShootingAndWaitingBalls()
        {
            Level(2);
            var player = PlayerHandler.instance;
            // Both balls are captured before the click so the swap can be checked by identity.
            var (shooting, waiting) = (player.ShootingBall, player.WaitingBall);
            Assert.True(Shown("SwitchBallFinger"));
            Play("click SwitchBall", "wait 0.5");
            Assert.Same(waiting, player.ShootingBall);
            Assert.Same(shooting, player.WaitingBall);
            // The old shooting ball's UI now sits at the waiting slot, and the first switch hides
            // the finger and sets the first-switch key.
            Assert.Equal(player.WaitingBallPos.position, shooting.GetUI().transform.position);
            Assert.False(Shown("SwitchBallFinger"));
            Assert.Equal(1, PlayerPrefs.GetInt("SwitchBallFirstTime"));
        }

        [Fact]
        public void MatchesChargeTheFireballWhichReplacesTheBallAndBurnsItsPath()
        {
            Level(2);
            Assert.False(Shown("FireballGlow"));
            Shoot(-1.69f, 2f);
            // The glow is off on a fresh level and lights once the 15-ball pop has charged the
            // fireball.
            Assert.True(Shown("FireballGlow"));
            // Clicking it turns the shooting ball into a fireball and stores key prsbost as 1.
            Play("click Fireball", "wait 0.5");
            Assert.Equal(BallBaseLogic.BallObjectType.FIREBALL, PlayerHandler.instance.ShootingBall.MainType);
            Assert.Equal(1, PlayerPrefs.GetInt("prsbost"));
            // Aimed at the right group, the fireball burns through it.
            Shoot(1.97f, 3.4f);
            // The right group burnt with its two rescues; the pair at x 0.28 and the player's two balls stay.
            Assert.Equal(1, Count("RESCUE"));
            Assert.Equal(4, Count("Ball_A"));
        }

        [Fact]
        public void AnUnchargedBoosterIsSoldForCoins()
        {
            Level(2);
            // With no bomb charged, clicking it offers one for a price of 9.
            Play("click Bomb", "wait 0.5");
            Assert.Equal("9", Text("BuyBoostPrice"));
            // The fresh prefs folder holds no coins under key cur, so buying opens the shop, and
            // closing the shop returns to the buy panel.
            Play("click BuyBoost", "wait 0.5");
            Assert.True(Shown("IAPPanel"));
            Play("click CloseShopButton", "wait 0.5");
            Assert.True(Shown("BuyBoostPanel"));
            PlayerPrefs.SetInt("cur", 20);
            // With 20 coins the purchase takes the price, 20 - 9 = 11, and the panel closes.
            Play("click BuyBoost", "wait 0.5");
            Assert.False(Shown("BuyBoostPanel"));
            Assert.Equal(11, PlayerPrefs.GetInt("cur"));
            // The bought bomb is readied and switched in, so it becomes the shooting ball. Hitting
            // the right group leaves the objectives text at 1.
            Play("click Bomb", "wait 0.5", "click SwitchBall", "wait 0.5");
            Assert.Equal(BallBaseLogic.BallObjectType.BOMB, PlayerHandler.instance.ShootingBall.MainType);
            Shoot(1.97f, 3.4f);
            Assert.Equal("1", Objectives);
        }

        [Fact]
        public void BatBombBouncerAndBalloonBehaveAsTheirClassesSay()
        {
            Level(3);
            // Each shot aims at one special bubble, left to right, and counts carry over from shot
            // to shot.
            Shoot(-2.53f, 3.4f);
            Assert.Equal(0, Count("Bat"));
            Assert.Equal(9, Count("EARTH"));
            // The bomb goes off and takes four more earths with it, 9 down to 5.
            Shoot(-1.41f, 3.4f);
            Assert.Equal(0, Count("BOMB"));
            Assert.Equal(5, Count("EARTH"));
            // The bouncer plays its hit animation and stays on the board.
            Shoot(0.28f, 3.4f);
            Assert.Equal("hit", GameObject.Find("Bouncer").GetComponentInParent<Animation>().playing);
            Assert.Equal(1, Count("Bouncer"));
            Assert.Equal(3, Count("Ball_A"));
            Shoot(1.69f, 3f);
            Assert.Equal(0, Count("Balloon_A"));
        }

        [Fact]
        public void MeetingTheObjectivesWinsAndSavesProgress()
        {
            Level(1);
            // One straight shot wins level 1, after which the moves read 0.
            Shoot(0f, 2f);
            Assert.True(GameHandler.instance.IsGameOver);
            Assert.Equal("0", Moves);
            Assert.Equal("Level complete", Text("GameOverTitle"));
            Assert.Equal(GameHandler.instance.ScoreMade.ToString(), Text("GameOverScore"));
            // The win stores key mlc as 1, three stars under lsta1 and the score under lsco1.
            Assert.Equal(1, PlayerPrefs.GetInt("mlc"));
            Assert.Equal(3, PlayerPrefs.GetInt("lsta1"));
            Assert.Equal(GameHandler.instance.ScoreMade, PlayerPrefs.GetInt("lsco1"));
            // Continue leaves for the map.
            Play("click Continue", "wait 0.1");
            Assert.Equal("Map", Engine.CurrentScene);
        }

        [Fact]
        public void EverySecondGameOverShowsAnAd()
        {
            Level(1);
            Shoot(0f, 2f);
            Assert.DoesNotContain("shown", Output.ToString());
            // The second game over in the same test is the one that logs a house ad.
            Level(1);
            Shoot(0f, 2f);
            Assert.Contains("House ad shown", Output.ToString());
        }

        /// <summary>
        /// Spends all three moves on level 2 without meeting its objectives, which raises the
        /// no-moves panel. A test calls it twice to try both ways out.
        /// </summary>
        void RunOutOfMoves()
        {
            Level(2);
            Shoot(-1.69f, 2f);
            Shoot(-1.69f, 3f);
            Shoot(-1.69f, 3f);
            Assert.Equal("0", Moves);
            Assert.True(Shown("NoMovesPanel"));
        }

        [Fact]
        public void OutOfMovesTheLevelIsLostOrMovesAreBought()
        {
            RunOutOfMoves();
            // Giving up ends the level as failed.
            Play("click GiveUp", "wait 0.5");
            Assert.Equal("Level failed", Text("GameOverTitle"));

            // Too few coins open the shop, and closing it brings the panel back.
            RunOutOfMoves();
            Play("click BuyMoves", "wait 0.5");
            Assert.True(Shown("IAPPanel"));
            Play("click CloseShopButton", "wait 0.5");
            Assert.True(Shown("NoMovesPanel"));
            // With 10 coins the purchase costs 9, leaving 1, and the moves read 5 afterwards.
            PlayerPrefs.SetInt("cur", 10);
            Play("click BuyMoves", "wait 0.5");
            Assert.Equal(1, PlayerPrefs.GetInt("cur"));
            Assert.Equal("5", Moves);
            Assert.False(Shown("NoMovesPanel"));
        }

        [Fact]
        public void PauseMenuTogglesTheHintAndRestartsOrExitsThroughLoseHeart()
        {
            Level(2);
            // Lives read 4 once the level has started.
            Assert.Equal(4, LivesManager.GetLivesLeft());
            // The hint button stores key hntdis as 1 and its label turns to enable hint.
            Play("click Menu", "wait 0.5", "click Hint");
            Assert.Equal(1, PlayerPrefs.GetInt("hntdis"));
            Assert.Equal("enable hint", Text("HintText"));
            // Restart asks through the lose-heart panel, and confirming reloads GameBbl and takes
            // a life, 4 to 3.
            Play("click Restart", "wait 0.5");
            Assert.Equal("Retry", Text("LoseHeartText"));
            Play("click LoseHeart", "wait 4");
            Assert.Equal("GameBbl", Engine.CurrentScene);
            Assert.Equal(3, LivesManager.GetLivesLeft());
            // Exit uses the same panel with another label and leads to the map.
            Play("click Menu", "wait 0.5", "click Exit", "wait 0.5");
            Assert.Equal("Exit", Text("LoseHeartText"));
            Play("click LoseHeart", "wait 0.1");
            Assert.Equal("Map", Engine.CurrentScene);
        }

        [Fact]
        public void WithNoLivesLeftRestartLeadsToFillHearts()
        {
            Level(2);
            // All four remaining lives are taken, so confirming a restart cannot spend one and
            // shows the fill-hearts panel, still in GameBbl.
            for (int i = 0; i < 4; i++)
                LivesManager.TakeLive();
            Play("click Menu", "wait 0.5", "click Restart", "wait 0.5", "click LoseHeart", "wait 0.5");
            Assert.True(Shown("FillHeartsPanel"));
            Assert.Equal("GameBbl", Engine.CurrentScene);
        }

        [Fact]
        public void PastTheLastLevelFileTheMapPlaysTheFilesAgain()
        {
            // With key mlc at 15 the map's next level is 16, which is played from level file 1,
            // and winning it stores 16.
            PlayerPrefs.SetInt("mlc", 15);
            Play("scene Map", "click NextLevelButton", "wait 0.5", "click PlayButton", "wait 4");
            Assert.Equal((16, 1), (GameHandler.LevelNumber, GameHandler.FileLevel));
            Shoot(0f, 2f);
            Assert.Equal(16, PlayerPrefs.GetInt("mlc"));
        }

        [Fact]
        public void TheFirstWinOfEveryThirdLevelGivesCoinsOnce()
        {
            // Level 9 plays as level 1: one shot wins.
            PlayerPrefs.SetInt("mlc", 8);
            Play("scene Map", "click NextLevelButton", "wait 0.5", "click PlayButton", "wait 4");
            Shoot(0f, 2f);
            // The first win gives RewardCoins, and the fresh prefs start with no coins, so the
            // total equals the reward.
            Assert.Equal("+" + GameOverPanel.RewardCoins, Text("RewardText"));
            Assert.Equal(GameOverPanel.RewardCoins, PlayerPrefs.GetInt("cur"));
            // A second win from GameBbl shows no reward and leaves the coins unchanged.
            Play("scene GameBbl", "wait 4");
            Shoot(0f, 2f);
            Assert.False(Shown("Reward"));
            Assert.Equal(GameOverPanel.RewardCoins, PlayerPrefs.GetInt("cur"));
        }

        [Fact]
        public void WithoutALevelGameBblPlaysTheFirst()
        {
            // A file level of 0, with no level set, falls back to level 1.
            GameHandler.FileLevel = 0;
            Play("scene GameBbl", "wait 4");
            Assert.Equal((1, 1), (GameHandler.LevelNumber, GameHandler.FileLevel));
            Assert.True(Count("Ball_A") > 0);
        }

        [Fact]
        public void SpikeBurstsTheShotIceBreaksBesideAPopAndTheShotFliesThroughACloud()
        {
            Level(4);
            Assert.Equal(6, Count("Ball_A"));
            // The spike bursts the shot ball, so the count of 6 stays and the spike remains.
            Shoot(-0.84f, 3.4f);
            Assert.Equal(6, Count("Ball_A"));
            Assert.Equal(1, Count("SPIKE"));
            // A pop beside the ice bubble breaks it.
            Shoot(1.97f, 3.4f);
            Assert.Equal(0, Count("ICE_BUBBLE"));
            // The shot passes through the cloud, which goes, leaving 5 A balls.
            Shoot(0.28f, 3.4f);
            Assert.Equal(0, Count("CLOUD"));
            Assert.Equal(5, Count("Ball_A"));
        }

        [Fact]
        public void TheMapStartsTheNextLevelWithItsStartBoostsTakingALife()
        {
            // Key mlc at 1 makes level 2 the next one, and 30 coins allow the first start boost to
            // be bought.
            PlayerPrefs.SetInt("mlc", 1);
            PlayerPrefs.SetInt("cur", 30);
            Play("scene Map", "click NextLevelButton", "wait 0.5");
            Assert.Equal("Level 2", Text("LevelText"));
            Play("click StartBoost1", "wait 0.5", "click BuyBoostButton", "wait 0.5", "click PlayButton", "wait 2");
            Assert.Equal("GameBbl", Engine.CurrentScene);
            Assert.Equal(2, GameHandler.FileLevel);
            // The first start boost readied the rockets, once.
            Assert.False(Shown("RocketsPlus"));
            Assert.True(Shown("BombPlus"));
            Assert.Equal(0, GameHandler.BoostData.A);
            Assert.Equal(2, PlayerPrefs.GetInt("sgboost1"));
            // Starting from the map cost one life.
            Assert.Equal(4, LivesManager.GetLivesLeft());
            Assert.True(Shown("ObjectivesPanel"));
            // The level's ceiling row, sunk below the screen at first, has risen to the screen top.
            Assert.Equal(3.96f, GameGrid.instance.GetHighestBallY(), 2);
        }
    }
}
