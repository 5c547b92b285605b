using UnityEngine.SceneManagement;

/// <summary>
/// The map's bonus-levels button leads to the tree event while it is open and not yet won.
/// </summary>
public static class BonusEventHandler
{
    public static bool CanShowEventButton()
    {
        return EventsManager.GetEventsTimes()[Common.EGAME_MODE.TREE_EVENT].GetIsEventOpen() &&
               !TreeEventManager.GetDidWinAndCollectReward();
    }

    /// <summary>
    /// The event scene reads its progress under the current mode's prefix, so it is entered in tree mode.
    /// </summary>
    public static void OnClickedEventButton()
    {
        Audio.instance.playSound("Click", 0.05f);
        Common.GAME_MODE = Common.EGAME_MODE.TREE_EVENT;
        LevelsMapData.BeforeSceneChange();
        SceneManager.LoadScene("TreeEvent");
    }
}
