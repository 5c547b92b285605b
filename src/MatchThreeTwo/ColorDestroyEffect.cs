using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThreeTwo
{
    public class ColorDestroyEffect : MonoBehaviour
    {
        #region Variables

        #region Particle
        /// <summary>
        /// default => 0.2f
        /// </summary>
        public static float speed = 0.2f;

        /// <summary>
        /// Minimum percentage for removing connection
        /// </summary>
        public static float hidePrecent = 0.2f;

        /// <summary>
        /// From - To effect
        /// </summary>
        public Vector3 source;
        public Vector3 target;

        /// <summary>
        /// The object we use as effect
        /// </summary>
        public GameObject partPrefab;
        /// <summary>
        /// Adjust the efffect direction
        /// </summary>
        public Vector3 offSet;

        /// <summary>
        /// The amount of such effects adjusted one after another
        /// </summary>
        public int partsAmount = 10;
        /// <summary>
        /// The effect parts
        /// </summary>
        List<SpriteRenderer> parts = new List<SpriteRenderer>();
        /// <summary>
        /// Effect parent angel offset
        /// </summary>
        public float offsetParentAngel = 270;

        /// <summary>
        /// Effect fill rate, example - From - To
        /// </summary>
        public float fillRate = 0.8f;

        /// <summary>
        ///  Parant sway strengths
        /// </summary>
        float noiseStreangth = 0.15f;

        /// <summary>
        /// Noise part speed
        /// </summary>
        public float noiseSpeeds = 3;
        /// <summary>
        /// How many parts the noise paint
        /// </summary>
        int noiseParts = 50;
        #endregion
        #endregion

        #region Functions
        /// <summary>
        /// Load the effect in advance so that it does not cause lag
        /// @Cache
        /// </summary>
        public static void CacheLightningEffect()
        {
            // Every effect is kept active until the loop ends, so the pool hands out a different
            // instance on each pass instead of returning the same inactive one twenty times.
            List<GameObject> targetDummyList = new List<GameObject>();

            int preparumCount = 20;
            for (int i = 0; i < preparumCount; i++)
            {
                GameObject effect = ReferanceHandler.Get(ReferanceHandler.instance.Lightning);
                effect.SetActive(true);
                ColorDestroyEffect colorDestroyEffect = effect.GetComponent<ColorDestroyEffect>();
                // A corner-to-corner run builds the largest set of parts a board needs up front;
                // onlyCache stops before the coroutine, so nothing plays.
                colorDestroyEffect.RunEffect(Board.GetTile(0, 0), Board.GetTile(8, 8), 1, 1, 0, 1, true);
                targetDummyList.Add(effect);
            }

            for (int i = 0; i < targetDummyList.Count; i++)
            {
                targetDummyList[i].SetActive(false);
            }
        }

        /// <summary>
        /// Calculate the effect startup and stall
        /// </summary>
        /// <param name="duration">Effect duration</param>
        /// <param name="largestDistance">Acquires the longest distance between all effects to run at the same time and be perfectly synchronized.</param>
        /// <param name="delay">Effect launch delay</param>
        /// <param name="maxDelay">Acquires the maximum effect delay between all effects to run at the same time and be perfectly synchronized.</param>
        /// <param name="onlyCache">Should I just cache?</param>
        public void RunEffect(Tile sourceTile, Tile targetTile, float duration, float largestDistance, float delay, float maxDelay, bool onlyCache)
        {
            transform.localPosition = sourceTile.transform.position;
            transform.localEulerAngles = Vector3.zero;
            float localDistance = Vector3.Distance(sourceTile.transform.position, targetTile.transform.position);

            // Part count grows with distance plus one, so a zero-length beam still has a part;
            // with partsAmount 10 and distance 2.5 this gives 26.
            int currentMaxParts = (int)(partsAmount * localDistance) + 1;

            // The parts list only grows and is never trimmed, so a reused effect keeps the most
            // parts any earlier run needed.
            while (parts.Count < currentMaxParts)
            {
                var go = Instantiate(partPrefab);
                go.transform.SetParent(transform);
                parts.Add(go.GetComponent<SpriteRenderer>());
            }

            // Parts left over from a longer earlier run are hidden as well; the coroutine only
            // turns on the first currentMaxParts.
            for (int i = 0; i < parts.Count; i++)
            {
                parts[i].gameObject.SetActive(false);
            }

            if (!onlyCache) StartCoroutine(RunEffectC(sourceTile, targetTile, duration, largestDistance, delay, maxDelay, currentMaxParts));
        }

        private Noise CreateNoise(int number, float noiseStrength, float noiseSpeed, float localDistance)
        {
            Noise noise = new Noise();
            noise.position = new Vector3(0, ((float)number / noiseParts) * localDistance, 0);
            // Even and odd bumps get opposite signs, so neighbouring bumps bend the beam in
            // opposite directions.
            noise.forceX = UnityEngine.Random.Range(0, noiseStrength) * (number % 2 == 1 ? -1 : 1);
            noise.speed = noiseSpeed;
            return noise;
        }

        /// <summary>
        /// Effect raun coroutine
        /// </summary>
        /// <param name="largestDistance">Acquires the longest distance between all effects to run at the same time and be perfectly synchronized.</param>
        /// <param name="delay">Effect launch delay</param>
        /// <param name="maxDelay">Acquires the maximum effect delay between all effects to run at the same time and be perfectly synchronized.</param>
        IEnumerator RunEffectC(Tile sourceTile, Tile targetTile, float durationnn, float largestDistance, float delay, float maxDelay, int currentMaxParts)
        {
            bool hitParticleShow = false;
            var IdleParticle = null as GameObject;

            Vector3 startPosition = sourceTile.transform.position;
            Vector3 endPosition = targetTile.transform.position;

            float localDistance = Vector3.Distance(startPosition, endPosition);

            float duration = localDistance * speed;

            // Later or shorter beams run longer, so that every beam in a group ends at the same
            // moment; with largestDistance 5, speed 0.2, delay 0.1 and maxDelay 0.3 this gives 1.2
            // seconds.
            float largestDuration = largestDistance * speed - delay + maxDelay;
            // With the same numbers, the hide point is 5 * 0.2 * 0.8 - 0.1 + 0.3 = 1.0, so
            // myHidePrecent is 1.0 / 1.2, about 0.83.
            float hideTime = (largestDistance * speed) * (1 - hidePrecent) - delay + maxDelay;
            float myHidePrecent = hideTime / largestDuration;
            float growPrecent = duration * fillRate;

            // The beam sound starts only after the delay, so beams in a group that start later are
            // also heard later.
            if (delay > 0) yield return new WaitForSeconds(delay);

            // If the target tile was cleared or taken over by another hit during the delay, the
            // beam ends early and is hidden, before its sound starts.
            if (targetTile.GetMainObject() == null)
            {
                gameObject.SetActive(false);
                yield break;
            }

            if (targetTile.pendingHitData == null || targetTile.pendingHitData.parent.hitData == null || targetTile.pendingHitData.parent.hitData.tile != sourceTile)
            {
                gameObject.SetActive(false);
                yield break;
            }

            AudioSource soundEffect = Audio.instance.playSound("ObviNor2-Beam", 0.25f);

            float startTime = Time.time;
            float normalize = 0;

            float noiseSpeed = duration * noiseSpeeds;
            float noiseStrength = noiseStreangth;

            List<Noise> noises = new List<Noise>();

            var noisePartsAmount = noiseParts;
            for (int i = 0; i < noisePartsAmount; i++)
            {
                Noise noise = CreateNoise(i, noiseStrength, noiseSpeed, localDistance);
                noises.Add(noise);
            }


            for (int i = 0; i < currentMaxParts; i++)
            {
                // Each part is stretched by its own size, so a scale left from an earlier run still
                // ends at an equal share of the distance.
                parts[i].transform.localScale *= (localDistance / currentMaxParts) / parts[i].bounds.size.y;
            }

            float refScaleX = parts[0].transform.localScale.x;




            while (normalize < 1)
            {
                // Progress is measured against the shared largestDuration, not this beam's own
                // duration, so beams in a group stay in step.
                normalize = (Time.time - startTime) / largestDuration;
                normalize = normalize > 1 ? 1 : normalize;

                int noisesCount = noises.Count;
                for (int i = 0; i < noisesCount; i++)
                {
                    Noise noise = noises[i];
                    noise.position += Vector3.up * noise.speed * Time.deltaTime;
                    // Bumps that travel past the far end start again at the source, so the waver
                    // keeps flowing along the beam.
                    if (noise.position.y > localDistance)
                    {
                        noise.position = Vector3.zero;
                    }
                }


                for (int i = 0; i < currentMaxParts; i++)
                {
                    bool active = false;

                    Vector3 rollPos = Vector3.zero;

                    var partTransform = parts[i].transform;

                    // Each part's growth time is this beam's share of largestDuration times
                    // growPrecent, so beams grow in step across a group because they share one
                    // largestDuration.
                    float tDuration = (duration / largestDuration) * growPrecent; // partin duratini, relatif 'largestduration' a gore. yani diger particlelardan (connectionlardan) bagimsiz. ayni 'largestduration' kullanilarak senkronize edilebiliyor

                    // Parts appear one after another as progress passes each part's fraction; the
                    // last part is never shown and serves only as the end point for the part
                    // before it.
                    active = (normalize / tDuration) >= ((float)i / currentMaxParts) && (i != currentMaxParts - 1);

                    rollPos.y = localDistance * ((float)i / currentMaxParts);

                    // Because the check sits inside the part loop, the idle particle at the target
                    // is fetched at most once.
                    if (normalize / tDuration > .9f && IdleParticle == null)
                    {
                        IdleParticle = ReferanceHandler.Get(ReferanceHandler.instance.LightningItemHitIdleParticle);
                        IdleParticle.SetActive(true);
                        IdleParticle.transform.position = endPosition;
                    }

                    // noise'lari asiri guvenli bir sekilde calistir
                    // bunu burda yapmak zorundayim, cunku parcalarimdan (diger yamuk kisimlardan) konum almak zorundayim.
                    for (int j = 0; j < noisesCount; j++)
                    {
                        Noise currentNoise = noises[j];

                        float rollPosX = rollPos.x < 0 ? rollPos.x * -1 : rollPos.x;

                        float tDistance = rollPos.y < currentNoise.position.y ? currentNoise.position.y - rollPos.y : rollPos.y - currentNoise.position.y;
                        // A bump moves only parts that lie closer than the size of its force, so
                        // each bump bends a short stretch of the beam.
                        bool IsInRange = currentNoise.forceX > 0 ? (tDistance - rollPosX) < (currentNoise.forceX) : (tDistance - rollPosX) < (currentNoise.forceX * -1);
                        if (IsInRange)
                        {
                            float appl = 0;
                            if (currentNoise.forceX > 0)
                            {
                                appl = currentNoise.forceX - (tDistance - rollPosX);
                            }
                            else
                            {
                                appl = currentNoise.forceX + (tDistance - rollPosX);
                            }

                            // The waver fades to nothing once progress reaches 1 - 1.5 *
                            // hidePrecent; with the default 0.2 that is at 0.7.
                            float f = normalize / (1 - hidePrecent * 1.5f);

                            f = normalize < 0 ? 0 : f;
                            f = f > 1 ? 1 : f;

                            appl *= 1 - f;

                            rollPos.x += appl;
                        }
                    }

                    // Past the hide point, parts vanish from the target back toward the source,
                    // and the hit particle and sound play once.
                    if (normalize > myHidePrecent)
                    {
                        if (!hitParticleShow)
                        {
                            hitParticleShow = true;
                            GameObject hitParticle = ReferanceHandler.Get(ReferanceHandler.instance.LightningItemHitParticle);
                            hitParticle.SetActive(true);
                            hitParticle.transform.position = endPosition;

                            if (IdleParticle != null)
                            {
                                IdleParticle.SetActive(false);
                            }

                            Audio.instance.playSound("ObviNor2-2ColorDestroy", 0.15f);
                        }
                        float f2 = (normalize - myHidePrecent) / (1 - myHidePrecent);
                        f2 = f2 > 1 ? 1 : f2;
                        float selp = 1 - ((float)i / currentMaxParts);

                        if (selp <= f2)
                        {
                            active = false;
                            if (soundEffect != null)
                            {
                                soundEffect.Stop();
                                soundEffect = null;
                            }
                        }
                    }

                    partTransform.gameObject.SetActive(active);
                    partTransform.localPosition = rollPos;
                }



                // The parent rotation is cleared before neighbour distances and angles are
                // measured, then set again after.
                transform.localEulerAngles = Vector3.zero; // parcalari koordinat noktasinda olusturmak icin 

                for (int i = 0; i < currentMaxParts - 1; i++)
                {
                    var partTransform = parts[i].transform;

                    var p1 = partTransform.localPosition;
                    var p2 = parts[i + 1].transform.localPosition;
                    var pos = p1 + ((p2 - p1) * 0.5f);

                    partTransform.localPosition = pos;
                    // Each part is centred between itself and the next one and stretched to span
                    // that gap, which closes the seams the waver makes.
                    partTransform.localScale *= Vector3.Distance(p1, p2) / parts[i].bounds.size.y;

                    partTransform.localEulerAngles = offSet + (new Vector3(0, 0, AngleBetweenVector2(p1, p2)));

                    if (partTransform.localScale.x > refScaleX)
                    {
                        var refScale = partTransform.localScale;
                        refScale.x = refScaleX;
                        partTransform.localScale = refScale; // efect boyutlarini ayarla
                    }
                }

                float angel = AngleBetweenVector2(startPosition, endPosition);

                transform.localEulerAngles = new Vector3(0, 0, angel + offsetParentAngel); // acisini oyna direk cevir



                yield return 0;
            }
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Gives a signed angle in degrees from the +X axis, from -180 to 180, negative when vec2
        /// lies below vec1.
        /// </summary>
        public static float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
        {
            Vector2 diference = vec2 - vec1;
            float sign = (vec2.y < vec1.y) ? -1.0f : 1.0f;
            return Vector2.Angle(Vector2.right, diference) * sign;
        }

        #endregion
    }

    public class Noise
    {
        public Vector3 position;
        public float forceX;
        public float speed;
    }
}
