/*
 * Builds a hexagonal bubble grid from level data and answers position queries about it. Create
 * picks the size, CreateGrid first derives the ball radius and play width from the canvas through
 * SetGameSize, then fills BallCellsGrid column by column with tiles. Rows at or above ExtraYRows
 * are matched against TileDatas, and each matching entry spawns up to three objects through
 * CommonCreateBall, which CreatePlayObject maps to logic classes. After every tile exists, two
 * more passes place the tiles and notify each ball, so those calls see the finished grid. The
 * lowest, highest and visible tile queries scan the same grid bottom-up or top-down.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TileData = ObviNorTwo.TileData;

namespace BubbleShooter
{
    public class GameGrid : MonoBehaviour
    {
        /// <summary>
        /// Level entries looked up by X and level row Y while the grid is built; each cell takes
        /// the first entry whose X and Y match.
        /// </summary>
        public List<TileData> TileDatas;

        /// <summary>
        /// Indexed as [x][y], column first, with y growing upward. Cells in odd rows at x 0 stay
        /// null, so every reader must skip nulls.
        /// </summary>
        public List<List<Tile>> BallCellsGrid = new List<List<Tile>>();

        /// <summary>
        /// Set in Awake; static helpers such as CommonCreateBall read BallsParent through it.
        /// </summary>
        public static GameGrid instance;
        public Transform BallsParent;
        public Transform TopBar;

        public Transform LeftCollider;
        public Transform RightCollider;


        /// <summary>
        /// Derived in SetGameSize as the play width divided by the column count, and used as the
        /// horizontal spacing between cell centres.
        /// </summary>
        public float BallRadius;

        /// <summary>
        /// Width is BallRadius times the column count; height is BallRadius times 0.85 times the
        /// row count, matching the row spacing in GetBallFirstPosition.
        /// </summary>
        public Vector2 WorldSize;

        public const int MaxGameRowsX = 10;
        public const int MaxGameRowsY = 50;

        /// <summary>
        /// Rows below this index are built as empty tiles; only rows from here upward are filled
        /// from level data.
        /// </summary>
        public const int ExtraYRows = 100;

        private void Awake()
        {
            instance = this;
        }
        public void Create()
        {
            // Clears the staticEventManaged flag on four logic classes before any new ball is
            // created for this grid.
            SpaceshipLogic.staticEventManaged = false;
            BatLogic.staticEventManaged = false;
            EarthBombLogic.staticEventManaged = false;
            JellyLogic.staticEventManaged = false;
                int maxX = MaxGameRowsX;
                // 150 rows equals ExtraYRows plus MaxGameRowsY, so grid rows 100 to 149 line up
                // with level rows 50 down to 1.
                int maxY = 150;

                CreateGrid(maxX, maxY);
        }
        /// <summary>
        /// SetGameSize must run first, because GetBallFirstPosition depends on BallRadius and
        /// WorldSize.
        /// </summary>
        private void CreateGrid(int sizeX, int sizeY)
        {
            SetGameSize(sizeX, sizeY);
            for (int x = 0; x < sizeX; x++)
            {
                BallCellsGrid.Add(new List<Tile>());
                for (int y = 0; y < sizeY; y++)
                {
                    BallCellsGrid[x].Add(null);

                    // Odd rows are shifted half a cell left, so their x 0 cell would sit outside
                    // the play area and stays null.
                    if (y % 2 == 1 && x == 0)
                    {
                        continue;
                    }

                    Tile newBallCell = new Tile();

                    newBallCell.X = x;
                    newBallCell.Y = y;

                    // Stores the cell centre in BallsParent's local space, so tiles keep their
                    // layout when the parent moves.
                    newBallCell.LocalPositionInParent = BallsParent.InverseTransformPoint(GetBallFirstPosition(x, y));

                    BallCellsGrid[x][y] = newBallCell;
                    if (y >= ExtraYRows)
                    {
                        TileData tempData = null;
                        // Flips the row order: y 100 reads level row 50 and y 149 reads level row
                        // 1, so a higher grid row reads a lower level row.
                        int tileY = MaxGameRowsY - (y - ExtraYRows);
                        for (int i = 0; i < TileDatas.Count; i++)
                        {
                            if (TileDatas[i].X == x && TileDatas[i].Y == tileY)
                            {
                                tempData = TileDatas[i];
                                break;
                            }
                        }
                        if (tempData != null)
                        {
                          
                                // The main object is created only when its code maps to a type
                                // other than NON; a main code of 0 yields NON only if NON's value
                                // is 0.
                                BallBaseLogic.BallObjectType mainType = BallBaseLogic.BallObjectType.NON;
                                BallBaseLogic.BallObjectColor subType = BallBaseLogic.BallObjectColor.NON;
                                mainType = GetMainTypeFromLevelBuilderData(tempData.MainPlayObject);
                           
                                subType = GetColorTypeFromLevelBuilderData(tempData.MainPlayObject);
                                if (mainType != BallBaseLogic.BallObjectType.NON)
                                { 

                                    CommonCreateBall(mainType, subType, newBallCell);
                                }
                             
                           

                            // The front and back layers are stacked on the same tile, after the
                            // main object, only when their codes are positive.
                            if (tempData.FrontPlayObject > 0)
                            {
                                mainType = BallBaseLogic.BallObjectType.NON;
                                subType = BallBaseLogic.BallObjectColor.NON;
                                mainType = GetMainTypeFromLevelBuilderData(tempData.FrontPlayObject);
                                subType = GetColorTypeFromLevelBuilderData(tempData.FrontPlayObject);
                                // If the front code maps to NON, continue jumps to the next y, so
                                // this cell's back object is not created either.
                                if (mainType == BallBaseLogic.BallObjectType.NON)
                                {
                                    continue;
                                }
                                else
                                {

                                    CommonCreateBall(mainType, subType, newBallCell);
                                }
                            }
                            if (tempData.BackPlayObject > 0)
                            {
                                mainType = BallBaseLogic.BallObjectType.NON;
                                subType = BallBaseLogic.BallObjectColor.NON;
                                mainType = GetMainTypeFromLevelBuilderData(tempData.BackPlayObject);
                                subType = GetColorTypeFromLevelBuilderData(tempData.BackPlayObject);
                                if (mainType == BallBaseLogic.BallObjectType.NON)
                                {
                                    continue;
                                }
                                else
                                {
                                   
                                    CommonCreateBall(mainType, subType, newBallCell);
                                }
                            }
                        }
                    }
                }
            }


        // Places the top bar one row above the last row (y equals sizeY), sharing the
        // x-independent row height formula.
        TopBar.position = new Vector3(0, GetBallFirstPosition(sizeX, sizeY).y, 0);
        // Parenting after positioning keeps its world position, and from then on it moves together
        // with the balls.
        TopBar.SetParent(BallsParent);


        // This pass runs after every tile exists, so SetPositionInGrid is called on a fully built
        // grid.
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                if (BallCellsGrid[x][y] == null) continue;
                BallCellsGrid[x][y].SetPositionInGrid(x, y);
            }
        }

        // Runs after every tile has its grid position, and iterates every ball in each tile,
        // including stacked layers.
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                if (BallCellsGrid[x][y] == null) continue;

                for (int i = 0; i < BallCellsGrid[x][y].BallsInTile.Count; i++)
                {
                    BallCellsGrid[x][y].BallsInTile[i].AfterGridCreated();
                }
            }
        }
        }
        /// <summary>
        /// Maps level codes to object types by range: 1 to 7 are normal bubbles, 17 to 18 chain
        /// locks, 161 to 164 bouncers and 231 to 236 balloons. For example, 5 gives NORMAL_BUBBLE.
        /// </summary>
        public static BallBaseLogic.BallObjectType GetMainTypeFromLevelBuilderData(int levelBuilderType)
        {
            if (levelBuilderType >= 1 && levelBuilderType <= 7)
            {
                return BallBaseLogic.BallObjectType.NORMAL_BUBBLE;
            }
            if (levelBuilderType >= 161 && levelBuilderType <= 164)
            {
                return BallBaseLogic.BallObjectType.BOUNCER;
            }
            if (levelBuilderType >= 17 && levelBuilderType <= 18)
            {
                return BallBaseLogic.BallObjectType.CHAIN_LOCK;
            }
            if (levelBuilderType >= 231 && levelBuilderType <= 236)
            {
                return BallBaseLogic.BallObjectType.BALLOON;
            }

            // Any code outside those ranges is cast straight to the enum, so it must equal an enum
            // value to name a type.
            return ((BallBaseLogic.BallObjectType)levelBuilderType);
        }

        /// <summary>
        /// Returns the colour from the same ranges by subtracting each range's base: 5 gives 4, 163
        /// gives 3, 18 gives 1 and 231 gives 1. Other codes give NON.
        /// </summary>
        public static BallBaseLogic.BallObjectColor GetColorTypeFromLevelBuilderData(int levelBuilderType)
        {
            if (levelBuilderType == 1)
            {
                // Code 1 draws a colour from RandomManager.GetRandom(0, MaxColor) plus one, so
                // each call can yield a different colour.
                return (BallBaseLogic.BallObjectColor)RandomManager.GetRandom(0, GameHandler.instance.MaxColor) + 1;
            }
            if (levelBuilderType >= 2 && levelBuilderType <= 7)
            {
                return (BallBaseLogic.BallObjectColor)(levelBuilderType - 1);
            }
            if (levelBuilderType >= 161 && levelBuilderType <= 164)
            {
                return (BallBaseLogic.BallObjectColor)(levelBuilderType - 160);
            }
            if (levelBuilderType >= 17 && levelBuilderType <= 18)
            {
                return (BallBaseLogic.BallObjectColor)(levelBuilderType - 17);
            }
            if (levelBuilderType >= 231 && levelBuilderType <= 236)
            {
                return (BallBaseLogic.BallObjectColor)(levelBuilderType - 230);
            }
            return BallBaseLogic.BallObjectColor.NON;
        }

        /// <summary>
        /// Creates the logic object, attaches its tile, builds its UI and activates it, and returns
        /// the logic object.
        /// </summary>
        public static BallBaseLogic CommonCreateBall(BallBaseLogic.BallObjectType main, BallBaseLogic.BallObjectColor sub, Tile tile)
        {
            BallBaseLogic playObject = CreatePlayObject<BallBaseLogic>(main);
            playObject.SetTypes(main, sub);
            playObject.SetTile(tile);

            // A null tile is accepted: the logic OnCreate and the parenting under BallsParent are
            // both skipped, and the UI is still built.
            if (tile != null)
            {
                playObject.OnCreate();
            }


            // The UI is linked back to its logic through SetLogicReferance, then OnCreate and Init
            // run before it is shown.
            BallBaseUI playObjectUI = playObject.CreatePlayObjectUI();

            if (tile != null)
            {
                playObjectUI.transform.SetParent(GameGrid.instance.BallsParent);
            }

            playObjectUI.SetLogicReferance(playObject);

            playObjectUI.OnCreate();

            playObjectUI.Init();

            playObjectUI.gameObject.SetActive(true);

            return playObject;
        }
        /// <summary>
        /// Picks the logic class for a type; T must accept that class, because the double cast
        /// through object throws otherwise.
        /// </summary>
        public static T CreatePlayObject<T>(BallBaseLogic.BallObjectType typeId)
        {
            switch (typeId)
            {
                case BallBaseLogic.BallObjectType.NORMAL_BUBBLE:
                    return (T)(object)(new NormalBallLogic());

                case BallBaseLogic.BallObjectType.FIREBALL:
                    return (T)(object)(new FireBallLogic());

                case BallBaseLogic.BallObjectType.BOMB:
                    return (T)(object)(new BombLogic());

                case BallBaseLogic.BallObjectType.ROCKETS:
                    return (T)(object)(new MisslesLogic());

                case BallBaseLogic.BallObjectType.MULTI_COLOR_BOMB:
                    return (T)(object)(new MultiColorBombLogic());

                case BallBaseLogic.BallObjectType.SPIKE:
                    return (T)(object)(new SpikeLogic());

                case BallBaseLogic.BallObjectType.ICE_BUBBLE:
                    return (T)(object)(new IceLogic());

                case BallBaseLogic.BallObjectType.CHANGE_COLOR:
                    return (T)(object)(new ChangeColorLogic());

                case BallBaseLogic.BallObjectType.WOOD_BUBBLE:
                    return (T)(object)(new WoodLogic());

                case BallBaseLogic.BallObjectType.FOAM:
                    return (T)(object)(new FoamLogic());

                case BallBaseLogic.BallObjectType.BOUNCER:
                    return (T)(object)(new BouncerLogic());

                case BallBaseLogic.BallObjectType.CHAIN_LOCK:
                    return (T)(object)(new ChainAndLockLogic());

                case BallBaseLogic.BallObjectType.CLOUD:
                    return (T)(object)(new CloudLogic());

                case BallBaseLogic.BallObjectType.TOGGLE_FRONT:
                    return (T)(object)(new ToggleLogic());

                case BallBaseLogic.BallObjectType.BALLOON:
                    return (T)(object)(new BalloonLogic());

                case BallBaseLogic.BallObjectType.DEATH:
                    return (T)(object)(new DeathLogic());

                case BallBaseLogic.BallObjectType.EARTH:
                    return (T)(object)(new EarthLogic());

                case BallBaseLogic.BallObjectType.SPIKE_TOGGLE:
                    return (T)(object)(new SpikeToggleLogic());

                case BallBaseLogic.BallObjectType.GLASS:
                    return (T)(object)(new GlassLogic());

                case BallBaseLogic.BallObjectType.STICK_BRICKS:
                    return (T)(object)(new BrickLogic());

                case BallBaseLogic.BallObjectType.WIND_FAN:
                    return (T)(object)(new WindFanLogic());

                case BallBaseLogic.BallObjectType.WIND_FAN_WIND:
                    return (T)(object)(new WindFanWindLogic());

                case BallBaseLogic.BallObjectType.GHOST_FRONT:
                    return (T)(object)(new GhostLogic());

                case BallBaseLogic.BallObjectType.CHAIN_REACTION:
                    return (T)(object)(new ChainReactionLogic());

                // The three small spinner types share SpinnerSmallLogic, and the conveyor belt
                // types share ConveyorBeltLogic; SetTypes in CommonCreateBall records which
                // variant it is.
                case BallBaseLogic.BallObjectType.SPINNER_SMALL_A:
                    return (T)(object)(new SpinnerSmallLogic());

                case BallBaseLogic.BallObjectType.SPINNER_SMALL_B:
                    return (T)(object)(new SpinnerSmallLogic());

                case BallBaseLogic.BallObjectType.SPINNER_SMALL_C:
                    return (T)(object)(new SpinnerSmallLogic());

                case BallBaseLogic.BallObjectType.SPINNER_BIG_CENTER:
                    return (T)(object)(new SpinnerBigCenterLogic());

                case BallBaseLogic.BallObjectType.SPINNER_BIG_EDGE:
                    return (T)(object)(new SpinnerBigEdgeLogic());

                case BallBaseLogic.BallObjectType.CONVEYOR_BELT_A:
                    return (T)(object)(new ConveyorBeltLogic());

                case BallBaseLogic.BallObjectType.CONVEYOR_BELT_B:
                    return (T)(object)(new ConveyorBeltLogic());

                case BallBaseLogic.BallObjectType.CONVEYOR_BELT_C:
                    return (T)(object)(new ConveyorBeltLogic());

                case BallBaseLogic.BallObjectType.SPACESHIP:
                    return (T)(object)(new SpaceshipLogic());

                case BallBaseLogic.BallObjectType.BAT:
                    return (T)(object)(new BatLogic());

                case BallBaseLogic.BallObjectType.ICE_FRONT:
                    return (T)(object)(new IceFrontLogic());

                case BallBaseLogic.BallObjectType.ICE_MACHINE:
                    return (T)(object)(new IceMachineLogic());

                case BallBaseLogic.BallObjectType.EARTH_BOMB:
                    return (T)(object)(new EarthBombLogic());

                case BallBaseLogic.BallObjectType.JELLY:
                    return (T)(object)(new JellyLogic());

                case BallBaseLogic.BallObjectType.RESCUE:
                    return (T)(object)(new RescueLogic());

            }

            // Types without a case, such as NON, return default(T), which is null for class types.
            return default(T);
        }

        /// <summary>
        /// Reads the world corners of the object named Canvas; GetWorldCorners fills them clockwise
        /// from bottom-left, so index 0 is bottom-left and index 2 is top-right.
        /// </summary>
        void SetGameSize(int sizeX, int sizeY)
        {
            Vector3[] corners = new Vector3[4];
            RectTransform rect = GameObject.Find("Canvas").GetComponent<RectTransform>();
            rect.GetWorldCorners(corners);

            float aspect = rect.sizeDelta.x / rect.sizeDelta.y;
            float targetaspect = .75f;

            // Wider than 3:4 shrinks the x of both corners toward world x 0 by targetaspect /
            // aspect. For example, a square canvas (aspect 1) scales corners at -5 and 5 to -3.75
            // and 3.75.
            if (aspect > targetaspect)
            {
                float diffInSize = targetaspect / aspect;
                corners[0].x *= diffInSize;
                corners[2].x *= diffInSize;

            }

            // Moves the side colliders onto the edges of the possibly narrowed play area and keeps
            // their y and z.
            LeftCollider.position = new Vector3(corners[0].x, LeftCollider.position.y, LeftCollider.position.z);
            RightCollider.position = new Vector3(corners[2].x, RightCollider.position.y, RightCollider.position.z);

            // For example, a width of 7.5 across 10 columns gives a BallRadius of 0.75.
            BallRadius = Mathf.Abs((corners[0].x - corners[2].x) / sizeX);
            WorldSize = new Vector2(BallRadius * sizeX,
                 BallRadius * 0.85f * sizeY);
        }
        /// <summary>
        /// Rows sit 0.85 × BallRadius apart and columns BallRadius apart, and even rows shift right
        /// by half a cell.
        /// </summary>
        public Vector3 GetBallFirstPosition(float x, float y)
        {
            // With BallRadius 1 and WorldSize.x 10, cell (0,0) lands at x -4.5 and cell (0,1) at x
            // -5.
            float worldX = (y % 2 == 0 ? BallRadius * 0.5f : 0) + BallRadius * (x) - WorldSize.x * 0.5f;
            // Row 0 sits five radii above the shooting ball's position.
            float worldY = PlayerHandler.instance.ShootingBallPos.position.y + GetDistanceShootingBall() + BallRadius * 0.85f * (y);
            return new Vector3(worldX, worldY);

        }
        float GetDistanceShootingBall()
        {
            return 5 * BallRadius;
        }

        /// <summary>
        /// Scans rows from the bottom and returns the world y of the first tile holding a ball. A
        /// tile whose only ball is SPINNER_BIG_EDGE does not count. The grid must not be empty,
        /// because the row count comes from column 0.
        /// </summary>
        public float GetLowsetBallY()
        {
            for (int y = 0; y < BallCellsGrid[0].Count; y++)
            {
                for (int x = 0; x < BallCellsGrid.Count; x++)
                {
                    if (BallCellsGrid[x][y] == null) continue;
                    if (BallCellsGrid[x][y].BallsInTile.Count == 0) continue;
                    if (BallCellsGrid[x][y].BallsInTile.Count == 1 && BallCellsGrid[x][y].BallsInTile[0].MainType == BallBaseLogic.BallObjectType.SPINNER_BIG_EDGE) continue;
                    return BallCellsGrid[x][y].GetWorldPosition().y;
                }
            }
            // 0 is returned when no tile qualifies.
            return 0;
        }
        /// <summary>
        /// Scans from the top row down; unlike GetLowsetBallY, a tile holding only a spinner edge
        /// counts here.
        /// </summary>
        public float GetHighestBallY()
        {
            for (int y = BallCellsGrid[0].Count - 1; y >= 0; y--)
            {
                for (int x = 0; x < BallCellsGrid.Count; x++)
                {
                    if (BallCellsGrid[x][y] == null) continue;
                    if (BallCellsGrid[x][y].BallsInTile.Count == 0) continue;
                    return BallCellsGrid[x][y].GetWorldPosition().y;
                }
            }
            return 0;
        }

        /// <summary>
        /// Collects occupied tiles below the screen's top edge plus a tenth of a radius, ordered
        /// row by row from the bottom.
        /// </summary>
        public List<Tile> GetVisableTiles()
        {
            List<Tile> result = new List<Tile>();
            float max = GridMovement.instance.GetScreenHighestY() + BallRadius*0.1f;
            for (int y = 0; y < GameGrid.instance.BallCellsGrid[0].Count; y++)
            {
                for (int x = 0; x < GameGrid.instance.BallCellsGrid.Count; x++)
                {
                    if (GameGrid.instance.BallCellsGrid[x][y] == null) continue;
                    if (GameGrid.instance.BallCellsGrid[x][y].BallsInTile.Count == 0) continue;
                    Tile tile= GameGrid.instance.BallCellsGrid[x][y];
                    if (tile.GetWorldPosition().y < max)
                    { 
                        result.Add(tile);
                    }
                }
            }
          return result;
        }
    }
}
