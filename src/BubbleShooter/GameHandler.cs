/*
 * Runs one bubble-shooter level: reading the level JSON into rules, board tile data and
 * objectives, having the grid, movement, player and GUI build from them, then driving every shot.
 * A shot goes from CalculateBallShootData, which picks the landing cell, to the LogicRoutine
 * coroutine, which waits on shared counters between animation, placement, matching, dropping
 * unconnected balls and end-of-move listeners, then makes a new ball and checks for a win or no
 * moves left. Score, stars and moves are kept here and pushed to the top bar, star icons and moves
 * text. The tile searches share Tile.GlobalSearchCounter, raised before each search so that a tile
 * stamped with the current value counts as visited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using TileData = ObviNorTwo.TileData;


namespace BubbleShooter
{

    public class GameHandler : MonoBehaviour
    {
        /// <summary>
        /// Kept static so ReadLevelJson can fall back to the last parse when neither text nor a
        /// file is found; read for its "rules", "board" and "objs" nodes.
        /// </summary>
        public static JSONNode LevelJson;

        /// <summary>
        /// Each unit takes three moves off the level's move budget in handleRulesJson.
        /// </summary>
        public static int RepeatCount;


        /// <summary>
        /// Used as a save-key suffix on a win and compared against the stored top level there.
        /// </summary>
        public static int LevelNumber;

        public static StartGameBoostData BoostData;

        /// <summary>
        /// Set in Awake; the other classes reach the handler through it.
        /// </summary>
        public static GameHandler instance;

        /// <summary>
        /// Filled by ReadLevelJson and handed to LevelObjectives at the end of Create.
        /// </summary>
        List<ObjectiveData> objectives;

        /// <summary>
        /// Indexed in step with the three thresholds from GetStarsScore, so it must hold no more
        /// than three entries.
        /// </summary>
        public Transform[] StarsUI;

        public TextMesh MovesText;

        public TopPanel TopBar;

        public int MaxColor;

        public int MaxMoves;

        /// <summary>
        /// Moves left are MaxMoves minus this; OnMoreMoves lowers it to give moves back.
        /// </summary>
        public int MovesUsed;

        public int MovesUsedBeforeEndMissles;

        /// <summary>
        /// Stars unlock at 30%, 70% and 120% of this value, and the score bar is full at 150%.
        /// </summary>
        public int TargetScore;

        public int ScoreMade;

        /// <summary>
        /// Cleared at the start of every LogicRoutine; HandleUnconnectedBalls starts its search for
        /// falling balls from these tiles.
        /// </summary>
        public List<Tile> ChangedTiles = new List<Tile>();

        /// <summary>
        /// Set when the level is won; after that AddScore doubles every amount.
        /// </summary>
        public bool IsGameOver;

        public int LogicHitPhase;

        public static int FileLevel;

        /// <summary>
        /// Index into ReferanceHandler's TextColor for score popups; it is raised before use, so
        /// from 0 the first popup takes index 1, wrapping to 0 when it reaches the array length.
        /// </summary>
        int mLastColorIndex;


        /// <summary>
        /// Raised once for every tile in the colour cluster of a non-boost shot, even when the
        /// cluster is below the three needed to pop.
        /// </summary>
        public event Action<BallBaseLogic.BallObjectColor> OnMatchedBallsNonBoosts;

        /// <summary>
        /// Receives the move's counter, so listeners can add work that LogicRoutine waits on before
        /// the next ball is made.
        /// </summary>
        public event Action<CounterByReferance> OnMoveFinishEvent;
        public event Action ResetBoostsEvent;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Running Create from Start rather than Awake lets the other singletons' Awake calls set
        /// their instances first.
        /// </summary>
        void Start()
        {
            Create();
        }

        void Create()
        {
            // Entering the level costs one life when hearts are in use.
            if (Common.IsHeartsActive())
                LivesManager.TakeLive();


            RandomManager.Init(0, 10000, 0);


            // Reading comes before UpdateMovesUI because handleRulesJson sets MaxMoves.
            ReadLevelJson();
            UpdateMovesUI();

            // Grid, player, movement and GUI are created after the level is read, since the grid
            // uses the TileDatas set there. The player's first balls take colours from the tiles
            // below the screen top, which GridMovement caches.
            GameGrid.instance.Create();
            GridMovement.instance.Create();
            PlayerHandler.instance.Create();
            GameGui.instance.Create();
           

            // Runs after the GUI exists; the objectives are handed over last, from the list
            // ReadLevelJson filled.
            SetUpBars();


            LevelObjectives.instance.Init(objectives);
        }

        void SetUpBars()
        {
            //top bar
            var topUi = GameObject.Find("CanvasWorld").transform.Find("TopPanel_1");
            var topHandler = topUi.GetComponent<TopPanel>();
            topHandler.Activate();
        }


        /// <summary>
        /// The literal "null" stands for "no text given", which makes it read level FileLevel from
        /// the JsonBubbles folder under Application.dataPath.
        /// </summary>
        public void ReadLevelJson(string leveljson = "null")
        {
            if (leveljson == "null")
                leveljson = SaveAndReadFromFile.ReadFile(FileLevel, Application.dataPath + "/JsonBubbles/", string.Empty);

            // When no text is passed and no file is found, LevelJson is not replaced and the
            // earlier parse is used.
            if (leveljson != "null")
                LevelJson = JSON.Parse(leveljson);


            // Rules, board and objectives are all read from the same LevelJson, so a call without
            // new text rebuilds them from the previous level.
            handleRulesJson(LevelJson["rules"]);

            GameGrid.instance.TileDatas = ConvertJsonToTileData(LevelJson["board"]);

            objectives = GetObjectivesDataFromLevelJson(LevelJson["objs"]);
        }

        /// <summary>
        /// Scales the level's score to its move count against a base of 50. For example moves 30
        /// and score 10000 give 0.6 and a target of 6000; with RepeatCount 2 MaxMoves is 30 - 6 =
        /// 24, and in a hill or tree event (int)(24 * 0.7) = 16.
        /// </summary>
        private void handleRulesJson(JSONNode json)
        {
            float levelMoves = 50;
            // int.Parse throws if "moves", "score" or "colors" is missing or not a whole number.
            float moves = int.Parse(json["moves"].Value);
            int score = int.Parse(json["score"].Value);

            float movesPercent = moves / levelMoves;
            int targetScore = (int)(score * movesPercent);

            MaxColor = int.Parse(json["colors"].Value);
            MaxMoves = (int)moves - 3 * RepeatCount;


            if (Common.GAME_MODE == Common.EGAME_MODE.HILL_EVENT || Common.GAME_MODE == Common.EGAME_MODE.TREE_EVENT)
                MaxMoves = (int)(MaxMoves * 0.7f);

            MovesUsed = 0;
            TargetScore = targetScore;
        }

        /// <summary>
        /// Builds one TileData per board entry from its X, Y and the M, S and B object codes; a
        /// tile exists only when its main or front code is above zero, so an entry with M=0, S=0,
        /// B=3 keeps only a back object and Exist is false.
        /// </summary>
        public static List<TileData> ConvertJsonToTileData(JSONNode json)
        {
            List<TileData> tileDatas = new List<TileData>();

            for (int i = 0; i < json.Count; i++)
            {
                TileData newTileData = new TileData();
                newTileData.X = int.Parse(json[i]["X"]);
                newTileData.Y = int.Parse(json[i]["Y"]);

                int mainObject = int.Parse(json[i]["M"]);
                int frontObject = int.Parse(json[i]["S"]);
                int backObject = int.Parse(json[i]["B"]);

                newTileData.Exist = mainObject > 0 || frontObject > 0;

                newTileData.MainPlayObject = mainObject;
                newTileData.FrontPlayObject = frontObject;
                newTileData.BackPlayObject = backObject;

                tileDatas.Add(newTileData);
            }

            return tileDatas;
        }

        /// <summary>
        /// Builds one ObjectiveData per entry from its integer "type" and "count"; an empty node
        /// gives an empty list.
        /// </summary>
        public static List<ObjectiveData> GetObjectivesDataFromLevelJson(JSONNode json)
        {
            List<ObjectiveData> objectives = new List<ObjectiveData>();
            for (int i = 0; i < json.Count; i++)
            {
                ObjectiveData objective = new ObjectiveData();
                objective.type = int.Parse(json[i]["type"]);
                objective.count = int.Parse(json[i]["count"]);

                objectives.Add(objective);
            }
            return objectives;
        }

        /// <summary>
        /// Re-parents the fired ball under the grid's ball parent and counts the shot as a used
        /// move before the flight is worked out.
        /// </summary>
        public void OnBallShooted(BallBaseLogic ball)
        {


            ball.GetUI().transform.SetParent(GameGrid.instance.BallsParent);



            LogicHitPhase += 1;
            MovesUsed += 1;


            UpdateMovesUI();
        }


        /// <summary>
        /// Shows the path, turns the hit points into BallsParent-local space, then chooses the
        /// landing cell. If the top cell holds any ball that is not pass-through, all of its balls
        /// count as hit and it cannot be the landing cell; a neighbour of a hit ball is chosen
        /// instead. A bot call only fills data and starts no routine.
        /// </summary>
        public void CalculateBallShootData(ShootBallData data, bool isBot)
        {
            PlayerHandler.instance.ShowBallPath(data);

            //local hit points
            for (int i = 0; i < data.HitPoints.Count; i++)
                data.HitPoints[i] = GameGrid.instance.BallsParent.InverseTransformPoint(data.HitPoints[i]);

            data.closestCell = data.TopCell;

            if (data.TopCell != null)
            {
                for (int i = 0; i < data.TopCell.BallsInTile.Count; i++)
                {
                    if (!data.TopCell.BallsInTile[i].GetIsPassThrough())
                    {
                        data.BallsHitted.AddRange(data.TopCell.BallsInTile);
                        data.DidHitBall = true;

                        data.closestCell = null;
                        break;
                    }
                }
            }


            if (data.DidHitBall && data.closestCell == null && data.BallsHitted.Count > 0)
            {
                float dist = float.MaxValue;

                var ballShooted = PlayerHandler.instance.ShootingBall;
                // A multi-colour bomb takes the colour of the first hit ball.
                if (ballShooted.MainType == BallBaseLogic.BallObjectType.MULTI_COLOR_BOMB)
                    (ballShooted as MultiColorBombLogic).ColorToHit = data.BallsHitted[0].ColorType;



                BallBaseLogic nearBall = null;

                //get valid ball from the hitted
                for (int i = 0; i < data.BallsHitted.Count; i++)
                {
                    Tile tile = data.BallsHitted[i].CurrentTile;

                    if (tile == null)
                        continue;


                    for (int j = 0; j < tile.BallsInTile.Count; j++)
                    {
                        if (tile.BallsInTile[j].GetIsPassThrough())
                            continue;

                        if (tile.BallsInTile[j].GetChangeDirection() != BallBaseLogic.ChangeDirectionType.NON)
                            continue;


                        // No break here, so the last qualifying ball found across all hit tiles
                        // becomes the anchor.
                        nearBall = tile.BallsInTile[j];
                    }
                }

                // Among the anchor's neighbours that accept a shooting ball and are empty or hold
                // foam, the one nearest BallHitPosition wins; if none qualifies closestCell stays
                // null and LogicRoutine destroys the ball unless it is a fireball.
                for (int i = 0; nearBall != null && i < nearBall.CurrentTile.Neighbors.Count; i++)
                {
                    if (nearBall.CurrentTile.Neighbors[i] == null)
                        continue;

                    if (!nearBall.CurrentTile.Neighbors[i].CanAddShootingBall())
                        continue;

                    float curDist = Vector3.Distance(data.BallHitPosition, nearBall.CurrentTile.Neighbors[i].GetWorldPosition());


                    if (curDist < dist)
                        if (nearBall.CurrentTile.Neighbors[i].GetMainBall() == null || nearBall.CurrentTile.Neighbors[i].GetMainBall().MainType == BallBaseLogic.BallObjectType.FOAM)
                        {
                            dist = curDist;
                            data.closestCell = nearBall.CurrentTile.Neighbors[i];
                        }
                }
            }


            if (!isBot)
                StartCoroutine(LogicRoutine(data));
        }


        /// <summary>
        /// Each stage starts pending work on a shared counter and the routine yields frames until
        /// it is finished, so animation, placement, matching, falling and listeners run strictly
        /// one after another, and the next ball is made only once all of them are done.
        /// </summary>
        IEnumerator LogicRoutine(ShootBallData data)
        {
            ChangedTiles.Clear();


            BallBaseLogic ballShooted = PlayerHandler.instance.ShootingBall;
            CounterByReferance counter = new CounterByReferance();
            CounterByReferance trackBallCounter = new CounterByReferance();
            BallsAnimations.instance.AnimateBallShoot(ballShooted, data, data.closestCell, counter, trackBallCounter);

            // This loop goes on while both counters are unfinished, so it ends as soon as either
            // the flight or the tracking finishes.
            while (!counter.IsFinish() && !trackBallCounter.IsFinish())
                yield return null;

            PositionBallAfterShot(ballShooted, data.closestCell, counter);

            while (!counter.IsFinish())
                yield return null;


            // A fireball with no landing cell is not destroyed here and still goes through
            // matching.
            if (data.closestCell == null && ballShooted.MainType != BallBaseLogic.BallObjectType.FIREBALL)
                ballShooted.ForceDestroy(true, false);
            else
            {

                bool matchMade = CalculateMatch(data, ballShooted, counter);

                while (!counter.IsFinish())
                    yield return null;


                bool destroyBall = false;

                // With no match, a placed ball is destroyed if any neighbouring main ball explodes
                // bubbles that touch it.
                if (!matchMade && ballShooted.CurrentTile != null)
                {
                    for (int i = 0; i < ballShooted.CurrentTile.Neighbors.Count; i++)
                    {
                        if (data.closestCell.Neighbors[i].GetMainBall() == null)
                            continue;

                        if (data.closestCell.Neighbors[i].GetMainBall().GetExplodeBubbleOnHit())
                            destroyBall = true;
                    }
                }

                if (destroyBall)
                    ballShooted.ForceDestroy(true, false);
            }

            bool ballFallDown = HandleUnconnectedBalls(counter);

            while (!counter.IsFinish())
                yield return null;

            if (OnMoveFinishEvent != null)
                OnMoveFinishEvent(counter);


            while (!counter.IsFinish())
                yield return null;


            // Next ball, grid descent and boost use all happen before the win or no-moves check in
            // OnMoveFinish.
            PlayerHandler.instance.CreateShootingBall();

            GridMovement.instance.CalculateMovementDown();


            if (PlayerHandler.instance.IsBoostActive)
                PlayerHandler.instance.OnBoostFired();


            OnMoveFinish();
        }


        /// <summary>
        /// The trail is detached and hidden in every case; with no cell, or for a fireball, the
        /// shot ball is not seated on the grid.
        /// </summary>
        public void PositionBallAfterShot(BallBaseLogic shootingBall, Tile cell, CounterByReferance counter)
        {
            PlayerHandler.instance.BallTrail.transform.SetParent(null, false);
            PlayerHandler.instance.BallTrail.SetActive(false);

            if (cell == null)
                return;

            if(shootingBall.MainType == BallBaseLogic.BallObjectType.FIREBALL)
                return;


            shootingBall.GetUI().transform.SetParent(GameGrid.instance.BallsParent, false);
            shootingBall.GetUI().transform.position = cell.GetWorldPosition();
            shootingBall.SetTile(cell);
            shootingBall.GetUI().GetComponent<CircleCollider2D>().enabled = true;
        }

        /// <summary>
        /// The win is checked first, so a move that meets the objectives wins even when it was the
        /// last move.
        /// </summary>
        void OnMoveFinish()
        {
            if (LevelObjectives.instance.DidWin())
            {
                IsGameOver = true;

                Action onEndWinAnim = () => { OnGameWin(); };

                AddBallsLeftScore(onEndWinAnim);
            }
            else if (GetMovesLeft() <= 0)
            {
                NoMovesPanel.instnace.Show();
            }

        }

        /// <summary>
        /// "mlc" plus the mode prefix stores the highest level cleared. didReachTopLevel needs a
        /// level that is a multiple of 3 and above that record: top 5 and level 6 gives true, level
        /// 7 gives false. Stars and score for the level are only written when they beat the saved
        /// values.
        /// </summary>
        public void OnGameWin()
        {
            int topLevel = PlayerPrefs.GetInt("mlc" + Common.GetCurrentGameModePrefix());
            bool didReachTopLevel = (LevelNumber % 3 == 0) && LevelNumber > topLevel;
            if (topLevel < LevelNumber)
                PlayerPrefs.SetInt("mlc" + Common.GetCurrentGameModePrefix(), LevelNumber);



            //saves
            int lastSavedStar = PlayerPrefs.GetInt("lsta" + Common.GetCurrentGameModePrefix() + LevelNumber);
            int lastSavedScore = PlayerPrefs.GetInt("lsco" + Common.GetCurrentGameModePrefix() + LevelNumber);


            if (lastSavedStar < GetStarsCount())
                PlayerPrefs.SetInt("lsta" + Common.GetCurrentGameModePrefix() + LevelNumber, GetStarsCount());


            if (lastSavedScore < ScoreMade)
                PlayerPrefs.SetInt("lsco" + Common.GetCurrentGameModePrefix() + LevelNumber, ScoreMade);



            GameOverPanel.instnace.SetUp(true, didReachTopLevel, ScoreMade, MovesUsed);
        }

        /// <summary>
        /// Gives moves back by lowering MovesUsed: with MaxMoves 20 and 20 used, an amount of 5
        /// leaves 15 used and 5 left.
        /// </summary>
        public void OnMoreMoves(int amount)
        {
            MovesUsed -= amount;

            UpdateMovesUI();
        }

        public void OnDidntGetMoreMoves()
        {
            GameOverPanel.instnace.SetUp(false, false, ScoreMade, MovesUsed);
        }

        /// <summary>
        /// Collects the tiles to hit. Neighbours holding a ball that explodes on hit are always
        /// included. A normal ball adds its colour cluster only when it has three or more tiles,
        /// the shot tile included; a boost adds its own tile and each hit ball's tile. Returns true
        /// if any tile was listed, so a single explode-on-hit neighbour counts as a match.
        /// </summary>
        bool CalculateMatch(ShootBallData data, BallBaseLogic ball, CounterByReferance counter)
        {
            var specialBalls = new List<Tile>();
            var colorBalls = new List<Tile>();


            for (int i = 0; ball.CurrentTile != null && i < ball.CurrentTile.Neighbors.Count; i++)
            {
                Tile neighbor = ball.CurrentTile.Neighbors[i];

                var ballsInCell = neighbor.BallsInTile;
                for (int j = 0; j < ballsInCell.Count; j++)
                    if (ballsInCell[j].GetExplodeOnHit())
                    {
                        specialBalls.Add(neighbor);
                        break;
                    }
            }


            if (!ball.GetIsBoost())
            {
                colorBalls.AddRange(GetNearTilesColorMatch(ball.CurrentTile));

                for (int i = 0; i < colorBalls.Count; i++)
                {
                    var theBallMainObj = colorBalls[i].GetBallForColorMatch();

                    if (theBallMainObj != null)
                        if (OnMatchedBallsNonBoosts != null)
                            OnMatchedBallsNonBoosts(theBallMainObj.ColorType);
                }
            }
            else
            {
                if (ball.CurrentTile != null)
                    specialBalls.Add(ball.CurrentTile);


                for (int i = 0; i < data.BallsHitted.Count; i++)
                {
                    BallBaseLogic hit = data.BallsHitted[i];

                    if (hit == ball)
                        continue;

                    specialBalls.Add(hit.CurrentTile);
                }

            }



            // For example a red ball landing beside two linked reds gives a cluster of 3 and all
            // three are hit; beside a single red the cluster of 2 is dropped.
            if (!ball.GetIsBoost() && colorBalls.Count >= 3)
                specialBalls.AddRange(colorBalls);



            // A tile can appear more than once in the list, and OnHit is called for each entry.
            for (int i = 0; i < specialBalls.Count; i++)
            {
                if (specialBalls[i] != null)
                    specialBalls[i].OnHit(ball, counter);
            }

            return specialBalls.Count > 0;
        }

        List<Tile> GetNearTilesColorMatch(Tile source)
        {
            // Raising the shared counter makes marks left by earlier searches count as unvisited.
            Tile.GlobalSearchCounter++;

            List<Tile> tiles = new List<Tile>();

            GetNearTilesColorMatchRecursive(source, tiles);


            return tiles;
        }

        /// <summary>
        /// Depth-first fill. A tile is marked before its ball is checked, so empty tiles are also
        /// visited only once. The tile is added when it has a main ball, and the fill follows
        /// neighbours whose colour-match ball has the same colour, provided the current ball can be
        /// used for colour matching.
        /// </summary>
        void GetNearTilesColorMatchRecursive(Tile source, List<Tile> tiles)
        {
            if (source.SearchCounter == Tile.GlobalSearchCounter)
                return;


            source.SearchCounter = Tile.GlobalSearchCounter;


            BallBaseLogic ourBall = source.GetMainBall();

            if (ourBall == null)
                return;


            tiles.Add(source);


            for (int i = 0; i < source.Neighbors.Count; i++)
            {
                BallBaseLogic neighborMainObject = source.Neighbors[i].GetBallForColorMatch();

                if (neighborMainObject == null)
                    continue;


                if (ourBall.ColorType == neighborMainObject.ColorType && ourBall.GetCanBeUsedForColorMatch())
                {
                    GetNearTilesColorMatchRecursive(source.Neighbors[i], tiles);
                }
            }

        }



        /// <summary>
        /// Starting from the changed tiles, gathers the non-empty tiles bordering the cleared area,
        /// splits them into connected groups and drops every group that cannot fall. Each tile in a
        /// falling group gets the group's smallest Y, so Ys 4, 5 and 6 all fall with row 4. Returns
        /// whether anything fell.
        /// </summary>
        bool HandleUnconnectedBalls(CounterByReferance counter)
        {
            Tile.GlobalSearchCounter++;

            List<Tile> tiles = new List<Tile>();
            for (int i = 0; i < ChangedTiles.Count; i++)
                GetNonEmptyChangedNeighbors(ChangedTiles[i], tiles);


            List<ConnectedGroupList> connectedList = GetConnectedGroups(tiles);

            for (int i = connectedList.Count - 1; i >= 0; i--)
                if (!connectedList[i].CanFallDown)
                    connectedList.RemoveAt(i);



            for (int i = 0; i < connectedList.Count; i++)
            {
                int CommonRow = int.MaxValue;
                for (int j = 0; j < connectedList[i].tilesList.Count; j++)
                    CommonRow = connectedList[i].tilesList[j].Y < CommonRow ? connectedList[i].tilesList[j].Y : CommonRow;

                for (int j = 0; j < connectedList[i].tilesList.Count; j++)
                    connectedList[i].tilesList[j].OnBallFall(counter, CommonRow);
            }

            return connectedList.Count > 0;
        }

        /// <summary>
        /// A changed tile that is not empty for falling becomes a seed itself; otherwise the search
        /// spreads through empty neighbours and collects the neighbours that hold a main ball.
        /// </summary>
        void GetNonEmptyChangedNeighbors(Tile source, List<Tile> tiles)
        {
            if (source.SearchCounter == Tile.GlobalSearchCounter)
                return;


            source.SearchCounter = Tile.GlobalSearchCounter;


            if (!source.IsEmptyForFall())
            {
                tiles.Add(source);

                return;
            }

            for (int i = 0; i < source.Neighbors.Count; i++)
            {
                if (source.Neighbors[i].IsEmptyForFall())
                    GetNonEmptyChangedNeighbors(source.Neighbors[i], tiles);


                // Checked after the recursion, since the recursive call may already have marked
                // this neighbour.
                if (source.Neighbors[i].SearchCounter == Tile.GlobalSearchCounter)
                    continue;

                source.Neighbors[i].SearchCounter = Tile.GlobalSearchCounter;


                var ball = source.Neighbors[i].GetMainBall();

                if (ball == null)
                    continue;


                tiles.Add(source.Neighbors[i]);
            }
        }

        /// <summary>
        /// One counter covers all the seeds, so a tile already placed in a group is skipped, and a
        /// seed from an earlier group yields an empty list that is not kept; no tile belongs to two
        /// groups.
        /// </summary>
        List<ConnectedGroupList> GetConnectedGroups(List<Tile> tiles)
        {
            Tile.GlobalSearchCounter++;


            List<ConnectedGroupList> connect = new List<ConnectedGroupList>();

            for (int i = 0; i < tiles.Count; i++)
            {
                ConnectedGroupList newList = new ConnectedGroupList();

                GetConnectedGroupsRecursive(tiles[i], newList);
                if (newList.tilesList.Count > 0)
                    connect.Add(newList);
            }

            return connect;
        }

        void GetConnectedGroupsRecursive(Tile source, ConnectedGroupList list)
        {
            if (source.SearchCounter == Tile.GlobalSearchCounter)
                return;


            source.SearchCounter = Tile.GlobalSearchCounter;

            // Empty tiles are marked but stop the spread, so a group covers only balls joined
            // through occupied tiles.
            if (source.IsEmptyForFall())
                return;

            list.Add(source);

            for (int i = 0; i < source.Neighbors.Count; i++)
                GetConnectedGroupsRecursive(source.Neighbors[i], list);
        }


        int GetMovesLeft()
        {
            return MaxMoves - MovesUsed;
        }

        public void UpdateMovesUI()
        {
            MovesText.text = GetMovesLeft().ToString();
        }

        /// <summary>
        /// Bar fill is the score over 150% of the target: with a target of 6000 a score of 4500
        /// fills half. A star animates when the score moves past its threshold: thresholds 1800,
        /// 4200 and 7200 with a move from 4000 to 4300 animate only the second star.
        /// </summary>
        public void OnScoreMade(Vector3 worldPosition, int scoreAmount, bool ignoreEffect)
        {
            if (!ignoreEffect)
                CreateAddScoreText(worldPosition, scoreAmount);

            int prevScore = ScoreMade;
            ScoreMade += scoreAmount;

            TopBar.SetScoreBarFill(ScoreMade / (TargetScore * 1.5f));

            int[] starsScore = GetStarsScore();
            for (int i = 0; i < StarsUI.Length; i++)
            {
                if (starsScore[i] >= prevScore && ScoreMade > starsScore[i])
                    StartCoroutine(AnimateStars(StarsUI[i]));
            }
        }

        /// <summary>
        /// Counts the thresholds at or below the score; reaching a threshold exactly earns the star
        /// here even though OnScoreMade animates it only when the score goes past it.
        /// </summary>
        public int GetStarsCount()
        {
            int star = 0;

            var starsData = GetStarsScore();
            for (int i = 0; i < starsData.Length; i++)
                if (starsData[i] <= ScoreMade)
                    star++;

            return star;
        }

        /// <summary>
        /// Over 0.8 seconds the scale grows to double in the first half and shrinks back in the
        /// second; Lerp clamps t, so the last frame ends at the start scale.
        /// </summary>
        IEnumerator AnimateStars(Transform tran)
        {
            Vector3 startScale = tran.localScale;
            Vector3 targetScale = startScale * 2;

            float startTime = Time.time;
            const float Duration = .8f;
            float normalizeTime = 0;
            while (normalizeTime < 1)
            {
                normalizeTime = (Time.time - startTime) / Duration;

                if (normalizeTime < .5f)
                    tran.localScale = Vector3.Lerp(startScale, targetScale, normalizeTime * 2);
                else
                    tran.localScale = Vector3.Lerp(targetScale, startScale, (normalizeTime - .5f) * 2);

                yield return null;
            }
        }

        /// <summary>
        /// Truncated to whole numbers: a target of 6000 gives 1800, 4200 and 7200.
        /// </summary>
        public int[] GetStarsScore()
        {
            return new int[] { (int)(TargetScore * 0.3f), (int)(TargetScore * 0.7f), (int)(TargetScore * 1.2f) };
        }

        /// <summary>
        /// After the game is over the amount is doubled, and the popup is made here so that it
        /// shows the doubled value.
        /// </summary>
        public void AddScore(int scoreToAdd, Vector3 position, bool world)
        {
            if (IsGameOver)
                scoreToAdd *= 2;

            OnScoreMade(position, scoreToAdd, true);
            CreateAddScoreText(position, scoreToAdd);
        }

        /// <summary>
        /// Takes a pooled text object, puts it one unit further along z with sorting order 100, and
        /// gives it the next colour in the cycle before animating it.
        /// </summary>
        public void CreateAddScoreText(Vector3 position, int amount)
        {
            float scale = 0.1f;

            var go = ReferanceHandler.Get(ReferanceHandler.instance.ScoreText);
            go.SetActive(true);
            go.transform.position = position = position + Vector3.forward;
            go.transform.localScale = Vector3.one * scale;


            TextMesh text = go.GetComponent<TextMesh>();
            text.GetComponent<Renderer>().sortingOrder = 100;
            mLastColorIndex++;
            mLastColorIndex = mLastColorIndex == ReferanceHandler.instance.TextColor.Length ? 0 : mLastColorIndex;
            text.color = ReferanceHandler.instance.TextColor[mLastColorIndex];
            text.text = "+" + amount.ToString();
            StartCoroutine(CreateAddScoreTextC(text));
        }

        /// <summary>
        /// Grows to double size over 0.8 seconds and fades its alpha to zero in the second half,
        /// then is deactivated.
        /// </summary>
        IEnumerator CreateAddScoreTextC(TextMesh text)
        {
            Vector3 startScale = text.transform.localScale;
            Vector3 targetScale = startScale * 2;

            float startTime = Time.time;
            const float Duration = .8f;
            float normalizeTime = 0;

            Color startColor = text.color;
            Color endColor = startColor;
            endColor.a = 0;

            while (normalizeTime < 1)
            {
                normalizeTime = (Time.time - startTime) / Duration;


                text.transform.localScale = Vector3.Lerp(startScale, targetScale, normalizeTime);

                if (normalizeTime > 0.5f)
                    text.color = Color.Lerp(startColor, endColor, (normalizeTime - .5f) * 2);

                yield return null;
            }

            text.gameObject.SetActive(false);
        }


        /// <summary>
        /// On a win, spends every remaining move on a thrown ball. With 3 moves left it makes calls
        /// with moves left 2, 1 and 0 and delays of 0.05, 0.1 and 0.15 seconds; only the last call
        /// carries onFinish, and with no moves left onFinish runs at once.
        /// </summary>
        void AddBallsLeftScore(Action onFinish)
        {
            int movesLeft = MaxMoves - MovesUsed;
            int maxMovesLeft = movesLeft;

            if (movesLeft > 0)
            {

                while (movesLeft > 0)
                {
                    MovesUsed += 1;

                    movesLeft = MaxMoves - MovesUsed;

                    ShootBallOnEnd(movesLeft, movesLeft == 0 ? onFinish : null, maxMovesLeft);
                }
            }
            else if (movesLeft <= 0)
                onFinish();
        }

        /// <summary>
        /// Each later ball waits 0.05 seconds longer than the one before it, counted from the moves
        /// left when the win began.
        /// </summary>
        public void ShootBallOnEnd(int movesLeft, Action onFinish, int maxMovesLeft)
        {
            StartCoroutine(ShootBallOnEndC((maxMovesLeft - movesLeft) * 0.05f, onFinish, movesLeft));
        }

        /// <summary>
        /// Throws a normal bubble of random colour from the shooting position toward the lowest
        /// shooting height, with x shifted by up to 0.3 and a distance of 3 to 7 units, over half a
        /// second; the bubble is then destroyed and onFinish, if given, is called.
        /// </summary>
        IEnumerator ShootBallOnEndC(float delay, Action onFinish, int movesLeft)
        {
            yield return new WaitForSeconds(delay);

            UpdateMovesUI();

            var ball = GameGrid.CommonCreateBall(BallBaseLogic.BallObjectType.NORMAL_BUBBLE, (BallBaseLogic.BallObjectColor)(RandomManager.GetRandom(0, instance.MaxColor) + 1), null).GetUI();
            ball.transform.position = PlayerHandler.instance.ShootingBallPos.position;
            ball.GetComponent<CircleCollider2D>().enabled = false;

            float randomX = UnityEngine.Random.Range(-0.3f, 0.3f);


            Vector3 startPos = ball.transform.position;
            Vector3 directionPos = new Vector3(randomX, InputHandler.instance.GetLowestShootY(), ball.transform.position.z);
            Vector3 direction = (directionPos - startPos).normalized;
            Vector3 targetPos = startPos + direction * UnityEngine.Random.Range(3, 8);


            float startTime = Time.time;
            const float Duration = .5f;
            float normalizeTime = 0;



            while (normalizeTime < 1)
            {
                normalizeTime = (Time.time - startTime) / Duration;

                ball.transform.localPosition = Vector3.Lerp(startPos, targetPos, normalizeTime);

                yield return null;
            }

            ball.logicBase.ForceDestroy(true, false);

            if (onFinish != null)
                onFinish();
        }

        /// <summary>
        /// Only raises ResetBoostsEvent, so the listeners decide what is reset.
        /// </summary>
        public void ResetBoosts()
        {
            if (ResetBoostsEvent != null)
                ResetBoostsEvent();
        }
    }
}
