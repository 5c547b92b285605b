/*
 * Moves its object along an arched path from where it stands to a target over a fixed duration,
 * spinning it and optionally scaling it and turning another transform to face the way it travels.
 * Show records the two endpoints and starts MoveSpin, which runs once per frame until done, then
 * calls the callback and either hides or destroys the object. A static pool shared by every
 * instance files GameObjects under MainAndSub keys: Add registers them and Get hands back one that
 * is inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThreeTwo
{
    public class CurveLerp : MonoBehaviour
    {
        /// <summary>
        /// Gideceǧi yer
        /// </summary>
        public Vector3 startPos, endPos;

        public bool LookAt;
        public Transform LookAtT;
        public Vector3 LookAtOffSet;
        [HideInInspector]
        public float endScale = 1;
        [HideInInspector]
        public float startScale = 1;

        [HideInInspector]
        public float duration = 1f;
        [HideInInspector]
        public float rotationSpeed = 600;
        public float bendMultiplyP = 1;
        public float bendMultiplyN = 1;
        [HideInInspector]
        public bool forceUp = false;

        /// <summary>
        /// Activates the object before starting the coroutine, because Unity cannot start a
        /// coroutine on an inactive object.
        /// </summary>
        public void Show(Vector3 target, bool destroy, System.Action onFinish = null)
        {
            transform.localEulerAngles = Vector3.zero;
            gameObject.SetActive(true);
            startPos = transform.position;
            endPos = target;
            StartCoroutine(MoveSpin(destroy, onFinish));
        }

        IEnumerator MoveSpin(bool destroy, Action onFinish)
        {
            // Scale'i ayarla
            Vector3 startScaleV = Vector3.one * startScale;
            Vector3 endScaleV = Vector3.one * endScale;
            // Konumlari ayarla
            Vector3 startPosition = startPos;
            Vector3 endPosition = endPos;

            // The bend size is random, between 2.5 × bendMultiplyN and 4.5 × bendMultiplyP. The y
            // sign points the arc up when moving downward or when forceUp is set, and z always
            // gets the positive value. For example, a bend of 3 going from y 5 to y 1 gives (0, 3,
            // 3).
            float randomBend = UnityEngine.Random.Range(2.5f * bendMultiplyN, 4.5f * bendMultiplyP);
            var positivity = startPos.y > endPos.y || forceUp ? randomBend : -randomBend;
            Vector3 bending = new Vector3(0, positivity, randomBend);

            float timeToTravel = duration;
            float startTime = Time.time;
            float normalize = 0;

            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / timeToTravel;
                normalize = normalize > 1 ? 1 : normalize;

                Vector3 currentPos = Vector3.Lerp(startPosition, endPosition, normalize);

                // The offset is scaled by sin(normalize·π), which is 0 at both ends and peaks at
                // normalize 0.5, so the path still starts and ends exactly on the endpoints.
                currentPos.x += bending.x * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
                currentPos.y += bending.y * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);
                currentPos.z += bending.z * Mathf.Sin(Mathf.Clamp01(normalize) * Mathf.PI);

                // BAKMASI GEREKILIYOR.
                if (LookAt)
                {
                    // The angle runs from last frame's position to the new one, before that is
                    // assigned, so LookAtT points along the direction of travel.
                    var angel = ColorDestroyEffect.AngleBetweenVector2(new Vector2(transform.position.x, transform.position.y), new Vector2(currentPos.x, currentPos.y));
                    LookAtT.eulerAngles = LookAtOffSet + new Vector3(0, 0, angel);
                }

                transform.position = currentPos;
                // Spin builds up at rotationSpeed degrees per second, apart from path progress.
                transform.localEulerAngles += Vector3.forward * Time.deltaTime * rotationSpeed;

                if (endScale != startScale)
                {
                    transform.localScale = Vector3.Lerp(startScaleV, endScaleV, normalize);
                }

                yield return 0;
            }

            // The callback runs before the object is hidden or destroyed.
            if (onFinish != null) onFinish();

            if (!destroy)
            {
                gameObject.SetActive(false);
                // Resets the scale so the hidden object starts at startScale when shown again.
                transform.localScale = Vector3.one * startScale;
            }
            else Destroy(gameObject);
        }

        static Dictionary<MainAndSub, List<GameObject>> Pool = new Dictionary<MainAndSub, List<GameObject>>();

        public static GameObject Get(MainAndSub types)
        {
            MainAndSub getTypes = null;
            // Keys are matched by their Main and Sub values through a linear scan, so the first
            // instance added for a pair stays the stored key.
            foreach (var key in Pool.Keys)
            {
                if (key.Main == types.Main && key.Sub == types.Sub)
                {
                    getTypes = key;
                    break;
                }
            }

            if (getTypes == null)
            {
                getTypes = types;
                Pool.Add(getTypes, new List<GameObject>());
            }

            // Walks backward so that removing destroyed entries skips nothing. Returns the last
            // inactive object without activating it, or null if there is none.
            for (int i = Pool[getTypes].Count - 1; i >= 0; --i)
            {
                if (Pool[getTypes][i] != null)
                {
                    if (Pool[getTypes][i].activeSelf == false)
                        return Pool[getTypes][i];
                }
                else
                {
                    Pool[getTypes].Remove(Pool[getTypes][i]);
                }
            }
            return null;
        }

        public static void Add(MainAndSub types, GameObject effect)
        {
            MainAndSub getTypes = null;
            foreach (var key in Pool.Keys)
            {
                if (key.Main == types.Main && key.Sub == types.Sub)
                {
                    getTypes = key;
                    break;
                }
            }

            if (getTypes == null)
            {
                getTypes = types;
                Pool.Add(getTypes, new List<GameObject>());
            }

            Pool[getTypes].Add(effect);
        }
    }
}
