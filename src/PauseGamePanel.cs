/*
 * Runs the in-game pause menu: it toggles a stored hint setting, warns about open-event progress
 * and handles restart and exit. Restart and exit each wrap their work in an action that resets the
 * progress of five events, calls LevelsMapData.BeforeSceneChange and loads a scene. When hearts
 * are active, the action goes to LoseHeartPanel instead of running at once, so the scene only
 * changes if that panel invokes it. The warning shown on enable checks the same five events that
 * the action resets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseGamePanel : MenuPanel
{
    public GameObject EventsLoseProgresWarning;
    public GameObject RestartButton;
    public Text DisableHintButtonText;

    public void OnClickDisableHint()
    {
        Audio.instance.playSound("Click");

        int hint = PlayerPrefs.GetInt("hntdis");
        hint++;

        // Adding one and taking mod 2 flips the stored value: 0 becomes 1, and 1 becomes 2 and
        // then 0.
        PlayerPrefs.SetInt("hntdis", hint % 2);

        DisableHintButtonText.text = PlayerPrefs.GetInt("hntdis") == 1 ? "enable hint" : "disable hint";
    }

    private void OnEnable()
    {
        DisableHintButtonText.text = PlayerPrefs.GetInt("hntdis") == 1 ? "enable hint" : "disable hint";

        // Restart is hidden in the tree event mode.
        RestartButton.SetActive(!(Common.GAME_MODE == Common.EGAME_MODE.TREE_EVENT));

        // The warning is cleared first because each check below ORs with activeSelf, so it stays
        // on once any event qualifies.
        EventsLoseProgresWarning.SetActive(false);

        // While the stored "mlc" value is below 10, the warning stays off and no event is checked.
        if (PlayerPrefs.GetInt("mlc") < 10)
        {
            return;
        }

        bool eventOpen = false;
        int progress = 0;

        Common.EGAME_MODE eventGM = Common.EGAME_MODE.COMPLETE_LEVELS_EVENT;
        eventOpen = EventsManager.GetEventsTimes()[eventGM].GetIsEventOpen() &&
                    !EventCompleteLevels.GetDidWinAndCollectReward();
        progress = EventCompleteLevels.GetProgress();
        EventsLoseProgresWarning.SetActive(EventsLoseProgresWarning.activeSelf || (eventOpen && progress > 0));

        eventGM = Common.EGAME_MODE.COLLECT_STARS_EVENT;
        eventOpen = EventsManager.GetEventsTimes()[eventGM].GetIsEventOpen() &&
                    !EventCollectStars.GetDidWinAndCollectReward();
        progress = EventCollectStars.GetProgress();
        EventsLoseProgresWarning.SetActive(EventsLoseProgresWarning.activeSelf || (eventOpen && progress > 0));

        eventGM = Common.EGAME_MODE.TREE_EVENT;
        eventOpen = EventsManager.GetEventsTimes()[eventGM].GetIsEventOpen() &&
                    !TreeEventManager.GetDidWinAndCollectReward();
        progress = TreeEventManager.GetMaxLevelCompleted();
        EventsLoseProgresWarning.SetActive(EventsLoseProgresWarning.activeSelf || (eventOpen && progress > 0));

        eventGM = Common.EGAME_MODE.COLLECT_ITEM_EVENT;
        eventOpen = EventsManager.GetEventsTimes()[eventGM].GetIsEventOpen() &&
                    !EventCollectItems.GetDidWinAndCollectReward();
        progress = EventCollectItems.GetProgress();
        EventsLoseProgresWarning.SetActive(EventsLoseProgresWarning.activeSelf || (eventOpen && progress > 0));

        // The booster event has no won-and-collected check, so being open with progress is enough.
        eventGM = Common.EGAME_MODE.START_WITH_BOOSTER;
        eventOpen = EventsManager.GetEventsTimes()[eventGM].GetIsEventOpen();
        progress = EventStartLevelWithBoost.GetProgress();
        EventsLoseProgresWarning.SetActive(EventsLoseProgresWarning.activeSelf || (eventOpen && progress > 0));
    }

    void ResetEventsProgress()
    {
        EventCollectItems.ResetProgress();
        EventCollectStars.ResetProgress();
        EventCompleteLevels.ResetProgress();
        EventStartLevelWithBoost.ResetProgress();
        TreeEventManager.ResetProgress();
    }

    public void OnClickMenu()
    {
        // Clicks are ignored while the controller reports CurrentlyIn.
        if (PanelController.instance.CurrentlyIn)
        {
            return;
        }

        PanelController.instance.PauseGame.Show();
        Audio.instance.playSound("Click");
    }

    public void RestartOnClick()
    {
        // Clicks are ignored while IsMoving is set.
        if (IsMoving)
        {
            return;
        }

        Audio.instance.playSound("Click");

        System.Action RestartPlease = () =>
        {
            ResetEventsProgress();

            AdsManager.CheckShowGameOverAd();

            // Null-checks ProjectSelector, as exit does.
            if (ProjectSelector.instance != null && ProjectSelector.instance.CurrentGameType ==
                ProjectSelector.GameType.BubbleShooter)
            {
                LevelsMapData.BeforeSceneChange();
                SceneManager.LoadScene("GameBbl");
            }
            else
            {
                // Outside the bubble shooter, a level-over analytics event is sent only after 3 or
                // more moves, and only if the analytics handler exists.
                if (OverRideEvents.instance.GetMovesUsed() >= 3 &&
                    AnalyticsHandler.instance != null)
                {
                    int level = OverRideEvents.instance.GetHandlerFileLevel();
                    AnalyticsHandler.instance.SendLevelOver(level, false, 0, 0, true);
                }

                LevelsMapData.BeforeSceneChange();
                SceneManager.LoadScene(OverRideEvents.instance.GetGameSceneName());
            }
        };

        if (Common.IsHeartsActive())
        {
            // LoseHeartPanel receives the action and decides whether it runs. Restart passes true
            // as the last argument, while exit passes false.
            LoseHeartPanel.instance.ShowWitchAction(RestartPlease, "Retry", this, true);
        }
        else
        {
            RestartPlease.Invoke();
        }
    }

    public void ExitOnClick()
    {
        if (IsMoving)
        {
            return;
        }

        Audio.instance.playSound("Click");

        System.Action ExitPlease = () =>
        {
            ResetEventsProgress();

            if (ProjectSelector.instance != null && ProjectSelector.instance.CurrentGameType ==
                ProjectSelector.GameType.BubbleShooter)
            {
                LevelsMapData.BeforeSceneChange();
                SceneManager.LoadScene("Map");
            }
            else
            {
                LevelsMapData.BeforeSceneChange();
                SceneManager.LoadScene(OverRideEvents.instance.GetMapSceneName());
            }
        };

        if (Common.IsHeartsActive())
        {
            LoseHeartPanel.instance.ShowWitchAction(ExitPlease, "Exit", this, false);
        }
        else
        {
            ExitPlease.Invoke();
        }
    }
}
