/*
 * Runs one level of a tap-to-clear tile game: it reads the level JSON into moves, score target,
 * colour count, board cells and objectives, then turns each tap into a flood-filled group of
 * matching tiles. StartLogic queues tasks gated by counters: StartDestroy hits the group and makes
 * or combines boosts, StartMovment drops and spawns objects, OnFallDownFinish handlers run in
 * turn, and then the logic either repeats or OnMoveFinish checks win, loss, shuffle and hints and
 * sets CanClick. Moves, score, FreeTiles and the static level fields are shared by these steps. On
 * a win, leftover moves become missiles before OnGameWin saves progress.
 */
using ObviNor;
using ObviNor.Common;
using ObviNor.Common.EventManagers.EventBases;
using ObviNor.Hill;
using BubbleShooter;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace ObviNorTwo
{
    /// <summary>
    /// Awake publishes this component as the static instance that other game objects call into, and
    /// Start builds the level. Start also makes the first call to OnMoveFinish, which is what first
    /// sets CanClick. The gameplay methods below reach Board.instance, LevelObjectives.instance and
    /// TasksManager directly, so those must already be set up when a level starts.
    /// </summary>
    public class GameHandler : MonoBehaviour
    {
        //singletone of game handler, better do it with service locator
        public static GameHandler instance;

        //last list of objectives in loaded level
        public static SimpleJSON.JSONClass LevelJson;
        //allow replaying of the level, if levels passes fine just replay it.
        public static int RepeatCount = 0;
        //current level number
        public static int LevelNumber;
        //current file level number
        public static int FileLevel;
        //boost handler 
        public static StartGameBoostData BoostData;
        //list of current objectives
        List<ObjectiveData> objectives;
        //boosts in every new game panel
        public BeforeBoostsMessage BeforeBoostsMessagePanel;
        /// <summary>
        /// Set the first time OnMoveFinish sees a win. After that, further wins skip the intro
        /// panel and go straight to GameEndBoosts, and OnScoreMade doubles every score amount for
        /// the rest of the level.
        /// </summary>
        bool BeforeBoostsCall = false;
        //stars sprite images
        public Transform[] StarsUI;
        //text of moves left
        public Text MovesText;
        //top bar control
        public TopPanel TopBar;
        //maximum moves of a levels
        public int MaxMoves;
        //currently used moves in level
        public int MovesUsed = 0;
        //how much moves used before end game moves, used for showing score
        public int MovesUsedBeforeEndMissles = 0;
        //score need to pass 
        public int TargetScore;
        //score collected
        public int ScoreMade = 0;
        //if player can press the cube
        public bool CanClick = false;
        //if game is only logical
        public bool OnlyLogic = false;
        //if game is in bot mode
        public bool BotActive = false;
        //if easy levels are enabled
        public bool EnableEaseAtLevel = false;
        // -1 hard 0 medium 1 easy
        public int HardnessLevel = 0;
        //count of play having movement
        public static int LogicCount = 0;
        //fo end game
        bool dontSendItemCollectEvent = false;
        //analytics
        public GameOverData gameOverData = null;
        //index of the currently running hint
        int hintCountIndex;

        //list of all play object destroy event in the game
        public List<PlayobjectDestroyedEvent> OnPlayobjectDestroyedEvents = new List<PlayobjectDestroyedEvent>();
        //trigger when a move is done
        public event Action OnMoveStart;
        //trigger at the end of movement
        public event Action OnMoveFinishEvent;
        //trigger when player is allowed to click the board
        public event Action OnCanClick;
        //trigger when game create finish (all initiliazed)
        public event Action OnCreateGameFinish;
        //trigger when game end event sending the win and reward
        public event Action<bool, bool> OnGameOver;
        /// <summary>
        /// Base fall timing. MoveObjectToTile starts from four times this value per tile of
        /// distance. GameEndBoosts waits ten times this value, 0.8 seconds at the default, before
        /// it places missiles.
        /// </summary>
        [HideInInspector]
        //down down speed of play objects
        public float MoveDownSpeed = 0.08f; 
        /// <summary>
        /// StartLogic runs these handlers one after another after every fall. Each handler gets a
        /// counter it may hold to delay the next step, the ignore-creation flag of the current
        /// pass, and a list it can fill with tiles. Returning true makes StartLogic run again on
        /// that list without spending a move. The dictionary is keyed by object, so each owner
        /// holds one handler.
        /// </summary>
        [HideInInspector]
        //list of sub functions to happen after movement of play objects, for boost object use
        public Dictionary<object, Func<CounterByReferance, bool, List<Tile>, bool>> OnFallDownFinish = new Dictionary<object, Func<CounterByReferance, bool, List<Tile>, bool>>();
        //maximum play object colors, 4 color = 4 colors
        public int MaxColor = 4;
        /// <summary>
        /// OnTileFree keeps this list in sync. StartMovment reads it to find, in each column, the
        /// lowest free tile where falling starts.
        /// </summary>
        [HideInInspector]
        //list of empty tiles on board
        public List<Tile> FreeTiles = new List<Tile>();

        //last moves used when easing was happened, used to control felling of easing(changing moves)
        int lastEaseMoveMissleCreation = -1;
        /// <summary>
        /// Kept apart from lastEaseMoveMissleCreation so that CanEase spaces out missile easing and
        /// falling-colour easing independently. Both start at -1, so the first spacing check
        /// measures from MovesUsed + 1.
        /// </summary>
        int lastEaseMoveManipulateObjects = -1;
        //last level player won, used to control difficulty
        int cachedMaxLevel = -2;
        //last level player lost, used to control difficulty
        int cachedlastLoseLevel = -2;
        //last level player lost , used to control difficulty
        int cachedlastLoseCount = -2;

        /// <summary>
        /// Resets state for each scene. The analytics record starts empty, any 5x speed left by
        /// TapToSkipEndGameBoostOnClick is undone, LogicCount restarts at zero, and instance points
        /// at this handler before Start runs.
        /// </summary>
        void Awake()
        {
            gameOverData = new GameOverData();

            Time.timeScale = 1;
            LogicCount = 0;
            instance = this;
        }
        /// <summary>
        /// Subscribes only if the purchase service already exists when this component is enabled.
        /// OnDisable removes the same handler, so a disabled level stops receiving purchase events.
        /// </summary>
        private void OnEnable()
        {
            if (IAPMobile.instance != null)
            {
                IAPMobile.instance.IAP_BOUGHT_ID_EVENT += OnIapBought;

            }
        }
        private void OnDisable()
        {
            if (IAPMobile.instance != null)
            {
                IAPMobile.instance.IAP_BOUGHT_ID_EVENT -= OnIapBought;
            }
        }

        /// <summary>
        /// A purchase during the level is only recorded as a flag on the game-over analytics data.
        /// The purchase id is not inspected.
        /// </summary>
        void OnIapBought(string id)
        {
            gameOverData.boughtCoins = true;
        }
        // Use this for initialization
        void Start()
        {
            // Create must come first, because OnMoveFinish needs the board and objectives that
            // Create sets up. This first OnMoveFinish checks for a playable group, shuffles if
            // there is none, and sets CanClick.
            Create();
            OnMoveFinish();
            RefreshCubesSignes();
            ColorDestroyEffect.CacheLightningEffect();

            // show the overall objective panel
            if (!BotActive)
            {
                // The objectives panel is skipped while TutorialInGamePanel reports it was shown.
                // It is always skipped when a bot is playing.
                if (!TutorialInGamePanel.instance.showed)
                {
                    UIStartObjectivesPanel.instance.Show(null);
                }
            }
        }

        //called to create game with level json readen
        void Create()
        {
            // Takes a life at level start, before anything is built, but only when
            // Common.IsHeartsActive() is true.
            if (Common.IsHeartsActive())
                LivesManager.TakeLive();

            // RandomManager is reinitialised for each level. Spawn colours, shuffles and most
            // boost choices draw from it. GetHint and parts of the easing code use other random
            // sources instead.
            RandomManager.Init(0, 10000, 0);
            BotActive = false;
            // These steps must run in this order. Board.instance.Create builds from
            // Board.instance.TileDatas, which ReadLevelJson fills. LevelObjectives.Init needs the
            // objectives list that ReadLevelJson parses.
            SetUpBars();
            //read level json for this level
            ReadLevelJson();
            //update moves text
            UpdateMovesUI();
            //create board tiles
            Board.instance.Create();
            //analyse objectives
            LevelObjectives.instance.Init(objectives);
            //refresh signes of boosts
            RefreshCubesSignes();

            // Listeners run once the board and objectives exist. This happens before effects are
            // cached and before the level-start analytics event.
            if (OnCreateGameFinish != null)
            {
                OnCreateGameFinish();
            }

            CacheEffects();

            // Analytics receive FileLevel, while saved progress in OnGameWin and OnGameLose is
            // keyed by LevelNumber.
            AnalyticsHandler.instance.OnLevelStarted(FileLevel);
        }

        /// <summary>
        /// Takes 30 explode particle objects through ReferanceHandler.Get and places them at the
        /// handler's position. All 30 stay active until the loop ends and are then deactivated
        /// together, so the objects exist before the first real explosion needs one.
        /// </summary>
        void CacheEffects()
        {
            var cacheList = new List<GameObject>();
            for (int i = 0; i < 30; i++)
            {
                var obj = ReferanceHandler.Get(ReferanceHandler.instance.ItemExplodePartical);
                obj.transform.position = transform.position;
                obj.SetActive(true);
                cacheList.Add(obj);
            }
            for (int i = 0; i < cacheList.Count; i++)
            {
                cacheList[i].SetActive(false);
            }
        }

        //set up android/IOS top dynamic bars if needed
        void SetUpBars()
        {
            // Finds the child of the object named Canvas called TopPanel_ followed by
            // ProjectSelector's GUI type, then activates it. If no such child exists, the chained
            // calls fail here.
            GameObject.Find("Canvas").transform.Find("TopPanel_" + ProjectSelector.instance.GuiType).GetComponent<TopPanel>().Activate();
        }

        //not used, disposed
        public PlayObject GetPlayObjectToCreate(bool disableObjectiveCreation, PlayObject.PlayObjectType type = PlayObject.PlayObjectType.Normal)
        {
            if (type == PlayObject.PlayObjectType.Non)
            {
                type = PlayObject.PlayObjectType.Normal;
            }
            return null;
        }

        //returns random color on board exsisting for replacement
        public PlayObjectBaseLogic.PlayObjectColor GetRandomColorExsiting()
        {
            // Collects each distinct colour of normal cubes on the board, then picks one of them
            // through RandomManager. The scan stops once MaxColor colours are found, because no
            // further colour can be added after that point.
            List<PlayObjectBaseLogic.PlayObjectColor> listExisting = new List<PlayObjectBaseLogic.PlayObjectColor>();
            for (int x = 0; x < Board.instance.BoardTiles.Count; x++)
            {
                for (int y = 0; y < Board.instance.BoardTiles[x].Count; y++)
                {
                    if (Board.instance.BoardTiles[x][y].GetMainObject() != null && Board.instance.BoardTiles[x][y].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                    {
                        PlayObjectBaseLogic.PlayObjectColor type = Board.instance.BoardTiles[x][y].GetMainObject().SubType;
                        if (!listExisting.Contains(type))
                            listExisting.Add(type);
                        if (listExisting.Count >= MaxColor)
                            break;
                    }

                }
                if (listExisting.Count >= MaxColor)
                    break;
            }
            // If there are no normal cubes, this falls back to a random colour from 1 to MaxColor.
            // Random.Range with int bounds excludes the upper bound, so MaxColor 4 gives 1 to 4.
            // This matches how SpawnNewPlayObject numbers colours.
            if (listExisting.Count == 0)
                listExisting.Add((PlayObjectBaseLogic.PlayObjectColor)UnityEngine.Random.Range(0, MaxColor) + 1);

            return listExisting[RandomManager.GetRandom(0, listExisting.Count)];
        }

        //spawn a new play object on a creation tile
        public PlayObjectBaseLogic SpawnNewPlayObject(Tile tile)
        {

            // Objectives get first say: LevelObjectives may hand back a specific main and sub type
            // to drop. Without one, a normal cube gets a colour from 1 to MaxColor.
            MainAndSub objectiveToCreate = LevelObjectives.instance.GetObjectiveObjectToCreate();

            if (objectiveToCreate == null)
            {
                objectiveToCreate = new MainAndSub();
                objectiveToCreate.Main = PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE;
                objectiveToCreate.Sub = (PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetRandom(0, MaxColor) + 1);
            }

            // Anything other than a normal cube is created as special, which is the last argument
            // of CommonCreateNewPlayObject.
            bool isSpecial = objectiveToCreate.Main != PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE;
            return Board.instance.CommonCreateNewPlayObject(tile, objectiveToCreate.Main, objectiveToCreate.Sub, false, isSpecial);
        }

        public void OnTouchDownTile(Tile tile)
        {

        }
        /// <summary>
        /// Tap handler. Taps are ignored while CanClick is false, for a null tile, or while any
        /// panel is open. An active booster consumes the tap on whatever tile it lands on.
        /// Otherwise the tapped group must be a lone boost or hold at least two non-jailed tiles
        /// before StartLogic runs.
        /// </summary>
        public void OnTouchUpTile(Tile tile)
        {
            //if not able to click at all
            if (!CanClick || tile == null || PanelController.instance.CurrentlyIn != null)
            {
                ObviNor2Bot.Log("OnTouchUpTile a");

                return;
            }
            //if booster active
            else if (CanClick && (BoostsHandler.instance.BoostActive != BoostsHandler.BoostsType.non))
            {
                // CanClick is cleared before UseBoost, so further taps are ignored while the
                // booster runs.
                CanClick = false;
                gameOverData.useBooster = true;
                BoostsHandler.instance.UseBoost(tile);
                
                ObviNor2Bot.Log("OnTouchUpTile b");

                return;
            }
            //not active booster, and clicked on empty tile
            else if (tile.GetTouchableObject(true) == null)
            {
                ObviNor2Bot.Log("OnTouchUpTile c");

                return;
            }

            //a group of clicked tiles to destroy
            List<Tile> connectdTiles = GetConnectedTiles(tile);

            //less tiles than minimum 2 to destroy
            if (connectdTiles.Count == 0)
            {

                ObviNor2Bot.Log("OnTouchUpTile d");

                return;
            }

            // Jailed tiles belong to the group, but they don't count toward the two-tile minimum.
            int connectdTilesValidCount = connectdTiles.Count;

            for (int i = 0; i < connectdTiles.Count; i++)
            {
                if (connectdTiles[i].IsJail())
                {
                    connectdTilesValidCount--;
                }
            }

            // The tapped tile is always first in the list, because the flood fill starts on it and
            // an object always matches itself. So index 0 tells whether the player tapped a boost,
            // and a lone boost is a valid hit.
            bool connectedOneBoost = connectdTiles.Count >= 1 && connectdTiles[0].GetTouchableObject(false).GetIsBoost();

            // Example: in a group of three where two tiles are jailed, the valid count is 1. The
            // tap is rejected, and the tile plays its can't-click reaction instead.
            bool connectedMoreThanOne = connectdTiles.Count >= 2 && connectdTilesValidCount >= 2;

            bool validHit = connectedOneBoost || connectedMoreThanOne;

            //continueing swipe
            if (validHit)
            {
                //used to prevent event of "item collected" in case after moved used done from
                //missles/bombs etc automatically
                dontSendItemCollectEvent = false;
                //start the logic flow to destroy this group
                StartLogic(connectdTiles);
            }
            else
            {
                Debug.Log("CANT CLICK");
                tile.OnCantClick(new CounterByReferance());
            }

        }


        //if group of tiles to hit create some boost, returns it
        PlayObject.PlayObjectType GetCreateSpecialType(int tilesCount, bool ignore)
        {
            // When ignore is set, this returns Non. Otherwise the checks run in rising order, so
            // the largest threshold reached wins. Under 5 tiles gives Non, 5 or 6 give Missle, 7
            // or 8 give ColorDestroy, and 9 or more give Bomb. StartDestroy picks its boosts with
            // its own separate thresholds.
            PlayObject.PlayObjectType type = PlayObject.PlayObjectType.Non;
            if (ignore)
                return type;

            type = tilesCount >= 5 ? PlayObject.PlayObjectType.Missle : type;
            type = tilesCount >= 7 ? PlayObject.PlayObjectType.ColorDestroy : type;
            type = tilesCount >= 9 ? PlayObject.PlayObjectType.Bomb : type;
            return type;
        }

        //returns a group of tiles that connected together depended on same color
        public List<Tile> GetConnectedTiles(Tile tile)
        {

            // Returns an empty list for a tile with nothing touchable. Incrementing the static
            // Tile.SearchIndex gives each search a fresh visited stamp, so tiles never need
            // clearing between searches.
            List<Tile> connectedTilesFound = new List<Tile>();

            PlayObjectBaseLogic playObjectToSearch = tile.GetTouchableObject(false);

            // no objects found!
            if (playObjectToSearch == null)
            {
                return connectedTilesFound;
            }

            //looking recursivly for all neighbors
            SearchRecrusive(playObjectToSearch, tile, connectedTilesFound, ++Tile.SearchIndex);
            return connectedTilesFound;
        }

        //looking recursivly for all neighbors
        void SearchRecrusive(PlayObjectBaseLogic playObjectRoot, Tile tileToSearch, List<Tile> connectedTiles, int searchIndex)
        {
            //if we visited this tile already, exit recursion
            if (tileToSearch.lastSearchIndex == Tile.SearchIndex)
                return;

            tileToSearch.lastSearchIndex = Tile.SearchIndex;

            bool isMatch = false;

            PlayObjectBaseLogic playObjectCurrent = tileToSearch.GetTouchableObject(false);
            if (playObjectCurrent != null)
            {
                bool anyIsBoost = playObjectRoot.GetIsBoost() || playObjectCurrent.GetIsBoost();
                bool bothBoost = playObjectRoot.GetIsBoost() && playObjectCurrent.GetIsBoost();
                bool bothSameColor = playObjectRoot.SubType == playObjectCurrent.SubType;
                // Matching rule: any two boosts connect regardless of colour, a boost never
                // connects to a non-boost, and two non-boosts connect only with equal SubType.
                // Example: for a cube, then a missile, then a missile in a row, starting on a
                // missile yields both missiles, while starting on the cube yields only
                // same-coloured cubes.
                isMatch = bothBoost || (bothSameColor && !anyIsBoost);
            }

            if (isMatch)
            {
                connectedTiles.Add(tileToSearch);//add this tile
                // A jailed tile joins the group, but the search does not spread through it. It can
                // end a group but never links two parts of one.
                if (tileToSearch.IsJail())
                    return;

                //search for all your neighbors
                for (int i = 0; i < tileToSearch.Neighbors.Count; i++)
                {
                    SearchRecrusive(playObjectRoot, tileToSearch.Neighbors[i], connectedTiles, searchIndex);
                }
            }
        }

        //main logic function, destroy group of tiles, create boosts, move objects..
        public void StartLogic(List<Tile> tilesSelected, bool ignoreCreationAndMove = false)
        {
            // LogicCount counts every pass, including repeats and end-game passes. CanClick stays
            // false until a later OnMoveFinish sets it again.
            LogicCount++;
            CanClick = false;
            //first used moves with player selection
            if (!ignoreCreationAndMove)
                MovesUsed++;
            //update moves text
            UpdateMovesUI();
            //send it to tutorial
            if (OnMoveStart != null)
            {
                OnMoveStart();
            }

            if (!ignoreCreationAndMove)
                OnMoveStartTutorial();

            //disable effects of boosts near to this move
            if (!OnlyLogic)
            {
                // Near-boost glows are cleared through an immediate task, so they fade out while
                // the destroy step runs. OnMoveFinish places them again afterwards.
                TasksManager.CreateTask(true, null).AddAction(delegate
                {
                    StartCoroutine(DisableNearBoostEffects());
                });

            }
            //destroyCounter is used to control when this action is finish so next action can be continued
            CounterByReferance destroyCounter = new CounterByReferance();
            // Each counter starts at 1 and is released at the end of its own task action. Work
            // started inside the action can raise it further, and the dependent task waits until
            // it is back to zero. StartDestroy raises destroyCounter on entry and lowers it only
            // in its last step, so movement waits for the entire destroy chain.
            destroyCounter.counter++;

            //create tasks in a queue line, when "newTask.AddAction(action);" is used, action called and its holded
            //by counter (destroyCounter) until the destroyCounter.counter-- happend, than the next task can start
            Task destroyTask = TasksManager.CreateTask(false, null);
            destroyTask.AddAction(delegate
            {
                StartDestroy(tilesSelected, destroyCounter, 0, new List<Tile>(), ignoreCreationAndMove);
                destroyCounter.counter--;
            });


            //used to wait cubes to finish their falling, or boost logic to finish
            CounterByReferance movementCounter = new CounterByReferance();
            movementCounter.counter++;
            // Falling starts only once every destroy step, including boost creation, has released
            // destroyCounter.
            Task movingTask = TasksManager.CreateTask(false, destroyCounter);//will start when destroyCounter finish
            movingTask.AddAction(delegate
            {
                StartMovment(movementCounter);
                movementCounter.counter--;
            });



            //used to restart this logic, in situations of boosts start a logic click move while previos not finish
            bool requireRepeatOfLogicFlow = false;
            //list of tiles to restart the logic from
            List<Tile> repeatHitTiles = new List<Tile>();
            //used to wait for boosts to finish
            CounterByReferance waitForResult = new CounterByReferance();
            waitForResult.counter++;


            // Runs every OnFallDownFinish handler in a chain. Each handler's task waits on the
            // previous handler's counter, which that handler may hold. Iterating a snapshot means
            // handlers added or removed during this pass only take effect on the next pass.
            Task moveFinishLoopTask = TasksManager.CreateTask(false, movementCounter);//will start when movementCounter finish

            moveFinishLoopTask.AddAction(delegate
            {
                //each wait counter has an action, add a counter in this list so next action will wait this counter to finish
                //used by boost to postpone this logic
                CounterByReferance previusTask = null;
                //for example if we press 3 missles, first missle fake hit all others cubes and move them down, that cause two others missles to move down
                //before we made this calculation of objectives and missles effects, so we have loop until all functions wait for destroys are finished
                List<Func<CounterByReferance, bool, List<Tile>, bool>> hittedFinish = new List<Func<CounterByReferance, bool, List<Tile>, bool>>(OnFallDownFinish.Values);
                // With no handlers registered, waitForResult is released at once so the refresh
                // task can run.
                if (hittedFinish.Count == 0)
                {
                    waitForResult.counter--;
                }
                for (int i = 0; i < hittedFinish.Count; i++)
                {
                    // Copies of the loop values are captured because in C# all closures share a
                    // for-loop variable, and these delegates run later, after the loop has moved
                    // on.
                    int listI = i;
                    int listCount = hittedFinish.Count;
                    Func<CounterByReferance, bool, List<Tile>, bool> listItem = hittedFinish[i];
                    bool shouldRepeat = false;
                    var nextTask = TasksManager.CreateTask(false, previusTask);
                    var nextTaskCounter = new CounterByReferance();
                    nextTaskCounter.counter++;
                    nextTask.AddAction(delegate
                    {
                        bool isLast = listI == listCount - 1;
                        if (isLast)
                        {
                            // For the last handler, the initial hold on waitForResult is dropped
                            // first and the handler receives waitForResult itself. The refresh
                            // then waits only if that handler raises the counter. Earlier handlers
                            // receive their own task counter instead.
                            waitForResult.counter--;
                        }
                        shouldRepeat = listItem(isLast ? waitForResult : nextTaskCounter, ignoreCreationAndMove, repeatHitTiles);
                        if (shouldRepeat)
                        {
                            requireRepeatOfLogicFlow = true;
                        }
                        nextTaskCounter.counter--;
                    });
                    previusTask = nextTaskCounter;
                }
            });


            //after wait for finish, change play object signes
            Task refreshTask = TasksManager.CreateTask(false, waitForResult);//will start when waitForResult finish
            refreshTask.AddAction(delegate
            {
                // A handler that asked for a repeat sends the whole chain round again on the tiles
                // it collected, without spending a move or creating combos. Only a pass with no
                // repeat reaches OnMoveFinish.
                if (requireRepeatOfLogicFlow)
                {
                    StartLogic(repeatHitTiles, true);//restart logic
                }
                else
                {
                    //if no repeat all done, shuffle find bots at move finish logic
                    OnMoveFinish();
                }
                if (!OnlyLogic)
                    RefreshCubesSignes();
            });
        }

        //called after move ended, find if level ended (lose or win) or shuffle the board,
        //or create hint after some idle
        public void OnMoveFinish()
        {
            if (!OnlyLogic)
            {
                // Glows are placed again after each move, because StartLogic cleared them when the
                // move began.
                NearBoostEffects();//effect to boosts near to each other
            }
            //send it to tutorial
            if (OnMoveFinishEvent != null)
            {
                // Tutorial and other listeners run before the end checks, even on the move that
                // ends the game.
                OnMoveFinishEvent();
            }
            
            bool foundGameOver = false;
            // Win is checked before the move limit, so completing the objectives on the last move
            // still counts as a win.
            if (LevelObjectives.instance.DidWin())//if all objectives done
            {
                if (OnGameOver != null)
                {
                    OnGameOver(true, false);
                }
                foundGameOver = true;
                //dont send item collect event, since we killing items at the missles before win
                dontSendItemCollectEvent = true;

                // Only the first win remembers the moves used for the result screen. For a player,
                // it also shows the pre-bonus panel, whose close shows the skip button and starts
                // the end-game boosts. Later calls during the bonus go straight to GameEndBoosts,
                // which loops back here through StartLogic until it calls OnGameWin.
                if (!BeforeBoostsCall)
                {
                    BeforeBoostsCall = true;
                    MovesUsedBeforeEndMissles = MovesUsed;
                    if (!BotActive)
                    {
                        BeforeBoostsMessagePanel.Show(delegate
                        {
                            TapToSkipEndGameBoostButton.SetActive(true);
                            GameEndBoosts();
                        });
                    }
                    else
                    {
                        GameEndBoosts();
                    }
                }
                else
                {
                    GameEndBoosts();
                }

            }
            else if (MovesUsed >= MaxMoves)//if no more move
            {
                // Out of moves without winning: listeners get (false, true). Logic-only games stop
                // here, and other games open the no-moves panel.
                if (OnGameOver != null)
                {
                    OnGameOver(false, true);
                }
                foundGameOver = true;
                //if only for logic = no points or extra components
                if (OnlyLogic)
                    return;

                OnNoMoreMoves();
            }
            if (foundGameOver)
            {
                ObviNor2Bot.Log("gameover 1");
                return;

            }
            // A board with no playable group is shuffled. Shuffle either queues its own
            // OnMoveFinish or calls OnGameLose, so this call returns without re-enabling clicks.
            List<Tile> hintNow = GetHint();
            //if no moves to play, shuffle board
            if (hintNow == null)
                Shuffle();
            //still no move after shuffle, lose game
            if (hintNow == null)
            {
                foundGameOver = true;
            }

            if (foundGameOver)
            {
                ObviNor2Bot.Log("gameover 2");


                return;
            }
            //create idle hint for play object that can be clicked
            if (!BotActive)
                StartCoroutine(ShowHint(GetHint()));

            // Clicking is re-enabled only here, after every end check has passed. OnCanClick
            // listeners run right after.
            CanClick = true;
            if (OnCanClick != null)
            {
                OnCanClick();
            }

            OnMoveFinishTutorial();
        }


        //if already won win panel
        public void OnGameWin()
        {
            //save as maximum current level of player if needed
            if (!BotActive)
            {
                // Progress keys combine a fixed prefix with Common.GetCurrentGameModePrefix(), so
                // each game mode keeps its own saved level, stars and scores.
                int curMaxLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
                //if this is first time level win
                bool firstTime = curMaxLevel < LevelNumber;
                // A reward is given only on the first win of every third level in normal mode:
                // levels 3, 6, 9 and so on.
                bool giveReward = LevelNumber % 3 == 0 && firstTime && Common.GAME_MODE == Common.EGAME_MODE.NORMAL;
                if (firstTime)
                {
                    PlayerPrefs.SetInt("mlc" + Common.GetCurrentGameModePrefix(), LevelNumber);
                }
                //add extra stars to add to event if achived
                int stars = PlayerPrefs.GetInt("lsta" + Common.GetCurrentGameModePrefix() + LevelNumber);
                int bestScore = PlayerPrefs.GetInt("lsco" + Common.GetCurrentGameModePrefix() + LevelNumber);
                int starsGained = 0;
                // Stars are saved only when improved, and only the gain feeds the events. Example:
                // stored 1 and earned 3 gives starsGained 2. Replaying for fewer stars gives 0.
                if (stars < GetStarsCount())
                {
                    starsGained = GetStarsCount() - stars;
                    PlayerPrefs.SetInt("lsta" + Common.GetCurrentGameModePrefix() + LevelNumber, GetStarsCount());
                }

                if (Common.GAME_MODE == Common.EGAME_MODE.HILL_EVENT)
                {
                    EventHillManager.LastWinStarsDelta = starsGained;
                }

                if (Common.GAME_MODE == Common.EGAME_MODE.NORMAL)
                {
                    EventChestStars.LastWinStarsDelta = starsGained;
                }
                

                if (bestScore < ScoreMade)
                {
                    PlayerPrefs.SetInt("lsco" + Common.GetCurrentGameModePrefix() + LevelNumber, ScoreMade);
                }


                gameOverData.win = true;
                gameOverData.reward = giveReward;
                gameOverData.score = ScoreMade;
                // Uses the move count from before the end-game missiles, because GameEndBoosts
                // spends a move for each missile it places.
                gameOverData.movesUsed = MovesUsedBeforeEndMissles;
                GameOverPanel.instnace.SetUp(gameOverData);

                // Level-progress events advance only on the first win of this level.
                if (firstTime)
                {
                    EventStartLevelWithBoost.AddProgress(LevelNumber);
                    EventCompleteLevels.AddProgress(LevelNumber);
                }

                EventCollectStars.AddProgress(starsGained);
                EventChestStars.AddProgress(starsGained);
            }
            //callback
            if (OnGameOver != null)
            {
                OnGameOver(true, true);
            }
        }

        //if out of moves options menu
        void OnNoMoreMoves()
        {
            // The no-moves panel appears only for a real player in a full game.
            if (!(OnlyLogic || BotActive))
                NoMovesPanel.instnace.Show();
        }

        //if out of bots
        public void OnGameLose()
        {
            //set up lose panel
            if (!BotActive)
            {
                //set lose level to player to calculate difficulty
                int lastLoseLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
                // Lose streak per level: losing the same level again adds one, and losing a
                // different level restarts the count at 1. Example: three losses on level 12 store
                // 3, then a loss on level 13 stores 1. CanEase reads this streak.
                int lastLoseCount = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
                lastLoseCount = LevelNumber == lastLoseLevel ? lastLoseCount + 1 : 1;

                PlayerPrefs.SetInt("looslvl" + Common.GetCurrentGameModePrefix(), LevelNumber);
                PlayerPrefs.SetInt("looscou" + Common.GetCurrentGameModePrefix(), lastLoseCount);
            }

            //callback
            if (OnGameOver != null)
            {
                OnGameOver(false, true);
            }

            if ((!(OnlyLogic || BotActive)))
                GameOverPanel.instnace.SetUp(false, false, ScoreMade, MovesUsed);

            //analytics
            EventCompleteLevels.ResetProgress();
            EventCollectStars.ResetProgress();
            EventCollectItems.ResetProgress();
            EventStartLevelWithBoost.ResetProgress();
        }

        /// <summary>
        /// Buying moves lowers MovesUsed rather than raising MaxMoves. With 20 max and 20 used,
        /// buying 5 leaves 15 used and 5 left. OnMoveFinish then repeats the end checks and
        /// re-enables clicking.
        /// </summary>
        public void OnMoreMoves(int amount)
        {
            gameOverData.boughtMoves = true;
            MovesUsed -= amount;
            UpdateMovesUI();
            OnMoveFinish();

        }
        //set up after list of tiles clicked, what tile is main, what will be destroyed and how
        //ignoreTiles = do not want to invoke on event of "destroy" for this tiles for example tiles alrerady destroyed
        void StartDestroy(List<Tile> tiles, CounterByReferance counter, float startDelay, List<Tile> ignoreTiles, bool ignoreCreation = false)
        {
            //start event
            counter.counter++;


            // StartDestroy runs as its own chain of tasks. It picks what to hit, hides and
            // combines boosts, gathers the final hit list, and pulls a big cube group to the
            // tapped tile. It then applies hits through a hit tree and creates the earned boost.
            // The caller's counter, raised on entry, is only released in the last task.
            List<Tile> tilesToHit = new List<Tile>();
            Tile tileClicked = tiles.Count > 0 ? tiles[0] : null;
            // Decided once, from the object on the tapped tile before any swap. A boost tap
            // switches the later steps over to boost handling.
            bool clicked_on_boost = tileClicked != null && tileClicked.GetMainObject() != null && tileClicked.GetMainObject().GetIsBoost();

            bool enlargeAndFade = false;
            // Holds the visual for bomb and missile combos. It plays when the hit list is
            // gathered, and is skipped in logic-only games.
            Action actBoostEffect = null;

            // Set when two or more boosts combine, then passed on to the hit tree builder.
            bool forceBoost = false;
            //used to wait for fake hit of this tile
            CounterByReferance destroyStartCounter = new CounterByReferance();
            destroyStartCounter.counter++;

            //create tasks in a queue line, when newTask.AddAction(action); is used, action called and its holded
            //by counter (destroyCounter) until the destroyCounter.counter-- happend, than the next task can start
            Task destroyStartTask = TasksManager.CreateTask(false, null);
            destroyStartTask.AddAction(delegate
            {
                //remove jail
                for (int i = tiles.Count - 1; i >= 0; i--)
                {
                    // For boost taps only, jailed tiles are removed from the caller's list, which
                    // is changed in place. For cube taps they stay and are hit with the group.
                    if (clicked_on_boost && tiles[i].IsJail())
                    {
                        tiles.RemoveAt(i);
                    }
                }

                // A cube tap hits exactly its group. A boost tap involving one boost leaves
                // tilesToHit empty. The tapped tile is still added to the hit list later, so that
                // boost goes off alone.
                if (!clicked_on_boost)//if clicked a simple tiles 
                {
                    tilesToHit = tiles;//all group tiles was hitted
                }
                else if (tiles.Count > 1 && !ignoreCreation)//looking for extra boosts combos and constelations
                {
                    int missleCount = 0;
                    int bombCount = 0;
                    int colorDestroyCount = 0;
                    Tile colorDestroynonJail = null;
                    for (int i = 0; i < tiles.Count; i++)
                    {
                        if (tiles[i].IsJail())
                        {
                            continue;
                        }
                        PlayObjectBaseLogic playObject = tiles[i].GetMainObject();
                        missleCount += playObject.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL || playObject.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL ? 1 : 0;
                        bombCount += playObject.MainType == PlayObjectBaseLogic.PlayObjectType.BOMB ? 1 : 0;

                        colorDestroyCount += playObject.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY ? 1 : 0;

                        if (playObject.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                            colorDestroynonJail = tiles[i];
                    }

                    // Combo flags come from boost counts among non-jailed tiles. Example: two
                    // missiles plus one bomb give missleBomb, one missile plus one colour destroy
                    // give missleDiscoDestroy, and two colour destroys take precedence over all
                    // others.
                    bool missles2 = missleCount > 1 && bombCount == 0 && colorDestroyCount == 0;
                    bool missleBomb = missleCount > 0 && bombCount > 0 && colorDestroyCount == 0;
                    bool bomb2 = bombCount > 1 && colorDestroyCount == 0;

                    bool missleDiscoDestroy = missleCount > 0 && bombCount == 0 && colorDestroyCount == 1;
                    bool bombDiscoDestroy = (bombCount > 0) && colorDestroyCount == 1;
                    bool discoDestroyDiscoDestroy = colorDestroyCount >1;

                    // The flags are mutually exclusive by construction, and any one of them forces
                    // the combined hit.
                    forceBoost =
                        missles2 ||
                        missleBomb ||
                        bomb2 ||
                        missleDiscoDestroy ||
                        bombDiscoDestroy ||
                        discoDestroyDiscoDestroy;

                    PlayObjectBaseLogic.PlayObjectType colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.NON;
                    //order1 - if discorestory on missle or bomb (or combination) -> destroy all board
                    //              WITH halfway effect witch looking like LoL boost!
                    if (discoDestroyDiscoDestroy)
                    {
                        // Two or more colour destroys hit every tile on the board.
                        enlargeAndFade = true;
                        tilesToHit = Board.instance.GetAllTiles();
                        //redirect made click location to disco destroy tile if he wasnt the clicked tile
                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                        {
                            // Swaps the two objects so the colour destroy sits on the tapped tile,
                            // which later steps treat as the centre. colorDestroynonJail is the
                            // last colour destroy found in the group.
                            PlayObjectBaseLogic clickedObject = tileClicked.GetMainObject();
                            PlayObjectBaseLogic colorDestroyObject = colorDestroynonJail.GetMainObject();
                            colorDestroyObject.SetTile(tileClicked);
                            clickedObject.SetTile(colorDestroynonJail);
                        }


                        TasksManager.CreateTimedTask(true, 0.8f, null).AddAction(delegate
                        {
                            Audio.instance.playSound("ObviNor2-2ColorDestroy", 0.05f);
                        });
                    }
                    else if (bombDiscoDestroy)
                    {
                        enlargeAndFade = true;
                        // Every tile of the colour destroy's colour becomes a target. The creation
                        // step below replaces each one with a bomb.
                        colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.BOMB;
                        //enlarge above cubes and move to target disco cube, destory all cubes of same this type
                        tilesToHit = Board.instance.GetTilesOfColor(colorDestroynonJail.GetMainObject().SubType);
                        //redirect made click location to disco destroy tile if he wasnt the clicked tile
                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                        {
                            PlayObjectBaseLogic clickedObject = tileClicked.GetMainObject();
                            PlayObjectBaseLogic colorDestroyObject = colorDestroynonJail.GetMainObject();
                            colorDestroyObject.SetTile(tileClicked);
                            clickedObject.SetTile(colorDestroynonJail);
                        }
                    }
                    else if (missleDiscoDestroy)
                    {
                        enlargeAndFade = true;
                        // Works like the bomb case, but each target later becomes a missile of
                        // random direction. MISSLE_HORIZONTAL here only selects that branch.
                        colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;
                        //enlarge above cubes and move to target disco cube, destory all cubes of same this type
                        tilesToHit = Board.instance.GetTilesOfColor(colorDestroynonJail.GetMainObject().SubType);
                        //redirect made click location to disco destroy tile if he wasnt the clicked tile
                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                        {
                            PlayObjectBaseLogic clickedObject = tileClicked.GetMainObject();
                            PlayObjectBaseLogic colorDestroyObject = colorDestroynonJail.GetMainObject();
                            colorDestroyObject.SetTile(tileClicked);
                            clickedObject.SetTile(colorDestroynonJail);
                        }
                    }
                    //order2- if bomb on bomb (or more)-> bigger boost that will destroy more
                    else if (bomb2)
                    {
                        enlargeAndFade = true;
                        // Two or more bombs hit everything within radius 3 of the first tile, as
                        // returned by GetAroundTiles.
                        tilesToHit = Board.instance.GetAroundTiles(tiles[0], 3);
                        actBoostEffect = delegate
                        {
                            Audio.instance.playSound("ObviNor-Bomb", 0.05f);
                            GameObject newEffect = Instantiate(ReferanceHandler.instance.TwoBombsEffect, tileClicked.transform.position, ReferanceHandler.instance.TwoBombsEffect.transform.rotation);
                            newEffect.SetActive(true);
                        };
                    }
                    //order3 - if missle on bomb -> three cross lines
                    else if (missleBomb)
                    {
                        enlargeAndFade = true;
                        // The extra argument 1 widens the row and the column. The effect below
                        // draws three rockets on each axis to match, compared with one each for
                        // two missiles.
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowX(tiles[0].GetX(), 1));
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowY(tiles[0].GetY(), 1));
                        actBoostEffect = delegate
                        {
                            Vector3 effectPos1 = tiles[0].transform.position;
                            float arrowSize = Board.instance.GetWorldTileSize();
                            Vector3[] around = new Vector3[3] { effectPos1 + new Vector3(-arrowSize, 0, 0), effectPos1, effectPos1 + new Vector3(arrowSize, 0, 0) };
                            Vector3[] aroundHorz = new Vector3[3] { effectPos1 + new Vector3(0, -arrowSize, 0), effectPos1, effectPos1 + new Vector3(0, arrowSize, 0) };
                            GameObject newEffectHorz1 = Instantiate(ReferanceHandler.instance.HorizontalRocketEffect, aroundHorz[0], ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation);
                            GameObject newEffectHorz2 = Instantiate(ReferanceHandler.instance.HorizontalRocketEffect, aroundHorz[1], ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation);
                            GameObject newEffectHorz3 = Instantiate(ReferanceHandler.instance.HorizontalRocketEffect, aroundHorz[2], ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation);

                            GameObject newEffectVert1 = Instantiate(ReferanceHandler.instance.VerticalRocketEffect, around[0], ReferanceHandler.instance.VerticalRocketEffect.transform.rotation);
                            GameObject newEffectVert2 = Instantiate(ReferanceHandler.instance.VerticalRocketEffect, around[1], ReferanceHandler.instance.VerticalRocketEffect.transform.rotation);
                            GameObject newEffectVert3 = Instantiate(ReferanceHandler.instance.VerticalRocketEffect, around[2], ReferanceHandler.instance.VerticalRocketEffect.transform.rotation);
                            newEffectHorz1.SetActive(true);
                            newEffectHorz2.SetActive(true);
                            newEffectHorz3.SetActive(true);
                            newEffectVert1.SetActive(true);
                            newEffectVert2.SetActive(true);
                            newEffectVert3.SetActive(true);
                            Audio.instance.playSound("ObviNor-Rocket", 0.05f);
                        };
                    }
                    //order4 - if missle on missle -> one cross line
                    else if (missles2)
                    {
                        enlargeAndFade = true;
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowX(tiles[0].GetX(), 0));
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowY(tiles[0].GetY(), 0));
                        actBoostEffect = delegate
                        {
                            Vector3 effectPos1 = tiles[0].transform.position;
                            GameObject newEffectHorz = Instantiate(ReferanceHandler.instance.HorizontalRocketEffect, effectPos1, ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation);
                            GameObject newEffectVert = Instantiate(ReferanceHandler.instance.VerticalRocketEffect, effectPos1, ReferanceHandler.instance.VerticalRocketEffect.transform.rotation);
                            newEffectHorz.SetActive(true);
                            newEffectVert.SetActive(true);
                            Audio.instance.playSound("ObviNor-Rocket", 0.05f);
                        };

                    }

                    // When the tapped tile holds the only colour destroy, it stays visible through
                    // the hiding loop below.
                    bool ignoreCreateBoost = tileClicked.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY && colorDestroyCount == 1;

                    //HIDE ALL THE TILES BUT KEEP IDENTIFY ITS BOOST
                    for (int i = 0; i < tiles.Count; i++)
                    {
                        if (tiles[i].IsJail())
                        {
                            continue;
                        }
                        PlayObjectBaseLogic playObject = tiles[i].GetMainObject();

                        if (tiles[i] == tileClicked && ignoreCreateBoost)
                        {
                            continue;
                        }

                        // Every other non-jailed object in the group disappears without its break
                        // effect. Its role in the combo is already captured in the flags above.
                        playObject.DestroySelfDisableEffect();
                    }

                    CounterByReferance destroyStartBCounter = new CounterByReferance();
                    destroyStartBCounter.counter++;
                    Task beforeDestroyTask = TasksManager.CreateTask(false, null);
                    beforeDestroyTask.AddAction(delegate
                    {

                        // BoostCombineEffect holds destroyStartBCounter until the enlarge-and-fade
                        // animation finishes, so boost creation waits for it. Logic-only games
                        // skip the animation and go on at once.
                        if (enlargeAndFade && !OnlyLogic)
                        {
                            BoostCombineEffect.instance.SetTileClicked(tileClicked);
                            for (int i = 0; i < tiles.Count; i++)
                            {
                                if (tiles[i].IsJail())
                                    continue;

                                PlayObjectBaseLogic playObject = tiles[i].GetMainObject();
                                playObject.OnBoostCombineEffect(tiles[i] == tileClicked);
                            }
                            BoostCombineEffect.instance.StartEffect(destroyStartBCounter, colorDestroyCount);
                            Audio.instance.playSound("ObviNor2-EndGameProjectile", 0.05f);
                        }

                        destroyStartBCounter.counter--;
                    });

                    // An extra hold on destroyStartCounter, released by the creation task. It
                    // keeps the hit list from being gathered until that task has run.
                    destroyStartCounter.counter++;
                    //used to wait for tiles to finish fake hit(check evertyhing in my group if kills hreef)
                    CounterByReferance destroyStartCCounter = new CounterByReferance();
                    destroyStartCCounter.counter++;
                    Task createBoostTask = TasksManager.CreateTask(false, destroyStartBCounter);
                    createBoostTask.AddAction(delegate
                    {

                        for (int i = 0; i < tilesToHit.Count; i++)
                        {

                            PlayObjectBaseLogic playObject = tilesToHit[i].GetMainObject();
                            if (playObject != null)
                            {
                                // Targets lose their own break effect, because the combo animation
                                // takes its place.
                                playObject.disableBreakEffect = true;
                            }
                        }

                        // Colour-destroy combos replace each target of the colour with a new bomb
                        // or missile flagged with the tapped colour destroy. The item-collected
                        // analytics are suppressed. The hit list then shrinks to the tapped tile
                        // alone.
                        if (colorDestroyCreateBoostType != PlayObjectBaseLogic.PlayObjectType.NON)
                        {
                            for (int i = 0; i < tilesToHit.Count; i++)
                            {
                                PlayObjectBaseLogic.PlayObjectType boost = PlayObjectBaseLogic.PlayObjectType.BOMB;
                                if (colorDestroyCreateBoostType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL)
                                {
                                    bool randomMissle = RandomManager.GetRandom(0, 2) == 1;
                                    boost = randomMissle ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
                                }
                                PlayObjectBaseLogic playObject = tilesToHit[i].GetMainObject();
                                playObject.DestroySelfDisableEffect(true);
                                PlayObjectBaseLogic newPlayObject = Board.instance.CommonCreateNewPlayObject(tilesToHit[i], boost, PlayObjectBaseLogic.PlayObjectColor.NON, false, true);
                                newPlayObject.OnShowCreationEffect(counter);
                                newPlayObject.flagForColorDestroy = tileClicked.GetMainObject();
                                dontSendItemCollectEvent = true;
                            }
                            tilesToHit = new List<Tile>() { tileClicked };
                        }
                        destroyStartCCounter.counter--;

                        destroyStartCounter.counter--;
                    });
                }
                // Releases the initial hold. For cube taps and single boosts this is the only
                // hold, so the next step can run straight away.
                destroyStartCounter.counter--;

            });


            // Set only when a cube group is large enough to earn a boost, and run in the final
            // step.
            Action CreateBoostFunc = null;
            List<Tile> myTilesToHit = new List<Tile>();
            //give time for tiles to move back from fake hit
            CounterByReferance destroyStartDCounter = new CounterByReferance();
            destroyStartDCounter.counter++;

            Task destroyStartDTask = TasksManager.CreateTask(false, destroyStartCounter);
            destroyStartDTask.AddAction(delegate
            {
                //add event effect
                if (actBoostEffect != null && !OnlyLogic)
                {
                    actBoostEffect();
                }
                // Hit list order: the tapped tile first, then combo targets, then the rest of the
                // group, with duplicates skipped.
                if (!myTilesToHit.Contains(tileClicked) && tileClicked != null)
                {
                    myTilesToHit.Add(tileClicked);
                }
                for (int i = 0; i < tilesToHit.Count; i++)
                {
                    if (!myTilesToHit.Contains(tilesToHit[i]))
                    {
                        myTilesToHit.Add(tilesToHit[i]);
                    }
                }
                for (int i = 0; i < tiles.Count; i++)
                {
                    if (!myTilesToHit.Contains(tiles[i]))
                    {
                        myTilesToHit.Add(tiles[i]);
                    }
                }
                destroyStartDCounter.counter--;
            });

            CounterByReferance destroyStartECounter = new CounterByReferance();
            destroyStartECounter.counter++;
            Task destroyStartETask = TasksManager.CreateTask(false, destroyStartDCounter);
            destroyStartETask.AddAction(delegate
            {
                // Boost creation from a cube group counts only non-jailed tiles. It never happens
                // for boost taps or for ignore-creation passes.
                int nonJailTiles = myTilesToHit.Count;
                for (int i = 0; i < myTilesToHit.Count; i++)
                {
                    if (myTilesToHit[i].IsJail())
                    {
                        nonJailTiles--;
                    }
                }

                if (!clicked_on_boost && nonJailTiles >= 5 && !ignoreCreation)
                {
                    // Each non-jailed tile first slides toward the tapped tile. Every slide holds
                    // destroyStartFCounter, and type selection waits on it.
                    CounterByReferance destroyStartFCounter = new CounterByReferance();
                    destroyStartFCounter.counter++;
                    Task destroyStartFTask = TasksManager.CreateTask(false, null);
                    destroyStartFTask.AddAction(delegate
                    {
                        for (int i = 0; i < myTilesToHit.Count; i++)
                        {
                            if (myTilesToHit[i].IsJail())
                                continue;

                            myTilesToHit[i].OnMoveToCenter(tileClicked.GetPosition(), destroyStartFCounter);
                        }

                        destroyStartFCounter.counter--;
                    });

                    // An extra hold so the hit step also waits for type selection.
                    destroyStartECounter.counter++;
                    CounterByReferance destroyStartGCounter = new CounterByReferance();
                    destroyStartGCounter.counter++;
                    Task destroyStartGTask = TasksManager.CreateTask(false, destroyStartFCounter);
                    destroyStartGTask.AddAction(delegate
                    {
                        PlayObjectBaseLogic.PlayObjectType type = PlayObjectBaseLogic.PlayObjectType.NON;
                        PlayObjectBaseLogic.PlayObjectColor color = PlayObjectBaseLogic.PlayObjectColor.NON;

                        // Example: 10 non-jailed tiles give a colour destroy of the tapped colour,
                        // 8 give a bomb, and 5 or 6 give a missile whose direction comes from
                        // GetMissleEaseMechanisim. The tapped colour is read now, before the hit
                        // removes the object.
                        if (nonJailTiles >= 9)
                        {
                            type = PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY;
                            color = tileClicked.GetMainObject().SubType;
                        }
                        else if (nonJailTiles >= 7)
                        {
                            type = PlayObjectBaseLogic.PlayObjectType.BOMB;
                            color = PlayObjectBaseLogic.PlayObjectColor.NON;
                        }
                        else if (nonJailTiles >= 5)
                        {
                            type = GetMissleEaseMechanisim(tileClicked);
                            color = PlayObjectBaseLogic.PlayObjectColor.NON;
                        }
                        // Creation is stored, not run, so it happens after the hits and the new
                        // boost lands on the emptied tapped tile. The caller's counter is handed
                        // to OnShowCreationEffect.
                        CreateBoostFunc = delegate
                        {
                            PlayObjectBaseLogic newPlayObject = Board.instance.CommonCreateNewPlayObject(tileClicked, type, color, false, true);
                            newPlayObject.OnShowCreationEffect(counter);
                        };
                        destroyStartGCounter.counter--;
                        //wait for tiles to do fake hit + own fake hit to create boost
                        destroyStartECounter.counter--;
                    });
                }
                destroyStartECounter.counter--;

            });

            //wait for fake hits of all to end
            CounterByReferance destroyStartHCounter = new CounterByReferance();
            destroyStartHCounter.counter++;
            Task destroyStartHTask = TasksManager.CreateTask(false, destroyStartECounter);
            destroyStartHTask.AddAction(delegate
            {
                // Builds a hit tree from the final list and applies it. Every hit tile acts with
                // destroyStartHCounter, so boost creation waits until all hits have played.
                HitTreeData HitTreeDataRoot = new HitTreeData();
                HitTreeData.CreateWithList(HitTreeDataRoot, myTilesToHit, forceBoost);

                List<Tile> hittedTiles = new List<Tile>();
                SetHitTilesData(HitTreeDataRoot, counter, hittedTiles, clicked_on_boost, tileClicked);

                for (int i = 0; i < hittedTiles.Count; i++)
                {
                    hittedTiles[i].ActHitTilesData(destroyStartHCounter);
                }

                destroyStartHCounter.counter--;
            });

            //wait for fake hits of all moving back to complete
            CounterByReferance destroyStartICounter = new CounterByReferance();
            destroyStartICounter.counter++;
            Task destroyStartITask = TasksManager.CreateTask(false, destroyStartHCounter);
            destroyStartITask.AddAction(delegate
            {
                if (CreateBoostFunc != null)
                {
                    CreateBoostFunc();
                }
                destroyStartICounter.counter--;

                //tell the logic, this action finish
                counter.counter--;
            });
        }

        /// <summary>
        /// Walks the hit tree depth first. Each child's tile is added once, and its own children
        /// are visited only if SetDirectHitData accepts the hit. For boost taps, first-level delays
        /// become grid distance from the tapped tile times 0.05, so 3 columns and 4 rows away waits
        /// 0.25 seconds. Deeper levels keep GetDelay, since false is passed down.
        /// </summary>
        void SetHitTilesData(HitTreeData root, CounterByReferance counter, List<Tile> hittedTiles, bool overrideDelay, Tile tileClicked)
        {
            for (int i = 0; i < root.childrens.Count; i++)
            {
                HitData hitData = root.childrens[i].hitData;
                Tile tile = hitData.tile;

                float time = root.childrens[i].GetDelay();
                if (overrideDelay)
                {
                    time = Vector3.Distance(new Vector3(tile.GetX(), tile.GetY()), new Vector3(tileClicked.GetX(), tileClicked.GetY())) * 0.05f;
                }

                bool act = tile.SetDirectHitData(root.childrens[i], time);
                if (act)
                {
                    if (!hittedTiles.Contains(tile))
                    {
                        hittedTiles.Add(tile);
                    }
                    SetHitTilesData(root.childrens[i], counter, hittedTiles, false, null);
                }
            }
        }


        /// <summary>
        /// Destroy handlers run from priority 8 down to 0, and within a priority from last
        /// registered to first. A handler that sets fillConsumed stops every later handler and the
        /// analytics below. Handlers with a priority outside 0 to 8 are never called.
        /// </summary>
        public void OnPlayobjectDestroyed(PlayObjectBaseLogic playobject)
        {

            for (int p = 8; p >= 0; p--)
            {
                for (int i = OnPlayobjectDestroyedEvents.Count - 1; i >= 0; i--)
                {
                    if (OnPlayobjectDestroyedEvents[i].getPriotiy() == p)
                    {
                        OnPlayobjectDestroyedEvents[i].action(playobject);
                        if (playobject.fillConsumed)
                            return;
                    }
                }
            }


            //analytics
            int collectType = -1;//0 missle, 1 bomb, 2 disco

            // Analytics count only boost objects, and only on a level not yet beaten. Nothing is
            // counted while dontSendItemCollectEvent is set by the end game or colour-destroy
            // conversions.
            if (playobject.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL || playobject.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL)
            {
                collectType = 0;
            }
            else if (playobject.MainType == PlayObjectBaseLogic.PlayObjectType.BOMB)
            {
                collectType = 1;
            }
            else if (playobject.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
            {
                collectType = 2;
            }
            int curMaxLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
            //if this is first time level win
            bool firstTime = curMaxLevel < LevelNumber;

            if ((collectType != -1) && !dontSendItemCollectEvent && firstTime)
            {
                EventCollectItems.AddProgress(collectType);
            }

        }

        /// <summary>
        /// Gravity and refill, repeated until a pass moves nothing. Each pass takes the lowest free
        /// tile in every column and walks upward. Each destination pulls the object from the tile
        /// above, or from its TileAbove link, and a free creation spot spawns an object that moves
        /// down in later passes. Each object's path of tile coordinates is recorded for its fall
        /// animation.
        /// </summary>
        void StartMovment(CounterByReferance counter)
        {
            Dictionary<int, Tile> freestLookUp = new Dictionary<int, Tile>();
            List<Tile> lowestFreeTiles = new List<Tile>();
            List<Tile> movedTiles = new List<Tile>();
            List<PlayObjectBaseLogic> movedObjects = new List<PlayObjectBaseLogic>();
            Dictionary<int, int> playObjectsInLine = new Dictionary<int, int>();
            Dictionary<PlayObjectBaseLogic, List<Vector2Int>> movedObjectsTiles = new Dictionary<PlayObjectBaseLogic, List<Vector2Int>>();
            List<PlayObjectBaseLogic> newNormalCubesList = new List<PlayObjectBaseLogic>();

            bool foundToMove = false;

            do
            {
                foundToMove = false;
                freestLookUp.Clear();
                lowestFreeTiles.Clear();

                //find free tiles with no object on him , get the the nearest free tiles to board
                for (int i = 0; i < FreeTiles.Count; i++)
                {
                    if (movedTiles.Contains(FreeTiles[i]))
                        continue;

                    // The first FreeTiles entry seeds each column, and any lower tile that is free
                    // replaces it. Example: free tiles at y 4 and y 2 in column 3 leave y 2 as the
                    // start.
                    if (!freestLookUp.ContainsKey(FreeTiles[i].GetX()))
                    {
                        freestLookUp.Add(FreeTiles[i].GetX(), FreeTiles[i]);
                    }
                    if (freestLookUp[FreeTiles[i].GetX()].GetY() > FreeTiles[i].GetY() && FreeTiles[i].IsFree())
                    {
                        freestLookUp[FreeTiles[i].GetX()] = FreeTiles[i];
                    }
                }

                foreach (Tile item in freestLookUp.Values)
                {
                    lowestFreeTiles.Add(item);//lowest free tile of its column
                }

                for (int i = 0; i < lowestFreeTiles.Count; i++)
                {
                    //simuate fall down for the column
                    int currentX = lowestFreeTiles[i].GetX();
                    Tile currentTileToSpawn = null;
                    Tile previusTile = null;

                    for (int j = lowestFreeTiles[i].GetY(); j < Board.instance.BoardTiles[currentX].Count; j++)
                    {
                        //if below there is a object than current tile, this tile is found to move

                        PlayObjectBaseLogic currentNewObject = null;
                        // previusTile is the destination one row below j. currentTileToSpawn is
                        // the tile its new object comes from.
                        previusTile = Board.GetTile(currentX, j - 1, false);
                        if (previusTile == null)
                            continue;

                        currentTileToSpawn = previusTile.TileAbove == null ? previusTile : previusTile.TileAbove;

                        if (currentTileToSpawn == null)
                            continue;

                        // A free creation spot spawns an object through SpawnNewPlayObject and
                        // becomes this step's destination. The spawn is recorded for UI creation
                        // and colour easing.
                        if (currentTileToSpawn.IsCreationSpot && currentTileToSpawn.IsFree())
                        {

                            previusTile = currentTileToSpawn;
                            if (!previusTile.IsExist())
                                continue;

                            currentNewObject = SpawnNewPlayObject(currentTileToSpawn);
                            newNormalCubesList.Add(currentNewObject);

                            // The per-column spawn count starts at 1 and is raised on each spawn,
                            // so three spawns in one column give 4. OnMoveDownFinish receives it,
                            // and columns without spawns pass 0.
                            if (!playObjectsInLine.ContainsKey(previusTile.GetX()))
                            {
                                playObjectsInLine.Add(previusTile.GetX(), 1);
                            }
                            playObjectsInLine[previusTile.GetX()]++;

                            if (!movedObjectsTiles.ContainsKey(currentNewObject))
                            {
                                movedObjectsTiles.Add(currentNewObject, new List<Vector2Int>());
                            }
                            movedObjectsTiles[currentNewObject].Add(new Vector2Int(previusTile.GetX(), previusTile.GetY()));

                            if (!movedObjects.Contains(currentNewObject))
                                movedObjects.Add(currentNewObject);

                            foundToMove = true;
                        }

                        // Only existing, free destinations pull anything. A free source that is
                        // not a creation spot has nothing to give.
                        if (!previusTile.IsExist())
                            continue;

                        if (!previusTile.IsFree())
                            continue;

                        if (currentTileToSpawn.IsFree() && !currentTileToSpawn.IsCreationSpot)
                            continue;


                        if (currentNewObject == null)
                        {
                            currentNewObject = currentTileToSpawn.GetFallDownObject();

                            if (currentNewObject != null)
                            {

                                if (!movedObjectsTiles.ContainsKey(currentNewObject))
                                {
                                    movedObjectsTiles.Add(currentNewObject, new List<Vector2Int>());
                                }
                                movedObjectsTiles[currentNewObject].Add(new Vector2Int(currentTileToSpawn.GetX(), currentTileToSpawn.GetY()));
                            }
                        }

                        if (currentNewObject == null)
                            continue;

                        if (!movedObjects.Contains(currentNewObject))
                            movedObjects.Add(currentNewObject);

                        // Moves the logical object one step now. The visible fall happens later,
                        // in OnMoveDownFinish, using the recorded path.
                        currentNewObject.SetTile(previusTile);
                        if (!movedObjectsTiles.ContainsKey(currentNewObject))
                        {
                            movedObjectsTiles.Add(currentNewObject, new List<Vector2Int>());
                        }
                        movedObjectsTiles[currentNewObject].Add(new Vector2Int(previusTile.GetX(), previusTile.GetY()));

                        foundToMove = true;
                    }
                }
            }
            while (lowestFreeTiles.Count > 0 && foundToMove);



            List<PlayObjectBaseLogic> normalCubesHasBeenCreated = new List<PlayObjectBaseLogic>();

            // Only normal cubes among the spawns go through colour easing and get their UI made
            // here.
            for (int i = 0; i < newNormalCubesList.Count; i++)
            {
                if (newNormalCubesList[i].MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                {
                    normalCubesHasBeenCreated.Add(newNormalCubesList[i]);
                }
            }

            //check if cube in a line of 5 , cause a loop between objectives
            ManipulatefallingObjects(normalCubesHasBeenCreated);



            //set play objectsUI 
            if (!OnlyLogic)
            {
                // UI objects are made after easing, so each one shows the cube's final colour.
                for (int i = 0; i < normalCubesHasBeenCreated.Count; i++)
                {
                    PlayObjectBaseLogic item = normalCubesHasBeenCreated[i];
                    PlayObjectBaseUI newUi = item.CreatePlayObjectUI();
                    newUi.OnCreate(item);
                    newUi.Init();
                    newUi.Position(GraphicHelper.GetPositionInBoardLocal(item.CurrentTile.GetX(), item.CurrentTile.GetY()));
                }
            }

            for (int i = 0; i < movedObjects.Count; i++)
            {
                bool isNormalCubeCreated = newNormalCubesList.Contains(movedObjects[i]);
                List<Vector2Int> movedObjectsTilesList = movedObjectsTiles[movedObjects[i]];
                int playObjectsInLineCount = 0;
                if (playObjectsInLine.ContainsKey(movedObjects[i].CurrentTile.GetX()))
                {
                    playObjectsInLineCount = playObjectsInLine[movedObjects[i].CurrentTile.GetX()];
                }


                // Each moved object animates along its path. Passing the movement counter lets the
                // falls hold StartLogic's chain until they finish.
                movedObjects[i].OnMoveDownFinish(movedObjectsTilesList, playObjectsInLineCount, isNormalCubeCreated, counter);

            }


            if (!OnlyLogic)
                RefreshCubesSignes();


        }

        IEnumerator MoveObjectToTile(PlayObjectBaseUI playObject, int delayIndex, CounterByReferance counter)
        {
            // Holds the counter for the whole slide. The duration per tile starts at four times
            // MoveDownSpeed and shrinks by 8% each frame, so the slide speeds up. At the default
            // 0.08 over 2 tiles, the first frame uses 0.64 seconds as the full duration. Objects
            // already within 0.01 units skip the loop.
            counter.counter++;

            float startTime = Time.time;
            float normalize = 0;
            Vector3 fromPos = playObject.transform.localPosition;
            Vector3 toPos = GraphicHelper.GetPositionInBoardLocal(playObject.objectLogic.CurrentTile.GetX(), playObject.objectLogic.CurrentTile.GetY());
            float distance = Vector3.Distance(fromPos, toPos);

            float tilesDistance = Vector3.Distance(fromPos, toPos) / Board.instance.GetTileSize();
            float startSpeed = MoveDownSpeed * 4;
            while (normalize < 1 && distance > 0.01f)
            {

                normalize = (Time.time - startTime) / (startSpeed * tilesDistance);
                startSpeed *= 0.92f;
                normalize = normalize > 1 ? 1 : normalize;
                playObject.transform.localPosition = Vector3.Lerp(fromPos, toPos, normalize);

                yield return null;
            }

            counter.counter--;
        }


        //refresh cube signes
        public void RefreshCubesSignes()
        {
            // Runs a fresh flood fill for every tile from GetTilesAllColors(true) and sets its
            // sign from the non-jailed group size. Each cube then shows what a tap on it would
            // clear. This runs after every fall and every logic pass, and its cost grows with
            // board size times group size.
            List<Tile> cubeTiles = Board.instance.GetTilesAllColors(true);
            for (int i = 0; i < cubeTiles.Count; i++)
            {
                List<Tile> connectedTiles = GetConnectedTiles(cubeTiles[i]);

                int actualTiles = connectedTiles.Count;
                for (int j = 0; j < connectedTiles.Count; j++)
                {
                    if (connectedTiles[j].IsJail())
                    {
                        actualTiles--;
                    }
                }
                cubeTiles[i].ChangeCubeSign(actualTiles);
            }
        }

        //anylyze the loaded levle json, read top info, objectives and board data
        public void ReadLevelJson(string leveljson = "null")
        {
            // The default string "null" means reuse the static LevelJson that is already loaded,
            // while any other string replaces it. Board and objective data are then read from
            // whichever JSON is current.
            if (leveljson != "null")
            {
                LevelJson = SimpleJSON.JSONNode.Parse(leveljson).AsObject;
            }
            // Level-wide easing is on only when Mease parses to exactly 1.
            EnableEaseAtLevel = int.Parse(LevelJson["Mease"].Value) == 1;

            //hardness
            if (LevelJson["Hmode"].Value == "e")
            {
                // Hmode e, m or h sets HardnessLevel to 1, 0 or -1, and any other value leaves the
                // previous one. It must be set before handleRulesJson, which adds HardnessLevel *
                // 3 moves.
                HardnessLevel = 1;
            }
            if (LevelJson["Hmode"].Value == "m")
            {
                HardnessLevel = 0;
            }
            if (LevelJson["Hmode"].Value == "h")
            {
                HardnessLevel = -1;
            }


            // Rules
            handleRulesJson(LevelJson["rules"].AsObject);

            //Board data
            Board.instance.TileDatas = ConvertJsonToTileData(LevelJson["board"].AsObject);

            //Objecties
            objectives = GetObjectivesDataFromLevelJson(LevelJson["objs"].AsObject);
        }

        void handleRulesJson(SimpleJSON.JSONClass json)
        {
            // Example: 30 moves on hard gives 27. A score of 1000 is scaled by 27/50 to a target
            // of 540. With RepeatCount 1, MaxMoves is 24, and in hill or tree events it is 70% of
            // that, 16. The target uses the move count before the repeat and event cuts.
            float defaultMove = 50;

            float move = int.Parse(json["moves"].Value) + HardnessLevel * 3;
            int score = int.Parse(json["score"].Value);

            float moveFactor = move / defaultMove;
            int levelPointsFactoredInt = (int)(score * moveFactor);

            MaxColor = int.Parse(json["colors"].Value);

            //if repeat
            MaxMoves = (int)move - 3 * RepeatCount;

            if (Common.GAME_MODE == Common.EGAME_MODE.HILL_EVENT || Common.GAME_MODE == Common.EGAME_MODE.TREE_EVENT)
            {
                MaxMoves = (int)(MaxMoves * 0.7f);
            }

            // Resets MovesUsed as well, so reading the rules restarts the move count.
            MovesUsed = 0;
            TargetScore = levelPointsFactoredInt;
        }

        //convert level json objectives to obkects
        public static List<ObjectiveData> GetObjectivesDataFromLevelJson(SimpleJSON.JSONClass json)
        {
            // Objectives are read by position, and every entry needs integer type and count
            // values.
            List<ObjectiveData> returnedObjectives = new List<ObjectiveData>();
            for (int i = 0; i < json.Count; i++)
            {
                ObjectiveData objective = new ObjectiveData();
                objective.type = int.Parse(json[i]["type"]);
                objective.count = int.Parse(json[i]["count"]);
                returnedObjectives.Add(objective);
            }
            return returnedObjectives;
        }

        public static PlayObjectBaseLogic.PlayObjectType ConvertMainType(PlayObject.PlayObjectType oldType)
        {
            // A plain cast, which depends on both enums sharing numeric values.
            return (PlayObjectBaseLogic.PlayObjectType)oldType;
        }
        public static PlayObjectBaseLogic.PlayObjectType ConvertMainType(int oldType)
        {
            return (PlayObjectBaseLogic.PlayObjectType)oldType;
        }
        public static PlayObjectBaseLogic.PlayObjectColor ConvertSubType(PlayObject.PlayObjectColor oldType)
        {
            // Casts across and clamps anything above 5 down to 5: 7 becomes 5, and 3 stays 3.
            return (PlayObjectBaseLogic.PlayObjectColor)((int)oldType > 5 ? 5 : (int)oldType);
        }

        //convert json to object BOARD - BOARD STRUCT
        public static List<TileData> ConvertJsonToTileData(SimpleJSON.JSONClass json)
        {
            List<TileData> returnedDataList = new List<TileData>();

            for (int i = 0; i < json.Count; i++)
            {
                TileData newTileData = new TileData();

                newTileData.X = int.Parse(json[i]["X"]);
                newTileData.Y = int.Parse(json[i]["Y"]);
                int mainReadenType = int.Parse(json[i]["M"]);
                int frontReadenType = int.Parse(json[i]["S"]);

                // A cell exists when either its M or its S value is positive. Zero for both marks
                // a non-existing cell.
                newTileData.Exist = mainReadenType > 0 || frontReadenType > 0;
                newTileData.MainPlayObject = mainReadenType;
                newTileData.FrontPlayObject = frontReadenType;
                returnedDataList.Add(newTileData);
            }

            return returnedDataList;
        }

        //create idle hint every few seconds for first cube found to be clickable
        IEnumerator ShowHint(List<Tile> hintTiles)
        {
            //no hints
            if (PlayerPrefs.GetInt("hntdis") == 1)
                yield break;

            // Each call takes a new index, and it stops when a newer call starts, clicking is
            // disabled, or the first hint tile empties. It waits 7 seconds, then every 3 seconds
            // pulses the group twice. Each pulse takes 0.3 seconds, up to 1.1 times scale and
            // back.
            int myIndex = ++hintCountIndex;
            yield return new WaitForSeconds(7f);
            while (hintCountIndex == myIndex && CanClick && hintTiles[0].GetMainObject() != null)
            {
                yield return new WaitForSeconds(3f);
                if (hintCountIndex != myIndex || !CanClick || hintTiles[0].GetMainObject() == null)
                {
                    yield break;
                }
                for (int i = 0; i < hintTiles.Count; i++)
                {
                    if (hintTiles[i].GetMainObject() != null)
                        hintTiles[i].GetMainObject().GetUI().OnShowAsHint(true);
                }
                float startTime = Time.time;
                float normalize = 0;
                // All tiles scale from the first tile's starting scale, and every tile still
                // holding an object is reset to that scale when the pulses end.
                Vector3 startScale = hintTiles[0].GetMainObject().GetUI().transform.localScale;
                while (normalize < 1 && hintCountIndex == myIndex && CanClick)
                {
                    normalize = (Time.time - startTime) / 0.3f;
                    normalize = normalize > 1 ? 1 : normalize;
                    if (normalize < 0.5f)
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            Transform objectToLerp = hintTiles[i].GetMainObject().GetUI().transform;
                            objectToLerp.localScale = Vector3.Lerp(startScale, startScale * 1.1f, normalize * 2);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            Transform objectToLerp = hintTiles[i].GetMainObject().GetUI().transform;
                            objectToLerp.localScale = Vector3.Lerp(startScale * 1.1f, startScale, (normalize - 0.5f) * 2);
                        }
                    }

                    yield return null;
                }
                startTime = Time.time;
                normalize = 0;
                while (normalize < 1 && hintCountIndex == myIndex && CanClick)
                {
                    normalize = (Time.time - startTime) / 0.3f;
                    normalize = normalize > 1 ? 1 : normalize;
                    if (normalize < 0.5f)
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            Transform objectToLerp = hintTiles[i].GetMainObject().GetUI().transform;
                            objectToLerp.localScale = Vector3.Lerp(startScale, startScale * 1.1f, normalize * 2);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            Transform objectToLerp = hintTiles[i].GetMainObject().GetUI().transform;
                            objectToLerp.localScale = Vector3.Lerp(startScale * 1.1f, startScale, (normalize - 0.5f) * 2);
                        }
                    }

                    yield return null;
                }

                for (int i = 0; i < hintTiles.Count; i++)
                {
                    if (hintTiles[i].GetMainObject() != null)
                    {
                        hintTiles[i].GetMainObject().GetUI().transform.localScale = startScale;
                        hintTiles[i].GetMainObject().GetUI().OnShowAsHint(false);
                    }
                }
            }
            yield return null;
        }

        //shuffle the board until a playable move exists, lose if impossible
        void Shuffle()
        {


            // Only tiles that pass CanUseForShuffle are swapped. With MaxColor or fewer such
            // tiles, the level is lost at once.
            List<Tile> allUsabelTiles = new List<Tile>();

            for (int x = 0; x < Board.MaxBoardCells; x++)
            {
                for (int y = 0; y < Board.MaxBoardCells; y++)
                {
                    Tile tile = Board.instance.BoardTiles[x][y];
                    if (tile.CanUseForShuffle())
                    {
                        allUsabelTiles.Add(tile);
                    }
                }
            }
            if (allUsabelTiles.Count > MaxColor)
            {
                // Up to 50 rounds. Each round swaps every usable tile's object with that of a
                // random usable tile, and stops as soon as GetHint finds a playable group.
                int shuffleTry = 50;
                do
                {
                    shuffleTry--;
                    if (shuffleTry < 0)
                        break;

                    for (int i = allUsabelTiles.Count - 1; i >= 0; i--)
                    {
                        Tile swaptoTile = allUsabelTiles[RandomManager.GetRandom(0, allUsabelTiles.Count)];
                        Tile tile1 = allUsabelTiles[i];


                        PlayObjectBaseLogic playObject1 = swaptoTile.GetMainObject();
                        PlayObjectBaseLogic playObject2 = tile1.GetMainObject();
                        playObject1.SetTile(tile1);
                        playObject2.SetTile(swaptoTile);
                    }
                } while (GetHint() == null);
                if (GetHint() != null)
                {
                    CounterByReferance counter = new CounterByReferance();
                    // After a move, a player sees objects slide to their new tiles, while at level
                    // start they snap into place. A bot past its first move gets neither, and the
                    // counter stays at zero.
                    if (!BotActive && MovesUsed != 0)
                    {
                        //animation only 
                        counter.counter++;
                        TasksManager.CreateTask(true, null).AddAction(delegate
                        {

                            //animation only 
                            for (int j = allUsabelTiles.Count - 1; j >= 0; j--)
                            {

                                PlayObjectBaseUI playObject1 = allUsabelTiles[j].GetMainObject().GetUI();
                                playObject1.MoveDownIndexCounter++;
                                StartCoroutine(MoveObjectToTile(playObject1, 0, counter));
                            }

                            counter.counter--;
                            RefreshCubesSignes();
                        });
                    }
                    else if (!OnlyLogic && MovesUsed == 0)
                    {
                        counter.counter++;
                        TasksManager.CreateTask(true, null).AddAction(delegate
                        {
                            for (int j = allUsabelTiles.Count - 1; j >= 0; j--)
                            {

                                PlayObjectBaseUI playObject1 = allUsabelTiles[j].GetMainObject().GetUI();
                                playObject1.MoveDownIndexCounter++;
                                playObject1.transform.localPosition = GraphicHelper.GetPositionInBoardLocal(playObject1.objectLogic.CurrentTile.GetX(), playObject1.objectLogic.CurrentTile.GetY());
                            }

                            counter.counter--;
                        });
                    }
                    // OnMoveFinish runs again once the animation counter is released, and
                    // re-checks the shuffled board.
                    TasksManager.CreateTask(true, counter).AddAction(delegate
                    {
                        OnMoveFinish();
                    });
                }
                else
                {
                    OnGameLose();
                }
            }
            else
            {
                OnGameLose();
            }
        }


        /// <summary>
        /// get hint move of playable cubes groups
        /// </summary>
        /// <returns></returns>
        List<Tile> GetHint()
        {

            // Picks one of all playable groups with System.Random, independent of RandomManager.
            // Null means the board has no move.
            var hints = GetAllHints();

            List<Tile> selectedHint = null;

            if (hints.Count > 0)
                selectedHint = hints[new System.Random().Next(0, hints.Count)];

            return selectedHint;
        }
        public List<List<Tile>> GetAllHints()
        {
            // Every touchable boost becomes a one-tile hint. Then each existing tile's group
            // counts if it has two or more non-jailed tiles. A group is skipped when its first
            // tile already belongs to an earlier group, so each group appears once.
            List<Tile> hitCollection = new List<Tile>();

            List<List<Tile>> hints = new List<List<Tile>>();

            var boosts = Board.instance.GetTilesAllBoosts();

            //object booster hint
            for (int i = 0; i < boosts.Count; i++)
            {
                if (boosts[i].GetTouchableObject(true) != null)
                {
                    hints.Add(new List<Tile>() { boosts[i] });
                }
            }

            //group of cubes hint
            for (int x = 0; x < Board.MaxBoardCells; x++)
            {
                for (int y = 0; y < Board.MaxBoardCells; y++)
                {
                    Tile tile = Board.instance.BoardTiles[x][y];

                    if (!tile.IsExist())
                        continue;

                    List<Tile> connectedGroup = GetConnectedTiles(tile);

                    int connectedGroupCount = 0;
                    for (int i = 0; i < connectedGroup.Count; i++)
                    {
                        if (!connectedGroup[i].IsJail())
                            connectedGroupCount++;
                    }

                    if (connectedGroup == null || connectedGroup.Count == 0 || connectedGroup[0].GetTouchableObject(true) == null ||
                        connectedGroupCount < 2 ||
                    (!connectedGroup[0].GetTouchableObject(true).GetIsBoost() && connectedGroup.Count == 1))
                    {
                        continue;
                    }
                    if (hitCollection.Contains(connectedGroup[0]))
                    {
                        continue;
                    }

                    for (int i = 0; i < connectedGroup.Count; i++)
                    {
                        hitCollection.Add(connectedGroup[i]);
                    }
                    hints.Add(connectedGroup);
                }
            }

            return hints;
        }

        //caulate moves left

        int GetMovesLeft()
        {
            return MaxMoves - MovesUsed;
        }

        //set up text of movesleft
        public void UpdateMovesUI()
        {
            if (OnlyLogic)
                return;

            // The text is set through TasksManager. The counter turns red at 5 or fewer moves
            // left.
            TasksManager.CreateTask(true, null).AddAction(delegate
            {
                MovesText.text = GetMovesLeft().ToString();
                MovesText.color = GetMovesLeft() <= 5 ? Color.red : Color.white;
            });
        }

        //when score made, add the amount to total score
        public void OnScoreMade(Vector3 worldPosition, int scoreAmount, bool ignoreEffect)
        {
            // During the end-game bonus, every score amount counts double.
            if (BeforeBoostsCall)
            {
                scoreAmount *= 2;
            }
            //add a floating text effect
            if (!ignoreEffect && !OnlyLogic)
                CreateAddScoreText(worldPosition, scoreAmount);
            int oldScore = ScoreMade;
            ScoreMade += scoreAmount;
            if (!OnlyLogic)
            {
                //update top bar progressbar
                TopBar.SetScoreBarFill((float)ScoreMade / (TargetScore * 1.5f));

                //activate stars that player crosses its score
                int[] starsScore = GetStarsScore();
                for (int i = 0; i < StarsUI.Length; i++)
                {
                    // A star animates when this addition crosses its threshold: going from 250 to
                    // 320 past a threshold of 300 animates the first star. Landing exactly on the
                    // threshold does not animate it, though GetStarsCount already counts it.
                    // StarsUI positions index the three thresholds.
                    if (starsScore[i] >= oldScore && ScoreMade > (starsScore[i]))
                    {
                        StartCoroutine(AnimateStars(StarsUI[i]));
                    }
                }
            }


        }

        public int GetStarsCount()
        {
            // Counts the thresholds reached or passed, giving 0 to 3 stars.
            int stars = 0;
            int[] starsScore = GetStarsScore();
            for (int i = 0; i < starsScore.Length; i++)
            {
                if (starsScore[i] <= ScoreMade)
                {
                    stars++;
                }
            }
            return stars;
        }
        //animate a star for some time
        IEnumerator AnimateStars(Transform tran)
        {
            // Doubles the star's scale over 0.4 seconds and returns over the next 0.4. Lerp clamps
            // its factor, so the star ends at its start scale.
            Vector3 startScale = tran.localScale;
            Vector3 targetScale = startScale * 2;
            float startTime = Time.time;
            float normalizeTime = 0;
            float duration = 0.8f;
            while (normalizeTime < 1)
            {
                normalizeTime = (Time.time - startTime) / duration;
                if (normalizeTime < 0.5f)
                {
                    tran.localScale = Vector3.Lerp(startScale, targetScale, normalizeTime * 2);
                }
                else
                {
                    tran.localScale = Vector3.Lerp(targetScale, startScale, (normalizeTime - 0.5f) * 2);
                }
                yield return null;
            }
        }

        public int[] GetStarsScore()
        {
            // Thresholds sit at 30%, 70% and 120% of TargetScore, so a target of 1000 gives 300,
            // 700 and 1200.
            return new int[3] { (int)((float)TargetScore * 0.3f), (int)((float)TargetScore * 0.7f), (int)((float)TargetScore * 1.2f) };
        }

        int mLastColorIndex;
        //create floating text
        public void CreateAddScoreText(Vector3 position, int amount)
        {
            float size = 0.1f;
            // Takes a score text from ReferanceHandler and places it one unit along +z. It gets a
            // small scale and a high sort order, then the grow-and-fade coroutine starts.
            GameObject textObj = ReferanceHandler.Get(ReferanceHandler.instance.ScoreText);
            textObj.SetActive(true);
            position += Vector3.forward;
            textObj.transform.position = position;

            textObj.transform.localScale = Vector3.one * size;
            TextMesh text = textObj.GetComponent<TextMesh>();
            text.GetComponent<Renderer>().sortingOrder = 100;
            // Colours cycle through TextColor. The index is raised before use, so with three
            // colours the calls use 1, 2, 0, 1 and so on.
            mLastColorIndex++;
            mLastColorIndex = mLastColorIndex == ReferanceHandler.instance.TextColor.Length ? 0 : mLastColorIndex;
            text.color = ReferanceHandler.instance.TextColor[mLastColorIndex];

            text.text = "+" + amount;

            StartCoroutine(CreateAddScoreTextC(text));
        }

        IEnumerator CreateAddScoreTextC(TextMesh text)
        {
            // Over 0.8 seconds the text doubles in size. In the second half its alpha fades to
            // zero, and then it is deactivated.
            Vector3 startScale = text.transform.localScale;
            Vector3 targetScale = startScale * 2;
            float startTime = Time.time;
            float normalizeTime = 0;
            float duration = 0.8f;
            Color startColor = text.color;
            Color endColor = startColor;
            endColor.a = 0;
            while (normalizeTime < 1)
            {
                normalizeTime = (Time.time - startTime) / duration;
                text.transform.localScale = Vector3.Lerp(startScale, targetScale, normalizeTime);
                if (normalizeTime > 0.5f)
                {
                    text.color = Color.Lerp(startColor, endColor, (normalizeTime - 0.5f) * 2);
                }
                yield return null;
            }
            text.gameObject.SetActive(false);
        }



        //control if ease the game, since it can be done only some moves in the levels, this function block it if needed
        bool CanEase(ref int lastEaseMove)
        {
            // Never eases for a bot. Prefs are read once per handler and cached, with -2 marking a
            // value not yet read.
            if (instance.BotActive)
            {
                return false;
            }
            //control if we should ease the game
            if (cachedMaxLevel == -2)
            {
                cachedMaxLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
            }
            // easyFlag means this is the next unbeaten level. easyFlag2 means the player lost this
            // level four or more times in a row.
            bool easyFlag = LevelNumber == cachedMaxLevel + 1;
            //control 2 level after fail
            if (cachedlastLoseLevel == -2)
            {
                cachedlastLoseLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
            }
            if (cachedlastLoseCount == -2)
            {
                cachedlastLoseCount = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
            }
            bool easyFlag2 = LevelNumber == cachedlastLoseLevel && cachedlastLoseCount >= 4;

            //not at every move
            if (MovesUsed - lastEaseMove < UnityEngine.Random.Range(2, 5))
            { return false; }

            // The spacing gate needs 2 to 4 moves since the last pass, because Random.Range
            // excludes 5. After a pass at move 1, move 3 gets through only on a draw of 2. Passing
            // the gate records the move even when the result below is false.
            lastEaseMove = MovesUsed;

            // Easing applies when both flags hold, when the level enables it, or on levels 5 to 26
            // once three moves are used.
            return (easyFlag && easyFlag2) || EnableEaseAtLevel || (LevelNumber <= 26 && LevelNumber >= 5 && MovesUsed >= 3);
        }

        //function to ease on board state
        PlayObjectBaseLogic.PlayObjectType GetMissleEaseMechanisim(Tile tileClicked)
        {
            PlayObjectBaseLogic.FakeHitCount++;
            //ease
            PlayObjectBaseLogic.PlayObjectType creationType = PlayObjectBaseLogic.PlayObjectType.NON;
            // Without easing, the direction is horizontal or vertical from a RandomManager draw.
            if (!CanEase(ref lastEaseMoveMissleCreation))
            {
                return RandomManager.GetRandom(0, 2) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }


            // Counts objective progress along the tapped tile's row and along its column, and
            // checks the column for a TOY object.
            List<Tile> howCouldRemoveRow = Board.instance.GetRowY(tileClicked.GetY());
            int howCouldRemoveXObjectiveCounter = 0;
            List<Tile> howCouldRemoveCol = Board.instance.GetRowX(tileClicked.GetX());
            int howCouldRemoveYObjectiveCounter = 0;

            bool howCouldRemoveYHasToy = false;


            for (int i = 0; i < howCouldRemoveRow.Count; i++)
            {
                Tile item = howCouldRemoveRow[i];
                //x element
                howCouldRemoveXObjectiveCounter += item.GetIsProgressObjectiveCompletion();
            }
            for (int i = 0; i < howCouldRemoveCol.Count; i++)
            {
                Tile item = howCouldRemoveCol[i];
                //y element
                howCouldRemoveYObjectiveCounter += item.GetIsProgressObjectiveCompletion();
                if (howCouldRemoveYHasToy == false)
                {
                    for (int j = 0; j < item.ObjectsInTile.Count; j++)
                    {
                        if (item.ObjectsInTile[j].MainType == PlayObjectBaseLogic.PlayObjectType.TOY)
                        {
                            howCouldRemoveYHasToy = true;
                            break;
                        }
                    }
                }
            }

            // The rules run in order, and the first to set a type wins. Together they cover every
            // count combination, so with easing on a missile is always returned.
            if (howCouldRemoveYHasToy && creationType == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                // A toy in the column gives vertical, unless GetRandom(0, 4) returns 1.
                creationType = RandomManager.GetRandom(0, 4) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;

            }

            if (howCouldRemoveXObjectiveCounter == howCouldRemoveYObjectiveCounter && creationType == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                creationType = RandomManager.GetRandom(0, 2) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }
            // Objectives only in the row give horizontal, unless the draw is 1. Example: 3 in the
            // row, 0 in the column and no toy reach this branch.
            if (howCouldRemoveXObjectiveCounter > howCouldRemoveYObjectiveCounter && howCouldRemoveYObjectiveCounter == 0 && creationType == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                creationType = RandomManager.GetRandom(0, 4) != 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            if (howCouldRemoveYObjectiveCounter > howCouldRemoveXObjectiveCounter && howCouldRemoveXObjectiveCounter == 0 && creationType == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                creationType = RandomManager.GetRandom(0, 4) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            // Both lines hold objectives but the row holds more: horizontal unless GetRandom(0, 3)
            // returns 1. The next branch mirrors this for the column.
            if (howCouldRemoveXObjectiveCounter > howCouldRemoveYObjectiveCounter && creationType == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                creationType = RandomManager.GetRandom(0, 3) != 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }
            if (howCouldRemoveYObjectiveCounter > howCouldRemoveXObjectiveCounter && creationType == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                creationType = RandomManager.GetRandom(0, 3) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            return creationType;
        }

        //break 5 count objects connection for degardel
        void ManipulatefallingObjects(List<PlayObjectBaseLogic> newNormalCubesList)
        {
            // Board.ManipulateFallingTiles gets the first chance. The colour search below runs
            // only if it changed nothing, at most four cubes spawned, and CanEase allows it.
            bool changed = Board.instance.ManipulateFallingTiles(newNormalCubesList);
            if (changed || newNormalCubesList.Count > 4 || !CanEase(ref lastEaseMoveManipulateObjects))
            {
                return;
            }

            Dictionary<PlayObjectBaseLogic, PlayObjectBaseLogic.PlayObjectColor> currentObjectsOnlist = new Dictionary<PlayObjectBaseLogic, PlayObjectBaseLogic.PlayObjectColor>();
            List<PlayObjectBaseLogic.PlayObjectColor> countFound = new List<PlayObjectBaseLogic.PlayObjectColor>();
            List<PlayObjectBaseLogic.PlayObjectColor> countFoundWithToy = new List<PlayObjectBaseLogic.PlayObjectColor>();

            List<PlayObjectBaseLogic.PlayObjectColor> objectivesColors = new List<PlayObjectBaseLogic.PlayObjectColor>();

            for (int j = 0; j < LevelObjectives.instance.AnalizedObjectives.Count; j++)
            {
                ObjectiveCalculater currentObjective = LevelObjectives.instance.AnalizedObjectives[j];
                if (!currentObjective.IsCompleted() && currentObjective.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                {
                    objectivesColors.Add(currentObjective.SubType);
                }
            }

            // The original colours are saved so they can be restored when no colour helps.
            for (int i = 0; i < newNormalCubesList.Count; i++)
            {
                currentObjectsOnlist.Add(newNormalCubesList[i], newNormalCubesList[i].SubType);
            }

            // Tries each colour from 1 to MaxColor on all new cubes at once and floods from each
            // cube. A colour is recorded once per cube whose group reaches 5 non-jailed tiles, so
            // colours that help more cubes are likelier to be drawn.
            for (int i = 1; i <= MaxColor; i++)
            {
                PlayObjectBaseLogic.PlayObjectColor colorTry = (PlayObjectBaseLogic.PlayObjectColor)i;
                for (int j = 0; j < newNormalCubesList.Count; j++)
                {
                    newNormalCubesList[j].SubType = colorTry;
                }

                for (int j = 0; j < newNormalCubesList.Count; j++)
                {
                    List<Tile> tiles = GetConnectedTiles(newNormalCubesList[j].CurrentTile);
                    List<Tile> nonJails = new List<Tile>();
                    for (int x = 0; x < tiles.Count; x++)
                    {
                        if (!tiles[x].IsJail())
                        {
                            nonJails.Add(tiles[x]);
                        }
                    }
                    if (nonJails.Count >= 5)
                    {
                        //toy here!!! own break!!
                        bool foundToy = false;

                        // Groups of 5 or 6 also record the colour as toy-related when any row
                        // crossed by the group holds a TOY object.
                        bool isFiveOrSix = nonJails.Count == 5 || nonJails.Count == 6;
                        if (isFiveOrSix)
                        {
                            for (int x = 0; x < nonJails.Count && !foundToy; x++)
                            {
                                List<Tile> row = Board.instance.GetRowY(nonJails[x].GetY());
                                for (int r = 0; r < row.Count && !foundToy; r++)
                                {
                                    for (int toy = 0; toy < row[r].ObjectsInTile.Count && !foundToy; toy++)
                                    {
                                        if (row[r].ObjectsInTile[toy].MainType == PlayObjectBaseLogic.PlayObjectType.TOY)
                                        {
                                            countFoundWithToy.Add(colorTry);
                                            foundToy = true;
                                        }
                                    }
                                }
                            }
                        }

                        countFound.Add(colorTry);
                    }
                }
            }

            // Toy-related colours take precedence over plain ones. In two draws out of three,
            // Random.Range(0, 3) gives 0 or 2, which narrows the choice to colours of uncompleted
            // normal-cube objectives when any match.
            if (countFoundWithToy.Count > 0)
            {
                int chose = UnityEngine.Random.Range(0, countFoundWithToy.Count);

                bool likelyForObjective = UnityEngine.Random.Range(0, 3) != 1;
                if (likelyForObjective)
                {
                    List<int> objectiveChoices = new List<int>();
                    for (int i = 0; i < countFoundWithToy.Count; i++)
                    {
                        for (int j = 0; j < objectivesColors.Count; j++)
                        {
                            if (countFoundWithToy[i] == objectivesColors[j])
                            {
                                objectiveChoices.Add(i);
                            }
                        }
                    }
                    if (objectiveChoices.Count > 0)
                    {
                        chose = objectiveChoices[UnityEngine.Random.Range(0, objectiveChoices.Count)];
                    }
                }

                for (int j = 0; j < newNormalCubesList.Count; j++)
                {
                    newNormalCubesList[j].SubType = countFoundWithToy[chose];
                }
            }
            else if (countFound.Count > 0)
            {
                int chose = UnityEngine.Random.Range(0, countFound.Count);
                bool likelyForObjective = UnityEngine.Random.Range(0, 3) != 1;
                if (likelyForObjective)
                {
                    List<int> objectiveChoices = new List<int>();
                    for (int i = 0; i < countFound.Count; i++)
                    {
                        for (int j = 0; j < objectivesColors.Count; j++)
                        {
                            if (countFound[i] == objectivesColors[j])
                            {
                                objectiveChoices.Add(i);
                            }
                        }
                    }
                    if (objectiveChoices.Count > 0)
                    {
                        chose = objectiveChoices[RandomManager.GetRandom(0, objectiveChoices.Count)];
                    }
                }

                for (int j = 0; j < newNormalCubesList.Count; j++)
                {
                    newNormalCubesList[j].SubType = countFound[chose];
                }
            }
            else
            {
                // No colour forms a five-tile group, so every new cube gets its own colour back.
                foreach (var item in currentObjectsOnlist.Keys)
                {
                    item.SubType = currentObjectsOnlist[item];
                }
            }
        }


        #region Tutorial

        // one shot ragardless the user: forward moves
        void OnMoveFinishTutorial()
        {
            // Runs only for a real player, and only when Common.CanShowTutorial() allows. Before
            // the first move on levels 1 to 4 the finger sits at the origin, and levels 2 to 4
            // also open their missile, bomb or colour-destroy panel. After the first move, the
            // finger moves onto a boost of that level's kind.
            if (BotActive)
                return;

            if (!Common.CanShowTutorial())
                return;

            if (LevelNumber == 1 && MovesUsed == 0)
            {
                tutorialFinger.SetActive(true);
                tutorialFinger.transform.position = Vector3.zero;
            }



            if (LevelNumber == 2 && MovesUsed == 0)
            {
                TutorialInGamePanel.instance.transform.Find("MISSLE_T").gameObject.SetActive(true);
                TutorialInGamePanel.instance.Show();
            }
            if (LevelNumber == 3 && MovesUsed == 0)
            {
                TutorialInGamePanel.instance.transform.Find("BOMB_T").gameObject.SetActive(true);
                TutorialInGamePanel.instance.Show();
            }
            if (LevelNumber == 4 && MovesUsed == 0)
            {
                TutorialInGamePanel.instance.transform.Find("DISCO_T").gameObject.SetActive(true);
                TutorialInGamePanel.instance.Show();
            }

            if (LevelNumber == 2 || LevelNumber == 3 || LevelNumber == 4)
            {
                if (MovesUsed == 0)
                {
                    tutorialFinger.SetActive(true);
                    tutorialFinger.transform.position = Vector3.zero;
                }
            }



            if (LevelNumber == 2 && MovesUsed == 1)
            {
                tutorialFinger.SetActive(true);
                Vector3 fingerPosition = Vector3.zero;
                List<Tile> allBoosts = Board.instance.GetTilesAllBoosts();
                // If several matching boosts exist, the last one in the list is used. With none,
                // the finger stays at the origin.
                foreach (var item in allBoosts)
                {
                    if (item.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL ||
                         item.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL)
                    {
                        fingerPosition = item.GetPosition();
                    }
                }
                tutorialFinger.transform.position = fingerPosition;
            }
            if (LevelNumber == 3 && MovesUsed == 1)
            {
                tutorialFinger.SetActive(true);
                Vector3 fingerPosition = Vector3.zero;
                List<Tile> allBoosts = Board.instance.GetTilesAllBoosts();
                foreach (var item in allBoosts)
                {
                    if (item.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.BOMB)
                    {
                        fingerPosition = item.GetPosition();
                    }
                }
                tutorialFinger.transform.position = fingerPosition;

            }
            if (LevelNumber == 4 && MovesUsed == 1)
            {
                tutorialFinger.SetActive(true);
                Vector3 fingerPosition = Vector3.zero;
                List<Tile> allBoosts = Board.instance.GetTilesAllBoosts();
                foreach (var item in allBoosts)
                {
                    if (item.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                    {
                        fingerPosition = item.GetPosition();
                    }
                }
                tutorialFinger.transform.position = fingerPosition;

            }


        }

        /// <summary>
        /// The finger pointer that OnMoveFinishTutorial shows and OnMoveStartTutorial hides.
        /// </summary>
        [SerializeField]
        GameObject tutorialFinger;
        //control forward moves
        void OnMoveStartTutorial()
        {
            // Any player move hides the finger, and OnMoveFinishTutorial shows it again where
            // needed.
            if (BotActive)
                return;

            tutorialFinger.SetActive(false);
        }

        //disable effects of boosts near to this move
        IEnumerator DisableNearBoostEffects()
        {

            // Stops and unregisters every near-boost glow at once. After one second, each glow
            // object is deactivated unless NearBoostEffects has registered it again in the
            // meantime.
            List<PlayObjectBaseLogic> removeList = new List<PlayObjectBaseLogic>();
            List<GameObject> removeListObjects = new List<GameObject>();

            foreach (var item in nearBoostsEffect.Keys)
            {
                nearBoostsEffect[item].GetComponent<ParticleSystem>().Stop();
                removeList.Add(item);
            }
            for (int i = 0; i < removeList.Count; i++)
            {
                removeListObjects.Add(nearBoostsEffect[removeList[i]]);
                nearBoostsEffect.Remove(removeList[i]);
            }

            yield return new WaitForSeconds(1);

            for (int i = 0; i < removeListObjects.Count; i++)
            {
                if (!nearBoostsEffect.ContainsValue(removeListObjects[i]))
                {
                    removeListObjects[i].SetActive(false);
                }
            }
        }

        //effects on near boosts
        Dictionary<PlayObjectBaseLogic, GameObject> nearBoostsEffect = new Dictionary<PlayObjectBaseLogic, GameObject>();

        /// <summary>
        /// For each non-jailed boost with a non-jailed boost neighbour, makes sure both have a glow
        /// and moves each glow onto its tile. Glows are keyed by object, so a boost that moved
        /// keeps its glow at the new position.
        /// </summary>
        void NearBoostEffects()
        {
            for (int x = 0; x < Board.instance.BoardTiles.Count; x++)
            {
                for (int y = 0; y < Board.instance.BoardTiles[x].Count; y++)
                {
                    Tile tile = Board.instance.BoardTiles[x][y];

                    if (tile.IsJail())
                        continue;

                    PlayObjectBaseLogic mainObject = tile.GetMainObject();

                    if (mainObject != null && mainObject.GetIsBoost())
                    {
                        for (int z = 0; z < tile.Neighbors.Count; z++)
                        {
                            if (tile.Neighbors[z].IsJail())
                                continue;

                            PlayObjectBaseLogic anotherBoost = tile.Neighbors[z].GetMainObject();
                            if (anotherBoost != null && anotherBoost.GetIsBoost())
                            {
                                if (!nearBoostsEffect.ContainsKey(mainObject))
                                {
                                    nearBoostsEffect.Add(mainObject, ReferanceHandler.Get(ReferanceHandler.instance.BoostsNearEffect));
                                    nearBoostsEffect[mainObject].SetActive(true);
                                }
                                nearBoostsEffect[mainObject].transform.position = mainObject.CurrentTile.transform.position;
                                if (!nearBoostsEffect.ContainsKey(anotherBoost))
                                {
                                    nearBoostsEffect.Add(anotherBoost, ReferanceHandler.Get(ReferanceHandler.instance.BoostsNearEffect));
                                    nearBoostsEffect[anotherBoost].SetActive(true);
                                }
                                nearBoostsEffect[anotherBoost].transform.position = anotherBoost.CurrentTile.transform.position;
                            }
                        }
                    }
                }
            }
        }

        void GameEndBoosts()
        {
            // The end-game sequence advances one step per call. While boosts remain, a random one
            // fires through StartLogic at no move cost, and that chain returns to OnMoveFinish,
            // which calls back here. With no boosts but moves left, that many random cubes become
            // missiles. With neither left, the win is finalised.
            List<Tile> allExistingBoosts = Board.instance.GetTilesAllBoosts();
            if (allExistingBoosts.Count > 0)
            {
                List<Tile> tilesselected = new List<Tile>();
                tilesselected.Add(allExistingBoosts[RandomManager.GetRandom(0, allExistingBoosts.Count)]);
                StartLogic(tilesselected, true);
            }
            else if (MovesUsed < MaxMoves)
            {


                CounterByReferance boostACounter = new CounterByReferance();
                boostACounter.counter++;
                Task boostATask = TasksManager.CreateTask(false, null);
                boostATask.AddAction(delegate
                {
                    // A short wait of ten MoveDownSpeed before the missiles appear.
                    TasksManager.CreateTimedTask(false, MoveDownSpeed * 10, null).AddAction(delegate
                    {
                        boostACounter.counter--;
                    });
                });

                int currentMoves = MaxMoves - MovesUsed;

                List<Tile> allColors = Board.instance.GetTilesAllColors(true);

                List<Tile> allChanged = new List<Tile>();

                Tile MissleTile = null;

                CounterByReferance boostBCounter = new CounterByReferance();
                boostBCounter.counter++;
                Task boostBTask = TasksManager.CreateTask(false, boostACounter);
                boostBTask.AddAction(delegate
                {
                    // Example: with 4 moves left, 4 different random cubes are picked, stopping
                    // early if cubes run out. Each appears 0.15 seconds after the previous one, at
                    // 0.15, 0.3, 0.45 and 0.6 seconds.
                    for (int i = 0; i < currentMoves; i++)
                    {
                        if (allColors.Count == 0)
                            break;
                        int chosenIndex = RandomManager.GetRandom(0, allColors.Count);
                        Tile randomTile = allColors[chosenIndex];
                        allColors.RemoveAt(chosenIndex);

                        PlayObjectBaseLogic mainPlayObject = randomTile.GetMainObject();

                        //delay


                        CounterByReferance iCounter = new CounterByReferance();
                        iCounter.counter++;
                        TasksManager.CreateTimedTask(false, (i + 1) * 0.15f, null).AddAction(delegate
                        {
                            iCounter.counter--;
                        });
                        CounterByReferance effectCounter = new CounterByReferance();
                        // For a player, a trail flies from the moves counter to the cube, and the
                        // move is spent at launch. The swap waits for the trail to land. Bots skip
                        // the effect and spend the move inside the swap task.
                        if (!BotActive && mainPlayObject != null)
                        {
                            effectCounter.counter++;
                            Task waitForABoostUsage = TasksManager.CreateTask(false, iCounter);
                            waitForABoostUsage.AddAction(delegate
                            {
                                Audio.instance.playSound("ObviNor2-EndGameProjectile", 0.05f);
                                GameObject createEffect = ReferanceHandler.Get(ReferanceHandler.instance.EndGameBoostCreationEffect);
                                createEffect.transform.position = MovesText.transform.position;
                                createEffect.SetActive(true);

                                GameObject trailEffect = ReferanceHandler.Get(ReferanceHandler.instance.EndGameBoostTrailEffect);
                                trailEffect.transform.position = MovesText.transform.position;
                                CurveLerp curveLerp = trailEffect.GetComponent<CurveLerp>();
                                curveLerp.bendMultiplyP = 0.5f;
                                curveLerp.bendMultiplyN = -1f;
                                curveLerp.duration = 0.9f;

                                curveLerp.Show(randomTile.GetPosition(), false, delegate
                                {
                                    effectCounter.counter--;
                                });

                                trailEffect.SetActive(true);
                                TrailRenderer trail = trailEffect.GetComponent<TrailRenderer>();
                                trail.Clear();

                                MovesUsed++;
                                UpdateMovesUI();
                            });
                        }
                        boostBCounter.counter++;
                        // Replaces the cube with a missile of random direction. boostBCounter is
                        // held once per cube and handed to the creation effect, so the final task
                        // waits for every missile.
                        Task newTask = TasksManager.CreateTask(false, effectCounter);
                        newTask.AddAction(delegate
                        {
                            if (mainPlayObject != null)
                            {
                                mainPlayObject.DestroySelfDisableEffect();
                                PlayObjectBaseLogic.PlayObjectType type = RandomManager.GetRandom(0, 2) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
                                mainPlayObject = Board.instance.CommonCreateNewPlayObject(randomTile, type, PlayObjectBaseLogic.PlayObjectColor.NON, false, true);
                                mainPlayObject.OnShowCreationEffect(boostBCounter);

                                if (BotActive)
                                {
                                    MovesUsed++;
                                    UpdateMovesUI();
                                }

                                allChanged.Add(randomTile);
                                MissleTile = randomTile;
                            }

                            boostBCounter.counter--;
                        });
                    }
                    boostBCounter.counter--;
                });

                Task finalTask = TasksManager.CreateTask(false, boostBCounter);
                finalTask.AddAction(delegate
                {
                    // Only the last placed missile fires now. The others remain on the board as
                    // boosts for later calls to fire.
                    if (MissleTile != null)
                    {
                        allChanged = new List<Tile> { MissleTile };
                    }

                    StartLogic(allChanged, true);
                });
            }
            else
            {
                // Nothing is left, so the speed-up is reset and the win is shown.
                TapToSkipEndGameBoostButton.SetActive(false);
                Time.timeScale = 1f;
                OnGameWin();
            }
        }


        #endregion

        public void OnTileFree(Tile tile, bool free)
        {
            // Keeps FreeTiles free of duplicates: a tile is added once when freed and removed when
            // filled.
            if (free)
            {
                if (!FreeTiles.Contains(tile))
                {
                    FreeTiles.Add(tile);
                }
            }
            else
            {
                if (FreeTiles.Contains(tile))
                {
                    FreeTiles.Remove(tile);
                }
            }
        }


        public static List<Tile> CombineTiles(List<Tile> lista, List<Tile> listb)
        {
            // Appends to lista, in place, each item of listb that is not already present, once.
            // Example: lista A,B with listb B,C,C becomes A,B,C, and the same list object is
            // returned.
            List<Tile> temp = new List<Tile>();
            for (int i = 0; i < listb.Count; i++)
            {
                if (!lista.Contains(listb[i]) && !temp.Contains(listb[i]))
                {
                    temp.Add(listb[i]);
                }
            }

            for (int i = 0; i < temp.Count; i++)
            {
                lista.Add(temp[i]);
            }

            return lista;
        }


        //go back to the level builder scene
        public void BackToEditor()
        {
            // Loads the builder scene by name. The name must be in the build settings for
            // LoadScene to find it.
            SceneManager.LoadScene("BloackBlastLevelBuilder");

        }


        //get haf sec effect of bomb food coming from above the tile and destroy of tile
        public IEnumerator RaiseEffect(GameObject prefab, Vector3 tilePosition, CounterByReferance counter)
        {
            // Holds the counter for the whole effect. The clone rises in 0.15 seconds from half a
            // tile above the tile to two tiles above, drops to 1.5 tiles above in 0.05 seconds,
            // stays for 0.3 seconds and is then destroyed.
            counter.counter++;

            GameObject clone = Instantiate(prefab);

            // lossyScale copies the prefab's world scale, because the clone is created without a
            // parent.
            clone.transform.localScale = prefab.transform.lossyScale;
            clone.SetActive(true);


            Vector3 startPosition = tilePosition + new Vector3(0, Board.instance.GetWorldTileSize() * 0.5f);
            Vector3 midPosition = startPosition + new Vector3(0, Board.instance.GetWorldTileSize() * 1.5f);
            Vector3 endPosition = startPosition + new Vector3(0, Board.instance.GetWorldTileSize() * 1f);

            float durationA = 0.15f;
            float durationB = 0.05f;
            float startTime = Time.time;
            float normalize = 0;
            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / durationA;
                normalize = normalize > 1 ? 1 : normalize;
                clone.transform.position = Vector3.Lerp(startPosition, midPosition, normalize);
                yield return null;
            }
            startTime = Time.time;
            normalize = 0;
            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / durationB;
                normalize = normalize > 1 ? 1 : normalize;
                clone.transform.position = Vector3.Lerp(midPosition, endPosition, normalize);
                yield return null;
            }

            yield return new WaitForSeconds(0.3f);

            Destroy(clone);

            counter.counter--;


        }

        int layerId;
        public int GetNewLayerId()
        {
            // Cycles through 3 to 111. The first call raises 0 to 1, which is lifted to 3, and
            // after 111 the value wraps back to 3.
            layerId++;
            if (layerId < 3)
            {
                //avoid using different layer like main menu or other layers
                layerId = 3;
            }
            if (layerId > 111)
            {
                layerId = 3;
            }
            return layerId;
        }

        /// <summary>
        /// Shown when the pre-bonus panel closes, and hidden when tapped or when the end game
        /// finishes.
        /// </summary>
        public GameObject TapToSkipEndGameBoostButton;
        public void TapToSkipEndGameBoostOnClick()
        {
            TapToSkipEndGameBoostButton.SetActive(false);
            // Runs the rest of the end-game bonus at five times speed. GameEndBoosts resets the
            // speed to 1 when it finishes, and Awake resets it for the next level.
            Time.timeScale = 5f;

        }

        void Update()
        {
        }
    }
}
