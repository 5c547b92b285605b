/*
 * Tests the tree event against a copy of Application.dataPath made for each test. This lets each
 * test rewrite events.json and the event level files without touching the shipped data. EventAt
 * places the event's start relative to the current timestamp. The tests then set the event's
 * PlayerPrefs keys for progress, prizes and flags, drive the Map, TreeEvent and GameBbl scenes,
 * and check the scenes, panels, level buttons and stored values. ShipEventLevelsAsLevelOne reads
 * the level buttons, so it only works while the TreeEvent scene is showing, and it must run before
 * a level is played.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TreeEventTests : GameTest, IDisposable
    {
        /// <summary>
        /// Week is 7 × 86400 seconds and Open is 6 × 86400, so an event is open for six days of its
        /// week. For example, EventAt(Week + 100) gives 604900 / 604800 + 1 = event 2, which is why
        /// the first test expects TreeEventPiL to be 2.
        /// </summary>
        const int Week = 604800, Open = 518400;
        /// <summary>
        /// A GUID in the name gives each test instance its own directory, so copies never collide.
        /// </summary>
        readonly string assets = Path.Combine(Path.GetTempPath(), "tree-assets-" + Guid.NewGuid().ToString("N"));

        public TreeEventTests()
        {
            // The events run on the real clock: each test gets its own copy of the shipped data
            // and puts the tree event's start where it needs it.
            foreach (var file in Directory.GetFiles(Application.dataPath, "*", SearchOption.AllDirectories))
            {
                // The relative layout is kept so paths such as Settings/events.json still resolve
                // under the copy.
                var copy = Path.Combine(assets, Path.GetRelativePath(Application.dataPath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // Setting dataPath only after the copy finishes means every later read of game data
            // comes from the copy.
            Application.dataPath = assets;
        }

        /// <summary>
        /// The class lists IDisposable again, so this method is the one that disposal through the
        /// interface calls. It runs the base cleanup first and then removes the copied data.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            Directory.Delete(assets, true);
        }

        // The tree event started `elapsed` seconds ago: event id elapsed / Week + 1, open for the first Open seconds.
        void EventAt(int elapsed)
        {
            var file = Path.Combine(assets, "Settings", "events.json");
            // This expects events.json to hold a TREE_EVENT object; otherwise the indexer returns
            // null and the next line throws.
            var settings = JsonNode.Parse(File.ReadAllText(file));
            settings["TREE_EVENT"]["start"] = AnalyticsHandler.GetTimeStamp() - elapsed;
            File.WriteAllText(file, settings.ToJsonString());
        }

        // The event's levels become copies of shipped level 1, which one shot up the middle wins.
        void ShipEventLevelsAsLevelOne()
        {
            var levels = Path.Combine(assets, "JsonBubbles");
            // Slots already using file 1 are skipped because File.Copy throws when the source and
            // destination are the same file. Overwrite is on so the copy replaces the shipped
            // level.
            foreach (int file in Enumerable.Range(1, 5).Select(i => Level(i).FileLevel).Where(f => f != 1))
                File.Copy(Path.Combine(levels, "1.json"), Path.Combine(levels, file + ".json"), true);
        }

        static bool Shown(string name) => GameObject.Find(name) != null;
        static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;
        /// <summary>
        /// This only finds buttons while the TreeEvent scene is showing.
        /// </summary>
        static EventLevelButton Level(int slot) => GameObject.Find("EventLevel" + slot).GetComponent<EventLevelButton>();

        [Fact]
        public void ANewEventWipesEarlierProgressDrawsThreePrizesAndOpensItsFirstLevel()
        {
            EventAt(Week + 100);
            // The stored event id is 1, but the event is now id 2. So the earlier progress below
            // is expected to be cleared and the id advanced.
            PlayerPrefs.SetInt("TreeEventPiL", 1);
            PlayerPrefs.SetInt("mlcTREE_EVENT", 3);
            PlayerPrefs.SetInt("lstaTREE_EVENT2", 2);
            Play("scene Map", "click BonusLevelsEventButton", "wait 0.1");

            Assert.Equal("TreeEvent", UnityEngine.Engine.CurrentScene);
            Assert.Equal(0, PlayerPrefs.GetInt("mlcTREE_EVENT") + PlayerPrefs.GetInt("lstaTREE_EVENT2"));
            Assert.Equal(2, PlayerPrefs.GetInt("TreeEventPiL"));
            Assert.Equal(2, PlayerPrefs.GetInt("TreeEventPi"));
            // Each of the three prizes is drawn from 0 to 2.
            Assert.All(new[] { "A", "B", "C" }, p => Assert.InRange(PlayerPrefs.GetInt("TreeEventPi" + p), 0, 2));
            Assert.Equal(new[] { 3, 5, 8, 9, 10 }, Enumerable.Range(1, 5).Select(i => Level(i).FileLevel));
            Assert.True(Level(1).GetComponent<Button>().interactable);
            Assert.Equal("EventLevelActive", Level(1).Background.sprite.name);
            // Only the first slot is playable and marked active; slots 2 to 5 stay locked.
            Assert.All(Enumerable.Range(2, 4), i => Assert.False(Level(i).GetComponent<Button>().interactable));
        }

        [Fact]
        public void AnEventLevelPlaysInTreeModeAndAfterTheFifthWinThePrizesAreGrantedOnce()
        {
            EventAt(100);
            // TreeEventNSHOW set to 1 skips the instructions panel, which would otherwise sit over
            // the level buttons.
            PlayerPrefs.SetInt("TreeEventNSHOW", 1);
            PlayerPrefs.SetInt("cur", 20);
            Play("scene Map", "click BonusLevelsEventButton", "wait 0.1");
            ShipEventLevelsAsLevelOne();
            int file = Level(1).FileLevel;
            Play("click EventLevel1", "wait 0.5", "click PlayButton", "wait 4");
            Assert.Equal("GameBbl", UnityEngine.Engine.CurrentScene);
            Assert.Equal(Common.EGAME_MODE.TREE_EVENT, Common.GAME_MODE);
            Assert.Equal(file, BubbleShooter.GameHandler.FileLevel);
            // Tree mode gives an event level 7 moves.
            Assert.Equal(7, BubbleShooter.GameHandler.instance.MaxMoves);
            Play("drag 0 0 0 2", "wait 3");
            Assert.Equal("Level complete", TextOf("GameOverTitle"));

            // The win moves the event on, not the normal progress; the other four wins are written as the game records them.
            Assert.Equal((1, 0), (PlayerPrefs.GetInt("mlcTREE_EVENT"), PlayerPrefs.GetInt("mlc")));
            // These values stand for all five wins plus a prize draw. For these draws, the panel
            // should show Hammer, Disco and 5 Coins. The coin prize takes the balance from 20 to
            // 25, and boost2 and sgboost3 each become 1.
            PlayerPrefs.SetInt("mlcTREE_EVENT", 5);
            PlayerPrefs.SetInt("TreeEventPiA", 1);
            PlayerPrefs.SetInt("TreeEventPiB", 2);
            PlayerPrefs.SetInt("TreeEventPiC", 0);
            Play("click Continue", "wait 0.1", "click BonusLevelsEventButton", "wait 0.1");

            Assert.True(Shown("WinEventPanel"));
            Assert.Equal(new[] { "Hammer", "Disco", "5 Coins" }, new[] { 1, 2, 3 }.Select(i => TextOf("WinEventText" + i)));
            Assert.Equal(new[] { 1, 1, 25 }, new[] { "boost2", "sgboost3", "cur" }.Select(k => PlayerPrefs.GetInt(k)));

            Play("click WinEventButton", "wait 0.1");
            // Claiming the prizes returns the game to normal mode and removes the map's event
            // button.
            Assert.Equal(Common.EGAME_MODE.NORMAL, Common.GAME_MODE);
            Assert.False(Shown("BonusLevelsEventButton"));
            Common.GAME_MODE = Common.EGAME_MODE.TREE_EVENT;
            Play("scene TreeEvent", "wait 0.1");
            Assert.False(Shown("WinEventPanel"));
            // Entering the event scene again shows no panel and grants nothing: the balance stays
            // 25.
            Assert.Equal(25, PlayerPrefs.GetInt("cur"));
        }

        [Fact]
        public void InstructionsCountdownAndTheEventClosingSendThePlayerBackToTheMap()
        {
            EventAt(100);
            Play("scene Map", "click BonusLevelsEventButton", "wait 0.5");
            Assert.True(Shown("InstructionsPanel"));
            // The event is open for 144 hours and started 100 s earlier, so it ends in 143:58:20
            // minus the wait. The pattern allows seconds from 10 to 29.
            Assert.Matches("^End in 143:58:[12][0-9]$", TextOf("TreeMapTime"));

            // Closing the instructions normally shows them again on the next entry; only NeverShow
            // stops them.
            Play("click CloseInstructionsButton", "click ExitEventButton", "wait 0.1", "click BonusLevelsEventButton", "wait 0.5");
            Assert.True(Shown("InstructionsPanel"));
            Play("click NeverShowButton", "click ExitEventButton", "wait 0.1", "click BonusLevelsEventButton", "wait 0.5");
            Assert.False(Shown("InstructionsPanel"));
            Assert.False(Shown("ForceExitPanel"));

            // Moving the start past Open closes the event while the scene is still open, and the
            // wait lets the scene notice.
            EventAt(Open + 100);
            Play("wait 1");
            Assert.True(Shown("ForceExitPanel"));
            Play("click ForceExitButton", "wait 0.1");
            Assert.Equal("Map", UnityEngine.Engine.CurrentScene);
            Assert.Equal(Common.EGAME_MODE.NORMAL, Common.GAME_MODE);
            Assert.False(Shown("BonusLevelsEventButton"));
        }

        [Fact]
        public void ThePauseMenuOfAnEventLevelHidesRestartAndItsExitResetsTheEvent()
        {
            EventAt(100);
            PlayerPrefs.SetInt("TreeEventNSHOW", 1);
            // Event id 1 still matches, so progress is kept, and a count of 2 lets the third slot
            // be played.
            PlayerPrefs.SetInt("TreeEventPiL", 1);
            PlayerPrefs.SetInt("mlcTREE_EVENT", 2);
            PlayerPrefs.SetInt("lstaTREE_EVENT1", 3);
            PlayerPrefs.SetInt("mlc", 10);
            Play("scene Map", "click BonusLevelsEventButton", "wait 0.1");
            ShipEventLevelsAsLevelOne();
            Play("click EventLevel3", "wait 0.5", "click PlayButton", "wait 4", "click Menu", "wait 0.5");

            // Past level 10 the open event's progress is warned of.
            Assert.True(Shown("EventsWarning") && Shown("Exit"));
            // An event level's pause menu has no Restart.
            Assert.False(Shown("Restart"));
            // Leaving through LoseHeart clears the event progress, so the first slot becomes the
            // active one again.
            Play("click Exit", "wait 0.5", "click LoseHeart", "wait 0.1");
            Assert.Equal("Map", UnityEngine.Engine.CurrentScene);
            Assert.Equal(0, PlayerPrefs.GetInt("mlcTREE_EVENT") + PlayerPrefs.GetInt("lstaTREE_EVENT1"));
            Play("click BonusLevelsEventButton", "wait 0.1");
            Assert.Equal("EventLevelActive", Level(1).Background.sprite.name);

            // A normal level while the event is open, with no event progress: nothing to warn of.
            Play("click ExitEventButton", "wait 0.1", "click NextLevelButton", "wait 0.5", "click PlayButton", "wait 4", "click Menu", "wait 0.5");
            // A normal level's menu shows Restart again.
            Assert.True(Shown("Restart"));
            Assert.False(Shown("EventsWarning"));
        }

        [Fact]
        public void TheSameEventKeepsItsProgressPrizesAndLevels()
        {
            EventAt(100);
            // The stored id matches the running event, so nothing is cleared or drawn again.
            PlayerPrefs.SetInt("TreeEventPiL", 1);
            PlayerPrefs.SetInt("TreeEventPi", 1);
            PlayerPrefs.SetInt("TreeEventPiC", 2);
            PlayerPrefs.SetInt("mlcTREE_EVENT", 2);
            PlayerPrefs.SetInt("lstaTREE_EVENT1", 3);
            Play("scene Map", "click BonusLevelsEventButton", "wait 0.1");

            Assert.Equal(2, PlayerPrefs.GetInt("TreeEventPiC"));
            // Two wins unlock slots 1 and 2, make slot 3 the active one and leave slot 4 locked.
            // Slot 1 shows its stored 3 stars.
            Assert.True(Level(1).GetComponent<Button>().interactable && Level(2).GetComponent<Button>().interactable);
            Assert.Equal("EventLevelActive", Level(3).Background.sprite.name);
            Assert.False(Level(4).GetComponent<Button>().interactable);
            Assert.Equal(3, Level(1).Stars.Count(s => s.activeSelf));
            // The slots' file levels must stay the same when the event is entered again.
            var levels = Enumerable.Range(1, 5).Select(i => Level(i).FileLevel).ToArray();
            Play("click ExitEventButton", "wait 0.1", "click BonusLevelsEventButton", "wait 0.1");
            Assert.Equal(levels, Enumerable.Range(1, 5).Select(i => Level(i).FileLevel));
        }

        [Fact]
        public void TheMapOffersTheEventOnlyWhileItIsOpenAndNotWon()
        {
            EventAt(Week + 100);
            Play("scene Map", "wait 0.1");
            Assert.True(Shown("BonusLevelsEventButton"));
            // Storing 2, the running event's id, under TreeEventPiW hides the button.
            PlayerPrefs.SetInt("TreeEventPiW", 2);
            Play("scene Map", "wait 0.1");
            Assert.False(Shown("BonusLevelsEventButton"));
            PlayerPrefs.SetInt("TreeEventPiW", 1);
            // With TreeEventPiW no longer matching, what hides the button here is a start 100 s in
            // the future.
            EventAt(-100);
            Play("scene Map", "wait 0.1");
            Assert.False(Shown("BonusLevelsEventButton"));
        }
    }
}
