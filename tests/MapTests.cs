/*
 * Drives the Map scene through inherited Play commands and checks lives, the lives refill panel,
 * the coin shop, the coin counter, the daily reward and the corner buttons. It reads UI objects
 * found by name and values stored in PlayerPrefs. Lives depend on a saved "zls" stamp that
 * LivesManager caches in a static field. The constructor and PassMinutes clear that cache through
 * reflection, so the next scene load or wait reads the stamp again. To fake time passing,
 * PassMinutes moves the stamp back instead of waiting.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MapTests : GameTest
    {
        public MapTests()
        {
            // GAME_MODE is static, and the tree event tests leave it at TREE_EVENT, so each map
            // test resets it to NORMAL first.
            Common.GAME_MODE = Common.EGAME_MODE.NORMAL;
            ForgetCachedLives();
        }

        // LivesManager keeps the read "zls" stamp in a static until it writes one itself; a fresh
        // app starts without it, and so does each test here.
        static void ForgetCachedLives() =>
            typeof(LivesManager).GetField("dirty", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);

        // Time passing on the real clock, as the saved stamp sees it, then the app opened again.
        static void PassMinutes(int minutes)
        {
            // Moving the stamp back is the same as that much time passing. For example, 30 minutes
            // subtracts 1800 seconds. The cache is then cleared so the shifted stamp is used
            // instead of the old cached one.
            PlayerPrefs.SetInt("zls", PlayerPrefs.GetInt("zls") - minutes * 60);
            ForgetCachedLives();
        }

        /// <summary>
        /// GameObject.Find returns null for a missing or inactive object, so this throws unless the
        /// object is showing. Check with Shown first when it may be hidden.
        /// </summary>
        static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;
        static bool Shown(string name) => GameObject.Find(name) != null;
        /// <summary>
        /// The z coordinate must be 0 as well, and within 0.01 world units. The object's name is
        /// used as the failure message.
        /// </summary>
        static void AssertAt(string name, float x, float y) =>
            Assert.True(Vector3.Distance(GameObject.Find(name).transform.position, new Vector3(x, y, 0)) < 0.01f, name);

        [Fact]
        public void LivesShowCountAndTimeAndATakenLifeComesBackAfterThirtyMinutes()
        {
            Play("scene Map", "wait 0.1");
            // A fresh start has five lives, and the timer reads Full.
            Assert.Equal("5", TextOf("LivesCount"));
            Assert.Equal("Full", TextOf("LivesTime"));

            LivesManager.TakeLive();
            Play("wait 0.1");
            Assert.Equal("4", TextOf("LivesCount"));
            // The refill countdown starts at 30:00. After the 0.1 s wait it may already show
            // 29:59, so the pattern allows 29:50 to 29:59 too.
            Assert.Matches("^(30:00|29:5[0-9])$", TextOf("LivesTime"));

            PassMinutes(30);
            Play("wait 0.1");
            Assert.Equal("5", TextOf("LivesCount"));
            Assert.Equal("Full", TextOf("LivesTime"));
        }

        [Fact]
        public void FillLivesWithEnoughCoinsTakesThePriceAndFillsThem()
        {
            PlayerPrefs.SetInt("cur", 100);
            LivesManager.TakeLive();
            // A life is taken before the scene loads because the heart bar opens no panel when
            // lives are full.
            Play("scene Map", "click HeartsBar", "wait 0.5");
            Assert.Equal("Only 40", TextOf("PriceText"));

            Play("click BuyLivesButton", "wait 0.1");
            // The price is 40, so a balance of 100 leaves 60.
            Assert.Equal(60, PlayerPrefs.GetInt("cur"));
            Assert.Equal("5", TextOf("LivesCount"));
            Assert.False(Shown("FillHeartsPanel"));
        }

        [Fact]
        public void FillLivesWithTooFewCoinsOpensTheShopWhichSellsNothingUnpaid()
        {
            // 10 is below the price of 40, so Buy opens the shop instead of charging.
            PlayerPrefs.SetInt("cur", 10);
            LivesManager.TakeLive();
            Play("scene Map", "click HeartsBar", "wait 0.5", "click BuyLivesButton", "wait 0.5");
            Assert.True(Shown("IAPPanel"));
            Assert.False(Shown("FillHeartsPanel"));

            Play("click BuyCoins1", "wait 0.1");
            // An unpaid purchase only logs this line; coins and lives stay as they were.
            Assert.Contains("IAPMobile: coins1 not bought", Output.ToString());
            Assert.Equal(10, PlayerPrefs.GetInt("cur"));
            Assert.Equal("4", TextOf("LivesCount"));

            // Closing the shop brings the lives panel back, and closing that leaves the map.
            Play("click CloseShopButton", "wait 0.5");
            Assert.True(Shown("FillHeartsPanel"));
            Play("click CloseLivesButton", "wait 0.5");
            Assert.False(Shown("FillHeartsPanel") || Shown("IAPPanel"));
            // CurrentlyIn being null means no panel is left open after both closes.
            Assert.Null(PanelController.instance.CurrentlyIn);
        }

        [Fact]
        public void WithNoLivesPlayOpensTheRefillAndTheLevelStartsOnceLivesAreBought()
        {
            PlayerPrefs.SetInt("cur", 40);
            // Five takes empty the lives, so Play stays on the Map and opens the refill. A balance
            // of exactly 40 pays for it, leaves 0 and starts the level.
            for (int i = 0; i < 5; i++) LivesManager.TakeLive();
            Play("scene Map", "click NextLevelButton", "wait 0.5", "click PlayButton", "wait 0.5");
            Assert.Equal("Map", Engine.CurrentScene);
            Assert.True(Shown("FillHeartsPanel"));
            Play("click BuyLivesButton", "wait 0.5");
            Assert.Equal("GameBbl", Engine.CurrentScene);
            Assert.Equal(0, PlayerPrefs.GetInt("cur"));
        }

        [Fact]
        public void CoinsPopInWithTheSavedBalanceAndOut()
        {
            PlayerPrefs.SetInt("cur", 123);
            LivesManager.TakeLive();
            Play("scene Map", "click HeartsBar", "wait 0.8");
            Assert.Equal("123", TextOf("CoinsText"));
            // The 0.8 s wait lets the counter finish growing to full scale. The scale is compared
            // to 3 decimal places.
            Assert.Equal(1f, GameObject.Find("GameCurrency").transform.localScale.x, 3);

            Play("click CloseLivesButton", "wait 0.6");
            Assert.False(Shown("GameCurrency"));
        }

        [Fact]
        public void DailyRewardGrantsOnePrizeOncePerDay()
        {
            // An "mlc" value of 7 makes the daily prize button appear; 6 does not, as the last
            // test shows.
            PlayerPrefs.SetInt("mlc", 7);
            Play("scene Map", "click DailyPrizeButton", "wait 1", "click Card5", "wait 1.5");
            string prize = TextOf("PrizeText2");
            // The index picks the key that should now hold 1: indexes 0 to 2 map to boost1 to
            // boost3, and 3 to 5 map to sgboost1 to sgboost3. For example, "Wand" is 2 and gives
            // "boost3", and "Missile" is 3 and gives "sgboost1". A prize not in the list must be
            // coins, and its text must equal the whole balance.
            int id = System.Array.IndexOf(new[] { "Brush", "Hammer", "Wand", "Missile", "Bomb", "Disco" }, prize);
            if (id < 0) Assert.Equal(prize, PlayerPrefs.GetInt("cur") + " Coins");
            else Assert.Equal(1, PlayerPrefs.GetInt(id < 3 ? "boost" + (id + 1) : "sgboost" + (id - 2)));
            // Storing today's day number under "DRLDC" is what keeps the button away when the map
            // is loaded again.
            Assert.Equal(AnalyticsHandler.GetDayNumber(), PlayerPrefs.GetInt("DRLDC"));

            Play("click OkButton", "wait 0.1");
            Assert.False(Shown("PrizePanel") || Shown("DailyRewardPanel") || Shown("DailyPrizeButton"));
            Play("scene Map", "wait 0.1");
            Assert.False(Shown("DailyPrizeButton"));
        }

        [Fact]
        public void MapButtonsHideWhatMayNotShowAndStackEachCorner()
        {
            Play("scene Map", "wait 0.1");
            // With nothing stored, the optional buttons stay hidden. The fixed ones sit at x ±3
            // and y ±5.7, and the second button in a stack sits 1.1 nearer the centre.
            Assert.False(Shown("DailyPrizeButton") || Shown("SpecialOffer") || Shown("MapRateUsButton"));
            AssertAt("HeartsBar", -3, 5.7f);
            AssertAt("ContactUsButton", 3, 5.7f);
            AssertAt("ExitButton", 3, 4.6f);
            AssertAt("LevelsChestButton", 3, -5.7f);
            AssertAt("StarsChestButton", 3, -4.6f);

            PlayerPrefs.SetInt("mlc", 7);
            Play("scene Map", "wait 0.1");
            // Once it is shown, the daily prize button takes the bottom-left corner.
            AssertAt("DailyPrizeButton", -3, -5.7f);
        }

        [Fact]
        public void LivesStopAtZeroAndComeBackOneEachThirtyMinutes()
        {
            // Six takes with five lives show that the count stops at 0.
            for (int i = 0; i < 6; i++) LivesManager.TakeLive();
            Play("scene Map", "wait 0.1");
            Assert.Equal("0", TextOf("LivesCount"));
            // After 65 minutes, one life returns at 30 and another at 60. The timer is then 5
            // minutes into the next 30, so it reads 25:00 or just below it.
            PassMinutes(65);
            Play("wait 0.1");
            Assert.Equal("2", TextOf("LivesCount"));
            Assert.Matches("^2[45]:..$", TextOf("LivesTime"));
        }

        [Fact]
        public void FullLivesOpenNoPanelAndABalanceBelowThePriceIsNotEnough()
        {
            // 39 is one coin short of the price.
            PlayerPrefs.SetInt("cur", 39);
            Play("scene Map", "click HeartsBar", "wait 0.5");
            // With full lives, the heart bar opens nothing.
            Assert.False(Shown("FillHeartsPanel"));

            LivesManager.TakeLive();
            Play("click HeartsBar", "wait 0.5", "click BuyLivesButton", "wait 0.5");
            Assert.Equal(39, PlayerPrefs.GetInt("cur"));
            Assert.True(Shown("IAPPanel"));
        }

        [Fact]
        public void DailyRewardComesBackOnANewDayOnlyPastLevelSix()
        {
            // Yesterday's day number leaves the level as the only thing deciding whether the
            // button shows.
            PlayerPrefs.SetInt("DRLDC", AnalyticsHandler.GetDayNumber() - 1);
            PlayerPrefs.SetInt("mlc", 6);
            Play("scene Map", "wait 0.1");
            Assert.False(Shown("DailyPrizeButton"));
            PlayerPrefs.SetInt("mlc", 7);
            Play("scene Map", "wait 0.1");
            Assert.True(Shown("DailyPrizeButton"));
        }
    }
}
