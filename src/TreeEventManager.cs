/*
 * Drives the tree event map scene: five event levels, a three-prize reward for finishing all five,
 * and a countdown to the event's end. State lives in PlayerPrefs and is tied to the event id from
 * EventsManager, so progress, the chosen prizes and the collected flag all start over when a new
 * id appears. Start must run its steps in order: clear stale progress, record the id, load the
 * highest completed level, set up the buttons, pick the prizes, then call CheckWin, which needs
 * both maxLevelCompleted and currentPrizes. Update polls the event clock every half second and
 * opens ForceExitPanel once the event has closed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class TreeEventManager : MonoBehaviour
{
    public EventLevelButton[] buttons;

    /// <summary>
    /// Prefix for this class's keys. "PiW" holds the event id whose reward was collected, "PiL" the
    /// last event id entered, "NSHOW" the instructions opt-out, and "LVLI" a level start index.
    /// </summary>
    readonly static string eventPref = "TreeEvent";

    List<SinglePrize> currentPrizes;
    int maxLevelCompleted;
    public GameObject WinEventPanel;
    public Image[] WinEventImages;
    public Text[] WinEventTexts;


    public GameObject ForceExitPanel;
    public Text TreeMapTime;
    public MenuPanel InstructionsPanel;
    /// <summary>
    /// Starts at -1 so the first Update already passes the half-second throttle.
    /// </summary>
    float lastTime = -1;
    public static int GetEventID()
    {
        return EventsManager.GetEventsTimes()[Common.EGAME_MODE.TREE_EVENT].GetEventId();
    }

    /// <summary>
    /// True only when the reward was already granted for the current event id.
    /// </summary>
    public static bool GetDidWinAndCollectReward()
    {
        return PlayerPrefs.GetInt(eventPref + "PiW") == GetEventID();
    }

    public static int GetLastEnteredID()
    {
        return PlayerPrefs.GetInt(eventPref + "PiL");
    }

    public static int GetMaxLevelCompleted()
    {
        return PlayerPrefs.GetInt("mlc" + Common.GetSpecificGameModePrefix(Common.EGAME_MODE.TREE_EVENT));
    }

    // Start is called before the first frame update
    void Start()
    {
        Time.timeScale = 1;
        // A changed id means a new event run, so old level progress is cleared before it is read
        // below.
        if (GetEventID() != GetLastEnteredID())
        {
            ResetProgress();
        }

        PlayerPrefs.SetInt(eventPref + "PiL", GetEventID());
        maxLevelCompleted = GetMaxLevelCompleted();

        SetLevelButtons();
        SetPrizeList();

        // The instructions show only when no win panel opened on this visit and the player has not
        // picked never-show.
        bool playedWin = CheckWin();
        if (!playedWin && PlayerPrefs.GetInt(eventPref + "NSHOW") != 1)
        {

            InstructionsPanel.Show();
        }
    }

    /// <summary>
    /// Deletes the highest-completed key, plus the "lsta" and "lsco" keys for levels 1 to 5 of the
    /// tree-event mode. The prize keys and PiW are kept, because they are compared against the
    /// event id instead.
    /// </summary>
    public static void ResetProgress()
    {
        PlayerPrefs.DeleteKey("mlc" + Common.GetSpecificGameModePrefix(Common.EGAME_MODE.TREE_EVENT));

        PlayerPrefs.DeleteKey("mlc" + Common.GetSpecificGameModePrefix(Common.EGAME_MODE.TREE_EVENT));
        for (int i = 1; i <= 5; i += 1)
        {
            PlayerPrefs.DeleteKey("lsta" + Common.GetSpecificGameModePrefix(Common.EGAME_MODE.TREE_EVENT) + i);
            PlayerPrefs.DeleteKey("lsco" + Common.GetSpecificGameModePrefix(Common.EGAME_MODE.TREE_EVENT) + i);
        }
    }

    /// <summary>
    /// Button i gets event level i+1 and map level LevelNumbers[i]. The callbacks let each button
    /// ask whether it is unlocked and how many stars it has.
    /// </summary>
    void SetLevelButtons()
    {
        int[] LevelNumbers = GetLevelsNumbers();
        for (int i = 0; i < buttons.Length; i += 1)
        {
            buttons[i].SetLevel(i + 1, LevelNumbers[i], IsMaxLevel, IsLowerOrMaxLevel, GetStarsCount, null);
        }
    }

    /// <summary>
    /// Rolls each prize index once per event id and stores it, so reopening the scene during the
    /// same event shows the same three prizes. Random.Range with int arguments excludes the upper
    /// bound, giving 0, 1 or 2, which matches the three entries in each PrizeManager list.
    /// </summary>
    void SetPrizeList()
    {
        if (PlayerPrefs.GetInt("TreeEventPi") != GetEventID())
        {
            PlayerPrefs.SetInt("TreeEventPi", GetEventID());
            PlayerPrefs.SetInt("TreeEventPiA", UnityEngine.Random.Range(0, 3));
            PlayerPrefs.SetInt("TreeEventPiB", UnityEngine.Random.Range(0, 3));
            PlayerPrefs.SetInt("TreeEventPiC", UnityEngine.Random.Range(0, 3));
        }
        int a = PlayerPrefs.GetInt("TreeEventPiA");
        int b = PlayerPrefs.GetInt("TreeEventPiB");
        int c = PlayerPrefs.GetInt("TreeEventPiC");
        currentPrizes = new List<SinglePrize>();
        currentPrizes.Add(PrizeManager.GetNonPlayObjectsBoosts()[a]);
        currentPrizes.Add(PrizeManager.GetPlayObjectsBoosts()[b]);
        currentPrizes.Add(PrizeManager.GetCoins()[c]);
    }

    /// <summary>
    /// Grants the reward only when all five levels are done and it is not yet marked for this id.
    /// The mark is written before granting, so a later Start in the same event returns false. Each
    /// prize fills one image and one text, so WinEventImages and WinEventTexts need at least three
    /// entries.
    /// </summary>
    bool CheckWin()
    {
        if (maxLevelCompleted != 5)
        {
            return false;
        }
        if (PlayerPrefs.GetInt(eventPref + "PiW") == GetEventID())
        {
            return false;
        }

        PlayerPrefs.SetInt(eventPref + "PiW", GetEventID());

        for (int i = 0; i < currentPrizes.Count; i += 1)
        {
            currentPrizes[i].giveOneAction();
            WinEventImages[i].sprite = currentPrizes[i].BoostSprite;
            WinEventTexts[i].text = currentPrizes[i].Name;
        }
        WinEventPanel.SetActive(true);
        return true;
    }

    public void OnClickWinPanelButton()
    {
        ExitEventOnClick();
    }







    public int[] GetLevelsNumbers()
    {
        // The second argument depends only on the event id. For id 2 it is (2 + 60) * 3 = 186.
        return RandomLevelsNumbers.GetLevelsNumbers(5, (GetEventID() + 60) * 3, 1).ToArray();
    }

    int GetLastLevelStartIndex()
    {
        return PlayerPrefs.GetInt(eventPref + "LVLI");
    }

    void SetLastLevelStartIndex(int i)
    {
        PlayerPrefs.SetInt(eventPref + "LVLI", i);
    }

    /// <summary>
    /// Matches the level right after the highest completed one. With maxLevelCompleted at 2, this
    /// is level 3.
    /// </summary>
    bool IsMaxLevel(int level)
    {
        return level == maxLevelCompleted + 1;
    }

    /// <summary>
    /// Matches levels already completed. With maxLevelCompleted at 2, these are levels 1 and 2.
    /// </summary>
    bool IsLowerOrMaxLevel(int level)
    {
        return level < (maxLevelCompleted + 1);
    }

    int GetStarsCount(int levelId)
    {
        return PlayerPrefs.GetInt("lsta" + Common.GetCurrentGameModePrefix() + levelId);
    }

    public void ExitEventOnClick()
    {
        Audio.instance.playSound("Click", 0.05F);
        Common.GAME_MODE = Common.EGAME_MODE.NORMAL;
        LevelsMapData.BeforeSceneChange();
        SceneManager.LoadScene(OverRideEvents.instance.GetMapSceneName());
    }

    public void NeverShowOnClick()
    {
        InstructionsPanel.Hide();
        Audio.instance.playSound("Click", 0.05F);
        PlayerPrefs.SetInt(eventPref + "NSHOW", 1);
    }

    private void Update()
    {

        // Limits clock checks to one per 0.5 seconds of game time. Start sets timeScale to 1, so
        // game time runs at normal speed.
        if (Time.time - lastTime < 0.5F)
        {
            return;
        }
        lastTime = Time.time;

        bool eventOpen = EventsManager.GetEventsTimes()[Common.EGAME_MODE.TREE_EVENT].GetIsEventOpen();

        if (eventOpen)
        {
            int sec = EventsManager.GetEventsTimes()[Common.EGAME_MODE.TREE_EVENT].GetSecondsToEnd();

            string pre = "End in ";
            // Negative remaining seconds are shown as zero.
            TreeMapTime.text = pre + EventsManager.SecondsToStrings(sec > 0 ? sec : 0);
        }
        else
        {
            // Runs on every throttled tick while the event stays closed. Activating an already
            // active panel changes nothing.
            OnEventTimeOver();

        }

    }


    void OnEventTimeOver()
    {
        ForceExitPanel.SetActive(true);
    }
}
