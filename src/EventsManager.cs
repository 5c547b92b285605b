using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The timed events, read from Assets/Settings/events.json: each event mode repeats every "period"
/// seconds from "start" (Unix seconds) and stays open for "open" seconds of each round.
/// </summary>
public static class EventsManager
{
    public static Dictionary<Common.EGAME_MODE, EventTime> GetEventsTimes()
    {
        JSONNode settings = JSON.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Settings", "events.json")));
        var times = new Dictionary<Common.EGAME_MODE, EventTime>();
        foreach (string mode in settings.AsObject.Keys)
        {
            JSONNode e = settings[mode];
            times[(Common.EGAME_MODE)System.Enum.Parse(typeof(Common.EGAME_MODE), mode)] =
                new EventTime(int.Parse(e["start"]), int.Parse(e["period"]), int.Parse(e["open"]));
        }
        return times;
    }

    public static string SecondsToStrings(int seconds)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }
}

/// <summary>
/// One event's rounds on the real clock. Round ids start at 1, so an unset PlayerPrefs id (0) never
/// matches a round.
/// </summary>
public class EventTime
{
    readonly int start, period, open;

    public EventTime(int start, int period, int open)
    {
        this.start = start;
        this.period = period;
        this.open = open;
    }

    int Elapsed()
    {
        return AnalyticsHandler.GetTimeStamp() - start;
    }

    public int GetEventId()
    {
        return Elapsed() < 0 ? 0 : Elapsed() / period + 1;
    }

    public bool GetIsEventOpen()
    {
        return Elapsed() >= 0 && Elapsed() % period < open;
    }

    public int GetSecondsToEnd()
    {
        return open - Elapsed() % period;
    }
}
