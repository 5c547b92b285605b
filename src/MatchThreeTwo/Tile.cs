/*
 * Models one cell of the match-three grid: it holds the cell's coordinates and existence flag from
 * TileData, the play objects currently inside it, and links to its orthogonal neighbours and to
 * the nearest existing cells above and below. Init does the one-time setup: colouring, neighbour
 * links, then placement, which reads the links. It also subscribes to the game handler's
 * fall-down-finish event. Play objects report entering and leaving, and the tile passes
 * free/changed notices on to GameHandler. A hit cascade runs in three steps: GetHitableTiles
 * gathers targets, SetDirectHitData keeps the lowest-delay hit, and ActHitTilesData strikes the
 * top-priority objects and may spread to neighbours. Query methods answer questions for falling,
 * shuffling, hints and match detection.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Match3.Mission;
namespace MatchThreeTwo
{
    public class Tile : MonoBehaviour
    {
        public static int SearchIndex;
        /// <summary>
        /// Nearest existing tile at a higher Y within 12 cells, set once by SetNeighbors. That
        /// tile's TileUnder is pointed back at this one, so TileUnder always lies at a lower Y.
        /// </summary>
        public Tile TileAbove;
        public SpriteRenderer TileImage;
        /// <summary>
        /// Source of GetX, GetY and IsExist. It must be assigned through Create before Init, since
        /// every setup step reads it.
        /// </summary>
        public TileData tileData;
        public Tile TileUnder;
        /// <summary>
        /// Filled once by SetNeighbors in the order X+1, X-1, Y+1, Y-1, skipping cells for which
        /// Board.GetTile returns null. Hit spreading and match checks use only these entries.
        /// </summary>
        public List<Tile> Neighbors = new List<Tile>();
        /// <summary>
        /// Kept in step by OnPlayObjectEnter and OnPlayObjectExit; an object is added at most once.
        /// Many queries scan it in list order, so the first or last match can decide the result.
        /// </summary>
        public List<PlayObjectBaseLogic> ObjectsInTile = new List<PlayObjectBaseLogic>();
        public int RecursiveSearchCounter;
        /// <summary>
        /// Strips made by CreateBoarder; SetGraphicsWC recolours every entry.
        /// </summary>
        private List<Transform> borders = new List<Transform>();
        public bool IsCreationSpot;
        public bool IsBottomSpot;
        /// <summary>
        /// Latched by OnDirectHit on its first call.
        /// </summary>
        bool TileHittedDirect;
        /// <summary>
        /// Set when this tile is struck in a cascade and cleared by OnFallDownFinish, so neighbour
        /// hits reach a struck tile at most once per fall-down cycle.
        /// </summary>
        bool TileHittedByNeighbor;
        public bool IsBig;
        /// <summary>
        /// Makes Init do its setup and event subscription only once; later calls take the
        /// clear-objects path.
        /// </summary>
        bool inited;
        /// <summary>
        /// Debug text with coordinates, creation flag and each object's types; a tile at 3,5 with
        /// no objects gives "tile 3,5 crt False objs 0 ".
        /// </summary>
        public override string ToString()
        {
            string objs = "objs " + ObjectsInTile.Count + " ";
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                objs += " " + ObjectsInTile[i].MainType + " " + ObjectsInTile[i].SubType;
            }
            return "tile " + GetX() + "," + GetY() + " crt " + IsCreationSpot + " " + objs;
        }

        /// <summary>
        /// Only stores the data; nothing is built until Init runs.
        /// </summary>
        public void Create(TileData data)
        {
            tileData = data;
        }
        /// <summary>
        /// The first call builds the tile. Each later call destroys every object in it instead,
        /// walking backwards so the loop stays valid if destroying an object removes its entry from
        /// ObjectsInTile.
        /// </summary>
        public void Init()
        {
            if(!inited)
            {
                inited = true;
                // SetGraphics runs first because it only needs tileData. SetNeighbors must come
                // before SetPosition, which reads the TileAbove link it fills.
                SetGraphics();
                SetNeighbors();
                SetPosition();
                // Subscribed inside the inited guard, so the handler is attached once and repeated
                // Init calls can't stack it.
                GameHandler.instance.OnFallDownFinishRecursive += OnFallDownFinish;
            }
            else
            {
                for(int i= ObjectsInTile.Count-1; i>=0;i --)
                {
                    ObjectsInTile[i].DestroySelfDisableEffect(true, true);
                }
            }
        }
        public void CreatePlayObject(bool disableObjectiveCreation, PlayObject.PlayObjectType playObjectType)
        {

        }
        /// <summary>
        /// Scales and places the tile on BoardParent so that its sprite spans one board cell,
        /// stretched to 1.1 times its height in some edge cases. It then adds an outline copy of
        /// the sprite behind it. The result depends on TileAbove, so SetNeighbors must run first.
        /// </summary>
        private void SetPosition()    {
            IsBig = false;
            float big = 1f;
            // Both flags test whether Board.GetTile finds no cell at the adjacent Y; isbottom
            // looks at Y+1 and istop at Y-1.
            bool isbottom = (Board.GetTile(GetX(), GetY() + 1, true) == null);
            bool istop = (Board.GetTile(GetX(), GetY() - 1, true) == null);
            // The tile is stretched when there is no TileAbove, when TileAbove is not directly at
            // Y+1 (a gap lies between), or when istop holds. In the istop case big is therefore
            // always 1.1.
            if (TileAbove == null || TileAbove.GetY() != GetY() + 1 || istop)
                big = 1.1f;
            IsBig = (big > 1f);

            float size = Board.instance.GetTileSize();
            transform.SetParent(Board.instance.BoardParent, false);
            // Dividing the cell size by the sprite's native bounds makes the sprite exactly one
            // cell wide; with a size of 80 and 1-unit bounds the scale is 80 on x and 88 on y when
            // stretched.
            float scalex = size / TileImage.sprite.bounds.size.x;
            float scaley = size / TileImage.sprite.bounds.size.y * big;
            transform.localScale = new Vector3(scalex, scaley, 0);
            // Gives the cell centre measured from the left edge of BoardParent. With a width of
            // 720, a size of 80 and X=2, this is -360 + 160 + 40 = -160.
            float x = -(Board.instance.BoardParent.sizeDelta.x / 2f) + size * GetX() + (size * 0.5f);
            float half = 0.5f;
            // The vertical offset stays at half a cell unless only istop holds. Then half =
            // 0.5/big, and with big = 1.1 that is about 0.4545, which pulls a stretched tile's
            // centre down to offset its extra height.
            if (isbottom)
                half = 0.5f;
            else if (istop)
                half = (big * (0.5f * (1 / (big * big))));
            float y = -(Board.instance.BoardParent.sizeDelta.y / 2f) + size * GetY() + (size * half);
            transform.localPosition = new Vector3(x, y, -1);

            //outline 
            SpriteRenderer outline = Instantiate(TileImage.gameObject).GetComponent<SpriteRenderer>();
            // The copy is parented to TileImage, so it follows the tile's scale; at 1.05 times
            // that scale it pokes out slightly on every side.
            outline.transform.SetParent(TileImage.transform);
            outline.transform.localPosition = Vector3.zero;
            outline.transform.localScale = Vector3.one * 1.05f;
            Color outlineColor = ReferanceHandler.instance.BoarderColor;
            // Forcing alpha to 1 keeps the rim opaque whatever alpha BoarderColor holds.
            outlineColor.a = 1;
            outline.color = outlineColor;
            // Drawing one sorting order lower keeps the copy behind the tile, so only its enlarged
            // edge shows as a border.
            outline.sortingOrder = TileImage.sortingOrder - 1;
        }
        private Vector3 cachedPosition;
        private Vector3 cachedLocalPosition;
        /// <summary>
        /// Snapshots the world and local position for GetPosition and
        /// GetLocalPositionForPlayObject. Until it is called both return Vector3.zero, and after
        /// the transform moves they return the old values until it is called again.
        /// </summary>
        public void CachePosition()
        {
            cachedPosition = transform.position;
            cachedLocalPosition = transform.localPosition;
        }
        /// <summary>
        /// Hides the sprite for non-existing cells and applies a checkerboard: cells whose X and Y
        /// are both even or both odd get TileColors[0], the rest TileColors[1]. For example, (2,4)
        /// gets colour 0 and (1,2) gets colour 1.
        /// </summary>
        private void SetGraphics()
        {
            TileImage.enabled = IsExist();
            bool tile1 = tileData.X % 2 == 0 && tileData.Y % 2 == 0;
            bool tile2 = (tileData.X % 2 == 1) && (tileData.Y % 2 == 1);
            Color col = (tile1 || tile2 ? ReferanceHandler.instance.TileColors[0] : ReferanceHandler.instance.TileColors[1]);
           
            TileImage.color = col;
        }
        /// <summary>
        /// Same checkerboard, but the cell is derived from the local position rather than tileData.
        /// For x = 170, 170/80 is truncated to 2 and then +4 gives 6. The colours come from the
        /// ObviNor handler. Index 1 of GetComponentsInChildren is the first child renderer after
        /// TileImage's own, which is the outline that SetPosition creates.
        /// </summary>
        public void SetGraphicsSS()
        {
            int x = ((int)(this.transform.localPosition.x / 80)) + 4;
            int y = ((int)(this.transform.localPosition.y / 80)) + 4;
            bool tile1 = x % 2 == 0 && y % 2 == 0;
            bool tile2 = (x % 2 == 1) && (y % 2 == 1);
            Color col = (tile1 || tile2 ? ObviNor.ReferanceHandler.instance.TileColors[0] : ObviNor.ReferanceHandler.instance.TileColors[1]);

            TileImage.color = col;
            TileImage.GetComponentsInChildren<SpriteRenderer>()[1].color = ObviNor.ReferanceHandler.instance.BoarderColor;
        }
        /// <summary>
        /// Checkerboard derived from position as in SetGraphicsSS, using WebCreatorGraphicPool
        /// colours, and it also recolours every strip in borders.
        /// </summary>
        public void SetGraphicsWC()
        {
            int x = ((int)(this.transform.localPosition.x / 80)) + 4;
            int y = ((int)(this.transform.localPosition.y / 80)) + 4;
            bool tile1 = x % 2 == 0 && y % 2 == 0;
            bool tile2 = (x % 2 == 1) && (y % 2 == 1);
          
            TileImage.color = tile1 || tile2 ? WebCreatorGraphicPool.instance.TileColors[0] : WebCreatorGraphicPool.instance.TileColors[1];

            for(int i= 0; i< borders.Count; i++)
                borders[i].GetComponent<SpriteRenderer>().color = WebCreatorGraphicPool.instance.BoarderColor;
        }
        /// <summary>
        /// For an existing tile, adds a strip on each side where Board.GetTile finds no cell. It
        /// adds a corner square where two adjacent sides and the diagonal between them are all
        /// missing. Strips are 7% of the sprite width thick and centred just outside the edge. With
        /// a sprite 1 unit wide, the thickness is 0.07 and the anchor is 0.5 + 0.035 = 0.535. Y+1
        /// ("bottom") is placed at +anchor and Y-1 ("top") at -anchor.
        /// </summary>
        private void SetBoarders()
        {
            if (!IsExist())
                return;

            bool left = (Board.GetTile(GetX() - 1, GetY(), true) == null);
            bool right = (Board.GetTile(GetX() + 1, GetY(), true) == null);
            bool bottom = (Board.GetTile(GetX(), GetY() + 1, true) == null);
            bool top = (Board.GetTile(GetX(), GetY() - 1, true) == null);
            bool leftbot = left && bottom && (Board.GetTile(GetX() - 1, GetY() + 1, true) == null);
            bool rightbot =right && bottom && (Board.GetTile(GetX() + 1, GetY() + 1, true) == null);
            bool lefttop = top && left && (Board.GetTile(GetX() - 1, GetY() - 1, true) == null);
            bool righttop = top && right && (Board.GetTile(GetX() + 1, GetY() - 1, true) == null);
            float imgSizeX = TileImage.sprite.bounds.size.x;
            float imgSizeY = TileImage.sprite.bounds.size.y;
            float scale = imgSizeX * 0.07f;
            float anchor = (imgSizeX*0.5f) + (scale*0.5f);

            if (left)
                CreateBoarder(new Vector3(-anchor, 0, 0), new Vector2(scale, imgSizeX));
            if (right)
                CreateBoarder(new Vector3(anchor, 0, 0), new Vector2(scale, imgSizeX));
            if (bottom)
                CreateBoarder(new Vector3(0, anchor, 0), new Vector2(imgSizeX, scale));
            if (top)
                CreateBoarder(new Vector3(0, -anchor, 0), new Vector2(imgSizeX, scale));

            if (leftbot)
                CreateBoarder(new Vector3(-anchor, anchor, 0), new Vector2(scale, scale));
            if (rightbot)
                CreateBoarder(new Vector3(anchor, anchor, 0), new Vector2(scale, scale));
            if (lefttop)
                CreateBoarder(new Vector3(-anchor, -anchor, 0), new Vector2(scale, scale));
            if (righttop)
                CreateBoarder(new Vector3(anchor, -anchor, 0), new Vector2(scale, scale));
        }
        /// <summary>
        /// Clones EmptyImage under this tile and scales it by the wanted size over TileImage's
        /// sprite bounds. With 1x1 bounds, a size of (0.07, 1) gives a scale of (0.07, 1). The
        /// clone is then added to borders so SetGraphicsWC can recolour it later.
        /// </summary>
        private void CreateBoarder(Vector3 localPosition, Vector2 sizeDelta)
        {
            Transform border = Instantiate(Board.instance.EmptyImage).transform;
            border.SetParent(transform, false);
            float scaleX = sizeDelta.x / TileImage.sprite.bounds.size.x;
            float scaleY = sizeDelta.y / TileImage.sprite.bounds.size.y;
            border.localScale = new Vector3(scaleX, scaleY,1);
            border.localPosition = localPosition;
            border.GetComponent<SpriteRenderer>().color = ReferanceHandler.instance.BoarderColor;
            borders.Add(border);
        }
        /// <summary>
        /// Records the orthogonal neighbours, then scans up to 12 cells each way along Y. The
        /// upward scan stops at the first existing tile and links it as TileAbove. Any missing or
        /// non-existing cell before that sets IsCreationSpot. For example, at y=3 with y=4 missing
        /// and y=5 existing, the flag becomes true at i=1, then false at i=2, and TileAbove is the
        /// tile at y=5.
        /// </summary>
        private void SetNeighbors()
        {
            if (Board.GetTile(GetX() + 1, GetY(), false) != null)
            {
                Neighbors.Add(Board.GetTile(GetX() + 1, GetY(), false));
            }
            if (Board.GetTile(GetX() - 1, GetY(), false) != null)
            {
                Neighbors.Add(Board.GetTile(GetX() - 1, GetY(), false));
            }
            if (Board.GetTile(GetX(), GetY() + 1, false) != null)
            {
                Neighbors.Add(Board.GetTile(GetX(), GetY() + 1, false));
            }
            if (Board.GetTile(GetX(), GetY() - 1, false) != null)
            {
                Neighbors.Add(Board.GetTile(GetX(), GetY() - 1, false));
            }

            int y = GetY();
            int x = GetX();
            // If all 12 cells above are missing or non-existing, IsCreationSpot ends true and
            // TileAbove stays null.
            for (int i = 1; i < 13; i++)
            {
                Tile tile = Board.GetTile(x, y + i, false);
                if (tile != null && tile.IsExist() && TileAbove == null)
                {
                    TileAbove = tile;
                    TileAbove.TileUnder = this;
                    IsCreationSpot = false;
                    break;
                }
                else if (tile == null || !tile.IsExist())
                {
                    IsCreationSpot = true;
                }
            }
            // Downward scan: IsBottomSpot is false as soon as any existing tile lies within 12
            // cells below, and true if none does.
            for (int i = 1; i < 13; i++)
            {
                Tile tile = Board.GetTile(x, y - i, false);
                if (tile != null && tile.IsExist())
                {
                    IsBottomSpot = false;
                    break;
                }
                else if (tile == null || !tile.IsExist())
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
            return  tileData.Exist;
        }

        public  PlayObject GetUnFallingObject()
        {
            return null;
        }
        public  PlayObject GetSpreading()
        {
            return null;
        }
        /// <summary>
        /// Notifies GameHandler that the tile is occupied only when it now has a main object. Every
        /// call also reports the change, even when the object was already listed.
        /// </summary>
        public void OnPlayObjectEnter(PlayObjectBaseLogic playObject)
        {
            if (!ObjectsInTile.Contains(playObject))
            {
                ObjectsInTile.Add(playObject);
            }
            if (!IsFree())
                GameHandler.instance.OnTileFree(this, false);

            GameHandler.instance.OnTileChanged(this);
        }
        /// <summary>
        /// A null or unknown object is ignored for removal, but free/changed notices are still
        /// sent. The tile is reported free once no main object remains and GetUnFallingObject is
        /// null.
        /// </summary>
        public void OnPlayObjectExit(PlayObjectBaseLogic playObject)
        {
            if (playObject != null && ObjectsInTile.Contains(playObject))
            {
                ObjectsInTile.Remove(playObject);
            }
            if (IsFree() && GetUnFallingObject() == null)
                GameHandler.instance.OnTileFree(this, true);

            GameHandler.instance.OnTileChanged(this);
        }
        /// <summary>
        /// Only main objects count; a tile holding only non-main objects is free.
        /// </summary>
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
        /// Only latches TileHittedDirect; once it is set, further calls return immediately.
        /// </summary>
        public void OnDirectHit(PlayObject.PlayObjectType creationType, CounterByReferance counter, float delay, List<Tile> affectedTiles, PlayObject.PlayObjectColor changeToColor, bool ignoreEffect)
        {
            if (TileHittedDirect)
                return;
            TileHittedDirect = true;
        }
        /// <summary>
        /// True exactly when the tile holds at least one object of any kind.
        /// </summary>
        private bool CanHitNeighbors()
        {
            if (ObjectsInTile.Count == 0)
                return false;
            return true;
        }
        /// <summary>
        /// Any existing tile qualifies, empty or not; only non-existing cells are rejected.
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
        /// Returns the first main object in list order, or null if the tile has none.
        /// </summary>
        public PlayObjectBaseLogic GetMainObject()
        {
            for(int i=0;i<ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsMain())
                    return ObjectsInTile[i];
            }
            return null;
        }
        /// <summary>
        /// On a user click, any touch-blocking object makes the tile untouchable. Without a click,
        /// blockers are ignored. Walls always block. Otherwise the first touchable object in list
        /// order is returned.
        /// </summary>
        public PlayObjectBaseLogic GetTouchableObject(bool userClicked = false)
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsBlockTileTouch()&& userClicked)
                    return null;
            }
            if (IsWall())
                return null;
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetCanBeTouched())
                    return ObjectsInTile[i];
            }
            return null;

        }
        /// <summary>
        /// True if any object is one of the five wall types.
        /// </summary>
        public bool IsWall()
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].MainType ==PlayObjectBaseLogic.PlayObjectType.WALL_A 
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_B
                     || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_C
                      || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_D
                       || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_E)
                    return true;
            }
            return false;
        }
        public void OnCantClick(CounterByReferance counter)
        {
            for(int i=0;i< ObjectsInTile.Count; i++)
            {
                ObjectsInTile[i].OnCantClick(counter);
            }
        }
        /// <summary>
        /// Only acts when parentDelay is no greater than the lowest delay seen since the last
        /// reset, and records it as the new lowest. For example, 0.2 is processed, a later 0.3
        /// returns an empty list, and 0.1 is processed again. It returns the union of each object's
        /// targets without duplicates. A jail, or any object whose logic hit count check fails,
        /// ends the loop with just this tile and drops any targets already gathered.
        /// </summary>
        public List<Tile> GetHitableTiles(float parentDelay)
        {
            List<Tile> savedTiles = new List<Tile>();
            if (parentDelay <= lowestParentDelay)
            {
                lowestParentDelay = parentDelay;
                for (int i = 0; i < ObjectsInTile.Count; i++)
                {
                    if (IsJail() || !ObjectsInTile[i].GetLogicHitCountOnTile(this))
                    {
                        var saved = new List<Tile>();
                        saved.Add(this);
                        return saved;
                    }

                    var newList = ObjectsInTile[i].GetHitableTiles();
                    for (int j = 0; j < newList.Count; j++)
                    {
                        if (!savedTiles.Contains(newList[j]))
                        {
                            savedTiles.Add(newList[j]);
                        }
                    }
                   
                }
            }
            return savedTiles;
        }
        /// <summary>
        /// Hit to apply next; chosen by SetDirectHitData and consumed and cleared by
        /// ActHitTilesData.
        /// </summary>
        public HitTreeData pendingHitData;
        float pendingDelay;
        /// <summary>
        /// Keeps the hit with the strictly smallest delay and reports whether the new one was
        /// taken. With 0.3 pending, another 0.3 is refused, while 0.2 replaces it.
        /// </summary>
        public bool SetDirectHitData(HitTreeData data, float delay)
        {
            if (pendingHitData == null || delay < pendingDelay)
            {
                pendingHitData = data;
                pendingDelay = delay;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Applies pendingHitData, which must already be set because the action reads its parent.
        /// The counter is raised before the action runs and lowered at its end, so callers can wait
        /// while it stays above its starting value.
        /// </summary>
        public void ActHitTilesData(CounterByReferance counter, bool ignoreCreation)
        {
            counter.counter++;
            Action act = () =>
            {
                // Set before striking, so neighbour hits from other tiles in the same cycle skip
                // this tile.
                TileHittedByNeighbor = true;
                bool hitsNeighbors = false;
                // Starts at 0 and rises to the highest destroy priority among the objects. Only
                // objects at that exact level are struck: with priorities 1 and 3, only the 3 is
                // struck, and if all are negative none is.
                int priority = 0;
                for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                {
                    if (ObjectsInTile[i].GetDestroyPriority() > priority)
                        priority = ObjectsInTile[i].GetDestroyPriority();
                }

                for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                {
                    if (ObjectsInTile[i].GetDestroyPriority() == priority)
                    {
                        if (ObjectsInTile[i].GetCanHitNeighbor())
                            hitsNeighbors = true;
                        ObjectsInTile[i].PreOnHit(pendingHitData, counter);
                        // Both checks must pass. SetLogicHitCountOnTile runs before OnHit, so a
                        // repeated hit on this tile can fail GetLogicHitCountOnTile.
                        if (ObjectsInTile[i].GetCanBeHit(pendingHitData)
                            && ObjectsInTile[i].GetLogicHitCountOnTile(this))
                        {
                            ObjectsInTile[i].SetLogicHitCountOnTile(this);
                            ObjectsInTile[i].OnHit(pendingHitData, counter, ignoreCreation);

                        }
                    }
                }
                // A hit whose parent came from a colour-switch object does not spread to
                // neighbours; a null parent hitData leaves spreading allowed.
                bool ignoreBombForBackground = false;
                if(pendingHitData.parent.hitData!=null)
                {
                    var play = pendingHitData.parent.hitData.playObject;
                    ignoreBombForBackground =( play.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH);
                }
                if (hitsNeighbors && !ignoreBombForBackground)
                    HitNeighbors(counter, pendingHitData);
                // Resets the cascade state; restoring lowestParentDelay to 9999 lets the next
                // GetHitableTiles accept any delay.
                pendingHitData = null;
                pendingDelay = 0;
                lowestParentDelay = 9999;
                counter.counter--;
                return;
            };
            // The action is delayed only for a positive delay outside logic-only mode; otherwise
            // it runs at once and the counter returns to its previous value before this method
            // ends.
            if (pendingDelay > 0 && !GameHandler.instance.OnlyLogic)
            {
                StartCoroutine(DelayAction(pendingDelay, act));
            }
            else
            {
                act.Invoke();
            }
        }
        private void HitNeighbors(CounterByReferance counter, HitTreeData data)
        {
            for (int i = 0; i < Neighbors.Count; i++)
            {
                Neighbors[i].OnHitByNeighbor(counter, data);
            }
        }

        /// <summary>
        /// PreOnHit reaches every object that can be hit by a neighbour, whatever its priority, but
        /// only those at the top priority are struck, with creation ignored. The flag is set only
        /// when something is struck, so a tile where nothing was struck can still take a later
        /// neighbour hit.
        /// </summary>
        public void OnHitByNeighbor(CounterByReferance counter, HitTreeData data)
        {
            if (TileHittedByNeighbor)
                return;
            int priority = 0;

            // Priority starts at 0, so when every eligible object has a negative priority none of
            // them is struck; only a struck object spends its logic hit count.
            for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
            {
                if (ObjectsInTile[i].GetCanBeHitByNeighbor())
                {
                    ObjectsInTile[i].PreOnHit(data, counter);
                    if (ObjectsInTile[i].GetDestroyPriority() > priority)
                        priority = ObjectsInTile[i].GetDestroyPriority();
                }
            }

            for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
            {
                if (ObjectsInTile[i].GetCanBeHitByNeighbor())
                {
                    if (ObjectsInTile[i].GetCanBeHit(data) && ObjectsInTile[i].GetLogicHitCountOnTile(this))
                    {
                        if (ObjectsInTile[i].GetDestroyPriority() == priority)
                        {
                            ObjectsInTile[i].SetLogicHitCountOnTile(this);
                            TileHittedByNeighbor = true;
                            ObjectsInTile[i].OnHit(data, counter, true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks backwards, so the loop stays valid if moving an object removes it from the list.
        /// </summary>
        public void OnMoveToCenter(Vector3 center, CounterByReferance counter)
        {
            for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
            {
                ObjectsInTile[i].MoveToCenter(center, counter);
            }
        }

        /// <summary>
        /// Start value for the lowest delay accepted by GetHitableTiles; ActHitTilesData puts it
        /// back to this value.
        /// </summary>
        float lowestParentDelay = 9999f;
        /// <summary>
        /// Delegates to the main object; a tile without one reports no delay.
        /// </summary>
        public float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            PlayObjectBaseLogic mainObject = GetMainObject();
            if (mainObject != null)
            {
                return mainObject.GetUIHitDelay(tile, hitableTiles);
            }
            return 0;
        }
        /// <summary>
        /// WaitForSeconds follows scaled game time, and the coroutine belongs to this tile's
        /// MonoBehaviour.
        /// </summary>
        IEnumerator DelayAction(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);
            action.Invoke();
        }
        /// <summary>
        /// Passes the count to the main object only; a tile without one ignores it.
        /// </summary>
        public void ChangeCubeSign(int nearMatchColorsCount)
        {
            PlayObjectBaseLogic mainObject = GetMainObject();
            if (mainObject != null)
            {
                mainObject.OnChangeCubeSign(nearMatchColorsCount);
            }

        }
        /// <summary>
        /// The last fall-down object in list order wins, but any object that blocks falling makes
        /// the result null, even if a faller was found earlier.
        /// </summary>
        public PlayObjectBaseLogic GetFallDownObject()
        {
            PlayObjectBaseLogic fallDownObject = null;
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsFallDown())
                    fallDownObject = ObjectsInTile[i];
                if (ObjectsInTile[i].GetIsBlockFallDown())
                    return null;
            }
            return fallDownObject;
        }
        /// <summary>
        /// True if any object is a jail or chains.
        /// </summary>
        public bool IsJail()
        {
            for(int i=0;i< ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.JAIL)
                    return true;
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.CHAINS)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Runs on each fall-down-finish event so the tile can be struck by neighbours again in the
        /// next cycle.
        /// </summary>
        private void OnFallDownFinish()
        {
            TileHittedByNeighbor = false;
        }
        /// <summary>
        /// The result is the minimum of a base value and every object's spread priority. The base
        /// is 2 for an existing cell and -1 otherwise. With objects at 3 and 1 the result is 1; an
        /// empty existing tile gives 2.
        /// </summary>
        public int GetSpreadPriority()
        {
            int priority = IsExist() ? 2 :-1;
            for(int i=0;i< ObjectsInTile.Count; i++)
            {
                priority = ObjectsInTile[i].GetSpreadPriority() < priority ? ObjectsInTile[i].GetSpreadPriority() : priority;
            }
            return priority;
        }
         
        /// <summary>
        /// Needs an existing, non-empty tile with at least one normal cube, colour-changing cube or
        /// boost.
        /// </summary>
        public bool CanUseForShuffle()
        {
            if (!IsExist())
                return false;
            if (ObjectsInTile.Count == 0)
                return false;
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE || ObjectsInTile[i].GetIsBoost() || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Value from the last CachePosition call.
        /// </summary>
        public Vector3 GetPosition()
        {
            return cachedPosition;
        }
        public Vector3 GetLocalPositionForPlayObject()
        {
            return cachedLocalPosition;
        }

        /// <summary>
        /// Counts objective objects that a hit here would reach. These are real-hit objects in this
        /// tile plus, for objects that hit neighbours, neighbour-hittable ones in adjacent tiles.
        /// Stamping MyFakeHitCount with the shared FakeHitCount counts each object once. A repeat
        /// call with an unchanged FakeHitCount returns 0, because every object is already stamped.
        /// </summary>
        public int GetIsProgressObjectiveCompletion()
        {
            
            int count = 0;
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                // Already stamped in this pass, so the object is skipped, along with the neighbour
                // spread it would cause.
                bool gotFake = ObjectsInTile[i].MyFakeHitCount == PlayObjectBaseLogic.FakeHitCount;
                if (gotFake)
                    continue;
                ObjectsInTile[i].MyFakeHitCount = PlayObjectBaseLogic.FakeHitCount;
                bool isRealHit = ObjectsInTile[i].GetCanBeHitType() != PlayObjectBaseLogic.CanBeHitTypes.NON;
                if (isRealHit && LevelObjectives.instance.IsObjective(ObjectsInTile[i]))
                    count++;
                if (ObjectsInTile[i].GetCanHitNeighbor())
                {
                    for (int j = 0; j < Neighbors.Count; j++)
                    {
                        for (int k = 0; k < Neighbors[j].ObjectsInTile.Count; k++)
                        {
                            var obj = Neighbors[j].ObjectsInTile[k];
                            if (obj.GetCanBeHitByNeighbor())
                            {
                                bool neighborGotFake = obj.MyFakeHitCount == PlayObjectBaseLogic.FakeHitCount;
                                if (neighborGotFake)
                                    continue;
                                obj.MyFakeHitCount = PlayObjectBaseLogic.FakeHitCount;
                                bool isNeighborRealHit = (obj.GetCanBeHitType() != PlayObjectBaseLogic.CanBeHitTypes.NON);
                                if (isNeighborRealHit && LevelObjectives.instance.IsObjective(obj))
                                    count++;
                            }
                        }
                    }
                }
            }
            
            return count;
        }
        /// <summary>
        /// Asks whether the tile above could be refilled sideways; false for a non-existing tile or
        /// one with no TileAbove.
        /// </summary>
        public bool AboveHaveFromSides()
        {
            if (!IsExist() || TileAbove == null)
                return false;
            return TileAbove.HaveFromSides();
        }
        /// <summary>
        /// True when the left or right cell holds a fall-down object that is not limited to
        /// vertical moves.
        /// </summary>
        public bool HaveFromSides()
        {
            if (!IsExist())
                return false;
            Tile left = Board.GetTile(GetX() - 1, GetY(), true);
            Tile right = Board.GetTile(GetX() + 1, GetY(), true);
         
            return (left != null && (left.GetFallDownObject() != null && !left.GetFallDownObject().GetIsFallDownVerticalOnly()) ||
                (right != null && (right.GetFallDownObject() != null && !right.GetFallDownObject().GetIsFallDownVerticalOnly())));
        }
        /// <summary>
        /// Blocked means some object stops falling, or there is a main object that does not fall;
        /// empty and non-existing tiles are never blocked.
        /// </summary>
        public bool IsBlocked()
        {
            if (!IsExist())
                return false;
            if (ObjectsInTile.Count == 0)
                return false;

            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsBlockFallDown() || (!ObjectsInTile[i].GetIsFallDown() && ObjectsInTile[i].GetIsMain()))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the object that may slide sideways, or null. If the tile under is free and the
        /// cell directly at Y-1 is not a non-existing gap, the object can drop straight down, so it
        /// is not offered. Vertical-only fallers are never returned.
        /// </summary>
        public PlayObjectBaseLogic GetFallDownObjectForSides()
        {
            bool isLakeUnder = Board.GetTile(GetX(), GetY() - 1, false) != null && !Board.GetTile(GetX(), GetY() - 1, false).IsExist();
            bool isEmptyUnder = TileUnder != null && (TileUnder.IsFree() && TileUnder.GetUnFallingObject() == null);
            bool isNormalMoveBlocked = isEmptyUnder && !isLakeUnder;
            
            if (isNormalMoveBlocked)
                return null;
            
            return GetFallDownObject() != null && !GetFallDownObject().GetIsFallDownVerticalOnly() ? GetFallDownObject() : null;
        }

        /// <summary>
        /// Same as CanUseForShuffle, except that any touch-blocking object rules the tile out
        /// first.
        /// </summary>
        public bool CanUseForHint()
        {
            if (!IsExist())
                return false;
            if (ObjectsInTile.Count == 0)
                return false;
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsBlockTileTouch())
                    return false;
            }
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR ||
                       ObjectsInTile[i].GetIsBoost())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gathers this tile and each orthogonal neighbour whose main object is a matchable cube of
        /// the same SubType. MatchLogic then judges the group. The result lists the starter first
        /// and then the members. It is null for a non-existing tile, a non-matchable main object,
        /// or no match.
        /// </summary>
        public List<Tile> IsMatchThree()
        {
            if (!IsExist())
                return null;

            List<Tile> matchTiles = new List<Tile>() { this };
            PlayObjectBaseLogic playObject = GetMainObject();
            if (playObject == null || (playObject.MainType != PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE && playObject.MainType != PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR))
                return null;
            for (int i = 0; i < Neighbors.Count; i++)
            {
                PlayObjectBaseLogic neighborPlayObject = Neighbors[i].GetMainObject();
                if (neighborPlayObject != null )
                {
                    if (neighborPlayObject.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE || neighborPlayObject.MainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR)
                    {
                        if (neighborPlayObject.SubType == playObject.SubType)
                        {
                            matchTiles.Add(Neighbors[i]);
                        }
                    }
                }
            }
            MatchResult result = MatchLogic.GetMatchThree(new List<Tile>() { this }, matchTiles);
            if (result == null)
                return null;
            else
                return new List<Tile>() { result.starter }.Concat(result.members).ToList();
        }
      
    }

    /// <summary>
    /// Serializable so Unity can store it as a field, such as Tile.tileData; the three integers are
    /// passed through here without being read.
    /// </summary>
    [Serializable]
    public class TileData
    {
        public int X;
        public int Y;
        public bool Exist;
        public int BackPlayObject;
        public int MainPlayObject;
        public int FrontPlayObject;
    }
}
