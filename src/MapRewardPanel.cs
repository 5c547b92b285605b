/*
 * Shows a reward panel for up to three prize kinds: coins, no-ads and an unlocked level. SetUp
 * switches each prize object on or off, fills in its text, then spaces the shown ones evenly
 * across PrizeParent's width before calling Show. ManageStart stores the object in the static
 * instance field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapRewardPanel : MenuPanel, IManageStart
{
    public static MapRewardPanel instance;

    public RectTransform CoinsParent;
    public RectTransform NoAdsParent;
    public RectTransform LevelUnlockedParent;
    public RectTransform PrizeParent;

    public void ManageStart()
    {
        Init();
    }

    public int Priority()
    {
        return 0;
    }

    private void Init()
    {
        instance = this;
    }

    public void SetUp(int coins, bool noads, int level)
    {
        List<RectTransform> actives = new List<RectTransform>();

        // A prize with zero or negative coins, or level 0 or below, is hidden and left out of the
        // layout.
        if (coins > 0)
        {
            CoinsParent.Find("Text").GetComponent<Text>().text = coins + "\nCoins";
            actives.Add(CoinsParent);
            CoinsParent.gameObject.SetActive(true);
        }
        else
        {
            CoinsParent.gameObject.SetActive(false);
        }

        if (noads)
        {
            actives.Add(NoAdsParent);
            NoAdsParent.gameObject.SetActive(true);
        }
        else
        {
            NoAdsParent.gameObject.SetActive(false);
        }

        if (level > 0)
        {
            LevelUnlockedParent.Find("Text").GetComponent<Text>().text = "Level\n" + level;
            actives.Add(LevelUnlockedParent);
            LevelUnlockedParent.gameObject.SetActive(true);
        }
        else
        {
            LevelUnlockedParent.gameObject.SetActive(false);
        }

        // With no prizes, only an error is logged: the loop does nothing and the panel is still
        // shown.
        if (actives.Count == 0)
        {
            Debug.LogError("Error 4387");
        }

        for (int i = 0; i < actives.Count; i++)
        {
            // The width is split into Count+1 equal parts around zero. With width 600 and two
            // prizes, x is 200 and the prizes sit at -100 and 100, while each keeps its own y.
            float x = PrizeParent.sizeDelta.x / (actives.Count + 1);
            Vector3 tgtPosition = new Vector3(x * (i + 1) - PrizeParent.sizeDelta.x * 0.5f,
                actives[i].transform.localPosition.y,
                0);
            actives[i].transform.localPosition = tgtPosition;
        }

        Show();
    }
}
