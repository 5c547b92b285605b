using UnityEngine;

/// <summary>
/// Boost items (0 missile, 1 bomb, 2 disco) destroyed, counted until a level is lost or left; the
/// event is won once "PiW" holds the event's id.
/// </summary>
public class EventCollectItems
{
    const string eventPref = "colITEMevent";

    public static int GetEventID()
    {
        return EventsManager.GetEventsTimes()[Common.EGAME_MODE.COLLECT_ITEM_EVENT].GetEventId();
    }

    public static bool GetDidWinAndCollectReward()
    {
        return PlayerPrefs.GetInt(eventPref + "PiW") == GetEventID();
    }

    public static void AddProgress(int itemType)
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
