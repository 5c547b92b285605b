/*
 * Gives each board piece its sprite and animations, and lets callers wait on them. OnCreate links
 * the look to its logic, and it must come before Init or Refresh, which read that logic to size
 * the piece and pick its sprite. Every animation starts through Play, which raises the caller's
 * CounterByReferance and records it in held. Release lowers it when the animation ends, and
 * OnDestroy lowers whatever is still held. GraphicHelper supplies the prefab, looks sprites up by
 * name and turns cell coordinates into positions under BoardParent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObviNorTwo
{
    /// <summary>
    /// The look of one piece: a sprite under the board, named after its logic's type and colour,
    /// and the moves it plays. An animation that holds a counter releases it when it ends, or when
    /// the piece is destroyed before that.
    /// </summary>
    public class PlayObjectBaseUI : MonoBehaviour
    {
        public PlayObjectBaseLogic objectLogic;
        // Raised by each new fall; an older fall still running stops where it is.
        public int MoveDownIndexCounter;
        public SpriteRenderer Renderer;
        Vector3 baseScale = Vector3.one;
        List<CounterByReferance> held = new List<CounterByReferance>();

        public void OnCreate(PlayObjectBaseLogic logic)
        {
            objectLogic = logic;
            name = logic.MainType.ToString();
        }

        public void Init()
        {
            gameObject.SetActive(true);
            // The scale makes the sprite as wide as one cell: a tile size of 1.2 over a sprite
            // width of 0.6 gives a scale of 2. It is taken from the prefab's sprite, before
            // Refresh swaps it.
            baseScale = Vector3.one * (Board.instance.GetTileSize() / Renderer.sprite.bounds.size.x);
            transform.localScale = baseScale;
            Refresh();
        }

        public void Refresh()
        {
            Sprite sprite = GraphicHelper.GetSprite(objectLogic.GetSpriteName());
            // A name with no matching sprite keeps the sprite already shown.
            if (sprite != null)
                Renderer.sprite = sprite;
        }

        public void Position(Vector3 localPos)
        {
            transform.localPosition = localPos;
        }

        public void OnShowAsHint(bool show)
        {
            // A hinted piece draws at order 20, above the other pieces at 10.
            Renderer.sortingOrder = show ? 20 : 10;
        }

        public void Remove(bool breakEffect)
        {
            if (breakEffect)
            {
                // The particle comes from ReferanceHandler and is switched off after 0.5 s rather
                // than destroyed.
                GameObject effect = ReferanceHandler.Get(ReferanceHandler.instance.ItemExplodePartical);
                effect.transform.position = transform.position;
                effect.SetActive(true);
                TasksManager.CreateTimedTask(true, 0.5f, null).AddAction(delegate { effect.SetActive(false); });
            }
            // Destroying the object runs OnDestroy, which releases the counters of animations cut
            // short here.
            Destroy(gameObject);
        }

        public void FallTo(List<Vector2Int> path, int startAbove, CounterByReferance counter)
        {
            // A new piece starts startAbove cells above the first cell of its path: path[0] =
            // (3,0) with startAbove 2 starts it at cell (3,2). Any other piece starts where it
            // stands.
            Vector3 from = startAbove > 0 ? GraphicHelper.GetPositionInBoardLocal(path[0].x, path[0].y + startAbove) : transform.localPosition;
            Tile to = objectLogic.CurrentTile;
            // Raising MoveDownIndexCounter ends any earlier Move at its next frame. That Move
            // still releases its own counter after its loop.
            Play(Move(from, GraphicHelper.GetPositionInBoardLocal(to.GetX(), to.GetY()), 0, ++MoveDownIndexCounter, counter), counter);
        }

        public void MoveTo(Vector3 worldPosition, CounterByReferance counter)
        {
            // Board positions are local to the parent, so the world target is converted first.
            Vector3 to = transform.parent.InverseTransformPoint(worldPosition);
            Play(Move(transform.localPosition, to, 0.15f, ++MoveDownIndexCounter, counter), counter);
        }

        /// <summary>
        /// Moves along a straight line; a duration of 0 means the fall speed, MoveDownSpeed per cell.
        /// </summary>
        IEnumerator Move(Vector3 from, Vector3 to, float duration, int index, CounterByReferance counter)
        {
            if (duration == 0)
                duration = Vector3.Distance(from, to) / Board.instance.GetTileSize() * GameHandler.instance.MoveDownSpeed;
            float startTime = Time.time;
            float normalize = 0;
            while (normalize < 1 && index == MoveDownIndexCounter)
            {
                // A zero distance gives a zero duration, which lands the piece in a single step.
                normalize = duration <= 0 ? 1 : Mathf.Clamp01((Time.time - startTime) / duration);
                transform.localPosition = Vector3.Lerp(from, to, normalize);
                // The last step does not yield, so the counter is released in the same frame the
                // piece arrives.
                if (normalize < 1)
                    yield return null;
            }
            Release(counter);
        }

        public void PopIn(CounterByReferance counter)
        {
            Play(Scale(Vector3.zero, baseScale, 0.2f, counter), counter);
        }

        public void Shake(CounterByReferance counter)
        {
            Play(ShakeC(counter), counter);
        }

        IEnumerator ShakeC(CounterByReferance counter)
        {
            Vector3 start = transform.localPosition;
            float startTime = Time.time;
            while (Time.time - startTime < 0.2f)
            {
                // The piece swings 0.05 sideways at 60 radians a second: 12 radians in 0.2 s,
                // about two swings.
                transform.localPosition = start + Vector3.right * 0.05f * Mathf.Sin((Time.time - startTime) * 60);
                yield return null;
            }
            transform.localPosition = start;
            Release(counter);
        }

        /// <summary>
        /// A boost of a combo flies to the tapped cell, grows and fades there.
        /// </summary>
        public void CombineTo(Vector3 worldPosition)
        {
            // A counter of its own, held by both the move and the scale that follow.
            CounterByReferance counter = new CounterByReferance();
            MoveTo(worldPosition, counter);
            Play(Scale(baseScale, baseScale * 1.5f, 0.3f, counter), counter);
            TasksManager.CreateTask(true, counter).AddAction(delegate
            {
                // Unity's null check is false once the object is destroyed, so the sprite is not
                // touched then.
                if (this != null)
                    Renderer.enabled = false;
            });
        }

        IEnumerator Scale(Vector3 from, Vector3 to, float duration, CounterByReferance counter)
        {
            float startTime = Time.time;
            float normalize = 0;
            while (normalize < 1)
            {
                normalize = Mathf.Clamp01((Time.time - startTime) / duration);
                transform.localScale = Vector3.Lerp(from, to, normalize);
                yield return null;
            }
            Release(counter);
        }

        void Play(IEnumerator animation, CounterByReferance counter)
        {
            // An inactive object cannot run coroutines, so returning before the count keeps the
            // counter from staying raised.
            if (!gameObject.activeInHierarchy)
                return;
            counter.counter++;
            held.Add(counter);
            StartCoroutine(animation);
        }

        void Release(CounterByReferance counter)
        {
            // List.Remove drops one entry, so a counter held by two animations, as in CombineTo,
            // stays listed until both end.
            held.Remove(counter);
            counter.counter--;
        }

        void OnDestroy()
        {
            foreach (CounterByReferance counter in held)
                counter.counter--;
        }
    }

    /// <summary>
    /// Where pieces stand on the board and what they look like: the piece prefab and the sprites,
    /// found by name.
    /// </summary>
    public class GraphicHelper : MonoBehaviour
    {
        public static GraphicHelper instance;
        public GameObject PlayObjectPrefab;
        public Sprite[] Sprites;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The centre of cell (x, y) in BoardParent's space, as Tile.SetPosition places the cells.
        /// </summary>
        public static Vector3 GetPositionInBoardLocal(int x, int y)
        {
            float size = Board.instance.GetTileSize();
            Vector2 board = Board.instance.BoardParent.sizeDelta;
            // Cells are counted from the board's lower-left corner. A board 6 wide with cells of
            // size 1 puts x = 0 at -3 + 0 + 0.5 = -2.5. The z of -2 is fixed.
            return new Vector3(-board.x / 2 + size * x + size * 0.5f, -board.y / 2 + size * y + size * 0.5f, -2);
        }

        public static Sprite GetSprite(string spriteName)
        {
            // A linear search by name that returns the first match.
            for (int i = 0; i < instance.Sprites.Length; i++)
                if (instance.Sprites[i].name == spriteName)
                    return instance.Sprites[i];
            return null;
        }
    }
}
