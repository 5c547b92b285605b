/*
 * Tests the map scene's outside-facing jobs: the contact-us form and its replies against a
 * loopback server started per test, ad pacing, rewarded video, the exit panel, store purchases and
 * the level and star chests. Each instance picks a free port, points the game's API host at it
 * through an environment variable, and keeps server data in its own temp file. The game handles
 * server answers on later frames, so WaitFor keeps playing until a condition holds before
 * assertions run. Cleanup stops the server and deletes its file before the base class removes the
 * prefs folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The map's contact us (against an in-process loopback server), ads, purchases and event chests.
    public class MapJobsTests : GameTest, IDisposable
    {
        readonly int port = FreePort();
        readonly string serverData = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N") + ".json");
        readonly Server.LoopbackServer server = new Server.LoopbackServer();

        public MapJobsTests()
        {
            // Maps the API host name to the loopback server's port before the server starts and
            // before any scene loads.
            Environment.SetEnvironmentVariable("GAME_HOSTS", "api.example=127.0.0.1:" + port);
            server.Start(port, serverData);
            // A fresh app: an ad SDK without earlier tests' AdsManagers as handlers, no cached lives stamp.
            typeof(Chartboost).GetField("didCompleteRewardedVideo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(LivesManager).GetField("dirty", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        /// <summary>
        /// xUnit disposes through IDisposable, so this explicit implementation is the one that
        /// runs. A missing data file is no error for File.Delete, and the base cleanup still
        /// follows.
        /// </summary>
        void IDisposable.Dispose()
        {
            server.Stop();
            File.Delete(serverData);
            Dispose();
        }

        static int FreePort()
        {
            // Binding to port 0 lets the system choose; the probe is stopped so the server can
            // take the port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;
        static bool Shown(string name) => GameObject.Find(name) != null;
        /// <summary>
        /// The device id under which WriteReply files replies, so the map finds them.
        /// </summary>
        static string Aid => SystemInfo.deviceUniqueIdentifier;
        /// <summary>
        /// Counts log lines of any ad kind, house or network, interstitials included.
        /// </summary>
        string[] Ads() => Output.ToString().Split('\n').Where(l => l.Contains("ad shown") || l.Contains("interstitial shown")).ToArray();
        /// <summary>
        /// Sums coins and the six boost counters, so any chest prize raises it.
        /// </summary>
        static int Prizes() => PlayerPrefs.GetInt("cur") + new[] { "boost1", "boost2", "boost3", "sgboost1", "sgboost2", "sgboost3" }.Sum(k => PlayerPrefs.GetInt(k));

        // Frames run faster than the server answers: play on until it has, for up to 5 s of real time.
        void WaitFor(Func<bool> done)
        {
            // Each round sleeps 50 ms for the server and advances 0.1 s of game time. It returns
            // early once done and never fails by itself.
            for (int i = 0; i < 100 && !done(); i++) { Thread.Sleep(50); Play("wait 0.1"); }
        }

        [Fact]
        public void ContactUsRefusesAnEmptyMessageAndSendsOne()
        {
            // An empty message is refused before any request, so the server never writes its data
            // file.
            Play("scene Map", "click ContactUsButton", "wait 0.5", "click SendButton");
            Assert.Equal("Message is empty", TextOf("DidSendText"));
            Assert.False(File.Exists(serverData));

            // A typed message is sent, key contussnd becomes 1, and the server has stored the
            // text.
            Play("type MessageInput Hello support", "click SendButton");
            WaitFor(() => TextOf("DidSendText") == "Message Sent");
            Assert.Equal("Message Sent", TextOf("DidSendText"));
            Assert.Equal(1, PlayerPrefs.GetInt("contussnd"));
            Assert.Contains("Hello support", File.ReadAllText(serverData));
        }

        [Fact]
        public void ContactUsPicksUpTheReplyWithARedDotAndGrantsItsRewardOnce()
        {
            PlayerPrefs.SetInt("contussnd", 1);
            // As the asserts show, reward id r1 with c100, l12 and n1 sets 100 coins, key mlc to
            // 12 and noads to 1.
            Server.LoopbackServer.WriteReply(serverData, Aid, "Thanks, a gift", "r1*c100*l12*n1");
            Play("scene Map");
            WaitFor(() => Shown("MapRewardPanel"));
            Assert.Equal("100\nCoins", GameObject.Find("CoinsParent").transform.Find("Text").GetComponent<Text>().text);
            Assert.True(Shown("NoAdsParent"));
            Assert.Equal((100, 12, 1), (PlayerPrefs.GetInt("cur"), PlayerPrefs.GetInt("mlc"), PlayerPrefs.GetInt("noads")));

            // Closing the reward panel and waiting lets the red dot appear, and the contact panel
            // then shows the reply text.
            Play("click CloseRewardButton", "wait 2.1");
            Assert.True(Shown("Indication"));
            Play("click ContactUsButton", "wait 0.5");
            Assert.Equal("Thanks, a gift", TextOf("ResponseText"));

            // On the next map load the reply is fetched again but grants nothing: panel and dot
            // stay hidden and coins stay at 100.
            Play("scene Map");
            WaitFor(() => ContactUsHandler.instance.msg != "");
            Play("wait 2.1");
            Assert.False(Shown("MapRewardPanel") || Shown("Indication"));
            Assert.Equal(100, PlayerPrefs.GetInt("cur"));
        }

        [Fact]
        public void ContactUsShowsAServerErrorAndPollingRetries()
        {
            // With the server down the send fails and contussnd stays 0.
            server.Stop();
            Play("scene Map", "click ContactUsButton", "wait 0.5", "type MessageInput Hello", "click SendButton");
            WaitFor(() => Shown("DidSendText"));
            Assert.Equal("Error occurred Please Try Again", TextOf("DidSendText"));
            Assert.Equal(0, PlayerPrefs.GetInt("contussnd"));

            PlayerPrefs.SetInt("contussnd", 1);
            Play("scene Map");
            // Once polling has scheduled GetData, the server comes back with a reply, and the 30 s
            // of game time let a retry reach it.
            WaitFor(() => ContactUsHandler.instance.IsInvoking("GetData"));
            server.Start(port, serverData);
            Server.LoopbackServer.WriteReply(serverData, Aid, "We are on it", "");
            Play("wait 30");
            WaitFor(() => ContactUsHandler.instance.msg != "");
            Play("wait 2.1");
            Assert.True(Shown("Indication"));
        }

        [Fact]
        public void AdsComeEverySecondGameOverAndEveryFifthMapAlternatingHouseAndNetworkUntilNoAds()
        {
            // Four game overs give two ads, one every second game over.
            Play("scene Map");
            for (int i = 0; i < 4; i++) { AdsManager.CheckShowGameOverAd(); Play("wait 1"); }
            Assert.Equal(2, Ads().Length);
            // Map loads count from the first: the second to fourth add no ad and the fifth adds
            // one, so the three alternate house, network, house.
            Play("scene Map", "scene Map", "scene Map", "wait 1");
            Assert.Equal(2, Ads().Length);
            Play("scene Map", "wait 1");
            Assert.Equal(new[] { true, false, true }, Ads().Select(a => a.StartsWith("House ad")));

            // After SetNoAds, five more game overs and map loads add nothing.
            AdsManager.SetNoAds();
            for (int i = 0; i < 5; i++) { AdsManager.CheckShowGameOverAd(); Play("scene Map", "wait 1"); }
            Assert.Equal(3, Ads().Length);
        }

        [Fact]
        public void RewardedVideoRunsItsCallbackOnceWatched()
        {
            int watched = 0;
            Play("scene Map", "wait 6");
            // The callback runs once, within 0.1 s of asking, and the log records the video.
            AdsManager.ShowRewardVideo(() => watched++);
            Play("wait 0.1");
            Assert.Equal(1, watched);
            Assert.Contains("rewarded video shown", Output.ToString());
        }

        [Fact]
        public void ExitPanelShowsMoreGamesAndQuits()
        {
            // More games logs one ad line, and quitting sets the engine's quit flag.
            Play("scene Map", "click ExitButton", "wait 0.5", "click MoreGamesButton", "wait 1");
            Assert.Single(Ads());
            Play("click ExitGameButton");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void APurchaseStaysUnpaidAndGrantsNothingUntilTheStorePays()
        {
            PlayerPrefs.SetInt("cur", 10);
            LivesManager.TakeLive();
            // Buying coins from the lives panel only logs that the product is not bought, and
            // coins stay at 10.
            Play("scene Map", "click HeartsBar", "wait 0.5", "click BuyLivesButton", "wait 0.5", "click BuyCoins2", "wait 0.1");
            Assert.Contains("IAPMobile: coins2 not bought", Output.ToString());
            Assert.Equal(10, PlayerPrefs.GetInt("cur"));

            // Paying coins2 grants 100 coins: 10 + 100 = 110.
            IAPMobile.instance.Pay("coins2");
            Assert.Equal(110, PlayerPrefs.GetInt("cur"));
        }

        [Fact]
        public void ChestsShowProgressAndOnceReachedGrantOnePrizeThroughTheCountPanel()
        {
            PlayerPrefs.SetInt("mlc", 29);
            // At key mlc 29 the level chest still asks for level 30, and collecting opens nothing.
            Play("scene Map", "click LevelsChestButton", "wait 0.5", "click CollectPrizeButton");
            Assert.Equal("Win Level 30", TextOf("LevelsChestButtonText"));
            Assert.False(Shown("PrizePanel") || Shown("AnimChest"));

            PlayerPrefs.SetInt("mlc", 30);
            // Reaching level 30 opens the chest, and star progress 45 readies the star chest for
            // later.
            PlayerPrefs.SetInt("colSTARchestProg", 45);
            Play("scene Map", "click LevelsChestButton", "wait 0.5");
            Assert.Equal("Click To Open", TextOf("Description"));
            Play("click CollectPrizeButton", "wait 0.1");
            // Collecting shows one prize directly, raising the collected count to 1 and the next
            // goal to level 60; only the second prize text is filled.
            Assert.True(Shown("PrizePanel") && !Shown("CountEventPanel"));
            Assert.Equal((1, "Win Level 60"), (EventChestLevels.GetCollectedProgress(), TextOf("LevelsChestButtonText")));
            int first = Prizes();
            Assert.True(first > 0 && TextOf("PrizeText2") != "" && TextOf("PrizeText1") == "");

            // The star chest, at 45 of 40, grants another prize and resets its display to 0 of 40.
            Play("click OkButton", "click StarsChestButton", "wait 0.5", "click CollectPrizeButton", "wait 0.1");
            Assert.True(Shown("PrizePanel") && Prizes() > first);
            Assert.Equal("Collect 0/40 Stars", TextOf("StarsChestButtonText"));
            Assert.True(EventChestStars.GetDidWinAndCollectReward());
        }

        [Fact]
        public void AGrantedRewardIdIsNotGrantedAgainAndAReplyNeverLowersTheLevel()
        {
            PlayerPrefs.SetInt("contussnd", 1);
            // Reward id r1 is already stored, so the r1 reply is marked delivered by the server
            // yet adds no coins.
            PlayerPrefs.SetString("ctusrwd", "r1");
            PlayerPrefs.SetInt("mlc", 20);
            Server.LoopbackServer.WriteReply(serverData, Aid, "Again", "r1*c100");
            Play("scene Map");
            WaitFor(() => File.ReadAllText(serverData).Contains("\"Delivered\": true"));
            Assert.Equal(0, PlayerPrefs.GetInt("cur"));

            // Reward r2 grants its 5 coins and is stored, but its level 3 is below the stored 20,
            // which stays, and no level or no-ads part shows.
            Server.LoopbackServer.WriteReply(serverData, Aid, "New", "r2*c5*l3");
            Play("scene Map");
            WaitFor(() => Shown("MapRewardPanel"));
            Assert.Equal((5, 20, "r2"), (PlayerPrefs.GetInt("cur"), PlayerPrefs.GetInt("mlc"), PlayerPrefs.GetString("ctusrwd")));
            Assert.False(Shown("LevelUnlockedParent") || Shown("NoAdsParent"));
        }

        [Fact]
        public void StarsCountOnlyPastLevelTenAndAClosedStarChestGrantsNothing()
        {
            // At key mlc 10 the 40 stars added do not count, so the chest shows 0 of 40 and grants
            // nothing.
            PlayerPrefs.SetInt("mlc", 10);
            EventChestStars.AddProgress(40);
            Play("scene Map", "click StarsChestButton", "wait 0.5", "click CollectPrizeButton", "wait 0.1");
            Assert.Equal("Collect 0/40 Stars", TextOf("Description"));
            Assert.False(Shown("PrizePanel"));

            // Past level ten the 39 stars count, one short of 40, so collecting grants no prize.
            PlayerPrefs.SetInt("mlc", 11);
            EventChestStars.AddProgress(39);
            Play("scene Map", "click StarsChestButton", "wait 0.5", "click CollectPrizeButton", "wait 0.1");
            Assert.Equal((39, 0), (EventChestStars.GetProgress(), Prizes()));
        }
    }
}
