/*
 * Builds the 9x9 match-three board and answers queries about it. Create clears static flags on
 * several logic classes and runs CreateBoard, then SetBoardSize. CreateBoard turns normal-cube
 * cells into booster pieces, reuses or instantiates one Tile per cell and flood-fills multi-tile
 * objects into groups. It then splits some of those groups into fixed rectangles, builds main,
 * front and back logic objects, and builds UI only outside logic-only mode. SetBoardSize then
 * recentres BoardParent on the cells that exist. All lookups go through BoardTiles indexed [x][y],
 * which the static GetTile reads through instance, so Awake must have run before any static query.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThreeTwo
{
    /// <summary>
    /// A MonoBehaviour whose single live copy is published through the static instance, so logic
    /// classes can reach the grid without holding a reference to it.
    /// </summary>
    public class Board : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and read by the static GetTile; it points at the last Board that woke.
        /// </summary>
        public static Board instance;

        /// <summary>
        /// The board is always 9x9. The centering math and some other code hard-code 4 (the middle
        /// index) and 8, so changing this alone is not enough.
        /// </summary>
        public const int MaxBoardCells = 9;

        /// <summary>
        /// Its sizeDelta.x divided by MaxBoardCells gives the local tile size, and its world
        /// position is what SetBoardSize moves to centre the visible cells.
        /// </summary>
        public RectTransform BoardParent;
        /// <summary>
        /// Cloned once per cell the first time CreateBoard needs that cell; later calls reuse the
        /// clone.
        /// </summary>
        public GameObject TilePrefab;
        public GameObject EmptyImage;

        /// <summary>
        /// Outer index is x (column) and inner index is y. CreateBoard grows it to 9 by 9 and never
        /// shrinks it, so Tile objects survive between calls.
        /// </summary>
        public List<List<Tile>> BoardTiles = new List<List<Tile>>();

        /// <summary>
        /// A sparse level description: GetTileData searches it by X and Y, and a cell missing from
        /// it is treated as an existing cell with default content.
        /// </summary>
        public List<TileData> TileDatas = new List<TileData>();

        /// <summary>
        /// Set true during CreateBoard when any cell's overridden main type is TOY_MACHINE; only
        /// Awake sets it back to false.
        /// </summary>
        public bool dont_falld_down_toy = false;

        /// <summary>
        /// The world position last given to BoardParent by SetBoardSize, with z kept from the
        /// parent.
        /// </summary>
        public Vector3 boardNewPos;

        private void Awake()
        {
            // Assigned before anything else, because the static GetTile dereferences instance and
            // fails while it is unset.
            instance = this;
            dont_falld_down_toy = false;
        }

        /// <summary>
        /// CreateBoard must run before SetBoardSize, because SetBoardSize calls CachePosition on
        /// tiles that only exist in BoardTiles once CreateBoard has filled it.
        /// </summary>
        public void Create()
        {
            //init static managers
            SpaceshipLogic.staticEventManaged = false;
            // Each flag is cleared before any new logic object is created, so the objects built in
            // CreateBoard find it false on a fresh board.
            MovingPigLogic.staticEventManaged = false;
            BubblesMachineLogic.staticEventManaged = false;
            BallonsLogic.staticEventManaged = false;
            HelicopterLogic.staticEventManaged = false;
            SoapALogic.staticEventManaged = false;
            SoapBLogic.staticEventManaged = false;
            BallonsMachineLogic.staticEventManaged = false;
            RailsLogic.staticEventManaged = false;

            CreateBoard();
            SetBoardSize();
        }

        /// <summary>
        /// Finds the bounding box of existing cells and shifts BoardParent so the centre of that
        /// box lands where the full 9x9 centre would be, then refreshes every tile's cached
        /// position.
        /// </summary>
        private void SetBoardSize()
        {
            // In logic-only mode nothing is drawn, so layout is skipped entirely.
            if (GameHandler.instance.OnlyLogic)
                return;

            // The starting values lie outside the valid index range 0..8, so the first existing
            // cell always replaces them.
            int minX = 100;
            int maxX = -1;

            int minY = 100;
            int maxY = -1;

            for (int x = 0; x < MaxBoardCells; x++)
            {
                for (int y = 0; y < MaxBoardCells; y++)
                {
                    TileData tileData = GetTileData(x, y);
                    // Cells flagged as non-existing do not widen the box, so holes at the edge of
                    // a level shrink the area that gets centred.
                    if (!tileData.Exist)
                        continue;

                    minX = x < minX ? x : minX;
                    maxX = x > maxX ? x : maxX;

                    minY = y < minY ? y : minY;
                    maxY = y > maxY ? y : maxY;
                }
            }

            float maxDistance = Mathf.Max(maxX - minX, maxY - minY);
            float minScale = 8f / Mathf.Max(maxDistance, 7f);

            //3x3 count from 0 to 8 => 0 to 2 = 3 tiles
            //middle is 8 / 2 + 0 = 4
            //to get the middle between the tiles, we need to subtract the size of the middle tile

            int widthTileCount = maxX - minX + 1;
            int heightTileCount = maxY - minY + 1;

            // Worked example: existing columns 2..6 give widthTileCount 5 and middleTileX 2 + 4 *
            // 0.5 = 4, the board centre, so there is no shift; columns 0..4 give 2, which is two
            // tiles left of centre.
            float middleTileX = minX + (widthTileCount - 1) * 0.5f;
            float middleTileY = minY + (heightTileCount - 1) * 0.5f;

            Vector2 tilesMiddle = new Vector2(middleTileX - 4, middleTileY - 4); //board has 9x9 count with origin at 0,0 (0->9 move right x, 0->9 move up y)
            // Converts the offset from cell units into the parent's local units; with sizeDelta.x
            // 900 each cell is 100, so the example offset of -2 becomes -200.
            tilesMiddle *= GetTileSize();

            // The parent's local offset is zeroed first, so TransformPoint measures the cell
            // centre from the parent's rest position rather than from a previous centring.
            BoardParent.localPosition = new Vector3(0, 0, BoardParent.localPosition.z);
            // The negated world point of the cell centre becomes the parent's new world position,
            // which moves that centre against the offset; the parent keeps its own z.
            boardNewPos = BoardParent.TransformPoint(tilesMiddle) * -1;
            boardNewPos.z = BoardParent.position.z;

            BoardParent.position = boardNewPos;

            //update tiles positions
            for (int x = 0; x < MaxBoardCells; x++)
            {
                for (int y = 0; y < MaxBoardCells; y++)
                {
                    // Tiles cache their position only after the parent has moved, so the cached
                    // values match the centred layout. Non-existing tiles are included.
                    GetTile(x, y).CachePosition();
                }
            }
        }

        /// <summary>
        /// Runs three passes over the 9x9 grid. It creates or reuses the tiles and binds their
        /// data, groups multi-tile objects and splits some groups into shapes, then creates logic
        /// objects per layer. UI is added in a fourth pass when not in logic-only mode.
        /// </summary>
        private void CreateBoard()
        {
            // Booster placement happens at most once per BoostData, because the block ends by
            // nulling it.
            if (GameHandler.BoostData != null)
            {
                // Any positive count marks the game-over record as having started with a booster,
                // even if no normal cube is free to receive it.
                if (GameHandler.BoostData.A > 0 || GameHandler.BoostData.B > 0 || GameHandler.BoostData.C > 0)
                {
                    GameHandler.instance.gameOverData.startedWithBooster = true;

                    List<TileData> normalCubes = new List<TileData>();

                    for (int x = 0; x < MaxBoardCells; x++)
                    {
                        for (int y = 0; y < MaxBoardCells; y++)
                        {
                            TileData tileData = GetTileData(x, y);
                            // Candidates are taken from the raw MainPlayObject value before
                            // ConvertMainType is applied, so only cells storing exactly the
                            // NORMAL_CUBE value qualify.
                            if (tileData.MainPlayObject == (int)PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                            {
                                normalCubes.Add(tileData);
                            }
                        }
                    }

                    // Each pick removes its cell from the candidates, so no cell is changed twice.
                    // The loop ends when the counts run out or the candidates do.
                    while (normalCubes.Count > 0 && (GameHandler.BoostData.A > 0 || GameHandler.BoostData.B > 0 || GameHandler.BoostData.C > 0))
                    {
                        int random = RandomManager.GetRandom(0, normalCubes.Count);

                        TileData tileData = normalCubes[random];
                        normalCubes.RemoveAt(random);

                        // Counts are used in order A, then B, then C. Example: A = 1, B = 2 and
                        // five candidates give one cell a GetRandom(2, 4) value, two cells BOMB,
                        // and leave two cells unchanged.
                        if (GameHandler.BoostData.A > 0)
                        {
                            GameHandler.BoostData.A--;
                            tileData.MainPlayObject = RandomManager.GetRandom(2, 4);
                        }
                        else if (GameHandler.BoostData.B > 0)
                        {
                            GameHandler.BoostData.B--;
                            tileData.MainPlayObject = (int)PlayObjectBaseLogic.PlayObjectType.BOMB;
                        }
                        else if (GameHandler.BoostData.C > 0)
                        {
                            GameHandler.BoostData.C--;
                            tileData.MainPlayObject = (int)PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH;
                        }
                    }
                }
                // Cleared even when every count was zero, so a later CreateBoard sees no boosters.
                GameHandler.BoostData = null;
            }

            for (int x = 0; x < MaxBoardCells; x++)
            {
                // Columns and cells are appended only when missing, so on a rebuild the existing
                // Tile is re-created with the new data instead of being destroyed.
                if (BoardTiles.Count <= x)
                    BoardTiles.Add(new List<Tile>());
                for (int y = 0; y < MaxBoardCells; y++)
                {
                    TileData tileData = GetTileData(x, y);

                    bool alreadyCreated = BoardTiles[x].Count > y; //prefer don't delete and create every time
                    Tile tile;
                    if (alreadyCreated)
                    {
                        tile = BoardTiles[x][y];
                    }
                    else
                    {
                        tile = Instantiate(TilePrefab).GetComponent<Tile>();
                        BoardTiles[x].Add(tile);
                    }

                    // Binds the cell's data to the tile; the later passes read it back through
                    // tile.tileData.
                    tile.Create(tileData);
                }
            }

            //next step: merge all the multi tile object to unified blobs
            List<List<Tile>> multiTileCreationData = new List<List<Tile>>();
            List<PlayObjectBaseLogic.PlayObjectType> multiTileCreationDataTypes = new List<PlayObjectBaseLogic.PlayObjectType>();
            for (int x = 0; x < MaxBoardCells; x++)
            {
                for (int y = 0; y < MaxBoardCells; y++)
                {
                    Tile tile = BoardTiles[x][y];
                    TileData tileData = tile.tileData;
                    if (!tile.IsExist())
                        continue;

                    PlayObjectBaseLogic.PlayObjectType mainType = GameHandler.ConvertMainType(tileData.MainPlayObject);
                    PlayObjectBaseLogic.PlayObjectType frontType = GameHandler.ConvertMainType(tileData.FrontPlayObject);

                    bool mainIsMultiTileObject = IsMultiTileObject(mainType);
                    bool frontIsMultiTileObject = IsMultiTileObject(frontType);

                    bool exist = false;

                    // A cell is grouped when either its main or its front layer is multi-tile.
                    // When both are, the main type decides the group.
                    if (mainIsMultiTileObject || frontIsMultiTileObject)
                    {
                        // A cell already pulled into an earlier group by the flood fill is
                        // skipped, so each connected blob is collected once, seeded from its first
                        // cell in column-major order.
                        for (int i = 0; i < multiTileCreationData.Count && !exist; i++)
                        {
                            for (int j = 0; j < multiTileCreationData[i].Count && !exist; j++)
                            {
                                if (tile == multiTileCreationData[i][j])
                                    exist = true;
                            }
                        }

                        if (exist)
                            continue;

                        List<Tile> all = new List<Tile>();
                        SearchRecursiveMultiTile(mainIsMultiTileObject ? mainType : frontType, x, y, all);

                        multiTileCreationData.Add(all);
                        multiTileCreationDataTypes.Add(mainIsMultiTileObject ? mainType : frontType);
                    }
                }
            }

            // Splitting can add, drop and reorder groups, so the type list is rebuilt from each
            // new group's first tile instead of being reused.
            multiTileCreationData = SplitMultiTiles(multiTileCreationData, multiTileCreationDataTypes);

            multiTileCreationDataTypes.Clear();
            for (int i = 0; i < multiTileCreationData.Count; i++)
            {
                TileData tileData = multiTileCreationData[i][0].tileData;
                PlayObjectBaseLogic.PlayObjectType mainType = GameHandler.ConvertMainType(tileData.MainPlayObject);
                PlayObjectBaseLogic.PlayObjectType frontType = GameHandler.ConvertMainType(tileData.FrontPlayObject);

                bool mainIsMultiTileObject = IsMultiTileObject(mainType);
                bool frontIsMultiTileObject = IsMultiTileObject(frontType);

                multiTileCreationDataTypes.Add(mainIsMultiTileObject ? mainType : frontType);
            }

            //final step, create everything one by one
            for (int x = 0; x < MaxBoardCells; x++)
            {
                for (int y = 0; y < MaxBoardCells; y++)
                {
                    Tile tile = BoardTiles[x][y];
                    TileData tileData = tile.tileData;

                    // Init runs on every tile, existing or not, before the existence check.
                    tile.Init();

                    if (!tile.IsExist())
                        continue; //doesn't exist

                    //multi tile checking
                    List<Tile> tileList = null;
                    // The defaults treat a layer that is not multi-tile as its own master, so a
                    // cell that is in no group creates its objects normally.
                    bool mainInMultiTile = false;
                    bool frontInMultiTile = false;
                    bool mainIsMultiTileMaster = !IsMultiTileObject(GameHandler.ConvertMainType(tile.tileData.MainPlayObject));
                    bool frontIsMultiTileMaster = !IsMultiTileObject(GameHandler.ConvertMainType(tile.tileData.FrontPlayObject));
                    int size = 0;
                    // Stops at the first group that contains this tile. tileList and size then
                    // describe that group, and size is later passed as customID.
                    for (int i = 0; i < multiTileCreationData.Count; i++)
                    {
                        PlayObjectBaseLogic.PlayObjectType mainType = GameHandler.ConvertMainType(tile.tileData.MainPlayObject);
                        PlayObjectBaseLogic.PlayObjectType frontType = GameHandler.ConvertMainType(tile.tileData.FrontPlayObject);

                        bool mainIsMultiTileObject = IsMultiTileObject(mainType);
                        bool frontIsMultiTileObject = IsMultiTileObject(frontType);

                        Tile masterTile = multiTileCreationData[i][0];
                        for (int j = 0; j < multiTileCreationData[i].Count; j++)
                        {
                            if (tile == multiTileCreationData[i][j])
                            {
                                mainInMultiTile = mainIsMultiTileObject; //this tile is in the group
                                frontInMultiTile = frontIsMultiTileObject; //this tile is in the group
                            }
                            // The master is the member whose x and y are both no larger than the
                            // current master's. Example: members (4,5), (3,4), (4,4), (3,5) in
                            // that order give master (3,4).
                            if (multiTileCreationData[i][j].GetX() <= masterTile.GetX() && multiTileCreationData[i][j].GetY() <= masterTile.GetY())
                                masterTile = multiTileCreationData[i][j]; //new master tile
                        }

                        mainIsMultiTileMaster = masterTile == tile && mainIsMultiTileObject;
                        frontIsMultiTileMaster = masterTile == tile && frontIsMultiTileObject;
                        tileList = multiTileCreationData[i];
                        size = multiTileCreationData[i].Count;

                        if (mainInMultiTile || frontInMultiTile)
                            break;
                    }

                    PlayObjectBaseLogic.PlayObjectType type = GameHandler.ConvertMainType(tileData.MainPlayObject);
                    // The override uses only the main layer and the level number. Grouping above
                    // used the stored type, so a group is formed under one type and may be created
                    // as another.
                    type = GetOverrideType(type);

                    if (type == PlayObjectBaseLogic.PlayObjectType.TOY_MACHINE)
                        dont_falld_down_toy = true;

                    // Non-master members of a group skip the multi-tile object, so each blob gets
                    // one object, created on its master with the whole tile list.
                    bool skipMain = mainInMultiTile && !mainIsMultiTileMaster;
                    bool skipFront = frontInMultiTile && !frontIsMultiTileMaster;
                    // An EMPTY_TILE cell removes whatever main object the tile already holds and
                    // creates no new main object.
                    if (type == PlayObjectBaseLogic.PlayObjectType.EMPTY_TILE)
                    {
                        tile.OnPlayObjectExit(null); //erase main object, guitar for example
                        skipMain = true;
                    }

                    // A main value that converts to 0 is built as a normal cube.
                    if (type == 0)
                        type = PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE;

                    PlayObjectBaseLogic.PlayObjectColor subType = GetSubByMain(type);
                    // Main values above 10000 carry the colour directly. Example: 10003 gives
                    // colour 3, which replaces the colour GetSubByMain would have chosen.
                    if (tileData.MainPlayObject > 10000)
                    {
                        subType = (PlayObjectBaseLogic.PlayObjectColor)(tileData.MainPlayObject - 10000);
                    }
                    if (!skipMain) //main object
                    {
                        // size becomes customID. For walls, CreatePlayObject builds Wall2Logic
                        // when it is 4, so a 2x2 wall group gets Wall2Logic and a 3x2 group (size
                        // 6) gets Wall3Logic. UI is not created here; a later pass does it.
                        PlayObjectBaseLogic play = CommonCreateNewPlayObject(tile, type, subType, false, false, size);

                        if (IsMultiTileObject(type))
                        {
                            play.SetTile(tileList);
                        }
                    }
                    // The front layer is created only when its value is non-zero and this tile is
                    // not a non-master group member for it.
                    if (tileData.FrontPlayObject != 0 && !skipFront)
                    {
                        type = GameHandler.ConvertMainType(tileData.FrontPlayObject);
                        subType = GetSubByMain(type);
                        PlayObjectBaseLogic play = CommonCreateNewPlayObject(tile, type, subType, false, false, size);

                        if (IsMultiTileObject(type))
                        {
                            play.SetTile(tileList);
                        }
                    }

                    // The back layer has no master check, so any non-zero back value is created on
                    // every cell that holds it.
                    if (tileData.BackPlayObject != 0)
                    {
                        type = GameHandler.ConvertMainType(tileData.BackPlayObject);
                        subType = GetSubByMain(type);
                        PlayObjectBaseLogic play = CommonCreateNewPlayObject(tile, type, subType, false, false, size);

                        if (IsMultiTileObject(type))
                        {
                            play.SetTile(tileList);
                        }
                    }
                }
            }

            bool enableTutorial = GameHandler.LevelNumber <= 4 ? Common.CanShowTutorial() : false;

            // UI is built only after every logic object exists, and this pass repeats the group
            // and master search because that state was not kept from the previous pass.
            if (!GameHandler.instance.OnlyLogic)
            {
                for (int x = 0; x < MaxBoardCells; x++)
                {
                    for (int y = 0; y < MaxBoardCells; y++)
                    {
                        Tile tile = BoardTiles[x][y];
                        //similar multi tile checking as before
                        //check multi tile creation
                        bool mainInMultiTile = false;
                        bool frontInMultiTile = false;
                        bool mainIsMultiTileMaster = !IsMultiTileObject(GameHandler.ConvertMainType(tile.tileData.MainPlayObject));
                        bool frontIsMultiTileMaster = !IsMultiTileObject(GameHandler.ConvertMainType(tile.tileData.FrontPlayObject));
                        for (int i = 0; i < multiTileCreationData.Count; i++)
                        {
                            PlayObjectBaseLogic.PlayObjectType mainType = GameHandler.ConvertMainType(tile.tileData.MainPlayObject);
                            PlayObjectBaseLogic.PlayObjectType frontType = GameHandler.ConvertMainType(tile.tileData.FrontPlayObject);

                            bool mainIsMultiTileObject = IsMultiTileObject(mainType);
                            bool frontIsMultiTileObject = IsMultiTileObject(frontType);

                            Tile masterTile = multiTileCreationData[i][0];
                            for (int j = 0; j < multiTileCreationData[i].Count; j++)
                            {
                                if (tile == multiTileCreationData[i][j])
                                {
                                    mainInMultiTile = mainIsMultiTileObject; //this tile is in the group
                                    frontInMultiTile = frontIsMultiTileObject; //this tile is in the group
                                }
                                if (multiTileCreationData[i][j].GetX() <= masterTile.GetX() && multiTileCreationData[i][j].GetY() <= masterTile.GetY())
                                    masterTile = multiTileCreationData[i][j]; //new master tile
                            }

                            mainIsMultiTileMaster = masterTile == tile && mainIsMultiTileObject;
                            frontIsMultiTileMaster = masterTile == tile && frontIsMultiTileObject;

                            if (mainInMultiTile || frontInMultiTile)
                                break;
                        }

                        //after all creation - create UI
                        for (int i = 0; i < tile.ObjectsInTile.Count; i++)
                        {
                            //dont create multi tile objectson the slave, create only on master
                            PlayObjectBaseLogic playObject = tile.ObjectsInTile[i];

                            // A multi-tile object found on a tile that belongs to a group gets UI
                            // only when the tile is that group's master; other members skip it.
                            if (IsMultiTileObject(playObject.MainType))
                            {
                                if (mainInMultiTile || frontInMultiTile)
                                {
                                    if (mainIsMultiTileMaster || frontIsMultiTileMaster)
                                    {
                                        //this is the master object, create it only on this object
                                    }
                                    else
                                        continue;
                                }
                            }

                            PlayObjectBaseUI ui = playObject.CreatePlayObjectUI();
                            ui.OnCreate(playObject);
                            ui.Init();
                            // Each UI is positioned from the tile its logic object reports as
                            // current, which is not necessarily the tile being scanned.
                            ui.Position(GraphicHelper.GetPositionInBoardLocal(playObject.CurrentTile.GetX(), playObject.CurrentTile.GetY()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cuts groups of the listed types into rectangles taken from that type's shape list, tried
        /// in order. Groups of other multi-tile types, such as LIGHT_WALL or ROCKETSHIP, pass
        /// through unchanged. Members of a blob that fit no shape end up in no returned group.
        /// </summary>
        private List<List<Tile>> SplitMultiTiles(List<List<Tile>> origin, List<PlayObjectBaseLogic.PlayObjectType> types)
        {
            List<PlayObjectBaseLogic.PlayObjectType> splitTypes = new List<PlayObjectBaseLogic.PlayObjectType>
            {
                PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_A,
                PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_B,
                PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR,
                PlayObjectBaseLogic.PlayObjectType.CANS,
                PlayObjectBaseLogic.PlayObjectType.BOWLING,
                PlayObjectBaseLogic.PlayObjectType.WALL_A,
                PlayObjectBaseLogic.PlayObjectType.WALL_B,
                PlayObjectBaseLogic.PlayObjectType.WALL_C,
                PlayObjectBaseLogic.PlayObjectType.WALL_D,
                PlayObjectBaseLogic.PlayObjectType.WALL_E,
                PlayObjectBaseLogic.PlayObjectType.JAR_LINE_BOXS,
            };

            List<List<Tile>> result = new List<List<Tile>>(); //final result

            Dictionary<PlayObjectBaseLogic.PlayObjectType, List<Vector2Int>> shapes = new Dictionary<PlayObjectBaseLogic.PlayObjectType, List<Vector2Int>>();
            // Sizes are (width in x, height in y). Walls try 3x2 before 2x2, so large pieces are
            // carved out first.
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.WALL_A, new List<Vector2Int> { new Vector2Int(3, 2), new Vector2Int(2, 2) }); //long one and short one
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.WALL_B, new List<Vector2Int> { new Vector2Int(3, 2), new Vector2Int(2, 2) }); //long one and short one
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.WALL_C, new List<Vector2Int> { new Vector2Int(3, 2), new Vector2Int(2, 2) }); //long one and short one
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.WALL_D, new List<Vector2Int> { new Vector2Int(3, 2), new Vector2Int(2, 2) }); //long one and short one
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.WALL_E, new List<Vector2Int> { new Vector2Int(3, 2), new Vector2Int(2, 2) }); //long one and short one
            // Shapes are tried longest first, down to a single cell, so every member of a
            // JAR_LINE_BOXS blob can end up in some group.
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.JAR_LINE_BOXS, new List<Vector2Int> { new Vector2Int(1, 3), new Vector2Int(1, 2), new Vector2Int(3, 1), new Vector2Int(2, 1), new Vector2Int(1, 1) });
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_A, new List<Vector2Int> { new Vector2Int(2, 2) });
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.CANS, new List<Vector2Int> { new Vector2Int(2, 2) }); //any 2x2
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR, new List<Vector2Int> { new Vector2Int(2, 2) });
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.BOWLING, new List<Vector2Int> { new Vector2Int(2, 2) });
            shapes.Add(PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_B, new List<Vector2Int> { new Vector2Int(2, 2) });

            for (int i = 0; i < origin.Count; i++)
            {
                List<Tile> all = origin[i];
                PlayObjectBaseLogic.PlayObjectType type = types[i];
                // Every type in splitTypes has an entry in shapes, so the dictionary lookup below
                // finds one for any group that reaches it.
                if (!splitTypes.Contains(type))
                {
                    result.Add(all); //unchanged, add to final list as is
                    continue;
                }

                List<Vector2Int> list = shapes[type];
                for (int j = 0; j < list.Count; j++)
                {
                    Vector2Int vec = list[j];
                    Tile[,] tset = new Tile[vec.x, vec.y];

                    // Each member is tried as the lower-left starter of the rectangle, in list
                    // order, and the list begins with the flood fill's seed.
                    for (int k = 0; k < all.Count; k++)
                    {
                        Tile starter = all[k];
                        tset[0, 0] = starter;

                        //create new tile set for this shape
                        List<Tile> pureCopied = new List<Tile>(all.ToArray()); //pure copy
                        List<Tile> chosenTiles = new List<Tile>();
                        // The count of other cells the rectangle needs; a 3x2 wall needs 5 besides
                        // the starter.
                        int leftovers = (vec.x) * (vec.y) - 1;

                        //add all tiles that are inside the shape
                        for (int l = pureCopied.Count - 1; l >= 0; l--)
                        {
                            Tile neibor = all[l];
                            int offsetX = neibor.GetX() - starter.GetX();
                            int offsetY = neibor.GetY() - starter.GetY();

                            // Offsets with a sum below 1 include the starter itself at (0,0),
                            // which is added separately on success.
                            if (offsetX + offsetY < 1)
                                continue;
                            // Only cells whose offset from the starter falls inside the rectangle
                            // are counted; each distinct cell lowers leftovers by one.
                            if (offsetX >= tset.GetLength(0))
                                continue;
                            if (offsetY >= tset.GetLength(1))
                                continue;

                            if (offsetX < 0)
                                continue;
                            if (offsetY < 0)
                                continue;

                            tset[offsetX, offsetY] = neibor; //for debug
                            leftovers--; //so we check when there is 0 tiles left
                            chosenTiles.Add(pureCopied[l]);
                            pureCopied.RemoveAt(l);
                        }


                        //we found our shape
                        if (leftovers == 0)
                        {
                            // The starter is appended and then swapped into index 0, so the
                            // group's first tile is its lower-left corner, and the type rebuild
                            // reads that tile.
                            chosenTiles.Add(starter); //add last tile and swap positions with 0 so this is the new master
                            chosenTiles[chosenTiles.Count - 1] = chosenTiles[0];
                            chosenTiles[0] = starter;
                            pureCopied.Remove(starter);
                            // The search continues on only the cells not yet taken, and k = -1
                            // makes the loop's increment restart at index 0 of that smaller list.
                            all = pureCopied;
                            k = -1;
                            result.Add(chosenTiles); //we add tiles to out list instead of base list
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Tutorial help for the first four levels. It first recolours the newly fallen cubes so
        /// they do not match upward or leftward, then tries to recolour one of them so it forms a
        /// connected group. Returns true as soon as one such recolour succeeds.
        /// </summary>
        public bool ManipulateFallingTiles(List<PlayObjectBaseLogic> newNormalCubesList)
        {
            // Only levels up to 4 with tutorials allowed are changed; every other case returns
            // false and leaves colours alone.
            if (GameHandler.LevelNumber >= 5 || !Common.CanShowTutorial())
                return false;

            List<Tile> newNormalCubes = new List<Tile>();

            for (int i = 0; i < newNormalCubesList.Count; i++)
            {
                Tile tile = newNormalCubesList[i].CurrentTile;
                newNormalCubes.Add(tile);
            }

            // The empty ignore list means each new cube is checked only against the cells at x - 1
            // and y - 1.
            ManipulateTileNoMatch(newNormalCubes, new List<Tile>());

            Dictionary<List<Tile>, PlayObjectBaseLogic.PlayObjectColor> manipulateTiles = new Dictionary<List<Tile>, PlayObjectBaseLogic.PlayObjectColor>();
            Dictionary<List<Tile>, PlayObjectBaseLogic.PlayObjectColor> manipulateTilesObjectiveWanted = new Dictionary<List<Tile>, PlayObjectBaseLogic.PlayObjectColor>();
            for (int i = 0; i < newNormalCubesList.Count; i++)
            {
                Tile tile = newNormalCubesList[i].CurrentTile;

                // Counts, per colour, the normal cubes touching this tile, using
                // GetTouchableObject(true) on each neighbour.
                Dictionary<PlayObjectBaseLogic.PlayObjectColor, int> surroundingMap = new Dictionary<PlayObjectBaseLogic.PlayObjectColor, int>();
                for (int n = 0; n < tile.Neighbors.Count; n++)
                {
                    PlayObjectBaseLogic playNeighbor = tile.Neighbors[n].GetTouchableObject(true);
                    if (playNeighbor != null && playNeighbor.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                    {
                        if (!surroundingMap.ContainsKey(playNeighbor.SubType))
                            surroundingMap.Add(playNeighbor.SubType, 0);
                        surroundingMap[playNeighbor.SubType]++;
                    }
                }

                foreach (PlayObjectBaseLogic.PlayObjectColor neighborColor in surroundingMap.Keys)
                {
                    // Every neighbour colour with fewer than four touching cubes becomes a
                    // candidate. Keys are new one-tile lists, so one tile can appear several times
                    // with different colours.
                    if (surroundingMap[neighborColor] < 4)
                    {
                        manipulateTiles.Add(new List<Tile>() { tile }, neighborColor);
                        foreach (ObjectiveCalculater objective in LevelObjectives.instance.AnalizedObjectives)
                        {
                            // Candidates whose colour is still wanted by an unfinished normal-cube
                            // objective are also listed separately and are tried first.
                            if (!objective.IsCompleted() && objective.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE && objective.SubType == neighborColor)
                            {
                                manipulateTilesObjectiveWanted.Add(new List<Tile>() { tile }, neighborColor);
                            }
                        }
                    }
                }
            }

            if (manipulateTiles.Count == 0)
                return false;

            // When any objective-wanted candidate exists, only those are tried, and the general
            // candidates are used only when there are none.
            if (manipulateTilesObjectiveWanted.Count > 0)
            {
                bool found = true;
                while (found && manipulateTilesObjectiveWanted.Count > 0)
                {
                    found = false;
                    // The random number counts down through the key order to choose one entry,
                    // because a dictionary cannot be indexed by position.
                    int random = RandomManager.GetRandom(0, manipulateTilesObjectiveWanted.Count);
                    foreach (List<Tile> key in manipulateTilesObjectiveWanted.Keys)
                    {
                        if (random == 0)
                        {
                            //found it
                            PlayObjectBaseLogic playObject = key[0].GetMainObject();
                            PlayObjectBaseLogic.PlayObjectColor oldColor = playObject.SubType;
                            playObject.SubType = manipulateTilesObjectiveWanted[key];
                            List<Tile> sameColorList = GameHandler.instance.GetConnectedTiles(playObject.CurrentTile);
                            // The colour is kept when GetConnectedTiles returns at least two
                            // tiles. Otherwise the old colour is restored and the candidate
                            // removed before another random try.
                            if (sameColorList.Count >= 2)
                            {
                                return true; //this was succesfull
                            }
                            playObject.SubType = oldColor;
                            manipulateTilesObjectiveWanted.Remove(key);
                            found = true;
                            break;
                        }
                        random--;
                    }
                }
            }
            else
            {
                bool found = true;
                while (found && manipulateTiles.Count > 0)
                {
                    found = false;
                    // Same try-and-restore loop as above, drawn from all candidates.
                    int random = RandomManager.GetRandom(0, manipulateTiles.Count);
                    foreach (List<Tile> key in manipulateTiles.Keys)
                    {
                        if (random == 0)
                        {
                            //found it
                            PlayObjectBaseLogic playObject = key[0].GetMainObject();
                            PlayObjectBaseLogic.PlayObjectColor oldColor = playObject.SubType;
                            playObject.SubType = manipulateTiles[key];
                            List<Tile> sameColorList = GameHandler.instance.GetConnectedTiles(playObject.CurrentTile);
                            if (sameColorList.Count >= 2)
                            {
                                return true; //this was succesfull
                            }
                            playObject.SubType = oldColor;
                            manipulateTiles.Remove(key);
                            found = true;
                            break;
                        }
                        random--;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns up to nine tiles in a plus shape around (4,4), with every main object there set
        /// to colour A. Index 0 is the centre, 1..4 are distance one and 5..8 are distance two.
        /// Example: count 3 gives (4,3), (4,4), (4,5). Any index of 9 or more falls back to the
        /// centre.
        /// </summary>
        private List<Tile> CreateMatchInCenter(int count)
        {
            List<Tile> allCenterTiles = new List<Tile>();

            for (int i = 0; i < count; i++)
            {
                int x = 4;
                int y = 4;
                if (i == 1)
                {
                    y += -1;
                }
                if (i == 2)
                {
                    y += 1;
                }
                if (i == 3)
                {
                    x += -1;
                }
                if (i == 4)
                {
                    x += 1;
                }
                if (i == 5)
                {
                    y += -2;
                }
                if (i == 6)
                {
                    y += 2;
                }
                if (i == 7)
                {
                    x += -2;
                }
                if (i == 8)
                {
                    x += 2;
                }

                Tile tile = GetTile(x, y);
                if (tile.GetMainObject() != null)
                {
                    tile.GetMainObject().SubType = PlayObjectBaseLogic.PlayObjectColor.A;
                }
                allCenterTiles.Add(tile);
            }

            return allCenterTiles;
        }

        /// <summary>
        /// Changes the colour of each normal cube in manipulateTiles, skipping ignoreTiles, until
        /// it differs from colour 0 and from the main objects at x - 1 and y - 1. It does the same
        /// for those at x + 1 and y + 1 when they are in ignoreTiles. Always returns true.
        /// </summary>
        private bool ManipulateTileNoMatch(List<Tile> manipulateTiles, List<Tile> ignoreTiles)
        {
            // The scan is column by column, so the cells at x - 1 and y - 1 are handled before
            // this one; later cells are compared only when they are ignored and so will not
            // change.
            for (int x = 0; x < MaxBoardCells; x++)
            {
                for (int y = 0; y < MaxBoardCells; y++)
                {
                    Tile tile = BoardTiles[x][y];

                    if (ignoreTiles.Contains(tile))
                        continue;
                    if (!manipulateTiles.Contains(tile))
                        continue;

                    for (int i = 0; i < tile.ObjectsInTile.Count; i++)
                    {
                        PlayObjectBaseLogic playObject = tile.ObjectsInTile[i];
                        if (playObject.MainType != PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                            continue;

                        PlayObjectBaseLogic.PlayObjectColor oldColor = playObject.SubType;

                        // check tile above
                        PlayObjectBaseLogic topAbove = GetTile(x, y - 1) == null ? null : GetTile(x, y - 1).GetMainObject();
                        PlayObjectBaseLogic playLeft = GetTile(x - 1, y) == null ? null : GetTile(x - 1, y).GetMainObject();

                        // Colour 0 is always forbidden; missing neighbours at the board edge also
                        // add 0.
                        List<PlayObjectBaseLogic.PlayObjectColor> removeColors = new List<PlayObjectBaseLogic.PlayObjectColor>() { 0, topAbove == null ? 0 : topAbove.SubType, playLeft == null ? 0 : playLeft.SubType };
                        PlayObjectBaseLogic playBottom = GetTile(x, y + 1) == null ? null : GetTile(x, y + 1).GetMainObject();
                        PlayObjectBaseLogic playRight = GetTile(x + 1, y) == null ? null : GetTile(x + 1, y).GetMainObject();

                        if (playBottom != null && ignoreTiles.Contains(playBottom.CurrentTile))
                            removeColors.Add(playBottom.SubType);
                        if (playRight != null && ignoreTiles.Contains(playRight.CurrentTile))
                            removeColors.Add(playRight.SubType);

                        // Colours are cycled from the current value, wrapping to 1 after MaxColor.
                        // Example: MaxColor 4, colour 2 and forbidden {0, 2, 3} go through 2 and 3
                        // to end at 4. The safety counter ends the loop after 1000 steps if every
                        // colour is forbidden.
                        int safty = 1000;
                        int tries = (int)playObject.SubType;
                        while (removeColors.Contains(playObject.SubType))
                        {
                            safty--;
                            if (safty == 0)
                            {
                                Debug.LogError("SAFTEY");
                                break;
                            }

                            if (tries == 0)
                                tries = 1;
                            if (tries > GameHandler.instance.MaxColor)
                                tries = 1;
                            playObject.SubType = (PlayObjectBaseLogic.PlayObjectColor)tries;
                            tries++;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Picks the starting colour for a type: a random colour for the plain coloured pieces, a
        /// fixed colour for some type number ranges, and NON for everything else.
        /// </summary>
        private PlayObjectBaseLogic.PlayObjectColor GetSubByMain(PlayObjectBaseLogic.PlayObjectType mainType)
        {
            PlayObjectBaseLogic.PlayObjectColor color = PlayObjectBaseLogic.PlayObjectColor.NON;

            int mainTypeNumber = (int)mainType;
            if (mainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE
                || mainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH
                || mainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL
                || mainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL
                || mainType == PlayObjectBaseLogic.PlayObjectType.BOMB
                || mainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR)
            {
                // The random value from board-creation randomness is shifted up by one, because
                // colour 0 is treated as no colour elsewhere in this class.
                color = (PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetBoardCreationRandom(0, GameHandler.instance.MaxColor) + 1);
            }
            else if (mainTypeNumber >= 1001 && mainTypeNumber <= 1006)
            {
                // Each range maps its first number to colour 1. Example: 1003 gives 3, 1010 gives
                // 1010 - 1008 + 1 = 3, and 1017 gives 3.
                color = (PlayObjectBaseLogic.PlayObjectColor)(mainTypeNumber - 1000);
            }
            else if (mainTypeNumber >= 1008 && mainTypeNumber <= 1013)
            {
                color = (PlayObjectBaseLogic.PlayObjectColor)(mainTypeNumber - 1008 + 1);
            }
            else if (mainTypeNumber >= 1015 && mainTypeNumber <= 1020)
            {
                color = (PlayObjectBaseLogic.PlayObjectColor)(1 + mainTypeNumber - 1015);
            }
            else if (mainTypeNumber >= 1021 && mainTypeNumber <= 1026)
            {
                color = (PlayObjectBaseLogic.PlayObjectColor)(1 + mainTypeNumber - 1021);
            }
            else if (mainTypeNumber >= 1035 && mainTypeNumber <= 1038)
            {
                color = (PlayObjectBaseLogic.PlayObjectColor)(1 + mainTypeNumber - 1035);
            }
            else if (mainTypeNumber >= 1044 && mainTypeNumber <= 1048)
            {
                color = (PlayObjectBaseLogic.PlayObjectColor)(1 + mainTypeNumber - 1044);
            }
            else if (mainTypeNumber >= 1067 && mainTypeNumber <= 1071)
            {
                color = (PlayObjectBaseLogic.PlayObjectColor)(1 + mainTypeNumber - 1067);
            }
            else if (mainTypeNumber >= 1074 && mainTypeNumber <= 1078)
            {
                color = (PlayObjectBaseLogic.PlayObjectColor)(1 + mainTypeNumber - 1074);
            }
            else if (mainTypeNumber >= 1082 && mainTypeNumber <= 1086)
            {
                color = (PlayObjectBaseLogic.PlayObjectColor)(1 + mainTypeNumber - 1082);
            }
            else if (mainTypeNumber >= 1091 && mainTypeNumber <= 1095)
            {
                color = (PlayObjectBaseLogic.PlayObjectColor)(1 + mainTypeNumber - 1091);
            }



            return color;
        }

        /// <summary>
        /// Builds the logic object for a type, then attaches it to the tile and sets its types, in
        /// that order. UI is built only when asked and not in logic-only mode, and OnCreate runs
        /// unless events are disabled. Returns null for a type CreatePlayObject does not know.
        /// </summary>
        public PlayObjectBaseLogic CommonCreateNewPlayObject(Tile tile, PlayObjectBaseLogic.PlayObjectType mainType, PlayObjectBaseLogic.PlayObjectColor subType, bool disableEvents, bool createUI, int customID = 0, bool createdFromSaveState = false)
        {
            PlayObjectBaseLogic newPlayObject = CreatePlayObject<PlayObjectBaseLogic>(mainType, customID);
            if (newPlayObject != null)
            {
                // customID is stored on the object as well as being passed to CreatePlayObject,
                // where for walls it chooses between two logic classes.
                newPlayObject.customID = customID;
                newPlayObject.createdFromSaveState = createdFromSaveState;
                newPlayObject.SetTile(tile);

                newPlayObject.SetTypes(mainType, subType);

                if (!GameHandler.instance.OnlyLogic && createUI)
                {
                    PlayObjectBaseUI ui = newPlayObject.CreatePlayObjectUI();
                    ui.OnCreate(newPlayObject);
                    ui.Init();
                    // A null tile still gets UI but it is not positioned.
                    if (tile != null)
                        ui.Position(GraphicHelper.GetPositionInBoardLocal(tile.GetX(), tile.GetY()));
                }
            }
            if (!disableEvents && newPlayObject != null)
            {
                newPlayObject.OnCreate();
            }

            return newPlayObject;
        }

        /// <summary>
        /// Linear search by coordinates, where the first match wins. A missing cell gets a new
        /// TileData marked as existing, which is not added to TileDatas, so each call for that cell
        /// returns a different object.
        /// </summary>
        private TileData GetTileData(int x, int y)
        {
            //try to find in list
            for (int i = 0; i < TileDatas.Count; i++)
            {
                if (TileDatas[i].X == x && TileDatas[i].Y == y)
                {
                    return TileDatas[i];
                }
            }

            TileData newTile = new TileData();

            newTile.X = x;
            newTile.Y = y;
            newTile.Exist = true;

            return newTile;
        }

        public float GetTileSize()
        {
            // Local width per cell; for example a sizeDelta.x of 900 gives 100.
            return BoardParent.sizeDelta.x / MaxBoardCells;
        }

        public float GetWorldTileSize()
        {
            Vector3[] corners = new Vector3[4];
            BoardParent.GetWorldCorners(corners);
            // Unity returns world corners bottom-left first and top-right third, so this is the
            // world width divided by nine.
            return (corners[2].x - corners[0].x) / MaxBoardCells;
        }

        /// <summary>
        /// Returns null outside 0..8. With ignoreDisable set it also returns null for non-existing
        /// cells; by default those are returned.
        /// </summary>
        public static Tile GetTile(int x, int y, bool ignoreDisable = false)
        {
            if (x < 0 || x >= MaxBoardCells || y < 0 || y >= MaxBoardCells)
                return null;

            if (ignoreDisable)
            {
                if (!(instance.BoardTiles[x][y].IsExist()))
                    return null;
            }

            return instance.BoardTiles[x][y];
        }

        /// <summary>
        /// Returns every tile in columns x - offset to x + offset, skipping columns off the board.
        /// Example: x 0 with offset 1 gives columns 0 and 1, 18 tiles.
        /// </summary>
        public List<Tile> GetRowX(int x, int offset)
        {
            List<Tile> row = new List<Tile>();

            for (int i = -offset; i <= offset; i++)
            {
                if (BoardTiles.Count <= x + i)
                    continue;
                if (0 > x + i)
                    continue;

                for (int j = 0; j < BoardTiles[x + i].Count; j++)
                {
                     row.Add(BoardTiles[x + i][j]);
                }
            }

            return row;
        }

        /// <summary>
        /// Returns every tile in rows y - offset to y + offset across all columns, skipping rows
        /// off the board; the row count is taken from the first column.
        /// </summary>
        public List<Tile> GetRowY(int y, int offset)
        {
            List<Tile> row = new List<Tile>();

            for (int i = 0; i < BoardTiles.Count; i++)
            {
                for (int j = -offset; j <= offset; j++)
                {
                    if (BoardTiles[0].Count <= y + j)
                        continue;
                    if (0 > y + j)
                        continue;

                    row.Add(BoardTiles[i][y + j]);
                }
            }

            return row;
        }

        /// <summary>
        /// Returns the square of side 2 * distance + 1 around the centre, centre included and
        /// clipped to the board. Distance 1 at a corner gives 4 tiles. Non-existing tiles are
        /// included because the default GetTile is used.
        /// </summary>
        public List<Tile> GetAroundTiles(Tile center, int distance)
        {
            List<Tile> around = new List<Tile>();

            for (int i = -distance; i <= distance; i++)
            {
                for (int j = -distance; j <= distance; j++)
                {
                    int newX = center.GetX() + i;
                    int newY = center.GetY() + j;

                    Tile newTile = GetTile(newX, newY);
                    if (newTile != null)
                        around.Add(newTile);
                }
            }

            return around;
        }

        /// <summary>
        /// Collects tiles whose main object is a coloured cube type of the given colour, plus any
        /// whose flagForColorDestroy is the given hitter. A null hitter matches by colour only,
        /// because a null flag is rejected.
        /// </summary>
        public List<Tile> GetTilesOfColor(PlayObjectBaseLogic.PlayObjectColor color, PlayObjectBaseLogic hitter = null)
        {
            List<Tile> tilesOfColor = new List<Tile>();
            for (int x = 0; x < BoardTiles.Count; x++)
            {
                for (int y = 0; y < BoardTiles[x].Count; y++)
                {
                    PlayObjectBaseLogic playObj = BoardTiles[x][y].GetMainObject();
                    // Tiles without a main object and wall tiles are never returned.
                    if (playObj == null || BoardTiles[x][y].IsWall())
                        continue;

                    bool isCubeType = playObj.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE ||
                                        playObj.MainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR ||
                                        playObj.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL ||
                                        playObj.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL ||
                                        playObj.MainType == PlayObjectBaseLogic.PlayObjectType.BOMB ||
                                        playObj.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH;

                    if ((isCubeType && playObj.SubType == color) || (playObj.flagForColorDestroy == hitter && playObj.flagForColorDestroy != null)) //this is a cube (NOT FRONT OBSTACLE)
                    {
                        tilesOfColor.Add(BoardTiles[x][y]);
                    }
                }
            }
            return tilesOfColor;
        }

        //returns the tiles of all colors, but only normal cubes, not special tiles
        public List<Tile> GetTilesAllColors(bool onlyNormalCubes)
        {
            // Scans in column order and adds a tile only when its main object's type is exactly
            // NORMAL_CUBE.
            List<Tile> tiles = new List<Tile>();
            for (int x = 0; x < BoardTiles.Count; x++)
            {
                for (int y = 0; y < BoardTiles[x].Count; y++)
                {
                    PlayObjectBaseLogic playObj = BoardTiles[x][y].GetMainObject();
                    if (playObj == null)
                        continue;

                    bool isCubeType = playObj.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE;

                    if (isCubeType) //this is a cube (NOT FRONT OBSTACLE)
                    {
                        tiles.Add(BoardTiles[x][y]);
                    }
                }
            }
            return tiles;
        }

        /// <summary>
        /// Returns every tile that has a main object and is not a wall, in column order.
        /// </summary>
        public List<Tile> GetAllTiles()
        {
            List<Tile> allTiles = new List<Tile>();
            for (int x = 0; x < BoardTiles.Count; x++)
            {
                for (int y = 0; y < BoardTiles[x].Count; y++)
                {
                    PlayObjectBaseLogic playObj = BoardTiles[x][y].GetMainObject();
                    if (playObj == null || BoardTiles[x][y].IsWall())
                        continue;

                    allTiles.Add(BoardTiles[x][y]);
                }
            }
            return allTiles;
        }
        /// <summary>
        /// Returns tiles whose main object reports itself as a boost, with no wall check.
        /// </summary>
        public List<Tile> GetTilesAllBoosts()
        {
            List<Tile> allTiles = new List<Tile>();
            for (int x = 0; x < BoardTiles.Count; x++)
            {
                for (int y = 0; y < BoardTiles[x].Count; y++)
                {
                    PlayObjectBaseLogic playObj = BoardTiles[x][y].GetMainObject();
                    if (playObj == null)
                        continue;

                    if (playObj.GetIsBoost())
                    {
                        allTiles.Add(BoardTiles[x][y]);
                    }
                }
            }
            return allTiles;
        }
        /// <summary>
        /// Exact match on the main object's type, with no wall check and no override applied.
        /// </summary>
        public List<Tile> GetTilesOfMainType(PlayObjectBaseLogic.PlayObjectType type)
        {
            List<Tile> allTiles = new List<Tile>();
            for (int x = 0; x < BoardTiles.Count; x++)
            {
                for (int y = 0; y < BoardTiles[x].Count; y++)
                {
                    PlayObjectBaseLogic playObj = BoardTiles[x][y].GetMainObject();
                    if (playObj == null)
                        continue;

                    if (playObj.MainType == type)
                    {
                        allTiles.Add(BoardTiles[x][y]);
                    }
                }
            }
            return allTiles;
        }

        /// <summary>
        /// Maps each type to a new logic instance; colour variants share one class, and the colour
        /// is set afterwards through SetTypes. The object cast throws if T is not compatible with
        /// the chosen class, and unknown types return default(T).
        /// </summary>
        public static T CreatePlayObject<T>(PlayObjectBaseLogic.PlayObjectType typeId, int customID)
        {
            switch (typeId) //no need for break since we return the value
            {
                case PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE: return (T)(object)new NormalCubeLogic();
                case PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL:
                case PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL: return (T)(object)new MissleLogic();
                case PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH: return (T)(object)new ColorSwitchLogic();
                case PlayObjectBaseLogic.PlayObjectType.BOMB: return (T)(object)new BombLogic();
                case PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY: return (T)(object)new ColorDestroyLogic();
                case PlayObjectBaseLogic.PlayObjectType.BUBBLE: return (T)(object)new BubbleLogic();
                case PlayObjectBaseLogic.PlayObjectType.BOX: return (T)(object)new BoxLogic();
                case PlayObjectBaseLogic.PlayObjectType.FRONT_ICE: return (T)(object)new FrontIceLogic();
                case PlayObjectBaseLogic.PlayObjectType.JAIL: return (T)(object)new JailLogic();
                case PlayObjectBaseLogic.PlayObjectType.LEGO_WHITE: return (T)(object)new LegoWhiteLogic();
                case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_A:
                case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_B:
                case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_C:
                case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_D:
                case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_E:
                case PlayObjectBaseLogic.PlayObjectType.LEGO_COLOR_F: return (T)(object)new LegoColorLogic();
                case PlayObjectBaseLogic.PlayObjectType.SPREADING: return (T)(object)new SpreadingLogic();
                case PlayObjectBaseLogic.PlayObjectType.TOY: return (T)(object)new ToyLogic();
                case PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR: return (T)(object)new ChangeColorCubeLogic();
                case PlayObjectBaseLogic.PlayObjectType.JAR_ALL_COLOR: return (T)(object)new JarAllColorLogic();
                case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_A:
                case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_B:
                case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_C:
                case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_D:
                case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_E:
                case PlayObjectBaseLogic.PlayObjectType.JAR_COLOR_F: return (T)(object)new JarColorLogic();

                case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_A:
                case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_B:
                case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_C:
                case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_D:
                case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_E:
                case PlayObjectBaseLogic.PlayObjectType.ROCKET_CUBE_COLOR_F: return (T)(object)new CubeMissleLogic();

                case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_A:
                case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_B:
                case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_C:
                case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_D:
                case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_E:
                case PlayObjectBaseLogic.PlayObjectType.BOMB_CUBE_COLOR_F: return (T)(object)new CubeBombLogic();
                case PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR: return (T)(object)new BossBottlesColorLogic();
                case PlayObjectBaseLogic.PlayObjectType.CANS: return (T)(object)new BossCansLogic();
                case PlayObjectBaseLogic.PlayObjectType.BOWLING: return (T)(object)new BossBowlingLogic();
                case PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_A: return (T)(object)new BossCharacterALogic();
                case PlayObjectBaseLogic.PlayObjectType.BUBBLE_MACHINE: return (T)(object)new BubblesMachineLogic();
                case PlayObjectBaseLogic.PlayObjectType.ICE_MACHINE: return (T)(object)new IceMachineLogic();
                case PlayObjectBaseLogic.PlayObjectType.DIAMOND_VALUT: return (T)(object)new DiamondVaultLogic();
                case PlayObjectBaseLogic.PlayObjectType.BIRD_CLOCK_HOUSE: return (T)(object)new BirdClockHouseLogic();
                case PlayObjectBaseLogic.PlayObjectType.SOAP_A: return (T)(object)new SoapALogic();
                case PlayObjectBaseLogic.PlayObjectType.SOAP_B: return (T)(object)new SoapBLogic();
                case PlayObjectBaseLogic.PlayObjectType.TOASTER_ALL_COLORS: return (T)(object)new ToasterAllColorsLogic();
                case PlayObjectBaseLogic.PlayObjectType.TOASTER_COLOR_A:
                case PlayObjectBaseLogic.PlayObjectType.TOASTER_COLOR_B:
                case PlayObjectBaseLogic.PlayObjectType.TOASTER_COLOR_C:
                case PlayObjectBaseLogic.PlayObjectType.TOASTER_COLOR_D: return (T)(object)new ToasterColorLogic();
                case PlayObjectBaseLogic.PlayObjectType.RABIT_HAT: return (T)(object)new RabitHatLogic();
                case PlayObjectBaseLogic.PlayObjectType.BOOST_CRATE: return (T)(object)new BoostCrateLogic();
                case PlayObjectBaseLogic.PlayObjectType.PENGUINE_ICE: return (T)(object)new PenguineIceLogic();
                case PlayObjectBaseLogic.PlayObjectType.MOVING_PIG: return (T)(object)new MovingPigLogic();
                case PlayObjectBaseLogic.PlayObjectType.TOY_MACHINE: return (T)(object)new ToyMachineLogic();
                case PlayObjectBaseLogic.PlayObjectType.CHICK_EGG: return (T)(object)new ChickEggLogic();
                case PlayObjectBaseLogic.PlayObjectType.CRYSTAL_BALL_A:
                case PlayObjectBaseLogic.PlayObjectType.CRYSTAL_BALL_B:
                case PlayObjectBaseLogic.PlayObjectType.CRYSTAL_BALL_C:
                case PlayObjectBaseLogic.PlayObjectType.CRYSTAL_BALL_D:
                case PlayObjectBaseLogic.PlayObjectType.CRYSTAL_BALL_E: return (T)(object)new CrystalBallLogic();
                case PlayObjectBaseLogic.PlayObjectType.MONEY_VAULT: return (T)(object)new MoneyVaultLogic();
                case PlayObjectBaseLogic.PlayObjectType.BALL: return (T)(object)new BallLogic();
                case PlayObjectBaseLogic.PlayObjectType.BALL_MACHINE: return (T)(object)new BallMachineLogic();
                case PlayObjectBaseLogic.PlayObjectType.DUCK: return (T)(object)new DuckLogic();
                case PlayObjectBaseLogic.PlayObjectType.CHOCOLATE_EGG: return (T)(object)new ChocolateEggLogic();
                case PlayObjectBaseLogic.PlayObjectType.CHOCOLATE_EGG_MACHINE: return (T)(object)new ChocolateEggMachineLogic();
                case PlayObjectBaseLogic.PlayObjectType.BOMB_CRATE: return (T)(object)new BombCrateLogic();
                case PlayObjectBaseLogic.PlayObjectType.SHAVSHEVET: return (T)(object)new ShavshevetLogic();
                case PlayObjectBaseLogic.PlayObjectType.HELICOPTER: return (T)(object)new HelicopterLogic();
                case PlayObjectBaseLogic.PlayObjectType.SPACESHIP: return (T)(object)new SpaceshipLogic();
                case PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_B: return (T)(object)new BossCharacterBLogic();
                case PlayObjectBaseLogic.PlayObjectType.COLOR_BOTTLE: return (T)(object)new ColorBottleLogic();
                case PlayObjectBaseLogic.PlayObjectType.PINK_CANDY: return (T)(object)new PinkCandyLogic();
                case PlayObjectBaseLogic.PlayObjectType.CLAM: return (T)(object)new ClamLogic();
                case PlayObjectBaseLogic.PlayObjectType.ORANGE_JAR: return (T)(object)new OrangeJarLogic();
                case PlayObjectBaseLogic.PlayObjectType.BALLOON_MACHINE: return (T)(object)new BallonsMachineLogic();
                case PlayObjectBaseLogic.PlayObjectType.BALLOON_A:
                case PlayObjectBaseLogic.PlayObjectType.BALLOON_B:
                case PlayObjectBaseLogic.PlayObjectType.BALLOON_C:
                case PlayObjectBaseLogic.PlayObjectType.BALLOON_D:
                case PlayObjectBaseLogic.PlayObjectType.BALLOON_E: return (T)(object)new BallonsLogic();
                case PlayObjectBaseLogic.PlayObjectType.KIWI: return (T)(object)new KiwiLogic();
                case PlayObjectBaseLogic.PlayObjectType.MOLE: return (T)(object)new MoleLogic();
                case PlayObjectBaseLogic.PlayObjectType.COLOR_BOX_A:
                case PlayObjectBaseLogic.PlayObjectType.COLOR_BOX_B:
                case PlayObjectBaseLogic.PlayObjectType.COLOR_BOX_C:
                case PlayObjectBaseLogic.PlayObjectType.COLOR_BOX_D:
                case PlayObjectBaseLogic.PlayObjectType.COLOR_BOX_E: return (T)(object)new ColorBoxLogic();
                case PlayObjectBaseLogic.PlayObjectType.BIRD_HEART_HOUSE: return (T)(object)new BirdHeartHouseLogic();
                case PlayObjectBaseLogic.PlayObjectType.JELLY: return (T)(object)new JellyLogic();
                case PlayObjectBaseLogic.PlayObjectType.LIGHTBULB: return (T)(object)new LightbulbLogic();
                case PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_A:
                case PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_B:
                case PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_C:
                case PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_D:
                case PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_E: return (T)(object)new RocketshipLogic();
                case PlayObjectBaseLogic.PlayObjectType.COLOR_RINGS: return (T)(object)new BossRingsLogic();
                case PlayObjectBaseLogic.PlayObjectType.SQUIDE: return (T)(object)new SquideLogic();
                case PlayObjectBaseLogic.PlayObjectType.CHAINS: return (T)(object)new ChainsLogic();
                case PlayObjectBaseLogic.PlayObjectType.WALL_A:
                case PlayObjectBaseLogic.PlayObjectType.WALL_B:
                case PlayObjectBaseLogic.PlayObjectType.WALL_C:
                case PlayObjectBaseLogic.PlayObjectType.WALL_D:
                // Walls choose their class by customID: 4 gives Wall2Logic and anything else,
                // including the default 0, gives Wall3Logic.
                case PlayObjectBaseLogic.PlayObjectType.WALL_E: return customID == 4 ? (T)(object)new Wall2Logic() : (T)(object)new Wall3Logic();
                case PlayObjectBaseLogic.PlayObjectType.JAR_LINE_BOXS: return (T)(object)new JarLineBoxesLogic();
                case PlayObjectBaseLogic.PlayObjectType.LIGHT_WALL: return (T)(object)new LightWallLogic();
                case PlayObjectBaseLogic.PlayObjectType.RAILS: return (T)(object)new RailsLogic();
                default: return default(T);
            }
        }

        /// <summary>
        /// Lists the types that span several cells. CreateBoard groups only these, and the UI pass
        /// builds them only on the group master.
        /// </summary>
        public static bool IsMultiTileObject(PlayObjectBaseLogic.PlayObjectType type)
        {
            return type == PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR ||
                    type == PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_A ||
                    type == PlayObjectBaseLogic.PlayObjectType.BOSS_CHARACTAER_B ||
                    type == PlayObjectBaseLogic.PlayObjectType.BOWLING ||
                    type == PlayObjectBaseLogic.PlayObjectType.CANS ||
                    type == PlayObjectBaseLogic.PlayObjectType.JAR_LINE_BOXS ||
                    type == PlayObjectBaseLogic.PlayObjectType.LIGHT_WALL ||
                    type == PlayObjectBaseLogic.PlayObjectType.WALL_A ||
                    type == PlayObjectBaseLogic.PlayObjectType.WALL_B ||
                    type == PlayObjectBaseLogic.PlayObjectType.WALL_C ||
                    type == PlayObjectBaseLogic.PlayObjectType.WALL_D ||
                    type == PlayObjectBaseLogic.PlayObjectType.WALL_E ||
                    type == PlayObjectBaseLogic.PlayObjectType.COLOR_RINGS ||
                    type == PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_A ||
                    type == PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_B ||
                    type == PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_C ||
                    type == PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_D ||
                    type == PlayObjectBaseLogic.PlayObjectType.ROCKETSHIP_E;
        }

        //search for same multi tiles around
        public void SearchRecursiveMultiTile(PlayObjectBaseLogic.PlayObjectType type, int x, int y, List<Tile> tileList)
        {
            // A four-way flood fill that adds every connected cell whose main or front type equals
            // type. The Contains check stops revisits, so the recursion is at most 81 cells deep.
            Tile tile = GetTile(x, y);
            if (tile == null)
                return;

            TileData tileData = tile.tileData;
            PlayObjectBaseLogic.PlayObjectType mainType = GameHandler.ConvertMainType(tileData.MainPlayObject);
            PlayObjectBaseLogic.PlayObjectType frontType = GameHandler.ConvertMainType(tileData.FrontPlayObject);
            if (mainType != type && frontType != type || tileList.Contains(tile))
                return;

            tileList.Add(tile);
            SearchRecursiveMultiTile(type, x + 1, y, tileList);
            SearchRecursiveMultiTile(type, x - 1, y, tileList);
            SearchRecursiveMultiTile(type, x, y + 1, tileList);
            SearchRecursiveMultiTile(type, x, y - 1, tileList);

        }

        /// <summary>
        /// Replaces the three boss types with one chosen by level number modulo 3: remainder 0
        /// gives BOSS_BOTTLE_COLOR, 1 gives CANS and any other gives BOWLING. Example: level 7
        /// gives CANS and level 8 gives BOWLING. BIRD_CLOCK_HOUSE always becomes DUCK.
        /// </summary>
        public static PlayObjectBaseLogic.PlayObjectType GetOverrideType(PlayObjectBaseLogic.PlayObjectType mainType)
        {
            if (mainType == PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR || mainType == PlayObjectBaseLogic.PlayObjectType.CANS || mainType == PlayObjectBaseLogic.PlayObjectType.BOWLING)
            {
                if (GameHandler.LevelNumber % 3 == 0)
                    return PlayObjectBaseLogic.PlayObjectType.BOSS_BOTTLE_COLOR;
                if (GameHandler.LevelNumber % 3 == 1)
                    return PlayObjectBaseLogic.PlayObjectType.CANS;
                return PlayObjectBaseLogic.PlayObjectType.BOWLING;
            }
            if (mainType == PlayObjectBaseLogic.PlayObjectType.BIRD_CLOCK_HOUSE)
                return PlayObjectBaseLogic.PlayObjectType.DUCK;

            return mainType;
        }
    }
}
