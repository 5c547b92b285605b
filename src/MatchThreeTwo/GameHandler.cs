/*
 * Runs one match-three level: it reads the level JSON into rules, board data and objectives, turns
 * touch input into swaps of neighbouring tiles, and drives the cascade of matching, hitting,
 * falling and spawning until the board settles. Control goes from OnSelectedTilesChanged to
 * OnPlayerMove, StartLogic and DestroyAndMoveRecursive. That schedules StartDestroy and the
 * StartMovmentNew coroutine, which re-enters DestroyAndMoveRecursive until ChangedTiles is empty.
 * StartLogic then runs the OnFallDownFinish handlers, repeats if any asks to, and ends in
 * OnMoveFinish, which checks win and loss, shuffles boards without hints and re-enables clicks.
 * Each step is deferred as a TasksManager task and ordered by CounterByReferance counters that are
 * raised before work and lowered after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MatchThree;
using MatchThree.Backend;
using MatchThree.UI;
using System;
using MatchThreeTwo;
using UnityEngine.SceneManagement;
using SimpleJSON;
using UnityEngine.UI;
using BubbleShooter;
using ObviNor;

namespace MatchThreeTwo
{
    /// <summary>
    /// Scene controller reached through the static instance that Awake sets. The static fields keep
    /// their values across scene loads. LevelJson, RepeatCount, LevelNumber and FileLevel must
    /// therefore already hold the level's values when Start runs; inside this class only
    /// ReadLevelJson assigns LevelJson, and only when it is given a real string.
    /// </summary>
    public class GameHandler : MonoBehaviour
    {
        //static members:
        public static GameHandler instance;
        /// <summary>
        /// Parsed level description. Create calls ReadLevelJson with the "null" sentinel, so this
        /// must already hold an object with the keys Mease, Hmode, rules, board and objs read
        /// there.
        /// </summary>
        public static JSONClass LevelJson;
        /// <summary>
        /// Each repeat removes three moves: handleRulesJson subtracts 3 * RepeatCount from
        /// MaxMoves, so 25 moves with RepeatCount 2 gives 19.
        /// </summary>
        public static int RepeatCount;
        /// <summary>
        /// Current level. It keys the per-level PlayerPrefs entries and is compared with the stored
        /// highest level to decide progress, rewards and item events. CanEase also uses it for its
        /// 5 to 26 level window.
        /// </summary>
        public static int LevelNumber;
        /// <summary>
        /// Only passed to the analytics level-start call in Create.
        /// </summary>
        public static int FileLevel;

        //Impment boosts from bonus
        public static StartGameBoostData BoostData;
        /// <summary>
        /// Filled from the "objs" object by ReadLevelJson and handed to LevelObjectives.Init in
        /// Create, after the board is built.
        /// </summary>
        private List<ObjectiveData> objectives;

        #region UI public members
        /// <summary>
        /// Shown once, on the first detected win of a non-bot game. Its callback reveals the skip
        /// button and starts GameEndBoosts.
        /// </summary>
        public BeforeBoostsMessage BeforeBoostsMessagePanel;
        /// <summary>
        /// Set on the first win detection. From then on OnMoveFinish skips the panel and goes
        /// straight to GameEndBoosts, and OnScoreMade doubles every score gain.
        /// </summary>
        private bool BeforeBoostsCall;
        /// <summary>
        /// Indexed in step with the three GetStarsScore thresholds, so it must not hold more than
        /// three entries.
        /// </summary>
        public Transform[] StarsUI;
        /// <summary>
        /// Shows MaxMoves - MovesUsed. Its position is also where the end-game projectiles start.
        /// </summary>
        public Text MovesText;
        public TopPanel TopBar;
        #endregion

        #region Logic public members
        /// <summary>
        /// Base seconds per tile for MoveObjectToTile, which starts from twice this value.
        /// GameEndBoosts waits MoveDownSpeed * 10 before its projectiles, which is 0.8 s at the
        /// default.
        /// </summary>
        [HideInInspector]
        public float MoveDownSpeed = 0.08f;
        #endregion

        #region Game state
        /// <summary>
        /// Set by handleRulesJson. The level is lost in OnMoveFinish once MovesUsed reaches it
        /// without a win.
        /// </summary>
        public int MaxMoves;
        /// <summary>
        /// Raised by StartLogic for each player move and by each end-game missile. OnMoreMoves
        /// lowers it to give moves back.
        /// </summary>
        public int MovesUsed;
        /// <summary>
        /// Snapshot of MovesUsed taken at the first win, before GameEndBoosts spends the remaining
        /// moves as missiles. This is the count OnGameWin reports in gameOverData.
        /// </summary>
        public int MovesUsedBeforeEndMissles;
        /// <summary>
        /// Set by handleRulesJson from the level score scaled by the move count. The star
        /// thresholds are 30, 70 and 120 percent of it, and the score bar is full at 150 percent.
        /// </summary>
        public int TargetScore;
        public int ScoreMade;
        /// <summary>
        /// Input gate. StartLogic, OnPlayerMove, boost use and the shuffle effect clear it. It is
        /// set again at the end of OnMoveFinish, after a swap that made no match, and after a
        /// shuffle.
        /// </summary>
        public bool CanClick;
        /// <summary>
        /// Runs the rules without visuals. Effects, move text updates and the no-moves panel are
        /// skipped, and OnMoveFinish returns early when moves run out.
        /// </summary>
        public bool OnlyLogic;
        /// <summary>
        /// Create resets it to false. When true, hints, panels and PlayerPrefs writes are skipped
        /// and CanEase returns false. End-game missiles then count their move when they are created
        /// rather than when the projectile leaves.
        /// </summary>
        public bool BotActive;
        /// <summary>
        /// True when the level JSON's Mease value is 1. On its own this lets CanEase allow easing.
        /// </summary>
        public bool EnableEaseAtLevel;
        /// <summary>
        /// Set to 1, 0 or -1 for Hmode "e", "m" or "h". handleRulesJson adds HardnessLevel * 3
        /// moves, so "e" gains three moves and "h" loses three.
        /// </summary>
        public int HardnessLevel;
        /// <summary>
        /// count the amount of move that could result in a complex calculation needed to be runned in order to verify that every thing ihas finished
        /// </summary>
        public static int LogicCount = 0;

        /// <summary>
        /// Blocks EventCollectItems progress in OnPlayobjectDestroyed. It is set on a win and when
        /// a boost combination turns tiles into new boosts, and cleared by OnTouchUpTileOld on a
        /// valid tap.
        /// </summary>
        private bool dontSendItemCollectEvent = false;

        /// <summary>
        /// Result data for the game-over panel. OnIapBought and OnMoreMoves mark purchases, and
        /// OnGameWin fills in the win fields.
        /// </summary>
        public GameOverData gameOverData;
        #endregion

        #region events
        /// <summary>
        /// Raised by StartLogic on every pass, including cascade repeats and end-game passes.
        /// </summary>
        public event Action OnMoveStart;
        /// <summary>
        /// Raised at the start of OnMoveFinish, before the win and loss checks.
        /// </summary>
        public event Action OnMoveFinishEvent;
        /// <summary>
        /// Raised only after OnMoveFinish has found a usable hint and re-enabled input.
        /// </summary>
        public event Action OnCanClick;
        /// <summary>
        /// Raised in Create after the board is built and objectives are initialised, before effects
        /// are cached and the opening shuffle runs.
        /// </summary>
        public event Action OnCreateGameFinish;

        /// <summary>
        /// indicate that every object in the board has stoped to fall down
        /// </summary>
        public event Action OnFallDownFinishRecursive;
        /// <summary>
        /// Called here with (true, false) when OnMoveFinish first sees a win, (false, true) when
        /// moves run out and from OnGameLose, and (true, true) from OnGameWin.
        /// </summary>
        public event Action<bool,bool> OnGameOver;

        /// <summary>
        /// StartLogic runs these handlers one after another once the cascade stops. Each receives a
        /// counter to raise while it still has work, the ignoreCreationAndMove flag, and a list to
        /// add tiles to. Returning true makes StartLogic run another pass that hits the listed
        /// tiles. The key only identifies who registered the handler.
        /// </summary>
        [HideInInspector]
        public Dictionary<object, Func<CounterByReferance, bool, List<Tile>, bool>> OnFallDownFinish = new Dictionary<object, Func<CounterByReferance, bool, List<Tile>, bool>>();
        #endregion

        /// <summary>
        /// Colours are numbered 1..MaxColor. The value comes from the rules "colors" entry and is
        /// raised to 6 once the level is won.
        /// </summary>
        public int MaxColor = 4;

        /// <summary>
        /// Kept free of duplicates by OnTileFree. StartMovmentNew reads it to find each column's
        /// lowest free tile.
        /// </summary>
        [HideInInspector]
        public List<Tile> FreeTiles = new List<Tile>();

        /// <summary>
        /// Holds at most two tiles, because the second addition either starts a swap or clears the
        /// list. Clearing sets it to null rather than emptying it, which is why readers check for
        /// null.
        /// </summary>
        public List<Tile> SelectedTiles = new List<Tile>();
        /// <summary>
        /// Tiles touched since the last destroy pass, added once each by OnTileChanged.
        /// DestroyAndMoveRecursive copies and clears it at the start of each pass, and the cascade
        /// ends when it is empty.
        /// </summary>
        public List<Tile> ChangedTiles = new List<Tile>();

        /// <summary>
        /// Scanned by OnPlayobjectDestroyed from priority 8 down to 0.
        /// </summary>
        public List<PlayobjectDestroyedEvent> OnPlayobjectDestroyedEvents = new List<PlayobjectDestroyedEvent>();

        /// <summary>
        /// Shown for the duration of the visual shuffle in ShuffleVisualEffectC.
        /// </summary>
        [SerializeField]
        private GameObject ShuffleMessage;
        [SerializeField]
        private GameObject tutorialFinger;

        /// <summary>
        /// touchDownCounter counts presses, and OnPlayerMove copies it into lastTouchDownCounter.
        /// While the two are equal, the press that made the last swap is ignored, so a new press is
        /// needed before anything can be selected again.
        /// </summary>
        private int touchDownCounter = 0;
        private int lastTouchDownCounter = 0;

        /// <summary>
        /// used to count the amount of times an action has finished.
        /// </summary>
        private CounterByReferance DestroyAndMoveRecursiveFinishCounter;

        /// <summary>
        /// One step of the cascade. If tiles changed, it builds match results from them and
        /// schedules StartDestroy, a 0.1 s pause and then StartMovmentNew, whose coroutine calls
        /// back here with ignoreCreationAndMove true. If none changed, it lowers
        /// DestroyAndMoveRecursiveFinishCounter, which StartLogic raised once; this ends the
        /// cascade and lets the fall-down handlers run. The flag is false only on the first pass
        /// after a player swap.
        /// </summary>
        private void DestroyAndMoveRecursive(bool ignoreCreationAndMove)
        {
            //#Logic
            if (ChangedTiles.Count > 0)
            {
                // Static pass counter. Awake resets it to zero, and nothing in this class lowers
                // it.
                LogicCount++;

                //logic for matches:
                List<MatchResult> matchesResults = new List<MatchResult>();

                // tmpChangedTiles is consumed while grouping, and allChangedList keeps the full
                // set for the colour-switch filter and the force-hit fallback. ChangedTiles is
                // cleared now so that tiles changed by this pass's destroy and fall collect for
                // the next pass.
                List<Tile> tmpChangedTiles = new List<Tile>(ChangedTiles);
                List<Tile> allChangedList = new List<Tile>(ChangedTiles);
                ChangedTiles.Clear();

                // Two boosts swapped by the player form a single result, with tile 1 as starter
                // and tile 0 as its only member. StartDestroy treats exactly this shape, one
                // result with one member, as a boost combination.
                bool twoSwitchBoostClick = !ignoreCreationAndMove && tmpChangedTiles.Count == 2
                   && tmpChangedTiles[0].GetMainObject().GetIsBoost()
                 && tmpChangedTiles[1].GetMainObject().GetIsBoost();
                if (twoSwitchBoostClick)
                {
                    MatchResult mr = new MatchResult();
                    mr.starter = tmpChangedTiles[1];
                    mr.members = new List<Tile>() { tmpChangedTiles[0] };
                    matchesResults.Add(mr);
                }
                else
                {
                    // Each colour group is evaluated once. Every group member still waiting in
                    // tmpChangedTiles is dropped, so the same group is not evaluated again from
                    // one of its other tiles.
                    while (tmpChangedTiles.Count > 0)
                    {
                        Tile tileToEvaluteMatches = tmpChangedTiles[0];
                        var objectInTile = tileToEvaluteMatches.GetMainObject();
                        if (objectInTile != null && (objectInTile.CanBeUsedForShapesMatch() || objectInTile.GetIsOneTileSwitchBoost()))
                        {
                            List<Tile> nearTilesByColor = new List<Tile>();
                            // Pre-incrementing the shared search counter gives this search a fresh
                            // visit stamp.
                            MatchLogic.FindNearTilesByColor(tileToEvaluteMatches, tileToEvaluteMatches, nearTilesByColor, ++MatchLogic.RecursiveSearchCounter, ignoreCreationAndMove);

                            if (nearTilesByColor.Count == 0)
                            {
                                tmpChangedTiles.RemoveAt(0);
                                continue;
                            }
                            //remove all tile that acn't go into consideration now so that next list will be smaller.
                            for (int i = 0; i < nearTilesByColor.Count; i++)
                            {
                                if (tmpChangedTiles.Contains(nearTilesByColor[i]))
                                {
                                    tmpChangedTiles.Remove(nearTilesByColor[i]);
                                }
                            }
                            List<Tile> nearTilesByColorOri = new List<Tile>(nearTilesByColor);

                            //remove all tiles that are not flagged
                            for (int i = nearTilesByColor.Count - 1; i >= 0; i--)
                            {
                                // Colour-switch tiles stay in the filtered list only if they
                                // changed in this pass. The unfiltered copy still goes to
                                // GetShapesMatchResults as the second argument.
                                if (nearTilesByColor[i].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH)
                                {
                                    if (!allChangedList.Contains(nearTilesByColor[i]))
                                    {
                                        nearTilesByColor.RemoveAt(i);
                                    }
                                }
                            }
                            List<MatchResult> matchResults = MatchLogic.GetShapesMatchResults(nearTilesByColor, nearTilesByColorOri, ignoreCreationAndMove);

                            matchesResults.AddRange(matchResults);
                        }
                        else
                        {
                            tmpChangedTiles.RemoveAt(0);
                            continue;
                        }
                    }
                }

                // No shape formed. Objects in changed tiles flagged hitByPlayerMove or
                // forceHitOnFinishMatch, plus any board object flagged forceHitOnFinishMatch,
                // become starter-only results so they are still hit. GameEndBoosts relies on this
                // to set off a boost without a match.
                if (matchesResults.Count == 0)
                {
                    List<PlayObjectBaseLogic> forceHitOnMatchObjects = new List<PlayObjectBaseLogic>();

                    for (int i = allChangedList.Count - 1; i >= 0; i--)
                    {
                        if (allChangedList[i].GetMainObject() != null)
                        {
                            if (allChangedList[i].GetMainObject().hitByPlayerMove || allChangedList[i].GetMainObject().forceHitOnFinishMatch)
                            {
                                forceHitOnMatchObjects.Add(allChangedList[i].GetMainObject());
                            }
                        }
                    }
                    // Full scan over the MaxBoardCells by MaxBoardCells square.
                    for (int x = 0; x < Board.MaxBoardCells; x++)
                    {
                        for (int y = 0; y < Board.MaxBoardCells; y++)
                        {
                            PlayObjectBaseLogic playObj = Board.GetTile(x, y).GetMainObject();
                            if (playObj != null)
                            {
                                if (playObj.forceHitOnFinishMatch)
                                {
                                    forceHitOnMatchObjects.Add(playObj);
                                }
                            }
                        }
                    }

                    List<MatchResult> matchResForceHit = new List<MatchResult>();
                    for (int i = 0; i < forceHitOnMatchObjects.Count; i++)
                    {
                        MatchResult mr = new MatchResult();
                        mr.starter = forceHitOnMatchObjects[i].CurrentTile;
                        mr.members = new List<Tile>();
                        matchResForceHit.Add(mr);
                    }

                    matchesResults = matchResForceHit;
                }

                // destroyCounter is raised here and lowered right after StartDestroy returns.
                // StartDestroy raises it again on entry and lowers it only in its last task, so
                // the delay task waits until the whole destroy chain has finished.
                CounterByReferance destroyCounter = new CounterByReferance();
                destroyCounter.counter++;
                Task destroyPiecesRecursive = TasksManager.CreateTask(false, null);
                destroyPiecesRecursive.AddAction(() =>
                {
                    StartDestroy(matchesResults, destroyCounter, 0, ignoreCreationAndMove);
                    destroyCounter.counter--;
                });

                CounterByReferance delayCounter = new CounterByReferance();
                delayCounter.counter++;
                // A 0.1 s pause gated on destroyCounter. Movement is gated on delayCounter, so
                // falling starts only after the hits and the pause.
                TimedTask destroyDelayTask = TasksManager.CreateTimedTask(false, 0.1f, destroyCounter);
                destroyDelayTask.AddAction(() =>
                {
                    delayCounter.counter--;
                });

                CounterByReferance movementCounter = new CounterByReferance();
                movementCounter.counter++;
                Task startMovment = TasksManager.CreateTask(false, delayCounter);
                startMovment.AddAction(() =>
                {
                    // StartMovmentNew calls DestroyAndMoveRecursive(true) once its objects have
                    // settled; that call is how the cascade continues.
                    StartCoroutine(StartMovmentNew(movementCounter));
                    movementCounter.counter--;
                });
            }
            else
            {
                // Empty ChangedTiles means the board has settled. This releases the hold
                // StartLogic placed before the first pass.
                DestroyAndMoveRecursiveFinishCounter.counter--;
            }
        }

        /// <summary>
        /// timeScale is reset because the skip button sets it to 5. LogicCount is static, so
        /// without the reset it would carry over from the previous level.
        /// </summary>
        private void Awake()
        {
            gameOverData = new GameOverData();
            Time.timeScale = 1;
            LogicCount = 0;
            instance = this;
        }

        /// <summary>
        /// The purchase listener is attached only if the IAP singleton already exists when this
        /// component is enabled.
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
        /// Any purchase id marks coins as bought in the game-over data.
        /// </summary>
        private void OnIapBought(string id)
        {
            gameOverData.boughtCoins = true;
        }

        /// <summary>
        /// in game started:
        /// </summary>
        void Start ()
        {
            // Create builds the board. OnMoveFinish then runs the usual end-of-move checks on the
            // new board, which choose a hint, shuffle if there is none and enable clicks.
            Create();
            OnMoveFinish();

            ColorDestroyEffect.CacheLightningEffect();

            // The objectives panel is skipped for the bot and when the in-game tutorial panel has
            // already been shown.
            if (!BotActive && TutorialInGamePanel.instance.showed == false)
            {
                UIStartObjectivesPanel.instance.Show(null);
            }
        }

        /// <summary>
        /// Order matters. ReadLevelJson must run before UpdateMovesUI, which needs MaxMoves, before
        /// Board.Create, which needs TileDatas, and before LevelObjectives.Init, which needs
        /// objectives. A life is taken when hearts are active, and the random manager is
        /// reinitialised with fixed arguments for each level.
        /// </summary>
        private void Create()
        {
            if (Common.IsHeartsActive())
            {
                LivesManager.TakeLive();
            }
            RandomManager.Init(0, 10000, 0);
            BotActive = false;
            SetUpBars();

            ReadLevelJson("null");

            UpdateMovesUI();

            Board.instance.Create();

            LevelObjectives.instance.Init(objectives);
            if (OnCreateGameFinish != null)
            {
                OnCreateGameFinish();
            }
            CacheEffects();
            if (AnalyticsHandler.instance != null)
            {
                AnalyticsHandler.instance.OnLevelStarted(FileLevel);
            }

            ShuffleOnStart();
            StartHint();
        }

        /// <summary>
        /// Shuffles without the visual effect when any shuffle-usable tile already forms a
        /// three-in-a-row, or when the board has no hint. Play therefore starts with no ready-made
        /// match and at least one possible move.
        /// </summary>
        private void ShuffleOnStart()
        {
            for (int i = 0; i < Board.MaxBoardCells; i++)
            {
                for (int j = 0; j < Board.MaxBoardCells; j++)
                {
                    Tile tileA = Board.instance.BoardTiles[i][j];
                    if (tileA.CanUseForShuffle() )
                    {
                        if (tileA.IsMatchThree() != null)
                        {
                            Shuffle(false);
                            return;
                        }
                    }
                }
            }

            if(GetHint(true) == null)
            {
                Shuffle(false);
            }
        }

        /// <summary>
        /// Draws 30 explode effects from ReferanceHandler.Get and places them at this object's
        /// position. All are kept active until the loop ends and are then deactivated together.
        /// </summary>
        private void CacheEffects()
        {
            List<GameObject> cachedEffects = new List<GameObject>();
            for (int i = 0; i < 30; i++)
            {
                GameObject effect = ReferanceHandler.Get(ReferanceHandler.instance.ItemExplodePartical);
                effect.transform.position = transform.position;
                effect.SetActive(true);
                cachedEffects.Add(effect);
            }
            for (int i = 0; i < cachedEffects.Count; i++)
            {
                cachedEffects[i].SetActive(false);
            }
        }

        private void SetUpBars()
        {
            // Looks up the object named Canvas and its child named "TopPanel_" plus the GUI type.
            // If either is missing, this line throws.
            Transform topPanel = GameObject.Find("Canvas").transform.Find("TopPanel_" + ProjectSelector.instance.GuiType);
            topPanel.GetComponent<TopPanel>().Activate();
        }

        public PlayObjectBaseLogic.PlayObjectColor GetRandomColor()
        {
            // Elsewhere GetRandom(a, b) is called with b = list.Count to pick a list index, so b
            // is exclusive. With MaxColor 4 this returns colour 1, 2, 3 or 4.
            return (PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetRandom(0, MaxColor) + 1);
        }

        /// <summary>
        /// Collects the distinct colours of normal cubes on the board, stopping once MaxColor have
        /// been found, and picks one uniformly. A colour with one cube is as likely as one with
        /// twenty. An empty board falls back to any colour from 1 to MaxColor.
        /// </summary>
        public PlayObjectBaseLogic.PlayObjectColor GetRandomColorExsiting()
        {
            List<PlayObjectBaseLogic.PlayObjectColor> colorsInTiles = new List<PlayObjectBaseLogic.PlayObjectColor>();
            for (int row = 0; row < Board.instance.BoardTiles.Count; row++)
            {
                for (int col = 0; col < Board.instance.BoardTiles[row].Count; col++)
                {
                    if (Board.instance.BoardTiles[row][col].GetMainObject() != null &&
                        Board.instance.BoardTiles[row][col].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                    {
                        PlayObjectBaseLogic.PlayObjectColor playCol = Board.instance.BoardTiles[row][col].GetMainObject().SubType;
                        if (!colorsInTiles.Contains(playCol))
                        {
                            colorsInTiles.Add(playCol);
                        }
                        if (colorsInTiles.Count >= MaxColor)
                        {
                            break;
                        }
                    }
                }
                if (colorsInTiles.Count >= MaxColor)
                {
                    break;
                }
            }
            if (colorsInTiles.Count == 0)
            {
                colorsInTiles.Add((PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetRandom(0, MaxColor) + 1));
            }
            return colorsInTiles[RandomManager.GetRandom(0, colorsInTiles.Count)];
        }

        /// <summary>
        /// Objects the objectives ask for take precedence; otherwise a random normal cube is
        /// spawned. moveDown is true for every type except NORMAL_CUBE, BOX and TOY.
        /// </summary>
        public PlayObjectBaseLogic SpawnNewPlayObject(Tile tile)
        {
            MainAndSub mas = LevelObjectives.instance.GetObjectiveObjectToCreate();

            if (mas == null)
            {
                mas = new MainAndSub();
                mas.Main = PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE;
                mas.Sub = (PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetRandom(0, MaxColor) + 1);
            }

            bool moveDown = mas.Main != PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE && mas.Main != PlayObjectBaseLogic.PlayObjectType.BOX && mas.Main != PlayObjectBaseLogic.PlayObjectType.TOY;
            return Board.instance.CommonCreateNewPlayObject(tile, mas.Main, mas.Sub, false, moveDown);
        }

        #region on click
        public void OnTouchDownTileOld(Tile tile)
        {

        }
        /// <summary>
        /// Tap-style handler. An active boost is applied to the tapped tile. Otherwise the
        /// connected group is counted with jail tiles excluded: a boost tap, or two or more free
        /// tiles, clears dontSendItemCollectEvent, and anything smaller plays the tile's
        /// can't-click reaction.
        /// </summary>
        public void OnTouchUpTileOld(Tile tile)
        {
            if ((!CanClick) || tile == null || PanelController.instance.CurrentlyIn != null)
            {
                MatchThree2Bot.Log("OnTouchUpTile a");
                return;
            }
            if (CanClick && BoostsHandler.instance.BoostActive != BoostsHandler.BoostType.None)
            {
                CanClick = false;
                BoostsHandler.instance.UseBoost(tile);
                MatchThree2Bot.Log("OnTouchUpTile b");
                return;
            }
            //The object this tile contains
            PlayObjectBaseLogic playObject = tile.GetTouchableObject(true);
            if (playObject == null)
            {
                //Tile does not contain object
                MatchThree2Bot.Log("OnTouchUpTile c");
                return;
            }

            var list = GetConnectedTiles(tile);
            if (list.Count == 0)
            {
                //Nothing connected
                MatchThree2Bot.Log("OnTouchUpTile d");
                return;
            }
            int validCountToClick = list.Count;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].IsJail())
                {
                    validCountToClick--;
                }
            }

            bool clickBoostSwitch = list.Count >= 1 && list[0].GetTouchableObject().GetIsBoost();
            bool biggerThanOne = list.Count >= 2 && validCountToClick >= 2? true : false;

            if (clickBoostSwitch || biggerThanOne)
            {
                dontSendItemCollectEvent = false;
            }
            else
            {
                Debug.Log("CANT CLICK");
                tile.OnCantClick(new CounterByReferance());
            }
        }
        
        /// <summary>
        /// Later thresholds override earlier ones. Four tiles give Non, 5 to 6 give BOMB, 7 to 8
        /// give MISSLE_VERTICAL and 9 or more give COLOR_DESTROY. When ignore is true the result is
        /// Non.
        /// </summary>
        private PlayObject.PlayObjectType GetCreateSpecialType(int tilesCount, bool ignore)
        {
            PlayObject.PlayObjectType playObjectType = PlayObject.PlayObjectType.Non;
            if (ignore)
            {
                return playObjectType;
            }
            playObjectType = tilesCount >= 5 ? PlayObject.PlayObjectType.BOMB : playObjectType;

            playObjectType = tilesCount >= 7 ? PlayObject.PlayObjectType.MISSLE_VERTICAL : playObjectType;

            playObjectType = tilesCount >= 9 ? PlayObject.PlayObjectType.COLOR_DESTROY : playObjectType;

            return playObjectType;
        }

        /// <summary>
        /// Get a list of connected tiles by starting with this tile
        /// </summary>
        /// <returns>The connected tiles.</returns>
        /// <param name="tile">Tile.</param>
        public List<Tile> GetConnectedTiles(Tile tile)
        {
            // A tile without a touchable object yields an empty list. Otherwise the static
            // Tile.SearchIndex is incremented so that tiles stamped by earlier searches count as
            // unvisited.
            List<Tile> list = new List<Tile>();

            PlayObjectBaseLogic play_object_root = tile.GetTouchableObject();
            if (play_object_root == null)
            {
                return list;
            }

            SearchRecrusive(play_object_root, tile, list, ++Tile.SearchIndex);
            return list;
        }

        
        /// <summary>
        /// Search each connected tile recrusive
        /// </summary>
        /// <param name="playObjectRoot"> play object at mouse cick position</param>
        /// <param name="tileToSearch"> </param>
        /// <param name="connectedTiles"></param>
        /// <param name="searchIndex"></param>
        private void SearchRecrusive(PlayObjectBaseLogic playObjectRoot, Tile tileToSearch, List<Tile> connectedTiles, int searchIndex)
        {
            //Avoid search loops:
            if (tileToSearch.RecursiveSearchCounter == Tile.SearchIndex)
            {
                return;
            }

            //Mark tile as searched tile
            tileToSearch.RecursiveSearchCounter = Tile.SearchIndex;
            
            //Check if connection requirements are met
            bool match = false;
            // The visit stamp is set before the match test, so a tile that fails the test is not
            // checked again through another path in this search.
            PlayObjectBaseLogic play_object_search = tileToSearch.GetTouchableObject();
            if (play_object_search != null)
            {
                // Two boosts connect whatever their colours. A boost never connects to a plain
                // object, and two plain objects connect only if their SubType is equal. A red cube
                // joins a red cube but not a red bomb.
                bool isBoost = playObjectRoot.GetIsBoost() || play_object_search.GetIsBoost();
                bool boostMatch = playObjectRoot.GetIsBoost() && play_object_search.GetIsBoost();
                bool colorMatch = playObjectRoot.SubType == play_object_search.SubType;
                match = boostMatch || (colorMatch && !isBoost);
            }

            if (match == true)
            {
                connectedTiles.Add(tileToSearch);
                // Jail tiles join the group, but the search does not spread beyond them.
                if (tileToSearch.IsJail())
                {
                    return;
                }
                for (int i = 0; i < tileToSearch.Neighbors.Count; ++i)
                {
                    SearchRecrusive(playObjectRoot, tileToSearch.Neighbors[i], connectedTiles, searchIndex);
                }

            }
        }
        #endregion

        #region Clicks

        /// <summary>
        /// Ignored while a panel is open. Each press increments touchDownCounter, which makes it
        /// differ from lastTouchDownCounter and reopens selection; the press is then handled like a
        /// move onto the tile.
        /// </summary>
        public void OnTouchDownTile(Tile tile)
        {
            if (PanelController.instance.CurrentlyIn != null)
            {
                return;
            }
            touchDownCounter++;
            OnTouchMoveTile(tile);
        }
        public void OnTouchMoveTile(Tile tile)
        {
            if (PanelController.instance.CurrentlyIn != null)
            {
                return;
            }

            MatchThree2Bot.Log("OnTouchMoveTile a called + CanClick "+CanClick);
            // While a boost is active, selection is skipped; the boost is applied on release
            // instead.
            if ((CanClick) && BoostsHandler.instance.BoostActive == BoostsHandler.BoostType.None)
            {
                // Passing null clears the selection. Dragging onto an empty tile, or continuing
                // the press that already made a swap, drops whatever was selected.
                if (tile == null || tile.GetTouchableObject(true) == null)
                {
                    tile = null;
                }
                if (touchDownCounter == lastTouchDownCounter)
                {
                    tile = null;
                }
                OnSelectedTilesChanged(tile, false);
            }
        }

        /// <summary>
        /// On release an active boost is applied to the tile and input is blocked. Otherwise, when
        /// input is allowed, the selection is cleared, so a swap happens only while the finger is
        /// down and reaches the second neighbour.
        /// </summary>
        public void OnTouchUpTile(Tile tile)
        {
            if (tile == null || PanelController.instance.CurrentlyIn != null)
            {
                return;
            }
            if (CanClick && BoostsHandler.instance.BoostActive != BoostsHandler.BoostType.None)
            {
                CanClick = false;
                BoostsHandler.instance.UseBoost(tile);
                return;
            }
            if (touchDownCounter == lastTouchDownCounter || tile.GetTouchableObject(true) == null)
            {
                tile = null;
            }
            if (CanClick)
            {
                OnSelectedTilesChanged(null, true);
            }
        }

        /// <summary>
        /// Null clears: every selected tile is unselected and the list is set to null. A new tile
        /// is added once. At two tiles, neighbours start OnPlayerMove and non-neighbours clear the
        /// selection, so dragging from A to a side neighbour swaps them, while dragging to a tile
        /// that is not in A's Neighbors drops both.
        /// </summary>
        private void OnSelectedTilesChanged(Tile tile, bool mouseUp)
        {
            MatchThree2Bot.Log("OnSelectedTilesChanged called " + tile + " is null ? " + (tile == null));
            if (tile == null)
            {
                if (SelectedTiles != null)
                {
                    for (int i = 0; i < SelectedTiles.Count; i++)
                    {
                        SelectedTiles[i].OnUnSelect();
                    }
                }
                SelectedTiles = null;
                return;
            }

            if (SelectedTiles == null)
            {
                SelectedTiles = new List<Tile>();
            }
            if (!SelectedTiles.Contains(tile))
            {
                SelectedTiles.Add(tile);
            }

            if (SelectedTiles.Count != 2)
            {
                MatchThree2Bot.Log("error c");
                return;
            }

            //only neighbours can be swapped
            if (SelectedTiles[0].Neighbors.Contains(SelectedTiles[1]))
            {
                OnPlayerMove();
            }
            else
            {
                OnSelectedTilesChanged(null, false);
                MatchThree2Bot.Log("error b");
            }
        }

        /// <summary>
        /// The selection is copied before it is cleared, because clearing sets SelectedTiles to
        /// null. The objects swap tiles in logic at once and are animated afterwards. Matches found
        /// around both moved tiles decide whether the move goes on to StartLogic or animates back.
        /// </summary>
        private void OnPlayerMove()
        {
            MatchThree2Bot.Log("OnPlayerMove");
            CanClick = false;
            StopHint();

            List<Tile> moveTiles = new List<Tile>(SelectedTiles);
            OnSelectedTilesChanged(null, false);
            // Blocks further selection from this same press.
            lastTouchDownCounter = touchDownCounter;

            Tile tileClicked = moveTiles[0];
            Tile tileTwo = moveTiles.Count == 2 ? moveTiles[1] : null;
            PlayObjectBaseLogic objectClicked = tileClicked.GetMainObject();
            PlayObjectBaseLogic objectTwo = moveTiles.Count == 2 ? tileTwo.GetMainObject() : null;

            // A swap needs an object on both tiles and a touchable object on the second tile.
            bool isSwap = objectClicked != null && objectTwo != null && tileTwo.GetTouchableObject(true) != null;
            List<MatchResult> shapesMatches = new List<MatchResult>();

            if (isSwap)
            {
                // colorSource becomes whichever object is not a colour destroy or colour switch,
                // taking the second if the first is one. colorBoost becomes whichever is, taking
                // the first if the second is not. HitSubType is set only when the source can match
                // and the boost really is a colour boost.
                Func<PlayObjectBaseLogic, bool> isColorBoost = (PlayObjectBaseLogic obj) =>
                    obj != null && (obj.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY || obj.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH);

                //find the color giver and the color boost among the two swapped objects
                PlayObjectBaseLogic colorSource = tileClicked.GetMainObject();
                if (isColorBoost(colorSource))
                {
                    colorSource = tileTwo.GetMainObject();
                }
                PlayObjectBaseLogic colorBoost = tileTwo.GetMainObject();
                if (!isColorBoost(colorBoost))
                {
                    colorBoost = tileClicked.GetMainObject();
                }

                if (colorSource != null && colorSource.CanBeUsedForShapesMatch() && colorBoost != null && isColorBoost(colorBoost))
                {
                    // If both have the same colour, a colour still present on the board is drawn
                    // repeatedly until it differs from the boost's own SubType.
                    if (colorBoost.SubType == colorSource.SubType)
                    {
                        PlayObjectBaseLogic.PlayObjectColor otherColor = GetRandomColorExsiting();
                        while (otherColor == colorBoost.SubType)
                        {
                            otherColor = GetRandomColorExsiting();
                        }
                        colorBoost.HitSubType = otherColor;
                    }
                    else
                    {
                        colorBoost.HitSubType = colorSource.SubType;
                    }
                }

                // Cleared just before the logical swap. The destroy pass rebuilds its matches from
                // ChangedTiles, so it sees only changes from the swap onward.
                ChangedTiles.Clear();
                objectClicked.SetTile(tileTwo);
                objectTwo.SetTile(tileClicked);

                // Two boosts always count as a match, with both tiles as members.
                if (tileClicked.GetMainObject().GetIsBoost() && tileTwo.GetMainObject().GetIsBoost())
                {
                    MatchResult boostsMatch = new MatchResult();
                    boostsMatch.starter = tileClicked;
                    boostsMatch.members = new List<Tile>() { tileClicked, tileTwo };
                    shapesMatches.Add(boostsMatch);
                }
            }

            // Otherwise each moved tile's colour group is checked for shapes, and any result means
            // the swap stands.
            if (shapesMatches.Count == 0)
            {
                for (int i = 0; i < moveTiles.Count; i++)
                {
                    List<Tile> nearTilesByColor = new List<Tile>();
                    MatchLogic.FindNearTilesByColor(moveTiles[i], moveTiles[i], nearTilesByColor, ++MatchLogic.RecursiveSearchCounter, false);
                    shapesMatches.AddRange(MatchLogic.GetShapesMatchResults(new List<Tile>() { moveTiles[i] }, nearTilesByColor, false));
                }
            }

            // Raised once for each swap animation. A failed swap adds two more holds for the
            // swap-back, so finishMove runs only after every animation has ended.
            CounterByReferance matchCounter = new CounterByReferance();
            matchCounter.counter++;
            matchCounter.counter++;
            bool shouldDestroy = shapesMatches.Count > 0;

            if (isSwap)
            {
                // moveStartCounter holds the swap-back until both forward animations have
                // finished.
                CounterByReferance moveStartCounter = new CounterByReferance();
                moveStartCounter.counter++;
                moveStartCounter.counter++;
                Task swapAnimation = TasksManager.CreateTask(true, null);
                swapAnimation.AddAction(() =>
                {
                    objectClicked.GetUI().OnSwitch(true);
                    StartCoroutine(MoveObjectToTile(objectClicked.GetUI(), 0, new CounterByReferance(), () =>
                    {
                        objectClicked.GetUI().OnSwitch(false);
                        moveStartCounter.counter--;
                        matchCounter.counter--;
                    }));
                    StartCoroutine(MoveObjectToTile(objectTwo.GetUI(), 0, new CounterByReferance(), () =>
                    {
                        moveStartCounter.counter--;
                        matchCounter.counter--;
                    }));
                });

                //no match: swap the objects back
                if (!shouldDestroy)
                {
                    // Two more holds on matchCounter for the return animations.
                    matchCounter.counter++;
                    matchCounter.counter++;
                    Task swapBack = TasksManager.CreateTask(true, moveStartCounter);
                    swapBack.AddAction(() =>
                    {
                        objectClicked.GetUI().OnSwitch(true);
                        // The logical positions are restored before the objects animate back.
                        objectClicked.SetTile(tileClicked);
                        objectTwo.SetTile(tileTwo);
                        StartCoroutine(MoveObjectToTile(objectClicked.GetUI(), 0, new CounterByReferance(), () =>
                        {
                            objectClicked.GetUI().OnSwitch(false);
                            matchCounter.counter--;
                        }));
                        StartCoroutine(MoveObjectToTile(objectTwo.GetUI(), 0, new CounterByReferance(), () =>
                        {
                            matchCounter.counter--;
                        }));
                    });
                }
            }

            Task finishMove = TasksManager.CreateTask(true, matchCounter);
            finishMove.AddAction(() =>
            {
                // shouldDestroy was fixed before the animations started, so this branch depends
                // only on the match test, not on animation timing.
                if (shouldDestroy)
                {
                    StartLogic(shapesMatches, false);
                }
                else
                {
                    MatchThree2Bot.Log("OnPlayerMove error");
                    StartHint();
                    CanClick = true;
                }
            });
        }

        #endregion

        #region start / end

        /// <summary>
        /// One logic pass. MovesUsed rises only when ignoreCreationAndMove is false, so cascades,
        /// repeats and end-game passes cost no move. After the cascade, the OnFallDownFinish
        /// handlers run in sequence. If any returns true, the tiles they collected are fed back
        /// into another pass as starter-only results; otherwise OnMoveFinish ends the move.
        /// </summary>
        public void StartLogic(List<MatchResult> shapesMatches, bool ignoreCreationAndMove = false)
        {
            MatchThree2Bot.Log("StartLogic");
            StopHint();
            LogicCount++;
            CanClick = false;
            if (!ignoreCreationAndMove)
            {
                MovesUsed++;
            }
            UpdateMovesUI();

            if (OnMoveStart != null)
            {
                OnMoveStart();
            }
            if (!ignoreCreationAndMove)
            {
                OnMoveStartTutorial();
            }

            if (!OnlyLogic)
            {
                Task taskDisableNearBoostEffects = TasksManager.CreateTask(true, null);
                taskDisableNearBoostEffects.AddAction(() =>
                {
                    StartCoroutine(DisableNearBoostEffects());
                });
            }

            // Raised once here and lowered by DestroyAndMoveRecursive only when it finds no
            // changed tiles, so the handler task below waits for the whole cascade.
            DestroyAndMoveRecursiveFinishCounter = new CounterByReferance();
            DestroyAndMoveRecursiveFinishCounter.counter++;
            DestroyAndMoveRecursive(ignoreCreationAndMove);

            bool requireRepeatOfLogicFlow = false;
            List<Tile> repeatHitTiles = new List<Tile>();

            CounterByReferance fallFinishCounter = new CounterByReferance();
            fallFinishCounter.counter++;
            Task callOnFallDownFinish = TasksManager.CreateTask(false, DestroyAndMoveRecursiveFinishCounter);
            callOnFallDownFinish.AddAction(() =>
            {
                CounterByReferance lastLoopCounter = null;
                // Working on a copy means changes handlers make to the dictionary do not affect
                // this run. Each handler's task waits on the previous handler's counter; the first
                // waits on null.
                List<Func<CounterByReferance, bool, List<Tile>, bool>> eventsList = new List<Func<CounterByReferance, bool, List<Tile>, bool>>(OnFallDownFinish.Values);
                // With no handlers the hold is released at once and tryRepeat can run.
                if (eventsList.Count == 0)
                {
                    fallFinishCounter.counter--;
                }

                for (int i = 0; i < eventsList.Count; i++)
                {
                    int listI = i;
                    int listCount = eventsList.Count;
                    var listItem = eventsList[i];
                    bool shouldRepeat = false;
                    Task waitForFinish = TasksManager.CreateTask(false, lastLoopCounter);
                    CounterByReferance loopCounter = new CounterByReferance();
                    loopCounter.counter++;

                    waitForFinish.AddAction(() =>
                    {
                        // The last handler receives fallFinishCounter itself, after this method's
                        // own hold on it has been released, so tryRepeat waits only for what that
                        // handler raises on it. Earlier handlers get their own loopCounter, which
                        // the next handler's task waits on.
                        bool isLast = listI == listCount - 1;
                        if (isLast)
                        {
                            fallFinishCounter.counter--;
                        }
                        shouldRepeat = listItem(isLast ? fallFinishCounter : loopCounter, ignoreCreationAndMove, repeatHitTiles);
                        if (shouldRepeat)
                        {
                            // A single true from any handler makes the whole pass repeat.
                            requireRepeatOfLogicFlow = true;
                        }
                        loopCounter.counter--;
                    });
                    lastLoopCounter = loopCounter;
                }
            });

            Task tryRepeat = TasksManager.CreateTask(false, fallFinishCounter);
            tryRepeat.AddAction(() =>
            {
                // Each collected tile becomes a starter with no members and is added to
                // ChangedTiles so the next pass processes it. ignoreCreationAndMove is true, so no
                // move is spent.
                if (requireRepeatOfLogicFlow)
                {
                    List<MatchResult> repeatHitTilesRes = new List<MatchResult>();
                    for (int i = 0; i < repeatHitTiles.Count; i++)
                    {
                        MatchResult res = new MatchResult();
                        res.starter = repeatHitTiles[i];
                        res.members = new List<Tile>();
                        repeatHitTilesRes.Add(res);
                        if (!ChangedTiles.Contains(repeatHitTiles[i]))
                        {
                            ChangedTiles.Add(repeatHitTiles[i]);
                        }
                    }
                    StartLogic(repeatHitTilesRes, true);
                }
                else
                {
                    OnMoveFinish();
                }
            });
        }

        /// <summary>
        /// objectsFallDownTimes is reset so the no-match spawning in StartMovmentNew starts
        /// counting again for the next move. The win check comes before the move check, so a win on
        /// the last move counts as a win.
        /// </summary>
        public void OnMoveFinish()
        {
            objectsFallDownTimes = 0;

            if (!OnlyLogic)
            {
                NearBoostEffects();
            }

            if (OnMoveFinishEvent != null)
            {
                OnMoveFinishEvent();
            }

            bool gameOver = false;

            // First win: listeners are told (true, false), item-collect events stop, and six
            // colours are allowed from now on. GameEndBoosts ends in StartLogic, which returns
            // here, so this branch is re-entered after each end-game pass until GameEndBoosts
            // calls OnGameWin.
            if (LevelObjectives.instance.DidWin())
            {
                if (OnGameOver != null)
                {
                    OnGameOver(true, false);
                }
                //Game over
                gameOver = true;

                dontSendItemCollectEvent = true;
                MaxColor = 6;
                //Make end game boosts
                if (!BeforeBoostsCall)
                {
                    // Recorded only on the first entry; later entries skip the panel.
                    BeforeBoostsCall = true;
                    MovesUsedBeforeEndMissles = MovesUsed;
                    if (!BotActive)
                    {
                        BeforeBoostsMessagePanel.Show(() =>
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
            else if (MovesUsed >= MaxMoves)
            {
                // Out of moves without a win. With OnlyLogic the method stops here, before the
                // no-moves panel.
                if (OnGameOver != null)
                {
                    OnGameOver(false, true);
                }
                gameOver = true;
                if (OnlyLogic)
                {
                    return;
                }
                OnNoMoreMoves();
            }

            if (gameOver)
            {
                MatchThree2Bot.Log("gameover 1");
                return;
            }

            // A board with no possible move is shuffled once with the visual effect. If a second
            // search still finds no hint, the method returns without re-enabling input.
            Hint hint = GetHint(true);
            if (hint == null)
            {
                Shuffle(true);
            }

            hint = GetHint(true);
            if (hint == null)
            {
                gameOver = true;
            }
            if (gameOver)
            {
                Debug.LogError("GAME OVER SHUFFLE WONT HELP");
                MatchThree2Bot.Log("gameover 2");
                return;
            }

            if (!BotActive)
            {
                StartCoroutine(ShowHint(GetHint(true)));
            }

            // On the normal path input comes back only here, after the win, loss and dead-board
            // cases have already returned.
            CanClick = true;
            if (OnCanClick != null)
            {
                OnCanClick();
            }
            OnMoveFinishTutorial();
            StartHint();
        }

        /// <summary>
        /// For non-bot games, updates the stored highest level and this level's best stars and best
        /// score, fills gameOverData and opens the game-over panel. Listeners get (true, true) in
        /// every case, bot included.
        /// </summary>
        public void OnGameWin()
        {
            if (!BotActive)
            {
                int levelMax = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
                bool didBeatMaxLevel = levelMax < LevelNumber;

                // Coins are given only when a level above the stored highest level is beaten, its
                // number is a multiple of 3 and the mode is NORMAL. Beating level 9 in normal mode
                // when the stored highest level is 8 gives coins; replaying level 9 later does
                // not.
                bool hasCoins = didBeatMaxLevel && LevelNumber % 3 == 0 && Common.GAME_MODE == Common.EGAME_MODE.NORMAL;


                if (didBeatMaxLevel)
                {
                    PlayerPrefs.SetInt("mlc" + Common.GetCurrentGameModePrefix(), LevelNumber);
                }

                int lastWinStars = PlayerPrefs.GetInt("lsta" + Common.GetCurrentGameModePrefix() + LevelNumber);
                int lastWinScore = PlayerPrefs.GetInt("lsco" + Common.GetCurrentGameModePrefix() + LevelNumber);

                int deltaStars = 0;

                // Only improvement counts. With 2 stars stored and 3 earned, deltaStars is 1 and 3
                // is stored; earning fewer stores nothing and leaves deltaStars at 0.
                if (lastWinStars < GetStarsCount())
                {
                    deltaStars = GetStarsCount() - lastWinStars;
                    PlayerPrefs.SetInt("lsta" + Common.GetCurrentGameModePrefix() + LevelNumber, GetStarsCount());

                }

                if (Common.GAME_MODE == Common.EGAME_MODE.HILL_EVENT)
                {
                    EventHillManager.LastWinStarsDelta = deltaStars;
                }
                if (Common.GAME_MODE == Common.EGAME_MODE.NORMAL)
                {
                    EventChestStars.LastWinStarsDelta = deltaStars;
                }

                if (lastWinScore < ScoreMade)
                {
                    PlayerPrefs.SetInt("lsco" + Common.GetCurrentGameModePrefix() + LevelNumber, ScoreMade);
                }

                //Calculate data preGameOwner:
                gameOverData.win = true;
                // movesUsed reports the snapshot taken before the end-game missiles.
                gameOverData.reward = hasCoins;
                gameOverData.score = ScoreMade;
                gameOverData.movesUsed = MovesUsedBeforeEndMissles;
                BubbleShooter.GameOverPanel.instnace.SetUp(gameOverData);
                
                // Level-progress events advance only on a new highest level. Star events receive
                // the delta, which is 0 when nothing improved.
                if (didBeatMaxLevel)
                {
                    EventStartLevelWithBoost.AddProgress(LevelNumber);
                    EventCompleteLevels.AddProgress(LevelNumber);
                }
                EventCollectStars.AddProgress(deltaStars);
                EventChestStars.AddProgress(deltaStars);
            }

            if (OnGameOver != null)
            {
                OnGameOver(true, true);
            }
        }
        /// <summary>
        /// The no-moves panel is shown only for real players with visuals on.
        /// </summary>
        void OnNoMoreMoves()
        {
            if (!OnlyLogic && !BotActive)
            {
                BubbleShooter.NoMovesPanel.instnace.Show();
            }
        }

        /// <summary>
        /// Tracks consecutive losses on one level. Losing level 12 when the stored lost level is 12
        /// adds one to the stored count; losing any other level stores that level with a count of
        /// 1. CanEase reads both values. Event progress is reset on every loss.
        /// </summary>
        public void OnGameLose()
        {
            if (!BotActive)
            {
                int levelLostMax = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
                int levelLostNewCount = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
                levelLostNewCount = LevelNumber == levelLostMax ? levelLostNewCount + 1 : 1;
                PlayerPrefs.SetInt("looslvl" + Common.GetCurrentGameModePrefix(), LevelNumber);
                PlayerPrefs.SetInt("looscou" + Common.GetCurrentGameModePrefix(), levelLostNewCount);
            }

            if (OnGameOver != null)
            {
                OnGameOver(false, true);
            }
            if (!OnlyLogic && !BotActive)
            {
                BubbleShooter.GameOverPanel.instnace.SetUp(false, false, ScoreMade, MovesUsed);
            }
            EventCompleteLevels.ResetProgress();
            EventCollectStars.ResetProgress();
            EventCollectItems.ResetProgress();
            EventStartLevelWithBoost.ResetProgress();
        }

        /// <summary>
        /// Gives moves back by lowering MovesUsed. With MaxMoves 20, MovesUsed 20 and amount 5,
        /// five moves remain. OnMoveFinish then re-runs the end-of-move checks, which re-enable
        /// input.
        /// </summary>
        public void OnMoreMoves(int amount)
        {
            gameOverData.boughtMoves = true;

            MovesUsed -= amount;
            UpdateMovesUI();
            OnMoveFinish();
        }

        #endregion

        /// <summary>
        /// Index into the score text colours; see CreateAddScoreText.
        /// </summary>
        int mLastColorIndex = 0;

        /// <summary>
        /// Hits the tiles of one pass's results. The caller's counter is raised on entry and
        /// lowered by the final task. A chain of tasks follows: choose the tiles to hit and handle
        /// boost combinations, play the combination effect, turn ChangeOnlyStarter matches into new
        /// objects, then build a hit tree and act on every hit tile. Each stage is gated on the
        /// counter the previous stage lowers.
        /// </summary>
        private void StartDestroy(List<MatchResult> shapesMatches,
            CounterByReferance counter, float startDelay, bool ignoreCreation = false)
        {
            counter.counter++;

            List<Tile> tilesToHit = new List<Tile>();

            // The first result's starter is the reference tile: the combination origin, the effect
            // position, and the point hit delays are measured from.
            Tile tileClicked = shapesMatches.Count > 0 ? shapesMatches[0].starter : null;

            // A boost combination applies only on player passes, and only when there is exactly
            // one result with exactly one member. That is the shape DestroyAndMoveRecursive builds
            // for two swapped boosts.
            bool clicked_on_boost = !ignoreCreation && shapesMatches.Count == 1 && shapesMatches[0].members.Count == 1;
            bool enlargeAndFade = false;

            System.Action actBoostEffect = null;
            bool forceBoost = false;

            List<Tile> allShapesTiles = new List<Tile>();
            // Gathers the members and starters of all results, adding a starter only when it is
            // not already present.
            for (int i = shapesMatches.Count - 1; i >= 0; i--)
            {
                allShapesTiles.AddRange(shapesMatches[i].members);

                if (!allShapesTiles.Contains(shapesMatches[i].starter))
                {
                    allShapesTiles.Add(shapesMatches[i].starter);
                }
                //for missle and color destroy
                if (shapesMatches[i].starter.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                {
                    // Bombs inside a colour-destroy result are flagged as hit by the player.
                    for (int j = 0; j < shapesMatches[i].members.Count; j++)
                    {
                        if (shapesMatches[i].members[j].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.BOMB)
                        {
                            shapesMatches[i].members[j].GetMainObject().hitByPlayerMove = true;
                        }
                    }
                }
            }

            // On player passes every non-jail object in the shapes is flagged hitByPlayerMove.
            // Cascade passes leave the flags unchanged.
            for (int i = allShapesTiles.Count - 1; i >= 0 && ignoreCreation == false; i--)
            {
                if (allShapesTiles[i].IsJail())
                {
                    continue;
                }
                PlayObjectBaseLogic mainObj = allShapesTiles[i].GetMainObject();
                mainObj.hitByPlayerMove = true;
            }

            //SET UI DATA Phase c:
            CounterByReferance destroyStartCounter = new CounterByReferance();
            // destroyStartCounter holds finishAdditionalEffect until this task has run, and for
            // combinations also until the boost-creation task has run.
            destroyStartCounter.counter++;
            Task showAnim = TasksManager.CreateTask(false, null);
            showAnim.AddAction(() =>
            {
                if (!clicked_on_boost)
                {
                    // Plain matches hit exactly the gathered shape tiles.
                    tilesToHit = allShapesTiles;
                }
                else
                {
                    int missleCount = 0;
                    int bombCount = 0;
                    int colorDestroyCount = 0;
                    int ColorSwitchCount = 0;
                    Tile colorDestroyRefTile = null;
                    Tile ColorSwitchRefTile = null;
                    Tile colorObjectRefTile = null;
                    Tile missleRefTile = null;

                    // Counts the boost kinds in the pair, skipping jail tiles, and remembers a
                    // tile for each kind. A colour destroy takes the other tile's colour as
                    // HitSubType: index 1's colour if it sits at index 0, otherwise index 0's.
                    for (int i = 0; i < allShapesTiles.Count; i++)
                    {
                        if (allShapesTiles[i].IsJail())
                        {
                            continue;
                        }
                        var mo = allShapesTiles[i].GetMainObject();
                        missleCount += (mo.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL || 
                            mo.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL) ? 1 : 0;
                        bombCount += (mo.MainType == PlayObjectBaseLogic.PlayObjectType.BOMB) ? 1 : 0;
                        colorDestroyCount += (mo.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY) ? 1 : 0;
                        ColorSwitchCount += (mo.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH) ? 1 : 0;
                        if (mo.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                        {
                            colorDestroyRefTile = allShapesTiles[i];
                            colorDestroyRefTile.GetMainObject().HitSubType = (i == 0? 
                                allShapesTiles[1].GetMainObject().SubType : allShapesTiles[0].GetMainObject().SubType);
                        }
                        else if (mo.MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH)
                        {
                            ColorSwitchRefTile = allShapesTiles[i];
                        }
                        else
                        {
                            colorObjectRefTile = allShapesTiles[i];
                            if (mo.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL || 
                                mo.MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL)
                            {
                                missleRefTile = allShapesTiles[i];
                            }
                        }
                    }

                    // Combination flags derived from the counts. forceBoost, passed into the hit
                    // tree, is set for missile, bomb and colour-destroy pairs but not for pairs
                    // that involve a colour switch.
                    bool missleAndMissle = missleCount > 1 && bombCount == 0 && colorDestroyCount == 0;
                    bool missleAndBomb = missleCount > 0 && bombCount > 0 && colorDestroyCount == 0;
                    bool bombAndBomb = bombCount > 1 && colorDestroyCount == 0;
                    bool colorDestroyAndMissle = missleCount > 0 && bombCount == 0 && colorDestroyCount == 1;
                    bool colorDestroyAndBomb = bombCount > 0 && colorDestroyCount == 1;
                    bool colorDestroyAndColorDestroy = colorDestroyCount > 1;

                    bool colorSwitchAndMissle = missleCount > 0 && bombCount == 0 && ColorSwitchCount == 1;
                    bool colorSwitchAndBomb = bombCount > 0 && ColorSwitchCount == 1;
                    bool colorSwitchAndColorSwitch = ColorSwitchCount > 1;
                    bool colorDestroyAndColorSwitch = colorDestroyCount > 0 && ColorSwitchCount > 0;

                    forceBoost = missleAndMissle || missleAndBomb || bombAndBomb || colorDestroyAndMissle || colorDestroyAndBomb || colorDestroyAndColorDestroy;

                    PlayObjectBaseLogic.PlayObjectType colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.NON;

                    // Any two colour boosts, of either kind, hit every tile on the board, and a
                    // sound plays 0.8 s later.
                    if (colorDestroyAndColorDestroy || colorSwitchAndColorSwitch || colorDestroyAndColorSwitch)
                    {
                        enlargeAndFade = true;
                        tilesToHit = Board.instance.GetAllTiles();
                        
                        TasksManager.CreateTimedTask(true, 0.8f, null).AddAction(() =>
                        {
                            Audio.instance.playSound("ObviNor2-2ColorDestroy", 0.05f);
                        });
                    }
                    else if (colorSwitchAndBomb)
                    {
                        // Colour switch with bomb. If the clicked tile does not hold the switch,
                        // the two objects trade tiles so that it does, and colorObjectRefTile then
                        // names the switch's old tile, which now holds the bomb. Every tile of the
                        // switch's HitSubType colour is hit, plus that tile, and each of them is
                        // later replaced by a bomb; see the removal rule below for which
                        // replacements remain.
                        enlargeAndFade = true;
                        colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.BOMB;

                        PlayObjectBaseLogic.PlayObjectColor col = colorObjectRefTile.GetMainObject().SubType;
                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH)
                        {
                            col = tileClicked.GetMainObject().SubType;

                            PlayObjectBaseLogic auxPlayClick = tileClicked.GetMainObject();
                            PlayObjectBaseLogic auxPlayCheckColor = ColorSwitchRefTile.GetMainObject();

                            auxPlayCheckColor.SetTile(tileClicked);
                            auxPlayClick.SetTile(ColorSwitchRefTile);
                            colorObjectRefTile = ColorSwitchRefTile;
                        }

                        tilesToHit = Board.instance.GetTilesOfColor(tileClicked.GetMainObject().HitSubType);
                        if (!tilesToHit.Contains(colorObjectRefTile))
                        {
                            tilesToHit.Add(colorObjectRefTile);
                        }

                    }
                    else if (colorSwitchAndMissle)
                    {
                        // Same as the bomb case, except the hit tiles are later replaced by
                        // missiles with a random direction.
                        enlargeAndFade = true;
                        colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;

                        PlayObjectBaseLogic.PlayObjectColor col = colorObjectRefTile.GetMainObject().SubType;
                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH)
                        {
                            col = tileClicked.GetMainObject().SubType;

                            PlayObjectBaseLogic auxPlayClick = tileClicked.GetMainObject();
                            PlayObjectBaseLogic auxPlayCheckColor = ColorSwitchRefTile.GetMainObject();

                            auxPlayCheckColor.SetTile(tileClicked);
                            auxPlayClick.SetTile(ColorSwitchRefTile);
                            colorObjectRefTile = ColorSwitchRefTile;
                        }

                        tilesToHit = Board.instance.GetTilesOfColor(tileClicked.GetMainObject().HitSubType);
                        if (!tilesToHit.Contains(colorObjectRefTile))
                        {
                            tilesToHit.Add(colorObjectRefTile);
                        }
                    }
                    else if (colorDestroyAndBomb)
                    {
                        // Colour destroy with bomb. The objects are rearranged so the colour
                        // destroy sits on the clicked tile, and every tile of the partner's colour
                        // is hit and later replaced by a bomb.
                        enlargeAndFade = true;
                        colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.BOMB;

                        PlayObjectBaseLogic.PlayObjectColor col = colorObjectRefTile.GetMainObject().SubType;
                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                        {
                            col = tileClicked.GetMainObject().SubType;

                            var auxPlayClick = tileClicked.GetMainObject();
                            var auxPlayCheckColor = colorDestroyRefTile.GetMainObject();

                            auxPlayCheckColor.SetTile(tileClicked);
                            auxPlayClick.SetTile(colorDestroyRefTile);
                        }
                        tilesToHit = Board.instance.GetTilesOfColor(col);

                    }
                    else if (colorDestroyAndMissle)
                    {
                        // As above, but the partner colour's tiles are replaced by missiles.
                        enlargeAndFade = true;
                        colorDestroyCreateBoostType = PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;

                        PlayObjectBaseLogic.PlayObjectColor col = colorObjectRefTile.GetMainObject().SubType;
                        if (tileClicked.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY)
                        {
                            col = tileClicked.GetMainObject().SubType;

                            var auxPlayClick = tileClicked.GetMainObject();
                            var auxPlayCheckColor = colorDestroyRefTile.GetMainObject();

                            auxPlayCheckColor.SetTile(tileClicked);
                            auxPlayClick.SetTile(colorDestroyRefTile);

                        }
                        tilesToHit = Board.instance.GetTilesOfColor(col);
                    }
                    else if (bombAndBomb)
                    {
                        // Two bombs hit the tiles GetAroundTiles returns for the clicked tile with
                        // argument 2. The effect spawns there when actBoostEffect runs.
                        enlargeAndFade = true;
                        tilesToHit = Board.instance.GetAroundTiles(tileClicked, 2);
                        actBoostEffect = () =>
                        {
                            Audio.instance.playSound("ObviNor-Bomb", 0.05f);
                            GameObject boostBombEff = GameObject.Instantiate<GameObject>(ReferanceHandler.instance.TwoBombsEffect,
                                tileClicked.transform.position,
                                ReferanceHandler.instance.TwoBombsEffect.transform.rotation);
                            boostBombEff.SetActive(true);
                        };
                    }
                    else if (missleAndBomb)
                    {
                        // Missile with bomb hits the clicked tile's row and column with argument
                        // 1. The effect fires three rockets in each direction: at the clicked tile
                        // and at one tile to either side of it.
                        enlargeAndFade = true;
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowX(tileClicked.GetX(), 1));
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowY(tileClicked.GetY(), 1));
                        actBoostEffect = () =>
                        {
                            Vector3 pos = tileClicked.GetPosition();
                            float wsize = Board.instance.GetWorldTileSize();
                            Sprite spriteToUse = (missleRefTile.GetMainObject().GetUI() as MissleUI).MainSprite.sprite;
                            // poses1 spreads positions along x and poses2 along y. The horizontal
                            // rockets use poses2 and the vertical rockets poses1, so each rocket
                            // lines up with a neighbouring row or column.
                            Vector3[] poses1 = new Vector3[] { pos + new Vector3(-wsize, 0, 0), pos, pos + new Vector3(wsize, 0, 0) };
                            Vector3[] poses2 = new Vector3[] { pos + new Vector3(0, -wsize, 0), pos, pos + new Vector3(0, wsize, 0) };
                            
                            Action<GameObject, Sprite> setSprite = (GameObject obj, Sprite spr) =>
                            {
                                var sprRends = obj.GetComponentsInChildren<SpriteRenderer>();
                                for (int i = 0; i < sprRends.Length; i++)
                                {
                                    sprRends[i].sprite = spr;
                                }
                            };

                            var missleBoostEffH = GameObject.Instantiate<GameObject>(ReferanceHandler.instance.HorizontalRocketEffect, poses2[0],
                                ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation);
                            missleBoostEffH.SetActive(true);
                            setSprite(missleBoostEffH, spriteToUse);

                            var missleBoostEffH2 = GameObject.Instantiate<GameObject>(ReferanceHandler.instance.HorizontalRocketEffect, poses2[1],
                                ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation);
                            missleBoostEffH2.SetActive(true);
                            setSprite(missleBoostEffH2, spriteToUse);

                            var missleBoostEffH3 = GameObject.Instantiate<GameObject>(ReferanceHandler.instance.HorizontalRocketEffect, poses2[2],
                                ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation);
                            missleBoostEffH3.SetActive(true);
                            setSprite(missleBoostEffH3, spriteToUse);



                            var missleBoostEffV = GameObject.Instantiate<GameObject>(ReferanceHandler.instance.VerticalRocketEffect, poses1[0],
                                ReferanceHandler.instance.VerticalRocketEffect.transform.rotation);
                            missleBoostEffV.SetActive(true);
                            setSprite(missleBoostEffV, spriteToUse);

                            var missleBoostEffV2 = GameObject.Instantiate<GameObject>(ReferanceHandler.instance.VerticalRocketEffect, poses1[1],
                                ReferanceHandler.instance.VerticalRocketEffect.transform.rotation);
                            missleBoostEffV2.SetActive(true);
                            setSprite(missleBoostEffV2, spriteToUse);

                            var missleBoostEffV3 = GameObject.Instantiate<GameObject>(ReferanceHandler.instance.VerticalRocketEffect, poses1[2],
                                ReferanceHandler.instance.VerticalRocketEffect.transform.rotation);
                            missleBoostEffV3.SetActive(true);
                            setSprite(missleBoostEffV3, spriteToUse);
                            
                            Audio.instance.playSound("ObviNor-Rocket", 0.05f);
                        };
                    }
                    else if (missleAndMissle)
                    {
                        // Two missiles hit the clicked tile's row and column with argument 0, with
                        // one rocket in each direction.
                        enlargeAndFade = true;
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowX(tileClicked.GetX(), 0));
                        tilesToHit = CombineTiles(tilesToHit, Board.instance.GetRowY(tileClicked.GetY(), 0));

                        actBoostEffect = () =>
                        {
                            Vector3 pos = tileClicked.GetPosition();
                            Sprite spriteToUse = (missleRefTile.GetMainObject().GetUI() as MissleUI).MainSprite.sprite;
                            Action<GameObject, Sprite> setSprite = (GameObject obj, Sprite spr) =>
                            {
                                var sprRends = obj.GetComponentsInChildren<SpriteRenderer>();
                                for (int i = 0; i < sprRends.Length; i++)
                                {
                                    sprRends[i].sprite = spr;
                                }
                            };

                            var missleBoostEffH = GameObject.Instantiate<GameObject>(ReferanceHandler.instance.HorizontalRocketEffect, pos,
                                ReferanceHandler.instance.HorizontalRocketEffect.transform.rotation);
                            missleBoostEffH.SetActive(true);
                            setSprite(missleBoostEffH, spriteToUse);

                            var missleBoostEffV = GameObject.Instantiate<GameObject>(ReferanceHandler.instance.VerticalRocketEffect, pos,
                                ReferanceHandler.instance.VerticalRocketEffect.transform.rotation);
                            missleBoostEffV.SetActive(true);
                            setSprite(missleBoostEffV, spriteToUse);
                            Audio.instance.playSound("ObviNor-Rocket", 0.05f);
                        };
                    }

                    // A lone colour destroy or colour switch on the clicked tile, not paired with
                    // the other colour kind, is kept while the rest of the pair is removed. With a
                    // lone colour switch, nothing in the shapes is removed here.
                    bool isOneColorDestroy = tileClicked.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY && colorDestroyCount == 1 && !colorDestroyAndColorSwitch;
                    bool isOneColorSwitch = tileClicked.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH && ColorSwitchCount == 1 && !colorDestroyAndColorSwitch;

                    for (int i = 0; i < allShapesTiles.Count && !isOneColorSwitch; i++)
                    {
                        if (allShapesTiles[i].IsJail())
                        {
                            continue;
                        }
                        PlayObjectBaseLogic mainObj = allShapesTiles[i].GetMainObject();
                        if (isOneColorDestroy && allShapesTiles[i].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY
                            && !colorDestroyAndColorSwitch)
                        {
                            continue;
                        }
                        if (isOneColorSwitch && allShapesTiles[i].GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH
                            && !colorDestroyAndColorSwitch)
                        {
                            continue;
                        }
                        // Removed without the usual break effect; the combination effect plays
                        // instead.
                        mainObj.DestroySelfDisableEffect();
                    }

                    // destroyStartBCounter gates the boost creation below on the combine
                    // animation. With OnlyLogic, or when enlargeAndFade is false, it is lowered at
                    // once.
                    CounterByReferance destroyStartBCounter = new CounterByReferance();
                    destroyStartBCounter.counter++;
                    //boosts effect:
                    Task additionalBoostEffect = TasksManager.CreateTask(false, null);
                    additionalBoostEffect.AddAction(() =>
                    {
                        if (enlargeAndFade && !OnlyLogic)
                        {

                            BoostCombineEffect.instance.SetTileClicked(tileClicked);
                            // The starter and the single member each play their part of the
                            // effect, told whether they sit on the clicked tile.
                            shapesMatches[0].starter.GetMainObject().OnBoostCombineEffect(shapesMatches[0].starter == tileClicked);
                            shapesMatches[0].members[0].GetMainObject().OnBoostCombineEffect(shapesMatches[0].members[0] == tileClicked);
                            BoostCombineEffect.instance.StartEffect(destroyStartBCounter, colorDestroyCount + ColorSwitchCount);
                            Audio.instance.playSound("ObviNor2-EndGameProjectile", 0.05f);
                        }
                        destroyStartBCounter.counter--;
                    });

                    // Emergency patch:!!
                    destroyStartCounter.counter++;
                    // destroyStartCounter gets a second hold here so the effect and hit stages
                    // also wait for the boost-creation task.
                    CounterByReferance destroyStartCCounter = new CounterByReferance();
                    destroyStartCCounter.counter++;
                    Task CreateLogically2Boosts = TasksManager.CreateTask(false, destroyStartBCounter);
                    CreateLogically2Boosts.AddAction(() =>
                    {
                        for (int i = 0; i < tilesToHit.Count; i++)
                        {
                            var playObj = tilesToHit[i].GetMainObject();
                            if (playObj != null)
                            {
                                // Hit objects suppress their own break effect, again because the
                                // combination effect replaces it.
                                playObj.disableBreakEffect = true;
                            }
                        }
                        if (colorDestroyCreateBoostType != PlayObjectBaseLogic.PlayObjectType.NON)
                        {
                            // For colour-destroy and colour-switch pairs with a bomb or missile,
                            // every hit tile's object is replaced by a bomb or a random-direction
                            // missile of the same colour and flagged as hit by the player.
                            // Afterwards only the clicked tile remains in the hit list, so the
                            // chain continues from there.
                            for (int i = 0; i < tilesToHit.Count; i++)
                            {
                                var type = PlayObjectBaseLogic.PlayObjectType.BOMB;
                                if (colorDestroyCreateBoostType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL)
                                {
                                    bool rand = RandomManager.GetRandom(0, 2) == 1;
                                    type = rand ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
                                }
                                var oldObject = tilesToHit[i].GetMainObject();
                                oldObject.DestroySelfDisableEffect(true, true);
                                var newGo = Board.instance.CommonCreateNewPlayObject(tilesToHit[i], type, oldObject.SubType, false, true);
                                newGo.OnShowCreationEffect(counter);
                                newGo.hitByPlayerMove = true;
                                //there is already an object that has been boost flagged, so we need to mark the second one as color destroy.
                                if (isOneColorDestroy)
                                {
                                    // With a lone colour destroy, each new boost is linked to it
                                    // through flagForColorDestroy.
                                    newGo.flagForColorDestroy = tileClicked.GetMainObject();
                                }

                                //already has been created early, dont make one
                                if (isOneColorSwitch && tilesToHit[i] != colorObjectRefTile)
                                {
                                    // With a lone colour switch, every new boost except the one on
                                    // colorObjectRefTile is removed immediately.
                                    newGo.DestroySelfDisableEffect(false, true);
                                }

                                dontSendItemCollectEvent = true;
                            }

                            tilesToHit = new List<Tile>() { tileClicked };
                        }

                        destroyStartCCounter.counter--;

                        destroyStartCounter.counter--;
                    });
                }
                destroyStartCounter.counter--;
            });

            System.Action CreateBoostFunc = null;
            // tilesToHit is reassigned inside task lambdas that run later. This copy is refreshed
            // in prepareHitList, after those tasks have run, so the hit stage sees the final list.
            List<Tile> myTilesToHit = tilesToHit;

            CounterByReferance destroyStartDCounter = new CounterByReferance();
            destroyStartDCounter.counter++;
            Task finishAdditionalEffect = TasksManager.CreateTask(false, destroyStartCounter);
            finishAdditionalEffect.AddAction(() =>
            {

                // Combination particle and sound effects, skipped with OnlyLogic.
                if (actBoostEffect != null && !OnlyLogic)
                {
                    actBoostEffect();
                }
                destroyStartDCounter.counter--;
            });

            CounterByReferance destroyStartECounter = new CounterByReferance();
            destroyStartECounter.counter++;
            Task prepareHitList = TasksManager.CreateTask(false, destroyStartDCounter);
            prepareHitList.AddAction(() =>
            {
                myTilesToHit = tilesToHit;

                int validCountToClick = myTilesToHit.Count;
                for (int i = 0; i < myTilesToHit.Count; i++)
                {
                    if (myTilesToHit[i].IsJail())
                    {
                        validCountToClick--;
                    }
                }
                    
                // Because && binds tighter than ||, this is true when the first result asks for
                // ChangeOnlyStarter on a non-combination pass, or when a second result asks for it
                // on any pass.
                bool clickApplyChangeBoostSwitch = !clicked_on_boost && (shapesMatches.Count >= 1 && (shapesMatches[0].actionType == MatchResult.EActionType.ChangeOnlyStarter) || shapesMatches.Count >= 2 && shapesMatches[1].actionType == MatchResult.EActionType.ChangeOnlyStarter);

                if (clickApplyChangeBoostSwitch)
                {
                    CounterByReferance destroyStartFCounter = new CounterByReferance();
                    destroyStartFCounter.counter++;
                    Task waitUntilReady = TasksManager.CreateTask(false, null);
                    waitUntilReady.AddAction(() =>
                    {
                        // For each ChangeOnlyStarter result whose members hold no boost, the
                        // members and the starter, jail tiles excluded, slide toward the starter's
                        // position. destroyStartFCounter holds until all of them have arrived.
                        for (int i = 0; i < shapesMatches.Count; i++)
                        {
                            MatchResult mr = shapesMatches[i];
                            if (mr.actionType != MatchResult.EActionType.ChangeOnlyStarter)
                            {
                                continue;
                            }
                            List<Tile> match = new List<Tile>(mr.members);
                            bool abord = false;
                            for (int j = 0; j < match.Count && !abord; j++)
                            {
                                if (match[j].GetMainObject().GetIsBoost())
                                {
                                    abord = true;
                                }
                            }
                            if (abord)
                            {
                                continue;
                            }
                            if (!match.Contains(mr.starter))
                            {
                                match.Add(mr.starter);
                            }
                            for (int j = 0; j < match.Count; j++)
                            {
                                if (match[j].IsJail())
                                {
                                    continue;
                                }
                                match[j].OnMoveToCenter(mr.starter.GetPosition(), destroyStartFCounter);
                            }
                        }
                        destroyStartFCounter.counter--;
                    });

                    // A second hold on destroyStartECounter keeps justCallAction waiting until
                    // CreateBoostFunc has been assigned.
                    destroyStartECounter.counter++;
                    CounterByReferance destroyStartGCounter = new CounterByReferance();
                    destroyStartGCounter.counter++;
                    Task CreateObject = TasksManager.CreateTask(false, destroyStartFCounter);
                    CreateObject.AddAction(() =>
                    {
                        CreateBoostFunc = () =>
                        {
                            for (int i = 0; i < shapesMatches.Count; i++)
                            {
                                MatchResult mr = shapesMatches[i];
                                if (mr.actionType != MatchResult.EActionType.ChangeOnlyStarter)
                                {
                                    continue;
                                }
                                var createOnTile = mr.starter;
                                // The new object is not placed over a boost. If the starter holds
                                // one, up to 100 random members are tried until one does not;
                                // after 100 tries the last pick is used.
                                for (int _maxtry = 0; _maxtry < 100 && createOnTile.GetMainObject().GetIsBoost(); _maxtry++)
                                {
                                    createOnTile = mr.members[RandomManager.GetRandom(0, mr.members.Count)];
                                }

                                // The old object is removed without its effect, and the result's
                                // changeMain and changeSub object is created in its place with its
                                // hit count tied to that tile.
                                createOnTile.GetMainObject().DestroySelfDisableEffect(true, createOnTile.GetMainObject().MainType != PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR);
                                var newGo = Board.instance.CommonCreateNewPlayObject(createOnTile, mr.changeMain, mr.changeSub, false, true);
                                newGo.OnShowCreationEffect(counter);
                                newGo.SetLogicHitCountOnTile(createOnTile);
                            }
                        };

                        destroyStartGCounter.counter--;
                        destroyStartECounter.counter--;
                    });
                }
                destroyStartECounter.counter--;
            });

            CounterByReferance destroyStartICounter = new CounterByReferance();
            destroyStartICounter.counter++;
            Task justCallAction = TasksManager.CreateTask(false, destroyStartECounter);
            justCallAction.AddAction(() =>
            {
                if (CreateBoostFunc != null)
                {
                    CreateBoostFunc();
                }
                destroyStartICounter.counter--;
            });

            CounterByReferance destroyStartHCounter = new CounterByReferance();
            destroyStartHCounter.counter++;
            Task createHitTasks = TasksManager.CreateTask(false, destroyStartICounter);
            createHitTasks.AddAction(() =>
            {
                // HitTreeData.CreateWithList turns the final hit list into a tree. SetHitTilesData
                // gives each tile its hit data and delay and collects those tiles, and each
                // collected tile then acts on its data, raising destroyStartHCounter until it is
                // done.
                HitTreeData hitTreeData = new HitTreeData();
                HitTreeData.CreateWithList(hitTreeData, myTilesToHit, forceBoost);

                List<Tile> hittedTiles = new List<Tile>();
                SetHitTilesData(hitTreeData, counter, hittedTiles, clicked_on_boost, tileClicked);

                for (int i = 0; i < hittedTiles.Count; i++)
                {
                    hittedTiles[i].ActHitTilesData(destroyStartHCounter, ignoreCreation);
                }
                destroyStartHCounter.counter--;
            });

            Task finishDestroy = TasksManager.CreateTask(false, destroyStartHCounter);
            finishDestroy.AddAction(() =>
            {
                counter.counter--;
            });
        }

        /// <summary>
        /// Walks the hit tree depth-first. For a boost combination, the top level's delays are
        /// replaced by distance from the clicked tile times 0.05 s, so a tile 3 columns and 4 rows
        /// away waits 5 × 0.05 = 0.25 s. Deeper levels keep their own delays. A child's subtree is
        /// followed only when SetDirectHitData returns true, and each tile is collected once.
        /// </summary>
        private void SetHitTilesData(HitTreeData root, CounterByReferance counter, List<Tile> hittedTiles, bool overrideDelay, Tile tileClicked)
        {
            for (int i = 0; i < root.childrens.Count; i++)
            {
                HitData data = root.childrens[i].hitData;
                Tile tile = data.tile;

                float delay = root.childrens[i].GetDelay();
                if (overrideDelay)
                {
                    delay = Vector3.Distance(new Vector3(tile.GetX(), tile.GetY()), new Vector3(tileClicked.GetX(), tileClicked.GetY())) * 0.05f;
                }

                bool returnReq = tile.SetDirectHitData(root.childrens[i], delay);
                if (returnReq)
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
        /// Handlers run from priority 8 down to 0, going backwards through the list within each
        /// priority, and stop as soon as one sets fillConsumed on the object. After that, missiles,
        /// bombs and colour destroys count as item events 0, 1 and 2, but only when the event is
        /// not blocked and the level is above the stored highest level.
        /// </summary>
        public void OnPlayobjectDestroyed(PlayObjectBaseLogic playobject)
        {
            for (int priority = 8; priority >= 0; priority--)
            {
                for (int i = OnPlayobjectDestroyedEvents.Count - 1; i >= 0; i--)
                {
                    if (OnPlayobjectDestroyedEvents[i].getPriotiy() == priority)
                    {
                        OnPlayobjectDestroyedEvents[i].action(playobject);
        
                        if (playobject.fillConsumed)
                        {
                            return;
                        }
                    }
                }
            }
        
            int eventType = -1;
            switch (playobject.MainType)
            {
                case PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL:
                case PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL:
                    eventType = 0;
                    break;
                case PlayObjectBaseLogic.PlayObjectType.BOMB:
                    eventType = 1;
                    break;
                case PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY:
                    eventType = 2;
                    break;
            }

            bool beatCurrentMaxLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix()) < LevelNumber;

            if (eventType != -1 && !dontSendItemCollectEvent && beatCurrentMaxLevel)
            {
                EventCollectItems.AddProgress(eventType);
            }
        }

        /// <summary>
        /// Slides one object's UI to its current tile, so SetTile must already have run. Progress
        /// is elapsed time divided by startSpeed × tile distance, and startSpeed shrinks 8% each
        /// frame, so the object speeds up. With MoveDownSpeed 0.08 and one tile of distance, the
        /// first frame's denominator is 0.16 s. Distances of 0.01 or less finish at once. OnFinish
        /// runs before the counter is released.
        /// </summary>
        public IEnumerator MoveObjectToTile(PlayObjectBaseUI playObject, int delayIndex, CounterByReferance counter, Action OnFinish = null)
        {

            counter.counter++;
            float startTime = Time.time;
            float normalize = 0;

            Vector3 fromPos = playObject.transform.localPosition;
            Vector3 toPos = GraphicHelper.GetPositionInBoardLocal(playObject.objectLogic.CurrentTile.GetX(), playObject.objectLogic.CurrentTile.GetY());
            float distance = Vector3.Distance(fromPos, toPos);

            float tilesDistance = Vector3.Distance(fromPos, toPos) / Board.instance.GetTileSize();


            float startSpeed = MoveDownSpeed * 2;
            while (normalize < 1 && distance > 0.01f)
            {
                normalize = (Time.time - startTime) / (startSpeed * tilesDistance);
                startSpeed *= 0.92f;
                normalize = normalize > 1 ? 1 : normalize;
                playObject.transform.localPosition = Vector3.Lerp(fromPos, toPos, normalize);
                yield return null;
            }

            if (OnFinish != null)
            {
                OnFinish();
            }
            counter.counter--;
        }

        /// <summary>
        /// Each tile is added once per collection period.
        /// </summary>
        public void OnTileChanged(Tile tile)
        {
            if (!ChangedTiles.Contains(tile))
            {
                ChangedTiles.Add(tile);
            }
        }

        /// <summary>
        /// Keeps FreeTiles a duplicate-free set that follows the reported free state.
        /// </summary>
        public void OnTileFree(Tile tile, bool free)
        {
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

        /// <summary>
        /// Movement passes since the last OnMoveFinish. From the fourth pass within one move, new
        /// cubes are recoloured so they do not form matches.
        /// </summary>
        private int objectsFallDownTimes = 0;
        /// <summary>
        /// Simulates gravity on the logical board in rounds, and only then animates. Each round
        /// fills free tiles from the tile linked through TileAbove, then by sliding from diagonal
        /// neighbours, and spawns new objects on free creation spots. Every object's path is stored
        /// as one phase per round. When nothing more moves, new cubes may be recoloured and all
        /// objects animate together; after they settle, OnFallDownFinishRecursive fires and
        /// DestroyAndMoveRecursive(true) continues the cascade.
        /// </summary>
        private IEnumerator StartMovmentNew(CounterByReferance counter)
        {
            counter.counter++;
            CounterByReferance movementCounter = new CounterByReferance();

            Dictionary<int, Tile> lowestTilesByX = new Dictionary<int, Tile>();
            List<Tile> lowestTiles = new List<Tile>();

            List<PlayObjectBaseLogic> playObjectsToMoveDown = new List<PlayObjectBaseLogic>();

            Dictionary<PlayObjectBaseLogic, List<PlayObjectMovePhase>> moveActions = new Dictionary<PlayObjectBaseLogic, List<PlayObjectMovePhase>>();

            int movesCounter = 0;
            bool anythingMoved = false;
            bool tookFromSides = false;
            List<PlayObjectBaseLogic> newPlayObjectsForManipulate = new List<PlayObjectBaseLogic>();
            do
            {
                anythingMoved = false;
                playObjectsToMoveDown.Clear();
                List<Tile> emptyTiles = new List<Tile>();
                do
                {
                    List<Tile> emptyTilesInColumns = new List<Tile>();
                    lowestTilesByX.Clear();
                    lowestTiles.Clear();
                    tookFromSides = false;
                    // For each column that has free tiles, keeps the free tile with the smallest
                    // Y.
                    for (int i = 0; i < FreeTiles.Count; i++)
                    {
                        if (!lowestTilesByX.ContainsKey(FreeTiles[i].GetX()))
                        {
                            lowestTilesByX.Add(FreeTiles[i].GetX(), FreeTiles[i]);
                        }
                        if (lowestTilesByX[FreeTiles[i].GetX()].GetY() > FreeTiles[i].GetY() && FreeTiles[i].IsFree())
                        {
                            lowestTilesByX[FreeTiles[i].GetX()] = FreeTiles[i];
                        }
                    }

                    foreach (var item in lowestTilesByX.Values)
                    {
                        lowestTiles.Add(item);
                    }


                    for (int i = 0; i < lowestTiles.Count; i++)
                    {
                        int x = lowestTiles[i].GetX();
                        Tile below = null;
                        Tile originalEmpty = null;
                        // Scans in increasing Y from that tile. At each step the tile at y - 1 is
                        // the candidate to fill, and the tile TileAbove links to, or the candidate
                        // itself when there is none, supplies the object.
                        for (int y = lowestTiles[i].GetY(); y < Board.instance.BoardTiles[x].Count; y++)
                        {
                            PlayObjectBaseLogic fallDownObj = null;

                            originalEmpty = Board.GetTile(x, y - 1);
                            bool revert = false;
                            if (originalEmpty == null)
                            {
                                continue;
                            }

                            below = originalEmpty.TileAbove == null ? originalEmpty : originalEmpty.TileAbove;
                            // A free creation spot is queued for spawning. An occupied one sets
                            // revert, so after its object moves into the candidate the same Y is
                            // scanned again.
                            if (below.IsCreationSpot)
                            {
                                if (below.IsFree())
                                {
                                    originalEmpty = below;
                                    if (!originalEmpty.IsExist())
                                    {
                                        continue;
                                    }
                                    if (!emptyTiles.Contains(originalEmpty))
                                    {
                                        emptyTiles.Add(originalEmpty);
                                    }
                                }
                                else
                                {
                                    revert = true;
                                }
                            }


                            if (!originalEmpty.IsExist())
                            {
                                continue;
                            }

                            if (!originalEmpty.IsFree())
                            {
                                continue;
                            }

                            fallDownObj = fallDownObj == null ? below.GetFallDownObject() : fallDownObj;

                            // Nothing above to drop, so the empty tile is kept for the side-fill
                            // step.
                            if (fallDownObj == null)
                            {
                                //check left & right
                                if (!emptyTilesInColumns.Contains(originalEmpty))
                                {
                                    emptyTilesInColumns.Add(originalEmpty);
                                }
                                continue;
                            }

                            // An object moves at most one step per round; later rounds move it
                            // further.
                            if (!playObjectsToMoveDown.Contains(fallDownObj))
                            {
                                playObjectsToMoveDown.Add(fallDownObj);
                            }
                            else
                            {
                                continue;
                            }
                            fallDownObj.SetTile(originalEmpty);

                            if (revert)
                            {
                                y--;
                            }
                            anythingMoved = true;
                        }
                    }
                    // Bubble sort by Y, largest first, so side filling works from the highest Y
                    // down.
                    if (emptyTilesInColumns.Count > 1)
                    {
                        bool repeat;
                        do
                        {
                            repeat = false;
                            for (int i2 = emptyTilesInColumns.Count - 2; i2 >= 0; i2--)
                            {
                                Tile currentEmptyCompare = emptyTilesInColumns[i2 + 1];
                                Tile currentEmpty = emptyTilesInColumns[i2];
                                if (currentEmptyCompare.GetY() > currentEmpty.GetY())
                                {
                                    emptyTilesInColumns[i2 + 1] = currentEmpty;
                                    emptyTilesInColumns[i2] = currentEmptyCompare;
                                    repeat = true;
                                }
                            }
                        } while (repeat);
                    }

                    for (int ii = 0; ii < emptyTilesInColumns.Count; ii++)
                    {
                        Tile currentEmpty = emptyTilesInColumns[ii];
                        PlayObjectBaseLogic FallDownPlayObject = null;
                        bool otherMoveable = false;
                        bool otherBlocked = false;

                        // When AboveHaveFromSides is true, the TileAbove chain is walked toward a
                        // creation spot and stops at a movable object, a blocked tile or a free
                        // creation spot. If a movable object or free creation spot is found that
                        // way, or the tile is itself a creation spot, side filling is skipped and
                        // vertical filling handles the tile.
                        bool FromLeft = currentEmpty.AboveHaveFromSides();
                        bool otherCreation = currentEmpty.IsCreationSpot;
                        Tile tileAbove = currentEmpty;
                        while (!tileAbove.IsCreationSpot && FromLeft)
                        {
                            tileAbove = tileAbove.TileAbove;
                            otherMoveable = tileAbove.GetFallDownObject() != null;
                            otherBlocked = tileAbove.IsBlocked();
                            otherCreation = tileAbove.IsExist() && tileAbove.IsFree() && tileAbove.IsCreationSpot;
                            if (otherMoveable || otherBlocked || otherCreation)
                            {
                                break;
                            }
                        }

                        if (otherMoveable || otherCreation)
                        {
                            continue;
                        }

                        //take from sides
                        Tile downRight = Board.GetTile(currentEmpty.GetX() - 1, currentEmpty.GetY() + 1, true);
                        // The two diagonal neighbours at X - 1 and X + 1, both at Y + 1. One is
                        // chosen at random, and the other is used when the first has no object
                        // that may slide sideways.
                        Tile downLeft = Board.GetTile(currentEmpty.GetX() + 1, currentEmpty.GetY() + 1, true);

                        var objRight = downRight != null ? downRight.GetFallDownObjectForSides() : null;
                        var objLeft = downLeft != null ? downLeft.GetFallDownObjectForSides() : null;

                        List<PlayObjectBaseLogic> objList = new List<PlayObjectBaseLogic>() { objRight, objLeft };
                        PlayObjectBaseLogic objFinal = null;
                        do
                        {
                            int ranIndex = RandomManager.GetRandom(0, objList.Count);
                            objFinal = objList[ranIndex];
                            objList.RemoveAt(ranIndex);
                        } while (objList.Count > 0 && objFinal == null);
                        if (objFinal != null)
                        {
                            FallDownPlayObject = objFinal;
                        }

                        //skip non existing
                        if (FallDownPlayObject == null)
                        {
                            continue;
                        }

                        if (!playObjectsToMoveDown.Contains(FallDownPlayObject))
                        {
                            playObjectsToMoveDown.Add(FallDownPlayObject);
                        }
                        else
                        {
                            continue;
                        }
                        FallDownPlayObject.SetTile(currentEmpty);

                        // A side move repeats the inner scan, because it frees the tile the object
                        // came from.
                        tookFromSides = true;
                    }
                } while (tookFromSides);



                // Every queued creation spot gets a new object from SpawnNewPlayObject, and new
                // normal cubes are kept for recolouring.
                for (int ii = 0; ii < emptyTiles.Count; ii++)
                {
                    //if empty tile is empty spawn a play object and move it vertically down
                    Tile currentEmpty = emptyTiles[ii];

                    //1. get a new play object object
                    PlayObjectBaseLogic fallDownObject = SpawnNewPlayObject(currentEmpty);

                    if (fallDownObject.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                    {
                        newPlayObjectsForManipulate.Add(fallDownObject);
                    }

                    if (!playObjectsToMoveDown.Contains(fallDownObject))
                    {
                        playObjectsToMoveDown.Add(fallDownObject);
                    }
                    else
                    {
                        continue;
                    }

                    fallDownObject.SetTile(currentEmpty);
                    anythingMoved = true;
                }
                // Timelines are aligned by round. An object first moved in round k gets k hide
                // phases, every moved object adds one move phase to its tile's position, and
                // objects not moved this round are padded with a hide phase. An object moving in
                // rounds 0 and 2 ends with move, hide, move; one spawned in round 1 ends with
                // hide, move.
                for (int ii = 0; ii < playObjectsToMoveDown.Count; ii++)
                {
                    //new 
                    if (!moveActions.ContainsKey(playObjectsToMoveDown[ii]))
                    {
                        moveActions.Add(playObjectsToMoveDown[ii], new List<PlayObjectMovePhase>());
                        for (int i = 0; i < movesCounter; i++)
                        {
                            PlayObjectMovePhase actionHide = new PlayObjectMovePhase();
                            actionHide.type = PlayObjectMovePhase.ActionType.hide;
                            moveActions[playObjectsToMoveDown[ii]].Add(actionHide);
                        }
                    }

                    PlayObjectMovePhase actionMove = new PlayObjectMovePhase();
                    actionMove.type = PlayObjectMovePhase.ActionType.move;
                    actionMove.pos = playObjectsToMoveDown[ii].CurrentTile.GetLocalPositionForPlayObject();
                    moveActions[playObjectsToMoveDown[ii]].Add(actionMove);
                }

                movesCounter++;
                List<PlayObjectBaseLogic> playObjectsToMoveDown_keys = new List<PlayObjectBaseLogic>(moveActions.Keys);
                for (int ii = 0; ii < playObjectsToMoveDown_keys.Count; ii++)
                {
                    var currentObj = playObjectsToMoveDown_keys[ii];
                    var actionList = moveActions[currentObj];

                    while (actionList.Count < movesCounter)
                    {
                        PlayObjectMovePhase actionHide = new PlayObjectMovePhase();
                        actionHide.type = PlayObjectMovePhase.ActionType.hide;
                        actionList.Add(actionHide);
                    }
                }
            }
            while ((lowestTiles.Count > 0) && (anythingMoved || tookFromSides));

            // Counted once per movement pass; OnMoveFinish resets it.
            objectsFallDownTimes++;
            // The fourth and every later fall within one move passes forceNoMatch as true.
            ManipulatefallingObjects(newPlayObjectsForManipulate, objectsFallDownTimes >= 4);

            //#Call move for each objct
            List<PlayObjectBaseLogic> movePlayObjects = new List<PlayObjectBaseLogic>(moveActions.Keys);
            // Per-column stack height for new objects entering from above. Keys exist only for
            // columns 0 to 8, so X must stay in that range.
            Dictionary<int, int> raiseX = new Dictionary<int, int>() { { 0, 0 }, { 1, 0 }, { 2, 0 }, { 3, 0 }, { 4, 0 }, { 5, 0 }, { 6, 0 }, { 7, 0 }, { 8, 0 }, };
            for (int i = 0; i < movePlayObjects.Count; i++)
            {
                StartCoroutine(MoveObjectToTiles(movePlayObjects[i], moveActions[movePlayObjects[i]], movementCounter, raiseX));
            }

            // Waits until every MoveObjectToTiles coroutine has released movementCounter.
            while (!movementCounter.IsFinish())
            {
                yield return null;
            }
            counter.counter--;
            if (OnFallDownFinishRecursive != null)
            {
                OnFallDownFinishRecursive();
            }

            DestroyAndMoveRecursive(true);
        }

        /// <summary>
        /// Plays one object's phase list. A new object without UI gets one created, hidden, and
        /// placed above its first move target. A move lasts 0.07 s per tile travelled. A hide phase
        /// waits 0.07 s without moving, which keeps the object in step with the objects that move
        /// in that round.
        /// </summary>
        private IEnumerator MoveObjectToTiles(PlayObjectBaseLogic playObject, List<PlayObjectMovePhase> actions, CounterByReferance counter, Dictionary<int, int> raiseX)
        {
            counter.counter++;
            bool firstMove = false;
            var ui = playObject.GetUI();
            if (ui == null)
            {
                ui = playObject.CreatePlayObjectUI();
                ui.OnCreate(playObject);
                ui.Init();
                ui.gameObject.SetActive(false);
                for (int i = 0; i < actions.Count; i++)
                {
                    if (actions[i].type != PlayObjectMovePhase.ActionType.move)
                    {
                        continue;
                    }

                    // raiseX counts new objects per column, so the first starts 1.5 tiles above
                    // its target, the second 2 and the third 2.5, stacked rather than on top of
                    // each other.
                    Vector3 finalPos = ((actions[i].pos + (Vector3.up * Board.instance.GetTileSize() * (1 + 0.5f * ++raiseX[ui.objectLogic.CurrentTile.GetX()]))));
                    ui.transform.localPosition = finalPos;

                    break;
                }
            }

            for (int i = 0; i < actions.Count; i++)
            {
                bool canMultiplyDistance = true;
                if (!firstMove && actions[i].type == PlayObjectMovePhase.ActionType.move)
                {
                    firstMove = true;
                    // The object is shown at its first move, so objects spawned in later rounds
                    // stay invisible during their leading hide phases.
                    if (!ui.gameObject.activeSelf)
                    {
                        ui.gameObject.SetActive(true);
                    }
                }
                if (actions[i].type == PlayObjectMovePhase.ActionType.hide)
                {
                    firstMove = false;
                    canMultiplyDistance = false;
                }
                float actionDuration = 0.07f;
                float startTime = Time.time;
                float normalize = 0;

                Vector3 fromPos = ui.transform.localPosition;
                Vector3 toPos = actions[i].pos;

                float multiplyDistance = 1;
                if (canMultiplyDistance)
                {
                    float distance = Vector3.Distance(fromPos, toPos);
                    multiplyDistance = distance / Board.instance.GetTileSize();
                }

                while (normalize < 1)
                {
                    normalize = (Time.time - startTime) / (actionDuration * multiplyDistance);
                    normalize = normalize > 1 ? 1 : normalize;

                    if (actions[i].type != PlayObjectMovePhase.ActionType.hide)
                    {
                        ui.transform.localPosition = Vector3.Lerp(fromPos, toPos, normalize);
                    }

                    if (normalize < 1)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }
                // The object comes to rest when a move phase is the last phase or is followed by a
                // hide. Its landing callbacks run at each such point.
                var match = actions.Count - 1 == i && actions[i].type == PlayObjectMovePhase.ActionType.move //end and move noraml
                    ||
                    actions.Count - 1 > i && actions[i + 1].type == PlayObjectMovePhase.ActionType.hide && actions[i].type == PlayObjectMovePhase.ActionType.move; //in should be hidden and currently not hidden
                if (match)
                {
                    playObject.OnMoveDownFinish();
                    ui.StartCoroutine(ui.OnFinishFallDown());
                }

            }
            counter.counter--;
        }

        /// <summary>
        /// The default "null" string means reuse the static LevelJson; any other string is parsed
        /// and replaces it. HardnessLevel must be set before handleRulesJson reads it, and an Hmode
        /// other than e, m or h leaves the previous value.
        /// </summary>
        public void ReadLevelJson(string leveljson = "null")
        {
            //load json:
            if (leveljson != "null")
            {
                LevelJson = JSON.Parse(leveljson).AsObject;
            }

            EnableEaseAtLevel = int.Parse(LevelJson["Mease"].Value) == 1;

            if (LevelJson["Hmode"].Value == "e")
            {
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

            handleRulesJson(LevelJson["rules"].AsObject);
            Board.instance.TileDatas = ConvertJsonToTileData(LevelJson["board"].AsObject);
            objectives = GetObjectivesDataFromLevelJson(LevelJson["objs"].AsObject);
        }

        /// <summary>
        /// Example: moves 25 with Hmode "e" gives 28 moves. A score of 5000 × 28 / 50 gives a
        /// TargetScore of 2800. RepeatCount 1 makes MaxMoves 25, and a hill or tree event cuts that
        /// to (int)17.5 = 17. boardSize is fixed at 50 for this scaling.
        /// </summary>
        private void handleRulesJson(JSONClass json)
        {
            int boardSize = 50;
            float movesAmount = int.Parse(json["moves"].Value) + HardnessLevel * 3;
            int score = int.Parse(json["score"].Value);

            float fill = movesAmount / boardSize;
            int finalScore = (int)(score * fill);

            MaxColor = int.Parse(json["colors"].Value);
            MaxMoves = (int)movesAmount - 3 * RepeatCount;

            if (Common.GAME_MODE == Common.EGAME_MODE.HILL_EVENT || Common.GAME_MODE == Common.EGAME_MODE.TREE_EVENT)
            {
                MaxMoves = (int)(MaxMoves * 0.7f);
            }
            MovesUsed = 0;
            TargetScore = finalScore;
        }

        /// <summary>
        /// Reads each objective by index; type and count must parse as integers.
        /// </summary>
        public static List<ObjectiveData> GetObjectivesDataFromLevelJson(JSONClass json)
        {
            List<ObjectiveData> ret = new List<ObjectiveData>();
            for (int i = 0; i < json.Count; i++)
            {
                ObjectiveData tmp = new ObjectiveData();
                tmp.type = int.Parse(json[i]["type"]);
                tmp.count = int.Parse(json[i]["count"]);

                ret.Add(tmp);

            }
            return ret;
        }

        public static PlayObjectBaseLogic.PlayObjectType ConvertMainType(PlayObject.PlayObjectType oldType)
        {
            return (PlayObjectBaseLogic.PlayObjectType)oldType;
        }

        /// <summary>
        /// Values above 10000 become 1; all others are cast unchanged.
        /// </summary>
        public static PlayObjectBaseLogic.PlayObjectType ConvertMainType(int oldType)
        {
            if (oldType > 10000)
            {
                oldType = 1;
            }
            return (PlayObjectBaseLogic.PlayObjectType)oldType;
        }

        /// <summary>
        /// Colours above 5 are clamped to 5.
        /// </summary>
        public static PlayObjectBaseLogic.PlayObjectColor ConvertSubType(PlayObject.PlayObjectColor oldType)
        {
            return (PlayObjectBaseLogic.PlayObjectColor)((int)oldType > 5 ? 5 : (int)oldType);
        }

        /// <summary>
        /// X, Y, M and S must parse as integers. B may be missing or empty, in which case it counts
        /// as 0. A tile exists when its M or S value is positive.
        /// </summary>
        public static List<TileData> ConvertJsonToTileData(JSONClass json)
        {
            List<TileData> ret = new List<TileData>();
            for (int i = 0; i < json.Count; i++)
            {
                TileData tileData = new TileData();
                
                tileData.X = int.Parse(json[i]["X"]);
                tileData.Y = int.Parse(json[i]["Y"]);

                //USED ONLY FOR JSONS FROM EDITOR:
                int mainType = int.Parse(json[i]["M"]);
                int frontType = int.Parse(json[i]["S"]);
                int backType = string.IsNullOrEmpty(json[i]["B"].Value) ? 0 : int.Parse(json[i]["B"]);
                tileData.Exist = mainType > 0 || frontType > 0;

                //USED ONLY FOR JSON FROM EDITOR
                tileData.MainPlayObject = mainType;
                tileData.FrontPlayObject = frontType;
                tileData.BackPlayObject = backType;

                ret.Add(tileData);
            }
            return ret;
        }

        /// <summary>
        /// activeHint is the hint ShowHint may still animate. hintCountIndex does the same job for
        /// the tile-list variant.
        /// </summary>
        private Hint activeHint = null;
        private int hintCountIndex = 0;

        /// <summary>
        /// Picks a random best hint and, for players, animates it after a delay. Replacing
        /// activeHint stops any earlier animation at its next check.
        /// </summary>
        void StartHint()
        {
            activeHint = GetHint(true);
            if (!BotActive)
            {
                StartCoroutine(ShowHint(activeHint));
            }
        }

        /// <summary>
        /// Clearing activeHint makes any running ShowHint stop at its next check.
        /// </summary>
        private void StopHint()
        {
            activeHint = null;
        }

        /// <summary>
        /// Does nothing if the PlayerPrefs flag read first equals 1. After 5 s, if the hint is
        /// still current and its object exists, the object moves 30% of the way toward the centre
        /// tile in 0.15 s, shakes between 30% and 20% four times at 0.1 s each, and returns in 0.15
        /// s, about 0.7 s in all. It restarts through StartHint if the hint is still current.
        /// </summary>
        private IEnumerator ShowHint(Hint hint)
        {
            if (PlayerPrefs.GetInt("hntdis") == 1)
            {
                yield break;
            }

            Hint currentHint = hint;

            yield return new WaitForSeconds(5);
            // Any move, shuffle or new hint changes activeHint during the wait and cancels this
            // animation.
            if (activeHint != hint || hint == null || hint.move == null || hint.move.GetMainObject() == null)
            {
                yield break;
            }
            var playObject = hint.move.GetMainObject().GetUI();
            playObject.OnSwitch(true);
            Vector3 startPos = playObject.transform.position;
            Vector3 direction = hint.center.transform.position - startPos;
            direction.z = 0;
            Vector3 targetPosA = (startPos + direction * 0.3f);
            Vector3 targetPosB = (startPos + direction * 0.2f);
            float durationA = 0.15f;
            float durationB = 0.05f * 2;
            float startTime = Time.time;
            float normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null)
            {
                normalize = (Time.time - startTime) / durationA;
                playObject.transform.position = Vector3.Lerp(startPos, targetPosA, normalize);

                yield return null;
            }
            startTime = Time.time;
            normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null)
            {
                normalize = (Time.time - startTime) / durationB;
                playObject.transform.position = Vector3.Lerp(targetPosA, targetPosB, normalize);

                yield return null;
            }
            startTime = Time.time;
            normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null)
            {
                normalize = (Time.time - startTime) / durationB;
                playObject.transform.position = Vector3.Lerp(targetPosB, targetPosA, normalize);
                yield return null;
            }
            startTime = Time.time;
            normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null)
            {
                normalize = (Time.time - startTime) / durationB;
                playObject.transform.position = Vector3.Lerp(targetPosA, targetPosB, normalize);
                yield return null;
            }
            startTime = Time.time;
            normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null)
            {
                normalize = (Time.time - startTime) / durationB;
                playObject.transform.position = Vector3.Lerp(targetPosB, targetPosA, normalize);
                yield return null;
            }
            startTime = Time.time;
            normalize = 0;
            while (normalize < 1 && activeHint == hint && playObject != null)
            {
                normalize = (Time.time - startTime) / durationA;
                playObject.transform.position = Vector3.Lerp(targetPosA, startPos, normalize);
                yield return null;
            }
            if (playObject != null)
            {
                playObject.transform.position = startPos;
                playObject.OnSwitch(false);
            }
            if (activeHint == hint)
            {
                StartHint();
            }
        }

        /// <summary>
        /// Tile-list variant, cancelled through hintCountIndex. After 7 s, and then every 3 s while
        /// input is allowed, all listed objects pulse to 1.1× scale twice at 0.3 s per pulse, and
        /// their scales are then restored.
        /// </summary>
        private IEnumerator ShowHint(List<Tile> hintTiles)
        {
            if (PlayerPrefs.GetInt("hntdis") == 1)
            {
                yield break;
            }

            int myIndex = ++hintCountIndex;
            yield return new WaitForSeconds(7);

            while (hintCountIndex == myIndex && CanClick && hintTiles[0].GetMainObject() != null)
            {
                yield return new WaitForSeconds(3);

                if (hintCountIndex != myIndex || !CanClick || hintTiles[0].GetMainObject() == null)
                {
                    yield break;
                }


                float startTime = Time.time;
                float normalize = 0;

                Vector3 startScale = hintTiles[0].GetMainObject().GetUI().transform.localScale;

                float durationA = 0.3f;
                while (normalize < 1 && hintCountIndex == myIndex && CanClick)
                {
                    normalize = (Time.time - startTime) / durationA;
                    normalize = normalize > 1 ? 1 : normalize;

                    if (normalize < 0.5f)
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            var transform = hintTiles[i].GetMainObject().GetUI().transform;
                            transform.localScale = Vector3.Lerp(startScale, startScale * 1.1f, normalize * 2);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            var transform = hintTiles[i].GetMainObject().GetUI().transform;
                            transform.localScale = Vector3.Lerp(startScale * 1.1f, startScale, (normalize - 0.5f) * 2);
                        }
                    }
                    yield return null;
                }

                startTime = Time.time;
                normalize = 0;

                while (normalize < 1 && hintCountIndex == myIndex && CanClick)
                {
                    normalize = (Time.time - startTime) / durationA;
                    normalize = normalize > 1 ? 1 : normalize;

                    if (normalize < 0.5f)
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            var transform = hintTiles[i].GetMainObject().GetUI().transform;
                            transform.localScale = Vector3.Lerp(startScale, startScale * 1.1f, normalize * 2);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < hintTiles.Count; i++)
                        {
                            var transform = hintTiles[i].GetMainObject().GetUI().transform;
                            transform.localScale = Vector3.Lerp(startScale * 1.1f, startScale, (normalize - 0.5f) * 2);
                        }
                    }

                    yield return null;
                }

                for (int i = 0; i < hintTiles.Count; i++)
                {
                    if (hintTiles[i].GetMainObject() != null)
                    {
                        hintTiles[i].GetMainObject().GetUI().transform.localScale = startScale;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a playable board. Within a budget of 500 steps shared by both loops, tiles
        /// already in a three are recoloured until none are. If there is still no hint, usable
        /// objects are swapped in pairs of different colours; the result is kept if it gives a hint
        /// and no ready match, otherwise it is swapped back and retried. With a hint the board is
        /// redrawn, optionally with the shake effect, and OnMoveFinish, StartHint and CanClick
        /// follow; without one the game is lost.
        /// </summary>
        private void Shuffle(bool visual)
        {
            int safetyBreaker = 500;
            List<Tile> allUsabelTiles = new List<Tile>();
            List<Tile> matchThreeTiles = new List<Tile>();
            List<ShuffleReferance> shuffleRefs = new List<ShuffleReferance>();
            Hint hint = null;
            while (true)
            {
                safetyBreaker--;
                if (safetyBreaker < 0)
                {
                    Debug.LogError(" start break ");
                    break;
                }

                allUsabelTiles.Clear();
                matchThreeTiles.Clear();
                for (int i = 0; i < Board.MaxBoardCells; i++)
                {
                    for (int j = 0; j < Board.MaxBoardCells; j++)
                    {
                        Tile tileA = Board.instance.BoardTiles[i][j];
                        if (tileA.CanUseForShuffle())
                        {
                            allUsabelTiles.Add(tileA);
                            List<Tile> tres = tileA.IsMatchThree();
                            if (tres != null)
                            {
                                for (int k = 0; k < tres.Count; k++)
                                {
                                    if (!matchThreeTiles.Contains(tres[k]))
                                    {
                                        matchThreeTiles.Add(tres[k]);
                                    }
                                }
                            }
                        }
                    }
                }

                // Recolours with colours still on the board until no listed tile forms a three;
                // tiles that stop forming one leave the list.
                while (matchThreeTiles.Count > 0)
                {
                    safetyBreaker--;
                    if (safetyBreaker < 0)
                    {
                        Debug.LogError(" (matchThreeTiles.Count > 0) break " + (matchThreeTiles.Count > 0));
                        break;
                    }
                    for (int i = 0; i < matchThreeTiles.Count; i++)
                    {
                        Tile target = matchThreeTiles[i];
                        PlayObjectBaseLogic play = target.GetMainObject();
                        if (play != null)
                        {
                            PlayObjectBaseLogic.PlayObjectColor col = GetRandomColorExsiting();
                            play.SubType = col;
                        }
                    }

                    for (int i = matchThreeTiles.Count - 1; i >= 0; i--)
                    {
                        if (matchThreeTiles[i].IsMatchThree() == null)
                        {
                            matchThreeTiles.RemoveAt(i);
                        }
                    }
                }

                hint = GetHint(false);

                if (hint == null)
                {
                    //Take one object and replace with it everything
                    shuffleRefs.Clear();
                    List<Tile> backupAllUsabelTiles = new List<Tile>(allUsabelTiles);

                    // Pairs off the usable tiles two per step, so with an odd count one tile stays
                    // in place.
                    while (backupAllUsabelTiles.Count > 1)
                    {
                        PlayObjectBaseLogic playA = backupAllUsabelTiles[0].GetMainObject();

                        //pick rnd object
                        int ranABIndex = 0;
                        // ranABIndex starts at 0, so playB is playA and the loop draws at least
                        // once, from index 1 upward. Up to 100 draws look for a different colour;
                        // after that the last draw is used.
                        PlayObjectBaseLogic playB = backupAllUsabelTiles[ranABIndex].GetMainObject();
                        int iMax = 100;
                        while (playA.SubType == playB.SubType)
                        {
                            if (--iMax == 0)
                            {
                                break;
                            }
                            ranABIndex = RandomManager.GetRandom(1, backupAllUsabelTiles.Count);
                            playB = backupAllUsabelTiles[ranABIndex].GetMainObject();

                        }
                        shuffleRefs.Add(new ShuffleReferance()
                        {
                            A = playA,
                            B = playB,
                        });

                        // The random index is removed before index 0, because removing index 0
                        // first would shift the random index by one.
                        backupAllUsabelTiles.RemoveAt(ranABIndex);
                        backupAllUsabelTiles.RemoveAt(0);
                    }

                    for (int i = 0; i < shuffleRefs.Count; i++)
                    {
                        Tile a = shuffleRefs[i].A.CurrentTile;
                        Tile b = shuffleRefs[i].B.CurrentTile;

                        shuffleRefs[i].A.SetTile(b);
                        shuffleRefs[i].B.SetTile(a);
                    }
                    hint = GetHint(false);
                    bool hasMatchablePlayObjects = false;
                    for (int i = 0; i < allUsabelTiles.Count; i++)
                    {
                        if (allUsabelTiles[i].IsMatchThree() != null)
                        {
                            hasMatchablePlayObjects = true;
                            break;
                        }
                    }
                    // The swap is kept only if it gives a hint and no ready-made three; otherwise
                    // the same pairs are swapped back before the next attempt.
                    if (hint != null && !hasMatchablePlayObjects)
                    {
                        break;
                    }
                    else
                    {
                        for (int i = 0; i < shuffleRefs.Count; i++)
                        {
                            Tile a = shuffleRefs[i].A.CurrentTile;
                            Tile b = shuffleRefs[i].B.CurrentTile;

                            shuffleRefs[i].A.SetTile(b);
                            shuffleRefs[i].B.SetTile(a);
                        }
                    }
                }
                else
                {
                    bool hasMatchablePlayObjects = false;
                    for (int i = 0; i < allUsabelTiles.Count; i++)
                    {
                        if (allUsabelTiles[i].IsMatchThree() != null)
                        {
                            hasMatchablePlayObjects = true;
                            break;
                        }
                    }
                    // A hint alongside a ready three means colours still need fixing, so the loop
                    // runs again.
                    if (hasMatchablePlayObjects)
                    {
                        continue;
                    }
                    break;
                }

            }

            if (hint != null)
            {
                CounterByReferance shuffleVisualCounter = new CounterByReferance();
                if (visual && !BotActive)
                {
                    shuffleVisualCounter.counter++;
                    Task effect = TasksManager.CreateTask(true, null);
                    effect.AddAction(() =>
                    {
                        StartCoroutine(ShuffleVisualEffectC(allUsabelTiles, shuffleVisualCounter));
                    });
                }

                // taskFin waits for the visual effect when there is one. Otherwise the counter was
                // never raised.
                Task taskFin = TasksManager.CreateTask(true, shuffleVisualCounter);
                taskFin.AddAction(() =>
                {
                    if (!OnlyLogic)
                    {
                        for (int i = allUsabelTiles.Count - 1; i >= 0; i--)
                        {
                            PlayObjectBaseLogic co = allUsabelTiles[i].GetMainObject();
                            co.GetUI().transform.localPosition = co.CurrentTile.GetLocalPositionForPlayObject();
                            co.GetUI().SetGraphic();
                        }
                    }

                    OnMoveFinish();
                    StartHint();
                    CanClick = true;
                });
            }
            else
            {
                OnGameLose();
            }
        }

        /// <summary>
        /// A 1.5 s effect. Tile i starts after (i / count) × 0.5 of the time. In the first half
        /// each object jitters up and down by a tenth of a tile, flipping every 0.075 of its own
        /// progress; in the second half it eases to its new tile. Hints and input stay off
        /// throughout.
        /// </summary>
        private IEnumerator ShuffleVisualEffectC(List<Tile> allUsabelTiles, CounterByReferance shuffleVisualCounter)
        {
            float startTime = Time.time;
            float normalize = 0;
            ShuffleMessage.SetActive(true);
            while (normalize < 1)
            {
                StopHint();
                CanClick = false;
                normalize = (Time.time - startTime) / 1.5f;

                for (int i = allUsabelTiles.Count - 1; i >= 0; i--)
                {
                    PlayObjectBaseLogic co = allUsabelTiles[i].GetMainObject();

                    float timeOffset = (((float)i / allUsabelTiles.Count)) * 0.5f;
                    if (normalize > timeOffset)
                    {
                        float normalizeLittle = (normalize - timeOffset) / (1 - timeOffset);
                        Vector3 objPos = co.GetUI().transform.localPosition;
                        Vector3 targetPos = co.CurrentTile.GetLocalPositionForPlayObject();
                        Vector3 targetPosUp = objPos + (Vector3.up * Board.instance.GetTileSize() * 0.1f);
                        Vector3 targetPosDown = objPos - (Vector3.up * Board.instance.GetTileSize() * 0.1f);
                        if (normalize < 0.5f)
                        {
                            if((normalizeLittle / 0.075f) % 2 < 1)
                            {
                                co.GetUI().transform.localPosition = Vector3.Lerp(co.GetUI().transform.localPosition, targetPosUp, normalizeLittle);
                            }
                            else
                            {
                                co.GetUI().transform.localPosition = Vector3.Lerp(co.GetUI().transform.localPosition, targetPosDown, normalizeLittle);
                            }

                        }
                        else
                        {
                            co.GetUI().transform.localPosition = Vector3.Lerp(co.GetUI().transform.localPosition, targetPos, (normalize * 2) - 1);
                        }
                    }
                }

                yield return null;
            }

            ShuffleMessage.SetActive(false);
            shuffleVisualCounter.counter--;
        }

        /// <summary>
        /// Shows every hint in turn by tinting tile images, members white, centre cyan and move
        /// tile yellow, for 2 s each, then turns them black.
        /// </summary>
        private IEnumerator DELETE()
        {
            yield return new WaitForSeconds(3);

            Dictionary<int, List<Hint>> allHints = GetAllHints();

            foreach (int key in allHints.Keys)
            {
                foreach (var hint in allHints[key])
                {
                    foreach (var mem in hint.members)
                    {
                        mem.TileImage.color = Color.white;

                    }
                    hint.center.TileImage.color = Color.cyan;

                    hint.move.TileImage.color = Color.yellow;

                    yield return new WaitForSeconds(2);

                    foreach (var mem in hint.members)
                    {
                        mem.TileImage.color = Color.black;
                    }
                    hint.center.TileImage.color = Color.black;

                    hint.move.TileImage.color = Color.black;

                }
            }

        }

        /// <summary>
        /// Takes the highest bucket from GetAllHints, which ranges from 3 to 7, and returns a
        /// random hint from it, or the first when random is false. With no hints it returns null.
        /// </summary>
        private Hint GetHint(bool random)
        {
            Dictionary<int, List<Hint>> allHints = GetAllHints();

            int highestCount = 0;
            foreach (int key in allHints.Keys)
            {
                if (key > highestCount)
                {
                    highestCount = key;
                }
            }

            if (highestCount == 0)
            {
                return null;
            }

            int ranInd = random ? RandomManager.GetRandom(0, allHints[highestCount].Count) : 0;

            return allHints[highestCount][ranInd];

        }

        /// <summary>
        /// Scores every possible move. For each tile with a normal cube, colour-change cube or
        /// boost, it looks two tiles in each direction, counting the far tile only if it shares the
        /// near one's colour. It finds the most common colour and picks a neighbour as the tile to
        /// move. The move is filed under 7, 6, 5, 4 or 3 by how many same-coloured objects surround
        /// it and how many colours are present.
        /// </summary>
        public Dictionary<int, List<Hint>> GetAllHints()
        {
            Dictionary<int, List<Hint>> ret = new Dictionary<int, List<Hint>>();

            List<Tile> allpartialHintTiles = new List<Tile>();
            for (int i = 0; i < Board.MaxBoardCells; i++)
            {
                for (int j = 0; j < Board.MaxBoardCells; j++)
                {
                    Tile tileA = Board.instance.BoardTiles[i][j];

                    PlayObjectBaseLogic playObj = tileA.GetTouchableObject(true);
                    if (playObj != null)
                    {
                        if (playObj.GetIsBoost() || playObj.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE || playObj.MainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR)
                        {
                            
                            allpartialHintTiles.Add(tileA);
                        }
                    }
                }
            }

            for (int i = 0; i < allpartialHintTiles.Count; i++)
            {
                Tile tile = allpartialHintTiles[i];
                int setX = tile.GetX();
                int setY = tile.GetY();
                //UP
                Vector2Int pos = new Vector2Int(setX, setY + 1);
                // A null tile or missing object leaves the entry null. potUpUp requires potUp to
                // exist and to share its colour; the other directions work the same way.
                PlayObjectBaseLogic potUp = (Board.GetTile(pos.x, pos.y, true) == null) ? null : Board.GetTile(pos.x, pos.y, true).GetTouchableObject();

                pos = new Vector2Int(setX, setY + 2);
                PlayObjectBaseLogic potUpUp = (potUp == null || Board.GetTile(pos.x, pos.y, true) == null) ? null : Board.GetTile(pos.x, pos.y, true).GetTouchableObject();
                potUpUp = (potUpUp != null && potUpUp.SubType == potUp.SubType) ? potUpUp : null;

                //DOWN
                pos = new Vector2Int(setX, setY - 1);
                PlayObjectBaseLogic potDown = (Board.GetTile(pos.x, pos.y, true) == null) ? null : Board.GetTile(pos.x, pos.y, true).GetTouchableObject();

                pos = new Vector2Int(setX, setY - 2);
                PlayObjectBaseLogic potDownDown = (potDown == null || Board.GetTile(pos.x, pos.y, true) == null) ? null : Board.GetTile(pos.x, pos.y, true).GetTouchableObject();
                potDownDown = (potDownDown != null && potDownDown.SubType == potDown.SubType) ? potDownDown : null;

                //LEFT
                pos = new Vector2Int(setX - 1, setY);
                PlayObjectBaseLogic potLeft = (Board.GetTile(pos.x, pos.y, true) == null) ? null : Board.GetTile(pos.x, pos.y, true).GetTouchableObject();

                pos = new Vector2Int(setX - 2, setY);
                PlayObjectBaseLogic potLeftLeft = (potLeft == null || Board.GetTile(pos.x, pos.y, true) == null) ? null : Board.GetTile(pos.x, pos.y, true).GetTouchableObject();
                potLeftLeft = (potLeftLeft != null && potLeftLeft.SubType == potLeft.SubType) ? potLeftLeft : null;

                //RIGHT
                pos = new Vector2Int(setX + 1, setY);
                PlayObjectBaseLogic potRight = (Board.GetTile(pos.x, pos.y, true) == null) ? null : Board.GetTile(pos.x, pos.y, true).GetTouchableObject();

                pos = new Vector2Int(setX + 2, setY);
                PlayObjectBaseLogic potRightRight = (potRight == null || Board.GetTile(pos.x, pos.y, true) == null) ? null : Board.GetTile(pos.x, pos.y, true).GetTouchableObject();
                potRightRight = (potRightRight != null && potRightRight.SubType == potRight.SubType) ? potRightRight : null;


                // Counts colours among up to eight objects. The scan runs from the end of the list
                // and only a strictly higher count replaces the leader, so ties go to the colour
                // that reached the count first, starting from the right side. With up, up-up and
                // left red and right blue, red wins with max 3 and subTypes 2.
                PlayObjectBaseLogic.PlayObjectColor sType = PlayObjectBaseLogic.PlayObjectColor.NON;
                int max = 0;

                Dictionary<PlayObjectBaseLogic.PlayObjectColor, int> occurences = new Dictionary<PlayObjectBaseLogic.PlayObjectColor, int>();
                List<PlayObjectBaseLogic> nearObjects = new List<PlayObjectBaseLogic>() {potUp, potUpUp, potDown, potDownDown, potLeft , potLeftLeft , potRight , potRightRight  };

                for (int j = nearObjects.Count - 1; j >= 0; j--)
                {
                    if (nearObjects[j] == null)
                    {
                        nearObjects.RemoveAt(j);
                        continue;
                    }

                    if (!occurences.ContainsKey(nearObjects[j].SubType))
                    {
                        occurences.Add(nearObjects[j].SubType, 0);
                    }
                    occurences[nearObjects[j].SubType]++;
                    if (occurences[nearObjects[j].SubType] > max)
                    {
                        sType = nearObjects[j].SubType;
                        max = occurences[nearObjects[j].SubType];
                    }
                }

                int subTypes = occurences.Keys.Count;

                List<Tile> hintTilesPreffered = new List<Tile>();
                List<Tile> hintTiles = new List<Tile>();
                Dictionary<int, int> xDis = new Dictionary<int, int>();
                Dictionary<int, int> yDis = new Dictionary<int, int>();
                int maxXDis = 0;
                int maxYDis = 0;
                // Keeps only objects of the winning colour as hintTiles, counting them per X and
                // per Y. A maxXDis or maxYDis of 3 means three of them in one column or row.
                for (int j = nearObjects.Count - 1; j >= 0; j--)
                {
                    if (nearObjects[j].SubType != sType)
                    {
                        nearObjects.RemoveAt(j);
                    }
                    else
                    {
                        if (!xDis.ContainsKey(nearObjects[j].CurrentTile.GetX()))
                        {
                            xDis.Add(nearObjects[j].CurrentTile.GetX(), 0);
                        }
                        xDis[nearObjects[j].CurrentTile.GetX()]++;
                        if (!yDis.ContainsKey(nearObjects[j].CurrentTile.GetY()))
                        {
                            yDis.Add(nearObjects[j].CurrentTile.GetY(), 0);
                        }
                        yDis[nearObjects[j].CurrentTile.GetY()]++;
                        if (yDis[nearObjects[j].CurrentTile.GetY()] > maxYDis)
                        {
                            maxYDis = yDis[nearObjects[j].CurrentTile.GetY()];
                        }
                        if (xDis[nearObjects[j].CurrentTile.GetX()] > maxXDis)
                        {
                            maxXDis = xDis[nearObjects[j].CurrentTile.GetX()];
                        }
                        hintTiles.Add(nearObjects[j].CurrentTile);
                    }
                }

                // A winning-colour tile next to the centre tile is preferred when its colour
                // search, limited to group tiles that are also its own neighbours, finds none.
                for (int j = hintTiles.Count - 1; j >= 0; j--)
                {
                    var dist = Vector2.Distance(new Vector2(hintTiles[j].GetX(), hintTiles[j].GetY()), new Vector2(setX, setY));
                    if (dist <= 1)
                    {
                        List<Tile> matchListA = new List<Tile>();
                        MatchLogic.FindNearTilesByColor(hintTiles[j], hintTiles[j], matchListA, ++MatchLogic.RecursiveSearchCounter, false);
                        for (int k = matchListA.Count - 1; k >= 0; k--)
                        {
                            if (!hintTiles.Contains(matchListA[k]))
                            {
                                matchListA.RemoveAt(k);
                            }
                        }
                        //remove all tiles the center cube can go to.
                        for (int k = matchListA.Count - 1; k >= 0; k--)
                        {
                            if (!hintTiles[j].Neighbors.Contains(matchListA[k]))
                            {
                                matchListA.RemoveAt(k);
                            }
                        }


                        if (matchListA.Count == 0)
                        {

                            hintTilesPreffered.Add(hintTiles[j]);
                        }
                    }
                }

                // With four group tiles and no preferred tile, any adjacent group tile that allows
                // hints is used.
                if (hintTilesPreffered.Count == 0 && hintTiles.Count == 4)
                {
                    for (int k = hintTiles.Count - 1; k >= 0; k--)
                    {

                        bool canUseForHint = hintTiles[k].CanUseForHint();
                        var dist = Vector2.Distance(new Vector2(hintTiles[k].GetX(), hintTiles[k].GetY()), new Vector2(setX, setY));
                        if (dist <= 1 && canUseForHint)
                        {

                            hintTilesPreffered.Add(hintTiles[k]);
                        }
                    }
                }



                Tile centerTileCube = null;

                int biggestCon = int.MinValue;
                int minCon = int.MaxValue;
                // For each candidate, cX and cY count the group tiles that share its column or
                // row. The best and worst of the larger of the two counts are recorded.
                for (int pc = 0; pc < hintTilesPreffered.Count; pc++)
                {
                    Tile candidate = hintTilesPreffered[pc];
                    int cX = 0;
                    int cY = 0;
                    for (int pco = 0; pco < nearObjects.Count; pco++)
                    {
                        Tile compareTile = nearObjects[pco].CurrentTile;
                        if (candidate == compareTile)
                        {
                            continue;
                        }

                        if (candidate.GetX() == compareTile.GetX())
                        {
                            cX++;
                        }
                        if (candidate.GetY() == compareTile.GetY())
                        {
                            cY++;
                        }
                    }

                    if (Math.Max(cX, cY) >= biggestCon)
                    {
                        biggestCon = Math.Max(cX, cY);
                    }
                    if (Math.Max(cX, cY) <= minCon)
                    {
                        minCon = Math.Max(cX, cY);
                    }
                }


                for (int pc = 0; pc < hintTilesPreffered.Count; pc++)
                {
                    Tile candidate = hintTilesPreffered[pc];
                    int cX = 0;
                    int cY = 0;
                    for (int pco = 0; pco < nearObjects.Count; pco++)
                    {
                        Tile compareTile = nearObjects[pco].CurrentTile;
                        if (candidate == compareTile)
                        {
                            continue;
                        }

                        if (candidate.GetX() == compareTile.GetX())
                        {
                            cX++;
                        }
                        if (candidate.GetY() == compareTile.GetY())
                        {
                            cY++;
                        }
                    }


                    // With five of one colour and at most two colours, the best-aligned candidate
                    // is chosen; otherwise the least-aligned. Ties go to the last candidate in the
                    // list.
                    if (max == 5 && subTypes <= 2)
                    {
                        if (Math.Max(cX, cY) >= biggestCon && candidate.CanUseForHint())
                        {
                            centerTileCube = candidate;
                        }
                    }
                    else if (Math.Max(cX, cY) <= minCon && candidate.CanUseForHint())
                    {
                        centerTileCube = candidate;
                    }
                }

                // When all eight surrounding objects share one colour, the tile above is used
                // directly.
                if (max == 8)
                {
                    centerTileCube = potUp.CurrentTile;
                }

                if (centerTileCube == null)
                {
                    continue;
                }
                // Bucket 7 takes seven or more. Buckets 6 and 5 need at most two colours, bucket 4
                // also needs three in one row or column, and bucket 3 needs at most three colours.
                // Lower counts are dropped.
                if (max >= 7)
                {

                    if (!ret.ContainsKey(7))
                    {
                        ret.Add(7, new List<Hint>());
                    }
                    ret[7].Add(new Hint(tile, centerTileCube, hintTiles));
                }
                else if (max >= 6 && subTypes <= 2)
                {

                    if (!ret.ContainsKey(6))
                    {
                        ret.Add(6, new List<Hint>());
                    }
                    ret[6].Add(new Hint(tile, centerTileCube, hintTiles));
                }
                else if (max >= 5 && subTypes <= 2)
                {

                    if (!ret.ContainsKey(5))
                    {
                        ret.Add(5, new List<Hint>());
                    }
                    ret[5].Add(new Hint(tile, centerTileCube, hintTiles));
                }
                else if (max >= 4 && subTypes <= 2 && ( maxXDis >= 3 || maxYDis >= 3))
                {

                    if (!ret.ContainsKey(4))
                    {
                        ret.Add(4, new List<Hint>());
                    }
                    ret[4].Add(new Hint(tile, centerTileCube, hintTiles));
                }
                else if (max >= 3 && subTypes <= 3)
                {

                    if (!ret.ContainsKey(3))
                    {
                        ret.Add(3, new List<Hint>());
                    }
                    ret[3].Add(new Hint(tile, centerTileCube, hintTiles));
                }
            }
            return ret;
        }
        #region Game UI logic
        private int GetMovesLeft()
        {
            return MaxMoves - MovesUsed;
        }

        /// <summary>
        /// Updated through a task rather than immediately. The count turns red at five moves or
        /// fewer.
        /// </summary>
        public void UpdateMovesUI()
        {
            if (OnlyLogic)
            {
                return;
            }
            var t = TasksManager.CreateTask(true, null);
            t.AddAction(() =>
            {
                MovesText.text = GetMovesLeft().ToString();
                MovesText.color = GetMovesLeft() <= 5 ? Color.red : Color.white;
            });
        }
        #endregion

        #region Game Stars logic
        /// <summary>
        /// Gains are doubled after the first win. The bar fills against 150% of TargetScore, and a
        /// star animates when the score crosses its threshold. With TargetScore 1000 the thresholds
        /// are 300, 700 and 1200, so going from 650 to 750 animates the second star.
        /// </summary>
        public void OnScoreMade(Vector3 worldPosition, int scoreAmount, bool ignoreEffect)
        {
            if (BeforeBoostsCall)
            {
                scoreAmount *= 2;
            }

            if (!ignoreEffect && !OnlyLogic)
            {
                CreateAddScoreText(worldPosition, scoreAmount);
            }

            int prevScore = ScoreMade;
            ScoreMade += scoreAmount;

            if (!OnlyLogic)
            {
                TopBar.SetScoreBarFill(ScoreMade / (TargetScore * 1.5f));

                int[] starsAmount = GetStarsScore();

                for (int i = 0; i < StarsUI.Length; i++)
                {
                    if (starsAmount[i] >= prevScore && ScoreMade > starsAmount[i])
                    {
                        StartCoroutine(AnimateStars(StarsUI[i]));
                    }
                }
            }
        }

        /// <summary>
        /// Counts thresholds at or below ScoreMade, so 700 points with TargetScore 1000 gives two
        /// stars.
        /// </summary>
        public int GetStarsCount()
        {
            int count = 0;

            var starsAmount = GetStarsScore();

            for (int i = 0; i < starsAmount.Length; i++)
            {
                if (starsAmount[i] <= ScoreMade)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Grows to twice its scale in 0.4 s and shrinks back over the next 0.4 s.
        /// </summary>
        private IEnumerator AnimateStars(Transform tran)
        {
            Vector3 startScale = tran.localScale;
            Vector3 targetScale = startScale * 2;
            float duration = 0.8f;

            float startTime = Time.time;
            float normalizeTime = 0;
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
        /// <summary>
        /// Values are truncated to int, so a TargetScore of 999 gives 299, 699 and 1198.
        /// </summary>
        public int[] GetStarsScore()
        {
            return new int[3] { (int)(TargetScore * 0.3f), (int)(TargetScore * 0.7f), (int)(TargetScore * 1.2f) };
        }

        #endregion

        #region Score text

        /// <summary>
        /// Pooled text placed one unit toward +z, starting at 0.1 scale and drawn at sorting order
        /// 100. The colour index advances before use and wraps to 0 at the array length, so with
        /// three colours the texts cycle through 1, 2, 0, 1.
        /// </summary>
        public void CreateAddScoreText(Vector3 position, int amount)
        {
            float startSize = 0.1f;
            GameObject text = ReferanceHandler.Get(ReferanceHandler.instance.ScoreText);
            text.SetActive(true);
            position = position + Vector3.forward;
            text.transform.position = position;
            text.transform.localScale = Vector3.one * startSize;
            TextMesh textMsh = text.GetComponent<TextMesh>();

            textMsh.GetComponent<Renderer>().sortingOrder = 100;
            mLastColorIndex++;
            mLastColorIndex = mLastColorIndex == ReferanceHandler.instance.TextColor.Length ? 0 : mLastColorIndex;
            textMsh.color = ReferanceHandler.instance.TextColor[mLastColorIndex];
            textMsh.text = "+" + amount.ToString();

            StartCoroutine(CreateAddScoreTextC(textMsh));
        }

        /// <summary>
        /// Grows to twice its start scale over 0.8 s, fades its alpha to zero in the second half,
        /// then is deactivated.
        /// </summary>
        private IEnumerator CreateAddScoreTextC(TextMesh text)
        {
            Vector3 startScale = text.transform.localScale;
            Vector3 targetScale = startScale * 2;
            float duration = 0.8f;

            float startTime = Time.time;
            float normalizeTime = 0;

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

        #endregion

        #region Ease


        /// <summary>
        /// The lastEase fields hold the MovesUsed of each mechanism's last ease decision. The
        /// cached fields use -2 to mean not yet read from PlayerPrefs, so each is read once per
        /// handler.
        /// </summary>
        private int lastEaseMoveMissleCreation = -1;
        private int lastEaseMoveManipulateObjects = -1;
        private int cachedMaxLevel = -2;
        private int cachedlastLoseLevel = -2;
        private int cachedlastLoseCount = -2;
        /// <summary>
        /// Decides whether easing may apply. It returns false for the bot, and when fewer moves
        /// than a random 2 to 4 have passed since the last decision; passing that check records the
        /// current move even if the final answer is false. It is true when the player is on the
        /// level after their highest and has lost it at least four times in a row, when the level
        /// enables easing, or on levels 5 to 26 from the third move on. Example: last decision at
        /// move 2, now move 5, draw 3: 3 ≥ 3 passes.
        /// </summary>
        private bool CanEase(ref int lastEaseMove)
        {
            if (GameHandler.instance.BotActive == true)
            {
                return false;
            }

            if (cachedMaxLevel == -2)
            {
                cachedMaxLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
            }

            bool NotPassedMaxLevel = (LevelNumber == (cachedMaxLevel + 1));

            if (cachedlastLoseLevel == -2)
            {
                cachedlastLoseLevel = PlayerPrefs.GetInt("looslvl" + Common.GetCurrentGameModePrefix());
            }

            if (cachedlastLoseCount == -2)
            {
                cachedlastLoseCount = PlayerPrefs.GetInt("looscou" + Common.GetCurrentGameModePrefix());
            }

            bool LoseManyTimes = (LevelNumber == cachedlastLoseLevel && (cachedlastLoseCount >= 4));

            if ((MovesUsed - lastEaseMove) < RandomManager.GetRandom(2, 5))
            {
                return false;
            }

            lastEaseMove = MovesUsed;

            return (NotPassedMaxLevel && LoseManyTimes) ||
                EnableEaseAtLevel ||
                (LevelNumber <= 26 && LevelNumber >= 5 && MovesUsed >= 3);
        }

        /// <summary>
        /// Chooses a missile direction and increments FakeHitCount on every call. Without easing
        /// the direction is a coin flip. With easing it sums GetIsProgressObjectiveCompletion along
        /// the clicked tile's row and column, and the first rule that fits decides: a toy in the
        /// column gives vertical three times in four, equal sums give a coin flip, and a sum only
        /// in the row or only in the column gives that direction three times in four. Otherwise the
        /// larger sum's direction wins two times in three.
        /// </summary>
        private PlayObjectBaseLogic.PlayObjectType GetMissleEaseMechanisim(Tile tileClicked)
        {
            PlayObjectBaseLogic.FakeHitCount++;
            PlayObjectBaseLogic.PlayObjectType makeMisssle = PlayObjectBaseLogic.PlayObjectType.NON;
            if (!CanEase(ref lastEaseMoveMissleCreation))
            {
                return RandomManager.GetRandom(0, 2) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }
            List<Tile> tilesRow = Board.instance.GetRowY(tileClicked.GetY(), 0);
            int maxRowCount = 0;

            List<Tile> tilesColumns = Board.instance.GetRowX(tileClicked.GetX(), 0);
            int maxColumnCount = 0;

            bool couldContainToys = false;
            for (int x = 0; x < tilesRow.Count; x++)
            {
                Tile tileInRow = tilesRow[x];
                maxRowCount += tileInRow.GetIsProgressObjectiveCompletion();
            }

            for (int y = 0; y < tilesColumns.Count; y++)
            {
                Tile tileInColumn = tilesColumns[y];
                maxColumnCount += tileInColumn.GetIsProgressObjectiveCompletion();
                if (!couldContainToys)
                {
                    for (int i = 0; i < tileInColumn.ObjectsInTile.Count; i++)
                    {
                        if (tileInColumn.ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.TOY)
                        {
                            couldContainToys = true;
                            break;
                        }
                    }
                }
            }


            if (couldContainToys && makeMisssle == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                makeMisssle = RandomManager.GetRandom(0, 4) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            if (maxRowCount == maxColumnCount && makeMisssle == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                makeMisssle = RandomManager.GetRandom(0, 2) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            if (maxRowCount > maxColumnCount && maxColumnCount == 0  && makeMisssle == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                makeMisssle = RandomManager.GetRandom(0, 4) != 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }
            
            if (maxColumnCount > maxRowCount && maxRowCount == 0  && makeMisssle == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                makeMisssle = RandomManager.GetRandom(0, 4) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            if (maxRowCount > maxColumnCount && makeMisssle == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                makeMisssle = RandomManager.GetRandom(0, 3) != 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }
            if (maxColumnCount > maxRowCount && makeMisssle == PlayObjectBaseLogic.PlayObjectType.NON)
            {
                makeMisssle = RandomManager.GetRandom(0, 3) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
            }

            return makeMisssle;

        }
        /// <summary>
        /// remove possibilities to easey created boosts without x unless its time to end game or something!
        /// </summary>
        private void ManipulatefallingObjects(List<PlayObjectBaseLogic> newNormalCubesList, bool forceNoMatch)
        {
            // From the fourth fall of a move, each new cube that would complete a shape steps
            // through the colours, with MaxColor wrapping back to 1. With four colours, 4 becomes
            // 1 and 2 becomes 3. Up to MaxColor colours are tried until no shape forms.
            if (forceNoMatch)
            {
                for (int i = 0; i < newNormalCubesList.Count; i++)
                {
                    var connected = GetConnectedTiles(newNormalCubesList[i].CurrentTile);
                    List<MatchResult> results = MatchLogic.GetShapesMatchResults(connected, connected, true);

                    if (results.Count > 0)
                    {
                        for (int j = 1; j <= MaxColor; j++)
                        {
                            int dn = (int)newNormalCubesList[i].SubType - 1;
                            int checkNextColor = (dn + 1) % MaxColor + 1;

                            newNormalCubesList[i].SubType = (PlayObjectBaseLogic.PlayObjectColor)checkNextColor;

                            connected = GetConnectedTiles(newNormalCubesList[i].CurrentTile);
                            results = MatchLogic.GetShapesMatchResults(connected, connected, true);
                            if (results.Count == 0)
                            {
                                break;
                            }
                        }
                    }
                }
                return;
            }

            //easy fix - that could have bette implementation but bleh ...
            bool tileCreationTouchLowestMoveableTile = Board.instance.ManipulateFallingTiles(newNormalCubesList);

            //only continue to manupulate if extra conditions are met:
            if (newNormalCubesList.Count > 10 || newNormalCubesList.Count == 0 || tileCreationTouchLowestMoveableTile || !CanEase(ref lastEaseMoveManipulateObjects))
            {
                // Easing applies only with 1 to 10 new cubes, when Board.ManipulateFallingTiles
                // returned false, and when CanEase allows it.
                return;
            }


            Dictionary<PlayObjectBaseLogic, PlayObjectBaseLogic.PlayObjectColor> backUp = new Dictionary<PlayObjectBaseLogic, PlayObjectBaseLogic.PlayObjectColor>();
            List<PlayObjectBaseLogic.PlayObjectColor> possibleColorsForMatchThree2 = new List<PlayObjectBaseLogic.PlayObjectColor>();


            List<PlayObjectBaseLogic.PlayObjectColor> colorsShouldShowItFirst = new List<PlayObjectBaseLogic.PlayObjectColor>();
            // Colours of normal-cube objectives that are not yet completed are preferred.
            for (int i = 0; i < LevelObjectives.instance.AnalizedObjectives.Count; i++)
            {
                ObjectiveCalculater obje = LevelObjectives.instance.AnalizedObjectives[i];
                if (obje.IsCompleted())
                {
                    continue;
                }
                if (obje.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE)
                {
                    colorsShouldShowItFirst.Add(obje.SubType);
                }
            }

            for (int i = 0; i < newNormalCubesList.Count; i++)
            {
                backUp.Add(newNormalCubesList[i], newNormalCubesList[i].SubType);
            }
            // Tries each colour on all new cubes at once, judging the shape from the first cube's
            // group. It keeps colours whose results include a type at or beyond
            // Vertical_Four_Horizontal_Three in enum order, or equal to
            // Horizontal_Four_Vertical_Three.
            for (int i = 1; i <= MaxColor; i++)
            {
                var col = (PlayObjectBaseLogic.PlayObjectColor)i;
                for (int j = 0; j < newNormalCubesList.Count; j++)
                {

                    newNormalCubesList[j].SubType = col;
                }

                var connected = GetConnectedTiles(newNormalCubesList[0].CurrentTile);
                List<MatchResult> results = MatchLogic.GetShapesMatchResults(connected, connected, true);

                for (int j = 0; j < results.Count; j++)
                {
                    if (results[j].matchType >= MatchResult.EType.Vertical_Four_Horizontal_Three || results[j].matchType == MatchResult.EType.Horizontal_Four_Vertical_Three)
                    {
                        possibleColorsForMatchThree2.Add(col);
                        break;
                    }
                }
            }

            if (possibleColorsForMatchThree2.Count > 0)
            {
                int ranColorIndex = RandomManager.GetRandom(0, possibleColorsForMatchThree2.Count);


                // Two draws out of three restrict the choice to objective colours, when any of
                // them qualify.
                bool useSpecificObjectiveColorMark = !(RandomManager.GetRandom(0, 3) == 1);
                if (useSpecificObjectiveColorMark)
                {
                    List<int> prefObjectColorIndexes = new List<int>();
                    for (int j = 0; j < possibleColorsForMatchThree2.Count; j++)
                    {
                        for (int cc = 0; cc < colorsShouldShowItFirst.Count; cc++)
                        {
                            if (possibleColorsForMatchThree2[j] == colorsShouldShowItFirst[cc])
                            {
                                prefObjectColorIndexes.Add(j);
                            }
                        }
                    }

                    if (prefObjectColorIndexes.Count > 0)
                    {
                        ranColorIndex = prefObjectColorIndexes[RandomManager.GetRandom(0, prefObjectColorIndexes.Count)];
                    }
                }



                for (int j = 0; j < newNormalCubesList.Count; j++)
                {
                    newNormalCubesList[j].SubType = possibleColorsForMatchThree2[ranColorIndex];
                }

                var conn = GetConnectedTiles(newNormalCubesList[0].CurrentTile);
                List<MatchResult> resul = MatchLogic.GetShapesMatchResults(conn, conn, true);
                List<Tile> oIncluded = new List<Tile>();
                MatchResult m = null;
                // Finds the result with the highest match type. Only cubes in that result keep the
                // new colour; all other new cubes get their saved colour back.
                for (int j = 0; j < resul.Count; j++)
                {
                    if (m == null)
                    {
                        m = resul[j];
                    }
                    if (resul[j].matchType > m.matchType)
                    {
                        m = resul[j];
                    }
                }
                if (m != null)
                {
                    oIncluded.Add(m.starter);
                    oIncluded.AddRange(m.members);
                }

                for (int j = 0; j < newNormalCubesList.Count; j++)
                {
                    if (!oIncluded.Contains(newNormalCubesList[j].CurrentTile))
                    {
                        newNormalCubesList[j].SubType = backUp[newNormalCubesList[j]];
                    }
                }
            }
            else
            {
                // No colour helps, so every new cube gets its saved colour back.
                foreach (var item in backUp.Keys)
                {
                    item.SubType = backUp[item];
                }
            }
        }
        #endregion

        #region On Move Finish
        /// <summary>
        /// Returns for the bot or when tutorials cannot show. If the tutorial panel does not exist
        /// yet, the check is repeated through Invoke with zero delay.
        /// </summary>
        private void OnMoveFinishTutorial()
        {
            if (BotActive || !Common.CanShowTutorial())
            {
                return;
            }
            if (TutorialInGamePanel.instance == null)
            {
                Invoke("OnMoveFinishTutorial", 0);
                return;
            }
        }
        private void OnMoveStartTutorial()
        {
        }
        #endregion

        #region END GAME BOOSTS

        /// <summary>
        /// Maps each boost object currently showing the nearby-boost effect to its effect object.
        /// </summary>
        private Dictionary<PlayObjectBaseLogic, GameObject> nearBoostsEffect = new Dictionary<PlayObjectBaseLogic, GameObject>();

        /// <summary>
        /// Stops every effect's particles and empties the map at once. After 1 s it deactivates
        /// only the objects NearBoostEffects has not put back into the map in the meantime.
        /// </summary>
        private IEnumerator DisableNearBoostEffects()
        {
            List<PlayObjectBaseLogic> removeList = new List<PlayObjectBaseLogic>();
            List<GameObject> removeListObjects = new List<GameObject>();
            foreach (var key in nearBoostsEffect.Keys)
            {
                ParticleSystem es = nearBoostsEffect[key].GetComponent<ParticleSystem>();
                es.Stop(true);
                removeList.Add(key);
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

        /// <summary>
        /// Every non-jail boost next to another non-jail boost gets an effect at its tile, and so
        /// does that neighbour. Each object has one effect, which is moved to its current tile.
        /// </summary>
        private void NearBoostEffects()
        {
            for (int i = 0; i < Board.instance.BoardTiles.Count; i++)
            {
                for (int j = 0; j < Board.instance.BoardTiles[i].Count; j++)
                {

                    Tile currentTile = Board.instance.BoardTiles[i][j];

                    PlayObjectBaseLogic currentObject = currentTile.GetMainObject();

                    if (currentTile.IsJail())
                    {
                        continue;
                    }

                    if (currentObject != null)
                    {
                        if (currentObject.GetIsBoost())
                        {

                            for (int k = 0; k < currentTile.Neighbors.Count; k++)
                            {
                                if (currentTile.Neighbors[k].IsJail())
                                {
                                    continue;
                                }
                                PlayObjectBaseLogic neighborObject = currentTile.Neighbors[k].GetMainObject();


                                if (neighborObject != null)
                                {
                                    if (neighborObject.GetIsBoost())
                                    {
                                        //realize current
                                        if (!nearBoostsEffect.ContainsKey(currentObject))
                                        {
                                            nearBoostsEffect.Add(currentObject, ReferanceHandler.Get(ReferanceHandler.instance.BoostsNearEffect));
                                            nearBoostsEffect[currentObject].SetActive(true);
                                        }
                                        nearBoostsEffect[currentObject].transform.position = currentObject.CurrentTile.transform.position;
                                        //realize neighbor:
                                        if (!nearBoostsEffect.ContainsKey(neighborObject))
                                        {
                                            nearBoostsEffect.Add(neighborObject, ReferanceHandler.Get(ReferanceHandler.instance.BoostsNearEffect));
                                            nearBoostsEffect[neighborObject].SetActive(true);
                                        }
                                        nearBoostsEffect[neighborObject].transform.position = neighborObject.CurrentTile.transform.position;

                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// End-game steps. If boosts remain, one at random is flagged forceHitOnFinishMatch and set
        /// off through StartLogic, which leads back through OnMoveFinish to here. If no boosts
        /// remain but moves do, each remaining move turns a random coloured tile into a missile and
        /// the last missile is set off. If neither remains, the win is finalised.
        /// </summary>
        private void GameEndBoosts()
        {
            List<Tile> tiles = Board.instance.GetTilesAllBoosts();
            if (tiles.Count > 0)
            {
                Tile target = tiles[RandomManager.GetRandom(0, tiles.Count)];
                ChangedTiles.Clear();
                ChangedTiles.Add(target);
                // With no match, DestroyAndMoveRecursive's fallback hits objects flagged this way,
                // which is what sets the boost off.
                target.GetMainObject().forceHitOnFinishMatch = true;
                StartLogic(null, true);
            }
            else if (MovesUsed < MaxMoves)
            {
                //turn the remaining moves into missles
                CounterByReferance boostACounter = new CounterByReferance();
                // Waits MoveDownSpeed × 10 before the projectiles, 0.8 s at the default speed.
                boostACounter.counter++;
                Task waitSeconds = TasksManager.CreateTask(false, null);
                waitSeconds.AddAction(() =>
                {
                    TasksManager.CreateTimedTask(false, MoveDownSpeed * 10f, null).AddAction(() =>
                    {
                        boostACounter.counter--;
                    });
                });

                var currentMoves = MaxMoves - MovesUsed;
                var allColors = Board.instance.GetTilesAllColors(true);
                List<Tile> allChanged = new List<Tile>();
                Tile MissleTile = null;
                CounterByReferance boostBCounter = new CounterByReferance();
                boostBCounter.counter++;
                Task waitAnimations = TasksManager.CreateTask(false, boostACounter);
                waitAnimations.AddAction(() =>
                {
                    // Creates one missile per remaining move until coloured tiles run out.
                    // Projectile i is timed at (i + 1) × 0.15 s, so three moves fire at 0.15, 0.30
                    // and 0.45 s.
                    for (int i = 0; i < currentMoves; i++)
                    {
                        if (allColors.Count == 0)
                        {
                            break;
                        }
                        int ran = RandomManager.GetRandom(0, allColors.Count);
                        Tile randomTile = allColors[ran];
                        allColors.RemoveAt(ran);
                        PlayObjectBaseLogic mainPlayObject = randomTile.GetMainObject();

                        CounterByReferance iCounter = new CounterByReferance();
                        iCounter.counter++;
                        TasksManager.CreateTimedTask(false, (i + 1) * 0.15f, null).AddAction(() =>
                        {
                            iCounter.counter--;
                        });

                        CounterByReferance effectCounter = new CounterByReferance();
                        // For players, a projectile flies from the moves counter to the tile and
                        // the move is counted as it leaves. The bot skips the effect and counts
                        // the move when the missile is created.
                        if (!BotActive && mainPlayObject != null)
                        {
                            effectCounter.counter++;
                            Task waitTime = TasksManager.CreateTask(false, iCounter);
                            waitTime.AddAction(() =>
                            {
                                Audio.instance.playSound("ObviNor2-EndGameProjectile", 0.05f);
                                GameObject boostCreationEff = ReferanceHandler.Get(ReferanceHandler.instance.EndGameBoostCreationEffect);
                                boostCreationEff.transform.position = MovesText.transform.position;
                                boostCreationEff.SetActive(true);



                                GameObject boostEff = ReferanceHandler.Get(ReferanceHandler.instance.EndGameBoostTrailEffect);
                                boostEff.transform.position = MovesText.transform.position;

                                var curveLerp = boostEff.GetComponent<CurveLerp>();

                                curveLerp.bendMultiplyP = 0.5f;
                                curveLerp.bendMultiplyN = -1f;
                                curveLerp.duration = 0.9f;
                                curveLerp.Show(randomTile.GetPosition(), false,
                                    () =>
                                    {
                                        effectCounter.counter--;
                                    });
                                boostEff.SetActive(true);
                                TrailRenderer trailRend = boostEff.GetComponent<TrailRenderer>();
                                trailRend.Clear();
                                MovesUsed++;
                                UpdateMovesUI();
                            });
                        }

                        // boostBCounter is held once per missile and once for the loop itself, so
                        // finishAnimations runs only after every missile has been created.
                        boostBCounter.counter++;
                        Task waitForEffect = TasksManager.CreateTask(false, effectCounter);
                        waitForEffect.AddAction(() =>
                        {
                            if (mainPlayObject != null)
                            {
                                mainPlayObject.DestroySelfDisableEffect(true);
                                PlayObjectBaseLogic.PlayObjectType createType = RandomManager.GetRandom(0, 2) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;
                                mainPlayObject = Board.instance.CommonCreateNewPlayObject(randomTile, createType, mainPlayObject.SubType, false, true);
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

                // Only the last missile is placed in ChangedTiles and flagged to be hit.
                Task finishAnimations = TasksManager.CreateTask(false, boostBCounter);
                finishAnimations.AddAction(() =>
                {
                    if (MissleTile != null)
                    {
                        allChanged = new List<Tile>() { MissleTile };
                    }


                    ChangedTiles.Clear();
                    ChangedTiles.Add(MissleTile);
                    MissleTile.GetMainObject().forceHitOnFinishMatch = true;
                    StartLogic(null, true);
                });
            }
            else
            {
                //game over continue wit final score:
                TapToSkipEndGameBoostButton.SetActive(false);
                // Non-bot games return to normal speed after a skip.
                if (!BotActive)
                {
                    Time.timeScale = 1;
                }
                OnGameWin();
            }
        }
        #endregion

        #region Utils methods

        /// <summary>
        /// Appends each item of listb that is not already in lista, once, and returns lista itself.
        /// Combining [A, B] with [B, C, C] changes the first list to [A, B, C].
        /// </summary>
        public static List<Tile> CombineTiles(List<Tile> lista, List<Tile> listb)
        {
            //remove duplicates from list b:
            List<Tile> tilesToAdd = new List<Tile>();
            for (int i = 0; i < listb.Count; i++)
            {
                if (!lista.Contains(listb[i]) && !tilesToAdd.Contains(listb[i]))
                {
                    tilesToAdd.Add(listb[i]);
                }
            }
            //add list b to a
            for (int i = 0; i < tilesToAdd.Count; i++)
            {
                lista.Add(tilesToAdd[i]);
            }

            return lista;
        }
        #endregion

        #region Utils
        /// <summary>
        /// Loads the level-builder scene by its name.
        /// </summary>
        public void BackToEditor()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("BloackBlastLevelBuilder");
        }

        /// <summary>
        /// A clone rises from half a tile above the position to two tiles above in 0.15 s, settles
        /// back to 1.5 tiles above in 0.05 s, stays for 0.3 s and is destroyed. The counter is held
        /// meanwhile.
        /// </summary>
        public IEnumerator RaiseEffect(GameObject prefab, Vector3 tilePosition, CounterByReferance counter)
        {
            counter.counter++;
            GameObject clone = GameObject.Instantiate(prefab);
            clone.transform.localScale = prefab.transform.lossyScale;
            clone.SetActive(true);
            Vector3 startPosition = tilePosition + new Vector3(0, Board.instance.GetWorldTileSize() * 0.5f, 0);
            Vector3 midPosition = startPosition + new Vector3(0, Board.instance.GetWorldTileSize() * 1.5f, 0);
            Vector3 endPosition = startPosition + new Vector3(0, Board.instance.GetWorldTileSize() * 1f, 0);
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
            GameObject.Destroy(clone);

            counter.counter--;
        }
        #endregion

        /// <summary>
        /// Hands out ids 3 to 111 in turn. The first call gives 3, the next 4, and after 111 the
        /// sequence wraps back to 3.
        /// </summary>
        private int layerId = 0;
        public int GetNewLayerId()
        {
            layerId++;
            if (layerId < 3)
            {
                layerId = 3;
            }
            if (layerId > 111)
            {
                layerId = 3;
            }
            return layerId;
        }

        /// <summary>
        /// Revealed by the before-boosts panel callback; hidden by its own click and when the
        /// end-game is finalised.
        /// </summary>
        public GameObject TapToSkipEndGameBoostButton;
        /// <summary>
        /// Runs the end-game at five times speed until GameEndBoosts, for players, or Awake sets
        /// timeScale back to 1.
        /// </summary>
        public void TapToSkipEndGameBoostOnClick()
        {
            TapToSkipEndGameBoostButton.SetActive(false);
            Time.timeScale = 5;
        }

        void Update()
        {

        }
    }
}
