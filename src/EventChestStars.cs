/*
 * Tracks stars collected toward a chest in a timed event: progress is kept in PlayerPrefs under
 * keys built from eventPref, and reaching 40 lets a click grant one random prize. Claiming resets
 * progress to 0 and stores the current event id from EventsManager, which
 * GetDidWinAndCollectReward compares with the current id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventChestStars : MonoBehaviour
{
    const string eventPref = "colSTARchest";
    public const int needToCollect = 40;
    public static int LastWinStarsDelta;
    public static int GetEventID()
    {
        return EventsManager.GetEventsTimes()[Common.EGAME_MODE.COLLET_STARS_CHEST_EVENT].GetEventId();
    }
    static int GetLastStartedID()
    {
        return PlayerPrefs.GetInt(eventPref + "PiS");
    }
    static void SetLastStartedID()
    {
        PlayerPrefs.SetInt(eventPref + "PiS", GetEventID());
    }
    public static bool GetDidWinAndCollectReward()
    {
        // True only while the stored won id equals the current event id, so a new event id makes
        // it false again.
        return GetLastWonID() == GetEventID();
    }
    static int GetLastWonID()
    {
        return PlayerPrefs.GetInt(eventPref + "PiW");
    }
    static void SetLastWonID()
    {
        PlayerPrefs.SetInt(eventPref + "PiW", GetEventID());
    }

    public static void AddProgress(int amount)
    {
        // Zero or negative amounts are ignored, and no stars count while the stored mlc value is
        // 10 or less.
        if(amount <= 0)
        {
            return;
        }
        if (PlayerPrefs.GetInt("mlc") <= 10)
        {
            return;
        }
        PlayerPrefs.SetInt(eventPref + "Prog", GetProgress() + amount);
    }
    public static int GetProgress()
    {
        return PlayerPrefs.GetInt(eventPref + "Prog");
    }
    public static void ResetProgress()
    {
        PlayerPrefs.SetInt(eventPref + "Prog", 0);
    }
    public static string GetProgressButtonString()
    {
        int progress = GetProgress();
        if (progress >= needToCollect)
        {
            return "Click To Open";
        }
        // For example, 12 stars reads Collect 12/40 Stars.
        return "Collect "+GetProgress()+"/"+ needToCollect+" Stars";
    }
    public static void OnClickedEventButton()
    {

        // Clamps progress to 40 so any amount at or above the target qualifies; 55 becomes 40 and
        // equals needToCollect.
        int progress = GetProgress() > needToCollect ? needToCollect : GetProgress();
        bool canPrize = needToCollect == progress;
        if (!canPrize)
        {
            return;
        }
        int nonPlayBoostIndex = Random.Range(0, 3);
        int playBoostIndex = Random.Range(0, 3);
        int coinsIndex = Random.Range(0, 3);
        var all = new List<SinglePrize>();
        all.Add(PrizeManager.GetNonPlayObjectsBoosts()[nonPlayBoostIndex]);
        all.Add(PrizeManager.GetPlayObjectsBoosts()[playBoostIndex]);
        all.Add(PrizeManager.GetCoins()[coinsIndex]);
        // Copies one random entry of the three into the middle slot and clears the others, so only
        // that prize is granted and shown, flanked by the empty sprite.
        int pickedIndex = Random.Range(0, all.Count);
        all[1] = all[pickedIndex];
        all[0] = null;
        all[2] = null;
        var prizePanel = PrizePanel.instance;
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i] != null)
            {
                all[i].giveOneAction();
            }
            if (all[i] != null)
            {
                prizePanel.Images[i].sprite = all[i].BoostSprite;
                prizePanel.Texts[i].text = all[i].Name;
            }
            else
            {
                prizePanel.Images[i].sprite = ReferanceHandler.instance.EditorEmpty;
                prizePanel.Texts[i].text = string.Empty;
            }
        }
        prizePanel.gameObject.SetActive(true);

        prizePanel.gameObject.GetComponentInChildren<Button>(true).onClick.RemoveAllListeners();
        prizePanel.gameObject.GetComponentInChildren<Button>(true).onClick.AddListener(() =>
        {
            prizePanel.gameObject.SetActive(false);
            Audio.instance.playSound("Click", 0.05f);
        });
        // Only a claim clears progress, so stars beyond 40 are dropped rather than carried toward
        // the next chest.
        ResetProgress();
        SetLastWonID();
    }
}
