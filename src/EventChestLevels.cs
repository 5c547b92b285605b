/*
 * Grants a chest each time the count stored under the mlc key reaches a threshold that starts at
 * 30 and rises by 30 for each chest already collected. The button text and the click handler both
 * compute the threshold from the collected count, and only a click on a reached threshold grants a
 * prize and advances that count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventChestLevels : MonoBehaviour
{
    const string eventPref = "comLVLchest";
    const int levelsGap = 30;

    public static int GetCollectedProgress()
    {
        return PlayerPrefs.GetInt("comLVLchestcProg");
    }

    static void AddCollectedProgress()
    {
        PlayerPrefs.SetInt("comLVLchestcProg", GetCollectedProgress()+1);
    }

    static int GetLevelByProgress(int progress)
    {
        // Progress 0 needs 30, 1 needs 60, 2 needs 90.
        return (progress + 1) * levelsGap;
    }
    public static string GetProgressButtonString()
    {
        int needed = GetLevelByProgress(GetCollectedProgress());
        int won = PlayerPrefs.GetInt("mlc");
        if(won >= needed)
        {
            return "Click To Open";
        }
        return "Win Level " + GetLevelByProgress(GetCollectedProgress());
    }
    public static void OnClickedEventButton()
    {
        int won = PlayerPrefs.GetInt("mlc");
        int needed = GetLevelByProgress(GetCollectedProgress());
        bool canPrize = won >= needed;
        if(!canPrize)
        {
            return;
        }
        int nonPlayBoostIndex = UnityEngine.Random.Range(0, 3);
        int playBoostIndex = UnityEngine.Random.Range(0, 3);
        int coinsIndex = UnityEngine.Random.Range(0, 3);
        var all = new List<SinglePrize>();
        all.Add(PrizeManager.GetNonPlayObjectsBoosts()[nonPlayBoostIndex]);
        all.Add(PrizeManager.GetPlayObjectsBoosts()[playBoostIndex]);
        all.Add(PrizeManager.GetCoins()[coinsIndex]);
        // One random entry of the three is copied into the middle slot and the outer slots are
        // cleared, so exactly one prize is granted and shown in the center, with the empty sprite
        // and text on both sides.
        int pickedIndex = UnityEngine.Random.Range(0, all.Count);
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
        // Advancing the count raises the threshold by 30, so if the mlc count is far ahead each
        // click opens one more chest.
        AddCollectedProgress();
    }
}
