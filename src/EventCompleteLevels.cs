using UnityEngine;

/// <summary>
/// Levels won for the first time, counted until a level is lost or left; the event is won once
/// "PiW" holds the event's id.
/// </summary>
public class EventCompleteLevels
{
    const string eventPref = "comLVLevent";

    public static int GetEventID()
    {
        return EventsManager.GetEventsTimes()[Common.EGAME_MODE.COMPLETE_LEVELS_EVENT].GetEventId();
    }

    public static bool GetDidWinAndCollectReward()
    {
        return PlayerPrefs.GetInt(eventPref + "PiW") == GetEventID();
    }

    public static void AddProgress(int level)
    {
        PlayerPrefs.SetInt(eventPref + "Prog", GetProgress() + 1);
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
