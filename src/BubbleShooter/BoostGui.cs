/*
 * Tracks each boost button's progress toward a free boost and shows it on screen. `GameHandler`
 * reports each non-boost match by colour; a button counts only its own colour, and only while no
 * boost is active and it is not already ready. At its type's threshold the button is marked ready,
 * which shows a pulsing glow. Clicking a ready button hands the boost to `PlayerHandler` and
 * resets progress. Clicking one that is not ready opens the purchase flow through `GameGui`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BubbleShooter
{
    public class BoostGui : MonoBehaviour
    {
        public string BoostName;
        public const int BoostPrice = 9;
        public BallBaseLogic.BallObjectType boostType;
        private float maxRequire;
        private float currentCount;

        public Image Fill;
        public Image Effect;
        public GameObject Plus;

        private bool IsReady;
        private Color effectColor;
        private Vector3 scaleSource;

        private int fillCallsCount;

        public GameObject Finger;

        /// <summary>
        /// Sets the threshold by type: 15 matches for fireball and bomb, 20 for rockets, 25 for the
        /// multi-colour bomb. Any other type leaves it at 0.
        /// </summary>
        private void Awake()
        {
            if (boostType == BallBaseLogic.BallObjectType.FIREBALL)
            {
                maxRequire = 15;
            }
            if (boostType == BallBaseLogic.BallObjectType.BOMB)
            {
                maxRequire = 15;
            }
            if (boostType == BallBaseLogic.BallObjectType.ROCKETS)
            {
                maxRequire = 20;
            }
            if (boostType == BallBaseLogic.BallObjectType.MULTI_COLOR_BOMB)
            {
                maxRequire = 25;
            }
        }

        private void Start()
        {
            // The glow's colour and scale are stored here as the targets that `ShowEffect` fades
            // and pulses toward.
            effectColor = Effect.color;
            scaleSource = Effect.transform.localScale;
            GameHandler.instance.OnMatchedBallsNonBoosts += OnMatchedBallsNonBoosts;
            GameHandler.instance.ResetBoostsEvent += ResetBoostProgress;
            RefreshFill(0);
            // The start boosts chosen before the level ready their booster once: A the rockets, B the bomb, C the colour bomb.
            StartGameBoostData start = GameHandler.BoostData;
            // Each start boost is cleared once it is used, so it readies its button only once.
            if (start != null && boostType == BallBaseLogic.BallObjectType.ROCKETS && start.A > 0) { start.A = 0; OnReady(); }
            if (start != null && boostType == BallBaseLogic.BallObjectType.BOMB && start.B > 0) { start.B = 0; OnReady(); }
            if (start != null && boostType == BallBaseLogic.BallObjectType.MULTI_COLOR_BOMB && start.C > 0) { start.C = 0; OnReady(); }
        }

        private void ResetBoostProgress()
        {
            IsReady = false;
            currentCount = 0;
            RefreshFill(0);
            Plus.SetActive(true);
            Finger.SetActive(false);
        }

        private void OnMatchedBallsNonBoosts(BallBaseLogic.BallObjectColor color)
        {
            // Each boost counts only one colour: fireball A, bomb B, rockets C, multi-colour bomb
            // D.
            if (boostType == BallBaseLogic.BallObjectType.FIREBALL && color != BallBaseLogic.BallObjectColor.A)
            {
                return;
            }
            if (boostType == BallBaseLogic.BallObjectType.BOMB && color != BallBaseLogic.BallObjectColor.B)
            {
                return;
            }
            if (boostType == BallBaseLogic.BallObjectType.ROCKETS && color != BallBaseLogic.BallObjectColor.C)
            {
                return;
            }
            if (boostType == BallBaseLogic.BallObjectType.MULTI_COLOR_BOMB && color != BallBaseLogic.BallObjectColor.D)
            {
                return;
            }
            if (PlayerHandler.instance.IsBoostActive)
            {
                return;
            }
            if (IsReady)
            {
                return;
            }
            currentCount += 1;
            if (currentCount >= maxRequire)
            {
                OnReady();
            }
            // For example, 10 C matches on rockets give a fill of 10/20 = 0.5. At the threshold
            // this call, issued after `OnReady`, also targets 1.
            RefreshFill(currentCount / maxRequire);
        }

        public void BoostOnClick()
        {
            if (PlayerHandler.instance.IsBoostActive || InputHandler.instance.CantClick())
            {
                return;
            }
            if (IsReady)
            {
                Audio.instance.playSound("BoostClicked", 0.05f);
                PlayerHandler.instance.OnBoostUseClicked(this.boostType);
                ResetBoostProgress();
                // This preference is set after the first boost is used, which stops the finger
                // hint from appearing in later `OnReady` calls.
                if (PlayerPrefs.GetInt("prsbost") == 0)
                {
                    PlayerPrefs.SetInt("prsbost", 1);
                }
            }
            else
            {
                if (PanelController.instance.CurrentlyIn)
                {
                    return;
                }
                GameGui.instance.OnBuyBoost(this);
            }
        }
        private void RefreshFill(float precent)
        {
            // Each call gets a new token; a running `ShowFill` stops once a newer call changes
            // `fillCallsCount`, so only the latest target animates.
            StartCoroutine(ShowFill(precent, ++fillCallsCount));
        }
        public void OnReady()
        {
            IsReady = true;
            Plus.SetActive(false);
            StartCoroutine(ShowEffect());
            RefreshFill(1);
            Audio.instance.playSound("BoostReady", 0.05f);
            if (PlayerPrefs.GetInt("prsbost") == 0)
            {
                Finger.SetActive(true);
            }
        }

        IEnumerator ShowFill(float precent, int currentFillCallsCount)
        {
            // Starts from the current fill so that a superseded animation continues smoothly; the
            // fill reaches its target linearly over 1 s.
            float startPrecent = Fill.fillAmount;
            float startTime = Time.time;
            float normalizeTime = 0;

            while (normalizeTime < 1 && fillCallsCount == currentFillCallsCount)
            {
                normalizeTime = (Time.time - startTime) / (1f);
                normalizeTime = normalizeTime > 1 ? 1 : normalizeTime;

                Fill.fillAmount = startPrecent + (precent - startPrecent) * normalizeTime;

                yield return null;
            }
        }

        /// <summary>
        /// Fades the glow in over 0.5 s, then pulses its scale between 1× and 1.1× with 1 s per
        /// half while the button is ready. Once it is no longer ready, it fades out in 0.2 s,
        /// shrinks back from its current scale, and is hidden.
        /// </summary>
        IEnumerator ShowEffect()
        {
            Effect.gameObject.SetActive(true);
            var alpha = effectColor;
            alpha.a = 0;
            Vector3 scaleTarget = scaleSource * 1.1f;
            float startTime = Time.time;
            float normalizeTime = 0;

            while (normalizeTime < 1 && IsReady)
            {
                normalizeTime = (Time.time - startTime) / (.5f);
                normalizeTime = normalizeTime > 1 ? 1 : normalizeTime;
                Effect.color = Color.Lerp(alpha, effectColor, normalizeTime);
                yield return null;
            }

            while (IsReady)
            {
                startTime = Time.time;
                normalizeTime = 0;
                while (normalizeTime < 1 && IsReady)
                {
                    normalizeTime = (Time.time - startTime) / (1f);
                    normalizeTime = normalizeTime > 1 ? 1 : normalizeTime;
                    Effect.transform.localScale = Vector3.Lerp(scaleSource, scaleTarget, normalizeTime);
                    yield return null;
                }

                startTime = Time.time;
                normalizeTime = 0;
                while (normalizeTime < 1 && IsReady)
                {
                    normalizeTime = (Time.time - startTime) / (1f);
                    normalizeTime = normalizeTime > 1 ? 1 : normalizeTime;
                    Effect.transform.localScale = Vector3.Lerp(scaleTarget, scaleSource, normalizeTime);
                    yield return null;
                }
            }

            startTime = Time.time;
            normalizeTime = 0;
            scaleTarget = Effect.transform.localScale;
            while (normalizeTime < 1 && !IsReady)
            {
                normalizeTime = (Time.time - startTime) / (.2f);
                normalizeTime = normalizeTime > 1 ? 1 : normalizeTime;
                Effect.color = Color.Lerp(effectColor, alpha, normalizeTime);
                Effect.transform.localScale = Vector3.Lerp(scaleTarget, scaleSource, normalizeTime);
                yield return null;
            }

            // If the button became ready again during the fade-out, the glow is left active for
            // the new `ShowEffect` call.
            if (!IsReady)
            {
                Effect.gameObject.SetActive(false);
            }
        }
    }
}
