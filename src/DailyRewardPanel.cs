/*
 * Runs a once-per-day pick-a-card reward: nine cards named Card1 to Card9 flip in a staggered
 * wave, the player picks one, all flip to reveal prizes, and the picked card grows into the center
 * before its prize is granted. The collected day number is stored in PlayerPrefs and compared with
 * the current day. All motion goes through the RunC coroutine, and CanClick blocks picks until the
 * opening wave ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardPanel : MenuPanel
{
    bool CanClick;
    bool cached;
    /// <summary>
    /// Filled on the first Reset; its keys are the nine card transforms, and each card returns to
    /// these positions whenever the panel opens.
    /// </summary>
    Dictionary<Transform, Vector3> cardsStartPos = new Dictionary<Transform, Vector3>();
    Dictionary<Transform, SinglePrize> cardsGiftDic = new Dictionary<Transform, SinglePrize>();
    public PrizePanel PrizePanel;
    public static bool CanShowDailyReward()
    {
        int day = AnalyticsHandler.GetDayNumber();
        return !(day == GetLastDayCollected());
    }

    static int GetLastDayCollected()
    {
        return PlayerPrefs.GetInt("DRLDC");
    }
    static void SetLastDayCollected()
    {
        PlayerPrefs.SetInt("DRLDC", AnalyticsHandler.GetDayNumber());
    }
    public void DailyRewardButtonOnClick()
    {
        Audio.instance.playSound("Click", 0.05f);
        Show();
    }

    void Reset()
    {
        // Start positions and the shuffled prize assignment are built only on the first Reset, so
        // each card keeps the same prize for every later opening of this panel instance.
        if (!cached)
        {
            cached = true;
            for (int i = 1; i <= 9; i++)
            {
                var cardT = transform.Find("Card" + i);
                cardsStartPos.Add(cardT, cardT.localPosition);
            }
            SetPrizeList();
        }
        for (int i = 1; i <= 9; i++)
        {
            var cardT = transform.Find("Card" + i);
            cardT.localPosition = cardsStartPos[cardT];
            cardT.localScale = Vector3.one;
        }
    }
    private void OnEnable()
    {
        CanClick = false;
        Reset();
        for (int i = 1; i <= 9; i++)
        {
            var cardT = transform.Find("Card" + i);
            cardT.GetComponent<Button>().onClick.RemoveAllListeners();
            cardT.GetComponent<Button>().onClick.AddListener(() => OnCardClicked(cardT));

            // Copies i because the lambdas below capture it and the for variable is shared across
            // iterations; without the copy every onEnd would run after the loop and see 10.
            int index = i;
            // Scale x goes from -1 to 1, a horizontal flip; onMiddle shows the gift holder at the
            // halfway point, when x is 0 and the card is edge-on.
            Action<float> onRun = (float f) => cardT.localScale = Vector3.Lerp(new Vector3(-1, 1, 1), new Vector3(1, 1, 1), f);
            Action onStart = null;
            Action onMiddle = () => cardT.Find("giftHolder").gameObject.SetActive(true);
            Action onEnd = () => 
            {
                if(index == 9)
                {
                    CanClick = true;
                }
            };
            float duration = 0.2f;
            // Each card starts 0.05 s after the previous one, so Card9 starts at 0.45 s and
            // finishes last at 0.65 s, which is why only its onEnd enables clicks.
            float delay = i * 0.05f;

            cardT.Find("giftHolder").gameObject.SetActive(false);
            cardT.Find("prizeImage").gameObject.SetActive(false);
            StartCoroutine(RunC(onRun, onStart, onMiddle, onEnd, duration, delay));
        }
    }
    void SetPrizeList()
    {
        List<SinglePrize> prizesList = new List<SinglePrize>();
        prizesList.Add(PrizeManager.GetNonPlayObjectsBoosts()[0]);
        prizesList.Add(PrizeManager.GetPlayObjectsBoosts()[0]);
        prizesList.Add(PrizeManager.GetCoins()[0]);

        prizesList.Add(PrizeManager.GetNonPlayObjectsBoosts()[1]);
        prizesList.Add(PrizeManager.GetPlayObjectsBoosts()[1]);
        prizesList.Add(PrizeManager.GetCoins()[1]);

        prizesList.Add(PrizeManager.GetNonPlayObjectsBoosts()[2]);
        prizesList.Add(PrizeManager.GetPlayObjectsBoosts()[2]);
        prizesList.Add(PrizeManager.GetCoins()[2]);

        List<SinglePrize> shuffledPrizes = new List<SinglePrize>();

        while(prizesList.Count > 0)
        {
            // Removing a random element on each pass shuffles the nine prizes; each category
            // contributes its entries 0, 1 and 2.
            int i = UnityEngine.Random.Range(0, prizesList.Count);
            shuffledPrizes.Add(prizesList[i]);
            prizesList.RemoveAt(i);
        }
        cardsGiftDic.Clear();
        int index = 0;
        foreach(var card in cardsStartPos.Keys)
        {
            cardsGiftDic.Add(card, shuffledPrizes[index]);
            index++;
        }
    }
    public void OnClickOkPrize()
    {
        PrizePanel.gameObject.SetActive(false);
        Audio.instance.playSound("Click", 0.05f);
        MapUIPositioner.instance.Start();
        Hide();
    }
    void OnCardClicked(Transform cardT)
    {
        if(!CanClick)
        {
            return;
        }
        // Cleared first so further taps during the reveal are ignored; only OnEnable's final onEnd
        // sets it back to true.
        CanClick = false;
        Audio.instance.playSound("Click", 0.05f);

        RevealAllCards(cardT);
    }
    void RevealAllCards(Transform choosenCard)
    {
        for (int i = 1; i <= 9; i++)
        {
            var cardT = transform.Find("Card" + i);
            cardT.GetComponent<Button>().onClick.RemoveAllListeners();
            var prize = cardsGiftDic[cardT];
            Image prizeImage = cardT.Find("prizeImage").GetComponent<Image>();
            prizeImage.sprite = prize.BoostSprite;

            int index = i;
            Action<float> onRun = (float f) => cardT.localScale = Vector3.Lerp(new Vector3(1, 1, 1), new Vector3(-1, 1, 1), f);
            Action onStart = null;
            Action onMiddle = () => 
            {
                cardT.Find("giftHolder").gameObject.SetActive(false);
                prizeImage.gameObject.SetActive(true);
            };
            Action onEnd = () => 
            {
                // Card9 finishes last, so the picked card moves to the center only after every
                // card is revealed.
                if (index == 9)
                {
                    MoveCardToCenter(choosenCard);
                }
            };
            float duration = 0.2f;
            float delay = i * 0.05f;
            StartCoroutine(RunC(onRun, onStart, onMiddle, onEnd, duration, delay));
        }
    }
    private void MoveCardToCenter(Transform card)
    {
        Action<float> onRun = (float f) =>
        {
            card.localScale = Vector3.Lerp(new Vector3(-1, 1, 1), new Vector3(-2, 2, 2), f);
            // Lerps from the card's current position each frame, so it closes in on the center and
            // lands exactly on it when f reaches 1.
            card.localPosition = Vector3.Lerp(card.localPosition, Vector3.zero, f);
        };
        Action onStart = () => card.SetAsLastSibling();
        Action onMiddle = () => { };
        Action onEnd = () =>
        {
            SinglePrize prize = cardsGiftDic[card];

            for (int i = 0; i < 3; i++)
            {
                PrizePanel.Images[i].gameObject.SetActive(false);
                PrizePanel.Texts[i].gameObject.SetActive(false);
            }
            PrizePanel.Images[1].gameObject.SetActive(true);
            PrizePanel.Texts[1].gameObject.SetActive(true);

            PrizePanel.Images[1].sprite = prize.BoostSprite;
            PrizePanel.Texts[1].text = prize.Name;
            prize.giveOneAction();
            // Saving today's day number makes CanShowDailyReward return false until the day number
            // changes.
            SetLastDayCollected();
            PrizePanel.gameObject.SetActive(true);
            PrizePanel.GetComponentInChildren<Button>(true).onClick.RemoveAllListeners();
            PrizePanel.GetComponentInChildren<Button>(true).onClick.AddListener(OnClickOkPrize);
        };
        float duration = 0.2f;
        float delay = 0;
        StartCoroutine(RunC(onRun, onStart, onMiddle, onEnd, duration, delay));
    }
    /// <summary>
    /// Waits delay seconds, calls onStart, then each frame passes onRun a progress from 0 to 1 over
    /// duration seconds, fires onMiddle once when progress first reaches 0.5, and calls onEnd after
    /// the frame where it hits 1. With duration 0.2, a frame 0.1 s in gives 0.5.
    /// </summary>
    IEnumerator RunC(Action<float> onRun,Action onStart,Action onMiddle, Action onEnd, float duration,float delay)
    {
        yield return new WaitForSeconds(delay);
        if (onStart != null)
        {
            onStart();
        }
        float startTime = Time.time;
        float normalize = 0;
        while(normalize<1)
        {
            normalize = (Time.time - startTime) / duration;
            normalize = normalize > 1 ? 1 : normalize;
            if (normalize >= 0.5f && onMiddle != null)
            {
                onMiddle();
                onMiddle = null;
            }
            onRun(normalize);
            yield return null;
        }
        if(onEnd != null)
        {
            onEnd();
        }
    }
}
