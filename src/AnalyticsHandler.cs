using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The real clock (Unix seconds and day number), the device id, the server calls of the shell and
/// the analytics events, which are only logged here.
/// </summary>
public class AnalyticsHandler : MonoBehaviour
{
    public static AnalyticsHandler instance;

    void Awake()
    {
        instance = this;
    }

    public static int GetTimeStamp()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static int GetDayNumber()
    {
        return GetTimeStamp() / (24 * 60 * 60);
    }

    public string GetAndroidId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Posts the form; the reply body goes to onSuccess, a network or HTTP error to onError.
    /// </summary>
    public IEnumerator ServerCallNew(string url, WWWForm form, Action<string> onSuccess, Action onError)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                onError();
            }
            else
            {
                onSuccess(www.downloadHandler.text);
            }
        }
    }

    /// <summary>
    /// No offer campaign is configured without the analytics service.
    /// </summary>
    public bool CanShowSpecialOffer()
    {
        return false;
    }

    public void OnLevelStarted(int level)
    {
        Debug.Log("Analytics: level " + level + " started");
    }

    public void SendLevelOver(int level, bool win, int score, int stars, bool quit)
    {
        Debug.Log("Analytics: level " + level + " over, win " + win + ", score " + score + ", stars " + stars + ", quit " + quit);
    }
}
