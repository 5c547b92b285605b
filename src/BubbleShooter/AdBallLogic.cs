/*
 * Holds the base logic and scene behavior shared by the ball types. BallBaseLogic stores a ball's
 * type, color, tile and lives and decides how it is hit, destroyed and dropped. BallBaseUI is the
 * scene object that animates those outcomes. The two are joined by events: the logic raises hit,
 * destroy, fall and grid-created events that the UI subscribes to, and reads its UI back through
 * GetUIFunc. Subclasses tune behavior mostly by overriding the virtual Get... queries. Animations
 * that the game must wait for raise a shared CounterByReferance while they run and lower it when
 * done, so a caller can poll IsFinish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    public class BallBaseLogic
    {
        public enum BallObjectType : int { NON = 0, NORMAL_BUBBLE = 1, FIREBALL = 8, BOMB = 9, MULTI_COLOR_BOMB = 10, ROCKETS = 11, WOOD_BUBBLE = 12, ICE_BUBBLE = 13, CHANGE_COLOR = 14, SPIKE = 15, BOUNCER = 16, CHAIN_LOCK = 17, CLOUD = 19, TOGGLE_FRONT = 20, EARTH = 21, DEATH = 22, BALLOON = 23, FOAM = 25, SPIKE_TOGGLE = 26, GLASS = 27, STICK_BRICKS = 28, WIND_FAN = 29, WIND_FAN_WIND = 30, GHOST_FRONT = 35, CHAIN_REACTION = 36, SPINNER_BIG_CENTER = 37, SPINNER_BIG_EDGE = 38, SPINNER_SMALL_A = 60, SPINNER_SMALL_B = 61, SPINNER_SMALL_C = 62, CONVEYOR_BELT_A = 40, CONVEYOR_BELT_B = 41, CONVEYOR_BELT_C = 42, SPACESHIP = 43, BAT = 44, ICE_MACHINE = 45, ICE_FRONT = 46, EARTH_BOMB = 47, JELLY = 49, RESCUE = 50 }
        public enum BallObjectColor : int { NON = 0, A = 1, B = 2, C = 3, D = 4, E = 5, F = 6 }
        public enum ChangeDirectionType : int { NON, LEFT, RIGHT, UP, DOWN, DOWNLEFT, DOWNRIGHT, UPLEFT, UPRIGHT, LEFTRIGHT, UPDOWN, DOWNLEFTUPRIGHT, DOWNRIGHTTUPLEFT }

        public BallObjectType MainType;
        public BallObjectColor ColorType;
        public Tile CurrentTile;
        /// <summary>
        /// Set by BallBaseUI.SetLogicReferance to return that UI; until then it is null and GetUI
        /// returns null.
        /// </summary>
        public Func<BallBaseUI> GetUIFunc;

        /// <summary>
        /// Number of accepted hits the ball takes; OnHit subtracts one per accepted hit and
        /// destroys the ball when the count reaches exactly zero, so the default of 1 means one hit
        /// destroys it.
        /// </summary>
        public int objectLives = 1;
        /// <summary>
        /// Not read by the base class; BalloonLogic.GetIsPassThrough uses it.
        /// </summary>
        public bool BlocksPassThrough = true;

        public event Action<BallBaseLogic, CounterByReferance> OnHitEvent;
        public event Action<bool, CounterByReferance> OnDestroyedEvent;
        /// <summary>
        /// The Action argument is the finish callback: the subscriber must invoke it when its fall
        /// animation ends, and invoking it destroys the ball.
        /// </summary>
        public event Action<CounterByReferance, int, Action> OnFallEvent;
        public event Action AfterGridCreatedEvent;

        /// <summary>
        /// Keeps LevelObjectives from being told twice about one ball, because a fall reports first
        /// and the later destroy reports again.
        /// </summary>
        private bool notefyDestroySent = false;

        /// <summary>
        /// How GetCanBeHit filters hitters: ALL accepts any hitter, SAME_COLOR needs a matching
        /// color or a hit-all hitter, BOOST needs a boost or hit-all hitter, and NON refuses every
        /// hitter.
        /// </summary>
        public enum CanBeHitTypes { ALL, SAME_COLOR, BOOST, NON };
        public virtual CanBeHitTypes GetCanBeHitType() { return CanBeHitTypes.ALL; }
        public virtual bool GetIsMain() { return true; }
        public virtual bool GetIsBoost() { return false; }
        public virtual bool GetIsHitAll() { return false; }
        public virtual bool GetIsBlockFallDown() { return false; }
        public virtual bool GetCanBeHitByNeighbor() { return false; }
        public virtual bool GetCanHitNeighbor() { return false; }

        public virtual int GetHitPriority() { return 0; }
        /// <summary>
        /// Seconds of UI delay per unit of grid distance, multiplied in GetUIHitDelay.
        /// </summary>
        public virtual float GetHitDistanceDelay() { return 0.03f; }
        public virtual int GetSpreadPriority() { return -1; }
        public virtual bool GetIsPassThrough() { return false; }

        public virtual ChangeDirectionType GetChangeDirection() { return ChangeDirectionType.NON; }
        public virtual bool GetCanBeUsedForColorMatch() { return false; }
        public virtual bool GetExplodeOnHit() { return false; }
        public virtual bool GetExplodeBubbleOnHit() { return false; }
        public virtual bool UsedForEmptyForFall() { return true; }
        public virtual bool CanMoveConveyorBelt() { return true; }
        public virtual bool CanBeAlphaByGhost() { return true; }

        public virtual List<Tile> GetHitableTiles() { return new List<Tile>(); }

        public void SetTypes(BallObjectType mainType, BallObjectColor subType)
        {
            MainType = mainType;
            ColorType = subType;
        }

        /// <summary>
        /// The old tile is told the ball left before the new tile is told it arrived, and only then
        /// is CurrentTile replaced; passing null just removes the ball from its tile.
        /// </summary>
        public void SetTile(Tile tile)
        {
            if (CurrentTile != null)
            {
                CurrentTile.OnBallExit(this);
            }
            if (tile != null)
            {
                tile.OnBallEnter(this);
            }
            CurrentTile = tile;
        }

        /// <summary>
        /// Example: a SAME_COLOR ball of color A hit by a color B normal bubble returns false, but
        /// the same hit by a bomb passes because the bomb reports GetIsHitAll true.
        /// </summary>
        public virtual bool GetCanBeHit(BallBaseLogic hitter)
        {
            if (GetCanBeHitType() == CanBeHitTypes.NON)
            {
                return false;
            }
            if (GetCanBeHitType() == CanBeHitTypes.SAME_COLOR && hitter.ColorType != ColorType && hitter.GetIsHitAll() == false)
            {
                return false;
            }
            if (GetCanBeHitType() == CanBeHitTypes.BOOST && hitter.GetIsHitAll() == false && hitter.GetIsBoost() == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A refused hit changes nothing. An accepted hit costs one life and raises OnHitEvent with
        /// the same counter before any destroy, so the UI sees the hit first.
        /// </summary>
        public virtual void OnHit(BallBaseLogic hitter, CounterByReferance counter)
        {
            if(GetCanBeHit(hitter) == false) { return; }

            objectLives--;
            if (OnHitEvent != null)
            {
                OnHitEvent.Invoke(hitter, counter);
            }
            if (objectLives == 0)
            {
                OnDestroy(false, counter);
            }
        }

        /// <summary>
        /// Registers the ball with LevelObjectives so objective counts include it.
        /// </summary>
        public virtual void OnCreate()
        {
            LevelObjectives.instance.OnPlayobjectCreated(this);
        }

        /// <summary>
        /// With disableEvents true, the objective report and the score are skipped.
        /// OnDestroyedEvent still fires and the ball still leaves its tile.
        /// </summary>
        protected virtual void OnDestroy(bool disableEvents, CounterByReferance counter)
        {
            if (disableEvents == false)
            {
                NotefyObjectiveDestroy();
                // The score popup shows at the linked UI, or at the origin when there is none.
                GameHandler.instance.AddScore(GetScore(), GetUI() != null ? GetUI().transform.position : Vector3.zero, true);
            }

            if (OnDestroyedEvent != null)
            {
                OnDestroyedEvent.Invoke(disableEvents, counter);
            }
            SetTile(null);
        }

        private void NotefyObjectiveDestroy()
        {
            if (notefyDestroySent) { return; }
            notefyDestroySent = true;
            LevelObjectives.instance.OnPlayobjectDestroyed(this, false);
        }

        private int GetScore()
        {
            int score = 10;
            if (MainType != BallObjectType.NORMAL_BUBBLE) { score = 40; }
            return score;
        }

        public virtual BallBaseUI CreatePlayObjectUI() 
        {
            return UnityEngine.Object.Instantiate(PrefabReferance.instance.NORMAL_BUBBLE).GetComponent<BallBaseUI>();
        }

        /// <summary>
        /// Scales straight-line grid distance by GetHitDistanceDelay. Example: the source tile at
        /// (3,4) and this ball at (0,0) are 5 apart, which gives 5 × 0.03 = 0.15 seconds.
        /// CurrentTile must not be null here.
        /// </summary>
        public virtual float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            return Vector2.Distance(new Vector2(tile.X, tile.Y), new Vector2(CurrentTile.X, CurrentTile.Y)) * GetHitDistanceDelay();
        }
        /// <summary>
        /// Does nothing unless force is true. The destroy runs with a null counter, which ExplodeC
        /// tolerates.
        /// </summary>
        public virtual void ForceDestroy(bool force, bool disableEvents)
        {
            if (force == false) { return; }
            OnDestroy(disableEvents, null);
        }

        /// <summary>
        /// Drops the UI's hit handlers once the scene object is gone; the other events stay
        /// subscribed.
        /// </summary>
        public virtual void UIDestroyed()
        {
            OnHitEvent = null;
        }

        /// <summary>
        /// The objective is reported at once, when the fall starts. With a UI subscribed, the
        /// destroy waits for the UI to call onFinish; without one, the ball is destroyed
        /// immediately.
        /// </summary>
        public virtual void OnFall(CounterByReferance counter, int lowestY)
        {
            NotefyObjectiveDestroy();

            Action onFinish = () =>
            {
                ForceDestroy(true, false);
            };

            if (OnFallEvent != null)
            {
                OnFallEvent.Invoke(counter, lowestY, onFinish);
                // Safe to clear here: StartCoroutine runs the UI's OnFall up to its first yield
                // synchronously, so CurrentTile has already been read.
                SetTile(null);
            }
            else
            {
                onFinish();
            }
        }

        public BallBaseUI GetUI()
        {
            if (GetUIFunc == null) { return null; }
            return GetUIFunc();
        }

        public virtual void AfterGridCreated()
        {
            if (AfterGridCreatedEvent != null)
            {
                AfterGridCreatedEvent.Invoke();
            }
        }
    }
    /// <summary>
    /// Scene-side counterpart of a BallBaseLogic; it animates the events that the logic raises.
    /// </summary>
    public class BallBaseUI : MonoBehaviour
    {
        public BallBaseLogic logicBase;
        public SpriteRenderer objectiveBarSprite;
        [HideInInspector]
        public Vector3 normalScale;

        /// <summary>
        /// Must run before OnCreate, since subclass OnCreate methods read logicBase. It wires all
        /// four logic events to this component and points GetUIFunc at it.
        /// </summary>
        public void SetLogicReferance(BallBaseLogic logic)
        {
            logicBase = logic;
            logicBase.OnHitEvent += OnHit;
            logicBase.OnDestroyedEvent += OnDestroyed;
            logicBase.AfterGridCreatedEvent += AfterGridCreated;
            logicBase.OnFallEvent += (counter, y, onfinish) => { StartCoroutine(OnFall(counter, y, onfinish)); };
            logicBase.GetUIFunc = () => { return this; };
        }

        public virtual void OnCreate()
        {
            // Remembers the prefab scale after any subclass rescaling, since subclasses call this
            // last.
            normalScale = transform.localScale;
        }

        public virtual void Init()
        {
            Position();
        }

        public virtual void Position()
        {
            if (logicBase.CurrentTile != null)
            {
                transform.position = logicBase.CurrentTile.GetWorldPosition();
            }
        }

        public virtual void OnHit(BallBaseLogic hitter, CounterByReferance counter)
        {

        }

        public virtual void AfterGridCreated()
        {

        }

        public virtual void OnDestroyed(bool disableEvents, CounterByReferance counter)
        {
            StartCoroutine(ExplodeC(counter));
        }

        /// <summary>
        /// Grows the ball to 1.3 times its size and fades every child sprite to transparent over
        /// 0.3 seconds, then destroys the object.
        /// </summary>
        private IEnumerator ExplodeC(CounterByReferance counter)
        {
            // The counter is held only for the first half of the effect, so waiting code can
            // continue while the fade finishes.
            if (counter != null) { counter.counter++; }
            GameObject effect = ReferanceHandler.Get(ReferanceHandler.instance.BubbleExplode);
            effect.transform.position = transform.position;
            effect.SetActive(true);
            // Detached from its parent so that later moves of the parent no longer drag it along.
            transform.parent = null;
            GetComponent<Rigidbody2D>().isKinematic = true;
            SpriteRenderer[] renders = GetComponentsInChildren<SpriteRenderer>();
            float normalize = 0;
            float startTime = Time.time;
            float overTime = 0.3f;
            Vector3 startScale = transform.localScale;
            Vector3 endScale = startScale * 1.3f;
            bool reduceCounter = false;
            while (normalize < 1.0f)
            {
                normalize = (Time.time - startTime) / overTime;
                if (normalize > 1.0f) { normalize = 1.0f; }

                transform.localScale = Vector3.Lerp(startScale, endScale, normalize);
                for (int a = 0; a < renders.Length; a++)
                {
                    renders[a].color = Color.Lerp(renders[a].color, new Color(renders[a].color.r, renders[a].color.g, renders[a].color.b, 0), normalize);
                }

                if(normalize > 0.5f && reduceCounter == false)
                {
                    reduceCounter = true;
                    if (counter != null) { counter.counter--; }
                }

                yield return null;
            }
            Destroy(gameObject);
            logicBase.UIDestroyed();
        }

        /// <summary>
        /// Falls are staggered by height: a ball at Y 6 with lowestY 2 waits 0.05 × 4 = 0.2
        /// seconds. It is then handed to physics with its collider disabled so it drops through
        /// other balls.
        /// </summary>
        private IEnumerator OnFall(CounterByReferance counter, int lowestY, Action OnFinish)
        {
            if(logicBase.CurrentTile != null)
            {
                int distance = logicBase.CurrentTile.Y - lowestY;
                yield return new WaitForSeconds(0.05f * distance);
            }
            GetComponent<Rigidbody2D>().isKinematic = false;
            GetComponent<CircleCollider2D>().enabled = false;
            StartCoroutine(OnFinishFall(0.3f, counter, OnFinish));
        }

        /// <summary>
        /// Holds the shared counter for the delay, then runs the finish callback, which destroys
        /// the logic ball. The counter must not be null.
        /// </summary>
        private IEnumerator OnFinishFall(float delay, CounterByReferance counter, Action OnFinish)
        {
            counter.counter++;
            yield return new WaitForSeconds(delay);
            counter.counter--;
            OnFinish();
        }

        /// <summary>
        /// Generation token: each start or end call increments it, so a running OnMoveBoardStart
        /// loop stops as soon as a newer call begins.
        /// </summary>
        private int movesBreak = 0;
        public IEnumerator OnMoveBoardStart(float highest, float lowest)
        {
            int currentMovesBreak = ++movesBreak;

            // The span is split into bands of 0.85 ball radius. selfparts is this ball's band plus
            // one, so higher balls wait less and rise further.
            int parts = (int)((highest - lowest) / (GameGrid.instance.BallRadius * 0.85f));
            int selfparts = (int)(((transform.position.y - lowest) / (GameGrid.instance.BallRadius * 0.85f))) + 1;
            yield return new WaitForSeconds(0.00025f * (parts - selfparts));

            float moveAmount = 0.06f;
            float MoveSpeedMultiply = 6f;
            Vector3 startPosition = transform.localPosition;
            Vector3 targetPosition = startPosition + Vector3.up * (GameGrid.instance.BallRadius * (moveAmount * selfparts));
            float normalize = 0;
            // The distance is radius × 0.06 × selfparts, so overTime reduces to selfparts / 6. The
            // loop then runs for that × 0.05, which for selfparts 3 is 0.025 seconds.
            float overTime = Vector3.Distance(startPosition, targetPosition) / (GameGrid.instance.BallRadius * moveAmount * MoveSpeedMultiply);
            float startTime = Time.time;
            while (normalize < 1.0f && movesBreak == currentMovesBreak)
            {
                normalize = (Time.time - startTime) / (overTime * 0.05f);
                if (normalize > 1.0f) { normalize = 1.0f; }

                transform.localPosition = Vector3.Lerp(startPosition, targetPosition, normalize);

                yield return null;
            }
        }

        /// <summary>
        /// Returns the ball to its tile with a small bounce. It first dips past the tile, then
        /// comes back up while squashing taller, and then it relaxes to its original scale.
        /// CurrentTile must be set.
        /// </summary>
        public IEnumerator OnMoveBoardEnd(float highest, float lowest)
        {
            movesBreak++;

            int parts = (int)((highest - lowest) / (GameGrid.instance.BallRadius * 0.85f));
            int selfparts = (int)(((transform.position.y - lowest) / (GameGrid.instance.BallRadius * 0.85f)));
            // The delay reduces to 0.00025 × selfparts, so lower balls start first.
            yield return new WaitForSeconds(0.00025f * (parts - (parts - selfparts)));

            float moveAmount = 0.05f;
            float MoveSpeedMultiply = 6f;
            Vector3 startPosition = transform.position;
            Vector3 targetPosition = logicBase.CurrentTile.GetWorldPosition();
            // Lies below the target by half the start-to-target gap. Example: starting 2 units
            // above the tile, the ball dips to 1 unit under it.
            Vector3 middlePoition = targetPosition - (new Vector3(0, startPosition.y - targetPosition.y, 0) * 0.5f);
            float normalize = 0;
            float overTime = Vector3.Distance(startPosition, middlePoition) / (GameGrid.instance.BallRadius * moveAmount * MoveSpeedMultiply);
            float startTime = Time.time;

            Vector3 startScale = transform.localScale;
            Vector3 endScale = startScale * 1.1f;
            Vector3 wiggleScaleA = new Vector3(startScale.x, startScale.y * 1.1f, startScale.z);
            Vector3 wiggleScaleB = new Vector3(startScale.x * 1.1f, startScale.y, startScale.z);

            while (normalize < 1.0f)
            {
                normalize = (Time.time - startTime) / (overTime * 0.05f);
                if (normalize > 1.0f) { normalize = 1.0f; }

                transform.position = Vector3.Lerp(startPosition, middlePoition, normalize);
                transform.localScale = Vector3.Lerp(startScale, endScale, normalize);

                yield return null;
            }

            normalize = 0;
            overTime = Vector3.Distance(middlePoition, targetPosition) / (GameGrid.instance.BallRadius * moveAmount * MoveSpeedMultiply);
            startTime = Time.time;
            while (normalize < 1.0f)
            {
                normalize = (Time.time - startTime) / (overTime * 0.05f);
                if (normalize > 1.0f) { normalize = 1.0f; }

                transform.position = Vector3.Lerp(middlePoition, targetPosition, normalize);
                transform.localScale = Vector3.Lerp(endScale, wiggleScaleA, normalize);

                yield return null;
            }

            // The final relax reuses the second leg's duration.
            normalize = 0;
            startTime = Time.time;
            while (normalize < 1.0f)
            {
                normalize = (Time.time - startTime) / (overTime * 0.05f);
                if (normalize > 1.0f) { normalize = 1.0f; }

                transform.localScale = Vector3.Lerp(wiggleScaleA, startScale, normalize);

                yield return null;
            }
        }
    }

}
    /// <summary>
    /// Shared mutable count passed to animations so callers can wait until every one of them has
    /// finished.
    /// </summary>
    public class CounterByReferance
    {
        public int counter = 0;

        public bool IsFinish()
        {
            return counter <= 0;
        }
    }
