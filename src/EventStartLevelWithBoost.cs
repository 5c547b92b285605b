using UnityEngine;

/// <summary>
/// Levels won for the first time, counted until a level is lost or left.
/// </summary>
public class EventStartLevelWithBoost
{
    const string eventPref = "strtBOOSTevent";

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
