/*
 * Pops a currency counter in and out, showing the amount saved under the PlayerPrefs key "cur".
 * Show activates the object, refreshes the text and scales it from zero to 110% and then down to
 * its resting size. Hide scales it up slightly, shrinks it to zero and deactivates it. ShowCount
 * works as a generation token, so starting a newer animation stops an older one partway through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCurrency : MonoBehaviour
{
    public Text CurrencyText;
    /// <summary>
    /// Each animation start increments this, and a coroutine keeps running only while its captured
    /// copy still matches.
    /// </summary>
    int ShowCount = 0;
    /// <summary>
    /// Blocks repeated Show calls. Hide clears it without any check.
    /// </summary>
    bool IsIn;
    Vector3 startScale;

    void Awake()
    {
        // The resting size that both animations return to or start from.
        startScale = transform.localScale;
    }

    public void Show()
    {
        if (IsIn)
            return;
        IsIn = true;
        gameObject.SetActive(true);
        UpdateAmount();
        StartCoroutine(ShowC());
    }

    public void Hide()
    {
        IsIn = false;
        StartCoroutine(HideC());
    }

    public void UpdateAmount()
    {
        // GetInt gives 0 when the key is absent.
        CurrencyText.text = PlayerPrefs.GetInt("cur").ToString();
    }

    IEnumerator ShowC()
    {
        float startTime = Time.time;
        float normalizeTime = 0f;

        ShowCount++;
        int showCount = ShowCount;
        // Grows for 0.3 s and then settles for 0.1 s. Example: at 0.15 s the scale is 0.5 × 1.1 =
        // 55% of the start scale.
        while (normalizeTime < 1 && showCount == ShowCount)
        {
            normalizeTime = (Time.time - startTime) / 0.3f;
            // The clamp makes the last frame land exactly on the target.
            normalizeTime = normalizeTime > 1f ? 1f : normalizeTime;

            transform.localScale = Vector3.Lerp(Vector3.zero, startScale * 1.1f, normalizeTime);
            yield return null;
        }

        startTime = Time.time;
        normalizeTime = 0f;
        while (normalizeTime < 1 && showCount == ShowCount)
        {
            normalizeTime = (Time.time - startTime) / 0.1f;
            normalizeTime = normalizeTime > 1f ? 1f : normalizeTime;

            transform.localScale = Vector3.Lerp(startScale * 1.1f, startScale, normalizeTime);
            yield return null;
        }
    }

    IEnumerator HideC()
    {
        float startTime = Time.time;
        float normalizeTime = 0f;

        ShowCount++;
        int showCount = ShowCount;
        while (normalizeTime < 1 && showCount == ShowCount)
        {
            normalizeTime = (Time.time - startTime) / 0.1f;
            normalizeTime = normalizeTime > 1f ? 1f : normalizeTime;

            transform.localScale = Vector3.Lerp(startScale, startScale * 1.1f, normalizeTime);
            yield return null;
        }

        startTime = Time.time;
        normalizeTime = 0f;
        while (normalizeTime < 1 && showCount == ShowCount)
        {
            normalizeTime = (Time.time - startTime) / 0.3f;
            normalizeTime = normalizeTime > 1f ? 1f : normalizeTime;

            transform.localScale = Vector3.Lerp(startScale * 1.1f, Vector3.zero, normalizeTime);
            yield return null;
        }
        // Deactivates only if no newer Show or Hide has started, so a Show during the shrink keeps
        // the object visible.
        if (ShowCount == showCount)
            gameObject.SetActive(false);
    }
}
