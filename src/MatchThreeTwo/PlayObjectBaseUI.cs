using System.Collections;
using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>
    /// View of one piece, a child of the board parent so its localPosition is in tile space.
    /// Sprites holds one sprite per colour A..F (a colourless piece uses the first).
    /// </summary>
    public class PlayObjectBaseUI : MonoBehaviour
    {
        public PlayObjectBaseLogic objectLogic;
        public Sprite[] Sprites;
        public float offsetZ = -1;
        bool vanishing;

        public virtual void OnCreate(PlayObjectBaseLogic logic)
        {
            objectLogic = logic;
            name = logic.MainType.ToString();
            transform.SetParent(Board.instance.BoardParent, false);
        }

        public virtual void Init()
        {
            SetGraphic();
            SpriteRenderer main = GetComponentInChildren<SpriteRenderer>(true);
            if (main != null && main.sprite != null)
                transform.localScale = GraphicHelper.GetScaleToTileSize(main.sprite, 1) * 0.9f;
            gameObject.SetActive(true);
        }

        public virtual void Position(Vector3 localPos)
        {
            transform.localPosition = localPos + new Vector3(0, 0, offsetZ);
        }

        public void SetGraphic()
        {
            SpriteRenderer main = GetComponentInChildren<SpriteRenderer>(true);
            if (main != null && Sprites.Length > 0)
                main.sprite = Sprites[Mathf.Max(0, (int)objectLogic.SubType - 1) % Sprites.Length];
        }

        /// <summary>A swapped piece is drawn above the others while it moves.</summary>
        public void OnSwitch(bool moving)
        {
            SpriteRenderer main = GetComponentInChildren<SpriteRenderer>(true);
            if (main != null)
                main.sortingOrder = moving ? 20 : 10;
        }

        /// <summary>The hit that takes the last life removes the view; the pass waits on counter.</summary>
        public virtual void OnHitEvent(HitTreeData data, CounterByReferance counter)
        {
            if (objectLogic.objectLives <= 0)
                Vanish(counter);
        }

        public IEnumerator OnFinishFallDown()
        {
            // Landing has no animation of its own here.
            yield break;
        }

        /// <summary>Shrinks the view away in 0.15 s, then destroys it; a second call does nothing.</summary>
        public void Vanish(CounterByReferance counter)
        {
            if (vanishing)
                return;
            vanishing = true;
            if (GameHandler.instance.OnlyLogic || !gameObject.activeInHierarchy)
            {
                Destroy(gameObject);
                return;
            }
            if (counter != null)
                counter.counter++;
            StartCoroutine(VanishC(counter));
        }

        IEnumerator VanishC(CounterByReferance counter)
        {
            Vector3 start = transform.localScale;
            float startTime = Time.time;
            float normalize = 0;
            while (normalize < 1)
            {
                normalize = Mathf.Clamp01((Time.time - startTime) / 0.15f);
                transform.localScale = Vector3.Lerp(start, Vector3.zero, normalize);
                yield return null;
            }
            if (counter != null)
                counter.counter--;
            Destroy(gameObject);
        }

        /// <summary>Runs on GameHandler so a view destroyed on the way still releases the counter.</summary>
        public IEnumerator MoveTo(Vector3 worldTarget, float duration, CounterByReferance counter)
        {
            counter.counter++;
            Vector3 from = transform.position;
            float startTime = Time.time;
            float normalize = 0;
            while (normalize < 1 && this != null)
            {
                normalize = Mathf.Clamp01((Time.time - startTime) / duration);
                transform.position = Vector3.Lerp(from, worldTarget, normalize);
                yield return null;
            }
            counter.counter--;
        }
    }

    public class MissleUI : PlayObjectBaseUI
    {
        public SpriteRenderer MainSprite;
    }
}
