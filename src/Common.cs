using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mode a level is played in and the PlayerPrefs key prefix of each mode (none for NORMAL, so
/// normal progress keeps the bare keys such as "mlc").
/// </summary>
public class Common : MonoBehaviour
{
    public enum EGAME_MODE { NORMAL, TREE_EVENT, HILL_EVENT, COMPLETE_LEVELS_EVENT, COLLECT_STARS_EVENT, COLLECT_ITEM_EVENT, START_WITH_BOOSTER, COLLET_STARS_CHEST_EVENT }

    public static Common instance;
    public static EGAME_MODE GAME_MODE = EGAME_MODE.NORMAL;
    public Text CurrencyText;

    void Awake()
    {
        instance = this;
    }

    public static string GetSpecificGameModePrefix(EGAME_MODE mode)
    {
        return mode == EGAME_MODE.NORMAL ? "" : mode.ToString();
    }

    public static string GetCurrentGameModePrefix()
    {
        return GetSpecificGameModePrefix(GAME_MODE);
    }

    /// <summary>
    /// Lives are spent on every level.
    /// </summary>
    public static bool IsHeartsActive()
    {
        return true;
    }

    /// <summary>
    /// Tutorials belong to the normal levels; event levels show none.
    /// </summary>
    public static bool CanShowTutorial()
    {
        return GAME_MODE == EGAME_MODE.NORMAL;
    }
}
