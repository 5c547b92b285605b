using UnityEngine;

/// <summary>
/// Stars won, counted until a level is lost or left; the event is won once "PiW" holds the event's
/// id.
/// </summary>
public class EventCollectStars
{
    const string eventPref = "colSTARevent";

    public static int GetEventID()
    {
        return EventsManager.GetEventsTimes()[Common.EGAME_MODE.COLLECT_STARS_EVENT].GetEventId();
    }

    public static bool GetDidWinAndCollectReward()
    {
        return PlayerPrefs.GetInt(eventPref + "PiW") == GetEventID();
    }

    public static void AddProgress(int stars)
    {
        if (stars <= 0)
        {
            return;
        }
        PlayerPrefs.SetInt(eventPref + "Prog", GetProgress() + stars);
    }

    public static int GetProgress()
    {
        return PlayerPrefs.GetInt(eventPref + "Prog");
    }

    public static void ResetProgress()
    {
        PlayerPrefs.SetInt(eventPref + "Prog", 0);
    }
}
