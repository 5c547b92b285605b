/*
 * Acts as one grid cell on the board. It places and sizes itself from its TileData, finds its
 * orthogonal neighbours and the nearest existing tiles above and below, and keeps a list of the
 * play objects that occupy it. Create must run before Init because every coordinate and existence
 * query reads tileData. A hit arrives in two stages: SetDirectHitData keeps the earliest pending
 * hit, and ActHitTilesData applies it, after a delay if one is set, to the objects with the
 * highest destroy priority. From there the hit can spread through OnHitByNeighbor, which works
 * once per move until OnMoveFinish clears its guard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObviNorTwo
{
    public class Tile : MonoBehaviour
    {
        /// <summary>
        /// Objects that currently occupy this cell, with no duplicates (see OnPlayObjectEnter).
        /// Whether the cell counts as free depends only on which of them is marked as main.
        /// </summary>
        public List<PlayObjectBaseLogic> ObjectsInTile = new List<PlayObjectBaseLogic>();
        public static int SearchIndex;
        public int lastSearchIndex;

        public TileData tileData;
        public SpriteRenderer TileImage;
        /// <summary>
        /// Filled once by SetNeighbors with every orthogonal tile that Board.GetTile returns, in
        /// the order right, left, up, down. HitNeighbors spreads hits to exactly these tiles.
        /// </summary>
        public List<Tile> Neighbors = new List<Tile>();
        /// <summary>
        /// True only when none of the 12 rows scanned above this cell holds an existing tile.
        /// </summary>
        public bool IsCreationSpot;
        public bool IsBottomSpot;
        /// <summary>
        /// Nearest existing tile straight above, which is not always the adjacent row. SetPosition
        /// compares its Y with this tile's Y to detect a gap.
        /// </summary>
        public Tile TileAbove;

        /// <summary>
        /// TileHittedDirect makes OnDirectHit act once. TileHittedByNeighbor blocks repeat
        /// neighbour hits until OnMoveFinish resets it.
        /// </summary>
        bool TileHittedDirect;
        bool TileHittedByNeighbor;
        /// <summary>
        /// Stroke sprites made by CreateBoarder; SetGraphicsWC recolours them.
        /// </summary>
        List<Transform> borders = new List<Transform>();

        /// <summary>
        /// Set by SetPosition when the tile is drawn 10% taller than a normal cell.
        /// </summary>
        public bool IsBig;
        /// <summary>
        /// Makes the layout steps and the event subscription in Init happen only once, so
        /// OnMoveFinish is never subscribed twice.
        /// </summary>
        private bool inited;

        /// <summary>
        /// The hit waiting for ActHitTilesData and its delay. SetDirectHitData replaces it only
        /// with an earlier hit.
        /// </summary>
        public HitTreeData pendingHitData;
        private float pendingDelay;
        /// <summary>
        /// Smallest parent delay GetHitableTiles has accepted since the last applied hit. 9999
        /// means none has been accepted yet, and ActHitTilesData restores that value.
        /// </summary>
        private float lowestParentDelay = 9999;

        /// <summary>
        /// Snapshot that GetPosition returns. It stays Vector3.zero until CachePosition runs.
        /// </summary>
        private Vector3 cachedPosition;

        /// <summary>
        /// Must come before Init, since GetX, GetY and IsExist all read this data.
        /// </summary>
        public void Create(TileData data)
        {
            tileData = data;
        }

        /// <summary>
        /// The order matters on the first call: SetPosition reads TileAbove, which SetNeighbors
        /// sets.
        /// </summary>
        public void Init()
        {
            if (!inited)
            {
                inited = true;
                SetGraphics();
                SetNeighbors();
                SetPosition();
                GameHandler.instance.OnMoveFinishEvent += OnMoveFinish;
            }
            else
            {
                // Later calls clear the cell instead. The loop runs from the end so it still works
                // if a destroyed object removes itself from the list.
                for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                    ObjectsInTile[i].DestroySelfDisableEffect(true, true);
            }
        }

        public void CreatePlayObject(bool disableObjectiveCreation, PlayObject.PlayObjectType playObjectType)
        {
        }

        /// <summary>
        /// Fits the sprite to Board's tile size and centres it in BoardParent local space. For
        /// example, a board 640 wide with tileSize 80 puts column X=2 at -320 + 160 + 40 = -120.
        /// </summary>
        private void SetPosition()
        {
            IsBig = false;

            float tileHeigtModifier = 1;
            var isUpSide = Board.GetTile(GetX(), GetY() + 1, true) == null;
            var isDownSide = Board.GetTile(GetX(), GetY() - 1, true) == null;

            // The tile is stretched to 1.1 times the height when no existing tile sits in the row
            // directly above, or when the row below is empty. A missing row below therefore always
            // sets the modifier to 1.1.
            if (TileAbove == null || TileAbove.GetY() != GetY() + 1 || isDownSide)
            {
                tileHeigtModifier = 1.1f;

                IsBig = true;
            }

            float tileSize = Board.instance.GetTileSize();

            transform.SetParent(Board.instance.BoardParent, false);
            float tileImageX = tileSize / TileImage.sprite.bounds.size.x;
            float tileImageY = tileSize / TileImage.sprite.bounds.size.y * tileHeigtModifier;
            transform.localScale = new Vector3(tileImageX, tileImageY, 0);

            float xPos = -(Board.instance.BoardParent.sizeDelta.x / 2) + tileSize * GetX() + tileSize * 0.5f;
            float heightOffset = 0.5f;

            // A missing row above keeps the standard half-cell offset even when the tile is
            // stretched.
            if (isUpSide)
                heightOffset = 0.5f;
            else if (isDownSide)
            {
                // This simplifies to 0.5 / modifier. With 1.1 that is about 0.4545, so a
                // bottom-edge tile sits a little lower and its extra height reaches below the row.
                heightOffset = tileHeigtModifier * (0.5f * (1 / (tileHeigtModifier * tileHeigtModifier)));
            }

            float yPos = -(Board.instance.BoardParent.sizeDelta.y / 2) + tileSize * GetY() + tileSize * heightOffset;

            transform.localPosition = new Vector3(xPos, yPos, -1);

            // Clones the tile sprite as a child that is 5% larger, tinted with the opaque border
            // colour and sorted one step behind, so a rim shows around the tile.
            var background = Instantiate(TileImage.gameObject).GetComponent<SpriteRenderer>();
            background.transform.SetParent(TileImage.transform);
            background.transform.localPosition = Vector3.zero;
            background.transform.localScale = Vector3.one * 1.05f;

            var color = ReferanceHandler.instance.BoarderColor;
            color.a = 1;
            background.color = color;
            background.sortingOrder = TileImage.sortingOrder - 1;
        }

        /// <summary>
        /// Call this once the tile is placed; GetPosition, and so touch lookup in TouchListener,
        /// reads only this stored value.
        /// </summary>
        public void CachePosition()
        {
            cachedPosition = transform.position;
        }

        /// <summary>
        /// Non-existent cells keep their GameObject but hide the sprite. Existing cells get the
        /// first tile colour with full alpha.
        /// </summary>
        private void SetGraphics()
        {
            TileImage.enabled = IsExist();

            Color c;

            c = ReferanceHandler.instance.TileColors[0];

            c.a = 1;
            TileImage.color = c;
        }

        public void SetGraphicsSS()
        {
            // Turns local position into a checkerboard index, assuming 80-unit cells offset by 4.
            // The int cast truncates toward zero: for example, (-120, 40) gives (3, 4), which have
            // different parity, so the cell gets colour 1.
            int x = (int)(transform.localPosition.x / 80) + 4;
            int y = (int)(transform.localPosition.y / 80) + 4;

            bool isSame = x % 2 == 0 && y % 2 == 0 || x % 2 == 1 && y % 2 == 1;

            TileImage.color = isSame ? ReferanceHandler.instance.TileColors[0] : ReferanceHandler.instance.TileColors[1];
        }

        public void SetGraphicsWC()
        {
            // Same checkerboard as SetGraphicsSS, but uses the WebCreatorGraphicPool palette and
            // also recolours the existing border strokes.
            int x = (int)(transform.localPosition.x / 80) + 4;
            int y = (int)(transform.localPosition.y / 80) + 4;

            bool isSame = x % 2 == 0 && y % 2 == 0 || x % 2 == 1 && y % 2 == 1;

            TileImage.color = isSame ? WebCreatorGraphicPool.instance.TileColors[0] : WebCreatorGraphicPool.instance.TileColors[1];

            for (int i = 0; i < borders.Count; i++)
                borders[i].GetComponent<SpriteRenderer>().color = WebCreatorGraphicPool.instance.BoarderColor;
        }

        /// <summary>
        /// Draws a stroke on each side that faces a missing tile. A square corner piece is added
        /// only where both adjacent sides and the diagonal cell are all missing.
        /// </summary>
        private void SetBoarders()
        {
            if (!IsExist())
                return;

            bool left = Board.GetTile(GetX() - 1, GetY(), true) == null;
            bool right = Board.GetTile(GetX() + 1, GetY(), true) == null;
            bool up = Board.GetTile(GetX(), GetY() + 1, true) == null;
            bool down = Board.GetTile(GetX(), GetY() - 1, true) == null;

            bool leftUp = left && up && Board.GetTile(GetX() - 1, GetY() + 1, true) == null;
            bool rightUp = right && up && Board.GetTile(GetX() + 1, GetY() + 1, true) == null;
            bool leftDown = down && left && Board.GetTile(GetX() - 1, GetY() - 1, true) == null;
            bool rightDown = down && right && Board.GetTile(GetX() + 1, GetY() - 1, true) == null;

            float w = TileImage.sprite.bounds.size.x;
            float h = TileImage.sprite.bounds.size.y;

            // Sizes are in sprite units. With a sprite width of 1, the stroke is 0.07 and the
            // offset is 0.535, which puts the stroke just outside the edge.
            float strokeSize = w * 0.07f;

            float localOffset = w * 0.5f + strokeSize * 0.5f;

            if (left)
                CreateBoarder(new Vector3(-localOffset, 0, 0), new Vector2(strokeSize, w));

            if (right)
                CreateBoarder(new Vector3(localOffset, 0, 0), new Vector2(strokeSize, w));

            if (up)
                CreateBoarder(new Vector3(0, localOffset, 0), new Vector2(w, strokeSize));

            if (down)
                CreateBoarder(new Vector3(0, -localOffset, 0), new Vector2(w, strokeSize));

            if (leftUp)
                CreateBoarder(new Vector3(-localOffset, localOffset, 0), new Vector2(strokeSize, strokeSize));

            if (rightUp)
                CreateBoarder(new Vector3(localOffset, localOffset, 0), new Vector2(strokeSize, strokeSize));

            if (leftDown)
                CreateBoarder(new Vector3(-localOffset, -localOffset, 0), new Vector2(strokeSize, strokeSize));

            if (rightDown)
                CreateBoarder(new Vector3(localOffset, -localOffset, 0), new Vector2(strokeSize, strokeSize));
        }

        /// <summary>
        /// Dividing by the tile sprite size turns sizeDelta into a scale relative to the tile
        /// sprite. Because the border is parented with worldPositionStays false, the tile's own
        /// scale then applies on top.
        /// </summary>
        private void CreateBoarder(Vector3 localPosition, Vector2 sizeDelta)
        {
            Transform border = Instantiate(Board.instance.EmptyImage).transform;
            border.SetParent(transform, false);

            float w = sizeDelta.x / TileImage.sprite.bounds.size.x;
            float h = sizeDelta.y / TileImage.sprite.bounds.size.y;

            border.localScale = new Vector3(w, h, 1);

            border.localPosition = localPosition;
            border.GetComponent<SpriteRenderer>().color = ReferanceHandler.instance.BoarderColor;

            borders.Add(border);
        }

        /// <summary>
        /// Board.GetTile is called twice per side: once to test for null and once to add the tile.
        /// </summary>
        private void SetNeighbors()
        {
            if (Board.GetTile(GetX() + 1, GetY(), false) != null)
                Neighbors.Add(Board.GetTile(GetX() + 1, GetY(), false));

            if (Board.GetTile(GetX() - 1, GetY(), false) != null)
                Neighbors.Add(Board.GetTile(GetX() - 1, GetY(), false));

            if (Board.GetTile(GetX(), GetY() + 1, false) != null)
                Neighbors.Add(Board.GetTile(GetX(), GetY() + 1, false));

            if (Board.GetTile(GetX(), GetY() - 1, false) != null)
                Neighbors.Add(Board.GetTile(GetX(), GetY() - 1, false));

            // Scans up to 12 rows upward. The first existing tile becomes TileAbove and clears
            // IsCreationSpot. A hole or missing tile seen earlier sets IsCreationSpot, but a later
            // existing tile clears it again. Example: a hole one row up and an existing tile two
            // rows up leave IsCreationSpot false, with TileAbove two rows up.
            int yModifier = GetY();
            for (int i = 1; i < 13; i++)
            {
                var tile = Board.GetTile(GetX(), yModifier + i, false);

                if (tile != null && tile.IsExist() && TileAbove == null)
                {
                    TileAbove = tile;
                    IsCreationSpot = false;
                    break;
                }

                if (tile == null || !tile.IsExist())
                {
                    if (TileAbove == null)
                        IsCreationSpot = true;
                }
            }
            
            // Same scan downward. IsBottomSpot ends true only if none of the 12 rows below holds
            // an existing tile.
            for (int i = 1; i < 13; i++)
            {
                var tile = Board.GetTile(GetX(), yModifier - i, false);

                if (tile != null && tile.IsExist())
                {
                    IsBottomSpot = false;
                    break;
                }

                if (tile == null || !tile.IsExist())
                {
                    IsBottomSpot = true;
                }
            }
        }

        public int GetX()
        {
            return tileData.X;
        }
        public int GetY()
        {
            return tileData.Y;
        }

        public bool IsExist()
        {
            return tileData.Exist;
        }

        public PlayObject GetUnFallingObject()
        {
            return null;
        }
        public PlayObject GetSpreading()
        {
            return null;
        }

        /// <summary>
        /// Reports the tile as occupied (false) to GameHandler whenever the tile has a main object
        /// after the add, even if it already had one.
        /// </summary>
        public void OnPlayObjectEnter(PlayObjectBaseLogic playObject)
        {
            if(!ObjectsInTile.Contains(playObject))
                ObjectsInTile.Add(playObject);

            if (!IsFree())
                GameHandler.instance.OnTileFree(this, false);
        }

        /// <summary>
        /// Accepts null. GetUnFallingObject returns null here, so only the main-object check
        /// decides whether the free (true) report is sent.
        /// </summary>
        public void OnPlayObjectExit(PlayObjectBaseLogic playObject)
        {
            if (playObject != null && ObjectsInTile.Contains(playObject))
                ObjectsInTile.Remove(playObject);

            if (IsFree() && GetUnFallingObject() == null)
                GameHandler.instance.OnTileFree(this, true);
        }

        public bool IsFree()
        {
            return GetMainObject() == null;
        }

        public void OnSelect(PlayObject.PlayObjectType creationType)
        {
        }

        public void OnUnSelect()
        {
        }

        /// <summary>
        /// Only records the first direct hit; every later call returns at once.
        /// </summary>
        public void OnDirectHit(
            PlayObject.PlayObjectType creationType,
            CounterByReferance counter,
            float delay,
            List<Tile> affectedTiles,
            PlayObject.PlayObjectColor changeToColor,
            bool ignoreEffect)
        {
            if (TileHittedDirect)
                return;

            TileHittedDirect = true;
        }

        bool CanHitNeighbors()
        {
            if (ObjectsInTile.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Excludes non-existent cells; every existing cell qualifies, empty or not.
        /// </summary>
        public bool CanUseForSpreading()
        {
            if (!IsExist())
                return false;

            if (ObjectsInTile.Count == 0)
                return true;

            return true;
        }

        /// <summary>
        /// Returns the first object flagged as main, in list order, or null if there is none.
        /// </summary>
        public PlayObjectBaseLogic GetMainObject()
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
                if (ObjectsInTile[i].GetIsMain())
                    return ObjectsInTile[i];

            return null;
        }

        /// <summary>
        /// A user click is refused if any object blocks touch, and walls refuse every touch.
        /// Otherwise the first touchable object wins. Example: a touch blocker over a cube gives
        /// null when the user clicked, and the cube when not.
        /// </summary>
        public PlayObjectBaseLogic GetTouchableObject(bool userClicked)
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
                if (ObjectsInTile[i].GetIsBlockTileTouch() && userClicked)
                    return null;

            if(IsWall())
                return null;

            for (int i = 0; i < ObjectsInTile.Count; i++)
                if (ObjectsInTile[i].GetCanBeTouched())
                    return ObjectsInTile[i];

            return null;
        }

        public bool IsWall()
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_A ||
                    ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_B ||
                    ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_C ||
                    ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_D ||
                    ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_E)
                    return true;

            return false;
        }

        public void OnCantClick(CounterByReferance counter)
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
                ObjectsInTile[i].OnCantClick(counter);
        }

        /// <summary>
        /// Answers only for a parent delay no later than the smallest one accepted so far. If calls
        /// arrive with delays 0.2 and then 0.3, the second gets an empty list. ActHitTilesData
        /// resets the minimum.
        /// </summary>
        public List<Tile> GetHitableTiles(float parentDelay)
        {
            List<Tile> tiles = new List<Tile>();

            if (parentDelay <= lowestParentDelay)
            {
                lowestParentDelay = parentDelay;

                for (int i = 0; i < ObjectsInTile.Count; i++)
                {
                    // A jail or chains object confines the hit to this cell, so the reach of the
                    // other objects is ignored.
                    if (IsJail())
                    {
                        var onlyThisTile = new List<Tile>();
                        onlyThisTile.Add(this);
                        return onlyThisTile;
                    }

                    var objectHitableTiles = ObjectsInTile[i].GetHitableTiles();
                    for (int j = 0; j < objectHitableTiles.Count; j++)
                    {
                        // Merges each object's hitable tiles without duplicates.
                        if (!tiles.Contains(objectHitableTiles[j]))
                            tiles.Add(objectHitableTiles[j]);
                    }
                }
            }

            return tiles;
        }

        /// <summary>
        /// Keeps the hit with the smallest delay and returns whether it replaced the pending one.
        /// Example: with 0.3 pending, a new hit at 0.1 is accepted, and a second one at 0.3 is
        /// rejected because the comparison is strict.
        /// </summary>
        public bool SetDirectHitData(HitTreeData data, float delay)
        {
            if (pendingHitData == null || delay < pendingDelay)
            {
                pendingHitData = data;
                pendingDelay = delay;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs a hit set by SetDirectHitData, since pendingHitData and its parent are
        /// dereferenced. The shared counter rises here and drops only at the end of the action, so
        /// it stays raised while a delayed hit waits.
        /// </summary>
        public void ActHitTilesData(CounterByReferance counter)
        {
            counter.counter++;

            Action action = delegate ()
            {
                TileHittedByNeighbor = true;

                bool canHitNeighbor = false;
                int priority = 0;

                // Finds the highest destroy priority, starting from 0. If every object's priority
                // is below zero, none matches and no object is hit.
                for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                    if (ObjectsInTile[i].GetDestroyPriority() > priority)
                        priority = ObjectsInTile[i].GetDestroyPriority();

                // Only objects at the top priority are processed: a cover at priority 2 is hit
                // while a cube at 1 beneath it is not. canHitNeighbor and PreOnHit apply even to
                // objects that then fail the can-be-hit checks. The loop runs from the end so
                // removals during OnHit skip no entries.
                for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                    if (ObjectsInTile[i].GetDestroyPriority() == priority)
                    {
                        if (ObjectsInTile[i].GetCanHitNeighbor())
                            canHitNeighbor = true;

                        ObjectsInTile[i].PreOnHit(pendingHitData, counter);

                        if (!ObjectsInTile[i].GetCanBeHit(pendingHitData))
                            continue;

                        // The per-tile hit count is checked and then marked before OnHit, so the
                        // same object is not hit twice through this tile.
                        if (!ObjectsInTile[i].GetLogicHitCountOnTile(this))
                            continue;
                        ObjectsInTile[i].SetLogicHitCountOnTile(this);

                        ObjectsInTile[i].OnHit(pendingHitData, counter);
                    }

                bool pendingIsLineHit = false;

                // A hit whose parent came from a bomb, either missile or colour destroy does not
                // spread to neighbours.
                if (pendingHitData.parent.hitData != null)
                {
                    PlayObjectBaseLogic playObject = pendingHitData.parent.hitData.playObject;
                    pendingIsLineHit = playObject.MainType == PlayObjectBaseLogic.PlayObjectType.BOMB || playObject.MainType==PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL || playObject.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL || playObject.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY;
                }

                if (canHitNeighbor && !pendingIsLineHit)
                    HitNeighbors(counter, pendingHitData);

                // Clears the pending hit and restores the 9999 sentinel so the next chain starts
                // fresh.
                pendingHitData = null;
                pendingDelay = 0;
                lowestParentDelay = 9999;

                counter.counter--;
            };

            // The delay applies only when it is positive and the game is not in logic-only mode;
            // otherwise the hit resolves right away.
            if(pendingDelay > 0 && !GameHandler.instance.OnlyLogic)
                StartCoroutine(DelayAction(pendingDelay, action));
            else
                action.Invoke();
        }

        private void HitNeighbors(CounterByReferance counter, HitTreeData data)
        {
            for (int i = 0; i < Neighbors.Count; i++)
                Neighbors[i].OnHitByNeighbor(counter, data);
        }

        /// <summary>
        /// Runs at most once per move. The flag is set here only when some object is actually hit,
        /// and ActHitTilesData also sets it.
        /// </summary>
        public void OnHitByNeighbor(CounterByReferance counter, HitTreeData data)
        {
            if (TileHittedByNeighbor)
                return;

                int priority = 0;

                // Unlike ActHitTilesData, PreOnHit runs for every neighbour-hittable object before
                // priorities are compared. The top priority is taken over these objects, even ones
                // that later fail GetCanBeHit.
                for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                {
                    if (!ObjectsInTile[i].GetCanBeHitByNeighbor())
                        continue;

                    ObjectsInTile[i].PreOnHit(data, counter);

                    if (ObjectsInTile[i].GetDestroyPriority() > priority)
                        priority = ObjectsInTile[i].GetDestroyPriority();
                }

                for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                {
                    if (!ObjectsInTile[i].GetCanBeHitByNeighbor())
                        continue;

                    if (!ObjectsInTile[i].GetCanBeHit(data))
                        continue;

                    if (!ObjectsInTile[i].GetLogicHitCountOnTile(this))
                        continue;

                    if (ObjectsInTile[i].GetDestroyPriority() == priority)
                    {
                        ObjectsInTile[i].SetLogicHitCountOnTile(this);
                        TileHittedByNeighbor = true;

                        ObjectsInTile[i].OnHit(data, counter);
                    }
                }
        }

        public void OnMoveToCenter(Vector3 center, CounterByReferance counter)
        {
            for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                ObjectsInTile[i].MoveToCenter(center, counter);
        }

        public float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            PlayObjectBaseLogic mainObject = GetMainObject();

            if (mainObject!= null)
            {
                return mainObject.GetUIHitDelay(tile, hitableTiles);
            }

            return 0;
        }

        /// <summary>
        /// A Unity coroutine: the action runs after the delay unless the coroutine is stopped
        /// first, for example by disabling the GameObject.
        /// </summary>
        IEnumerator DelayAction(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);

            action();
        }

        public void ChangeCubeSign(int nearMatchColorsCount)
        {
            var obj = GetMainObject();

            if (obj != null)
                obj.OnChangeCubeSign(nearMatchColorsCount);
        }

        /// <summary>
        /// Returns the last falling object in list order, but any fall-blocking object gives null,
        /// wherever it sits in the list.
        /// </summary>
        public PlayObjectBaseLogic GetFallDownObject()
        {
            PlayObjectBaseLogic falling = null;

            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsFallDown())
                    falling = ObjectsInTile[i];

                if (ObjectsInTile[i].GetIsBlockFallDown())
                    return null;
            }

            return falling;
        }

        public bool IsJail()
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.JAIL)
                    return true;

                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.CHAINS)
                    return true;
            }

            return false;
        }

        public void OnMoveFinish()
        {
            TileHittedByNeighbor = false;
        }

        /// <summary>
        /// Starts at 2 for existing cells and -1 otherwise; objects can only lower it. Example: an
        /// existing cell with spread priorities 3 and 1 gives 1.
        /// </summary>
        public int GetSpreadPriority()
        {
            int priority = IsExist() ? 2 : -1;

            for (int i = 0; i < ObjectsInTile.Count; i++)
                priority = ObjectsInTile[i].GetSpreadPriority() < priority ? ObjectsInTile[i].GetSpreadPriority() : priority;

            return priority;
        }

        /// <summary>
        /// Needs an existing, non-empty cell with no touch blocker and at least one normal cube or
        /// boost.
        /// </summary>
        public bool CanUseForShuffle()
        {
            if (!IsExist())
                return false;

            if (ObjectsInTile.Count == 0)
                return false;

            for (int i = 0; i < ObjectsInTile.Count; i++)
                if (ObjectsInTile[i].GetIsBlockTileTouch())
                    return false;

            for (int i = 0; i < ObjectsInTile.Count; i++)
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE || ObjectsInTile[i].GetIsBoost())
                    return true;

            return false;
        }

        public Vector3 GetPosition()
        {
            return cachedPosition;
        }

        /// <summary>
        /// Counts objective objects a hit here would reach: this cell's objects, plus neighbour
        /// objects hittable by neighbours when one of this cell's objects can hit neighbours. Each
        /// object is stamped with the static FakeHitCount before the checks. Across calls with the
        /// same stamp, each object therefore counts at most once, and an object that cannot be hit
        /// is still stamped.
        /// </summary>
        public int GetIsProgressObjectiveCompletion()
        {
            int progress = 0;

            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                bool canContinue = ObjectsInTile[i].MyFakeHitCount == PlayObjectBaseLogic.FakeHitCount;

                if (canContinue)
                    continue;

                ObjectsInTile[i].MyFakeHitCount = PlayObjectBaseLogic.FakeHitCount;

                bool canBeHit = ObjectsInTile[i].GetCanBeHitType() != PlayObjectBaseLogic.CanBeHitTypes.NON;
                if (canBeHit && LevelObjectives.instance.IsObjective(ObjectsInTile[i]))
                    progress++;

                if (ObjectsInTile[i].GetCanHitNeighbor())
                    for (int j = 0; j < Neighbors.Count; j++)
                        for (int k = 0; k < Neighbors[j].ObjectsInTile.Count; k++)
                        {
                            var o = Neighbors[j].ObjectsInTile[k];
                            if (o.GetCanBeHitByNeighbor())
                            {
                                canContinue = o.MyFakeHitCount == PlayObjectBaseLogic.FakeHitCount;

                                if (canContinue)
                                    continue;

                                o.MyFakeHitCount = PlayObjectBaseLogic.FakeHitCount;

                                bool neighborCanBeHit = o.GetCanBeHitType() != PlayObjectBaseLogic.CanBeHitTypes.NON;
                                if (neighborCanBeHit && LevelObjectives.instance.IsObjective(o))
                                    progress++;
                            }
                        }
            }

            return progress;
        }
    }
}
