using UnityEngine;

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
}
