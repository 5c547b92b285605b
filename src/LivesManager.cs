/*
 * Tracks a regenerating pool of up to five lives, stored as one PlayerPrefs timestamp rather than
 * as a count. The current count and the countdown to the next life are both computed on demand
 * from that stamp and the current time. Each life takes 30 minutes to return. Taking or adding a
 * life moves the stamp by one interval. The public toggles in Update call the static operations
 * when set in the inspector.
 */
using UnityEngine;




public class LivesManager : MonoBehaviour
{
    /// <summary>
    /// Starts true so the first read loads from PlayerPrefs; each write sets it again so the next
    /// read reloads.
    /// </summary>
    static bool dirty = true;
    static int cachedStamp;

    public bool addL;
    public bool takeL;
    public bool add1L;

    /// <summary>
    /// Each toggle works as a one-shot trigger: it is cleared before its action runs, so the action
    /// fires once per setting.
    /// </summary>
    void Update()
    {
        if (addL)
        {
            addL = false;
            AddLives();
        }

        if (takeL)
        {
            takeL = false;
            TakeLive();
        }

        if (add1L)
        {
            add1L = false;
            AddOneLive();
        }
    }

    static int GetZeroLivesStamp()
    {
        if (dirty)
        {
            dirty = false;
            // A missing key reads as 0, which computes as full lives.
            cachedStamp = PlayerPrefs.GetInt("zls");
        }

        return cachedStamp;
    }

    static void SetZeroLivesStamp(int timeStamp)
    {
        PlayerPrefs.SetInt("zls", timeStamp);
        dirty = true;
    }

    const int liveFillTime = 30;
    const int maxLivesNumber = 5;

    public static int GetLivesLeft()
    {
        int zeroLivesStamp = GetZeroLivesStamp();
        int currentStamp = AnalyticsHandler.GetTimeStamp();
        int time = liveFillTime * 60;
        int deltaTime = currentStamp - zeroLivesStamp;
        int backwardTime = maxLivesNumber * time;
        // Lives equal five at the stamp and drop by one for each 1800 seconds before it. For
        // example, stamp = now + 1000 gives 9000 - 1000 = 8000, and 8000 / 1800 = 4.
        int newZeroTime = backwardTime + deltaTime;
        int currentLives = newZeroTime / time;

        // Time past the stamp keeps adding to the sum, so the count is capped at five.
        return currentLives > maxLivesNumber ? maxLivesNumber : currentLives;
    }

    public static string GetNextLivesTimeString()
    {
        int zeroLivesStamp = GetZeroLivesStamp();
        int currentStamp = AnalyticsHandler.GetTimeStamp();
        int time = liveFillTime * 60;
        int deltaTime = currentStamp - zeroLivesStamp;
        int backwardTime = maxLivesNumber * time;
        int newZeroTime = backwardTime + deltaTime;
        int currentLives = newZeroTime / time;

        if (currentLives >= maxLivesNumber)
        {
            return "Full";
        }

        // Seconds left until the count rises. Continuing the example, 8000 - 7200 = 800 seconds
        // into the interval leaves 1000, shown as 16:40.
        int nextTime = time - (newZeroTime - time * currentLives);

        int mins = nextTime / 60;
        int secs = nextTime % 60;

        string res = (mins > 9 ? mins.ToString() : "0" + mins.ToString()) + ":" + (secs > 9 ? secs.ToString() : "0" + secs.ToString());

        return res;
    }

    public static void AddLives()
    {
        // Stamp 0 lies far in the past, so the count reads as full.
        SetZeroLivesStamp(0);
    }

    public static void AddOneLive()
    {
        int zeroLivesStamp = GetZeroLivesStamp();
        int current = GetLivesLeft();

        if (current == maxLivesNumber)
        {
            return;
        }

        int time = liveFillTime * 60;

        // Moving the stamp 1800 seconds earlier raises the computed count by one.
        int newZeroTime = zeroLivesStamp - time;

        SetZeroLivesStamp(newZeroTime);
    }

    public static void TakeLive()
    {
        int zeroLivesStamp = GetZeroLivesStamp();
        int currentStamp = AnalyticsHandler.GetTimeStamp();
        int current = GetLivesLeft();
        if (current == 0)
        {
            return;
        }

        // From full, the stamp is first reset to now, so time banked past full is discarded and
        // the next step leaves exactly four lives.
        if (current >= maxLivesNumber)
        {
            zeroLivesStamp = currentStamp;
        }

        int time = liveFillTime * 60;
        int newZeroTime = zeroLivesStamp + time;

        SetZeroLivesStamp(newZeroTime);

    }

    public static bool IsLivesFull()
    {
        return GetLivesLeft() >= maxLivesNumber;
    }
}
