using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// What the shell asks of the game it serves: its scene names, the level in play and its boosts
/// (1-3): the bar boosts and the play-object boosts (P) taken at the start of a level. A game
/// overrides the members that read its own handler.
/// </summary>
public class OverRideEvents : MonoBehaviour
{
    public static OverRideEvents instance;

    public string GameSceneName;
    public string MapSceneName = "Map";
    public string[] BoostNames;
    public string[] BoostPNames;
    /// <summary>Level files 1 to LevelFiles ship with each game; later levels play them again.</summary>
    public const int LevelFiles = 15;

    void Awake()
    {
        instance = this;
    }

    public virtual bool SpecialOfferActive()
    {
        return false;
    }

    public virtual int GetMovesUsed()
    {
        return 0;
    }

    public virtual int GetHandlerFileLevel()
    {
        return 0;
    }

    public string GetGameSceneName()
    {
        return GameSceneName;
    }

    public string GetMapSceneName()
    {
        return MapSceneName;
    }

    public string GetBoostName(int id)
    {
        return BoostNames[id - 1];
    }

    public string GetBoostKey(int id)
    {
        return "boost" + id;
    }

    public string GetBoostPName(int id)
    {
        return BoostPNames[id - 1];
    }

    public string GetBoostPKey(int id)
    {
        return Keys.StartGameBoost + id;
    }

    /// <summary>
    /// The map's next-level button: StartGamePanel for the level after the top one done.
    /// </summary>
    public void NextLevelOnClick()
    {
        int level = PlayerPrefs.GetInt("mlc") + 1;
        Common.GAME_MODE = Common.EGAME_MODE.NORMAL;
        StartGamePanel.instance.SetUp(level, level);
    }

    /// <summary>
    /// StartGamePanel's play button: the game's level fields from the panel, with the start
    /// boosts chosen on it (each used once), then the game scene.
    /// </summary>
    public void PlayOnClick()
    {
        StartGamePanel panel = StartGamePanel.instance;
        // With no lives left, the refill panel comes first and starts the level once lives are bought.
        if (LivesManager.GetLivesLeft() == 0)
        {
            FillHeartsPanel.instance.ShowWithAction(PlayOnClick, panel);
            return;
        }
        SetLevelFields(panel.LevelNumber, (panel.FileLevel - 1) % LevelFiles + 1, new StartGameBoostData { A = Use(panel.Boosts[0]), B = Use(panel.Boosts[1]), C = Use(panel.Boosts[2]) });
        LevelsMapData.BeforeSceneChange();
        SceneManager.LoadScene(GetGameSceneName());
    }

    static int Use(StartGameBoostParent boost)
    {
        if (!boost.IsActive())
            return 0;
        boost.OnUse();
        return 1;
    }

    /// <summary>Sets the game's level fields for the level its scene plays next.</summary>
    protected virtual void SetLevelFields(int levelNumber, int fileLevel, StartGameBoostData boosts)
    {
    }
}
