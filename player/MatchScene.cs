/*
 * Builds the match-three scene in code. It first settles which level to play. It then lays out a
 * canvas holding the board and its tile prefab, and registers the piece and effect prefabs on two
 * reference holders. Next come the game flow objects and the panels, all of them switched off.
 * Last come the managers, just before SceneKit.Activate. Some links depend on exact names or
 * positions: the top panel's name, the missile's index in PlayObjects, and a private GameHandler
 * field set by reflection.
 */
using System.Reflection;
using MatchThreeTwo;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // The swap match-3 (src/MatchThreeTwo): the 9x9 board of one-unit tiles, centred, so tile
        // (x, y) lies near world (x - 4, y - 4); the top panel, the in-game boosts, the effects and
        // the panels. The LEVEL argument plays Assets/JsonMatchThree/LEVEL.json.
        static void BuildMatch()
        {
            // A LEVEL argument is played once and then cleared, so a later build of this scene
            // does not replay it. Without one, level 1 is set only when GameHandler has no level
            // JSON yet, which keeps a level already loaded.
            if (Level is int level)
            {
                MatchThreeTwoOverRideEvents.SetLevel(level, level, null);
                Level = null;
            }
            else if (GameHandler.LevelJson == null)
                MatchThreeTwoOverRideEvents.SetLevel(1, 1, null);
            // A half-height of 8 world units shows -8..8 vertically. That leaves room for the
            // board at -4..4, plus the top panel at 6.5 and the boost buttons at -6.5.
            SceneKit.Camera().orthographicSize = 8;

            // The board sits in the canvas, as the wall's flying pieces expect.
            var canvas = SceneKit.Obj("Canvas", rect: true);
            canvas.AddComponent<Canvas>();
            var board = SceneKit.Obj("Board", canvas.transform).AddComponent<Board>();
            board.BoardParent = (RectTransform)SceneKit.Obj("BoardParent", board.transform, rect: true).transform;
            // Nine by nine units, one unit per tile.
            board.BoardParent.sizeDelta = new Vector2(9, 9);
            board.TilePrefab = SceneKit.Prefab("Tile");
            var tile = board.TilePrefab.AddComponent<Tile>();
            tile.TileImage = SceneKit.SpriteObj("TileImage", board.TilePrefab.transform, "tile");
            board.EmptyImage = SceneKit.Prefab("EmptyImage");
            board.EmptyImage.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("empty");

            var m3refs = SceneKit.Obj("BoardReferences").AddComponent<ObviNor.ReferanceHandler>();
            m3refs.TileColors = new[] { Color.white, Color.cyan };
            // The order of this array matters: the cast below takes index 2 as the missile.
            // Putting an entry before it makes that cast throw.
            m3refs.PlayObjects = new[]
            {
                PieceUI<PlayObjectBaseUI>("PlayObjectUI", "piece"), PieceUI<PlayObjectBaseUI>("NormalCubeUI", "cube_A", "cube_B", "cube_C", "cube_D", "cube_E", "cube_F"),
                PieceUI<MissleUI>("MissleUI", "missile_A", "missile_B", "missile_C", "missile_D", "missile_E", "missile_F"),
                PieceUI<PlayObjectBaseUI>("BombUI", "bomb_A", "bomb_B", "bomb_C", "bomb_D", "bomb_E", "bomb_F"),
                PieceUI<PlayObjectBaseUI>("ColorSwitchUI", "switch_A", "switch_B", "switch_C", "switch_D", "switch_E", "switch_F"),
                PieceUI<PlayObjectBaseUI>("ColorDestroyUI", "colordestroy"), PieceUI<PlayObjectBaseUI>("BoxUI", "box"), WallUI(),
            };
            // GetComponent of the base type finds the MissleUI that PieceUI added. MainSprite then
            // points at the same prefab's SpriteRenderer, the one that starts as missile_A.
            var missile = (MissleUI)m3refs.PlayObjects[2].GetComponent<PlayObjectBaseUI>();
            missile.MainSprite = missile.GetComponent<SpriteRenderer>();

            SceneKit.Obj("Objectives").AddComponent<LevelObjectives>();

            // The top panel that TopPanel.Activate finds by name under "Canvas".
            var top = SceneKit.Obj("TopPanel_1", canvas.transform, new Vector3(0, 6.5f, 0), false).AddComponent<TopPanel>();
            // Stars at x -1, 0 and 1, one unit above the panel's centre line.
            for (int i = 1; i <= 3; i++)
                SceneKit.Image("Star" + i, top.transform, "star").transform.localPosition = new Vector3(-2 + i, 1, 0);
            SceneKit.Text("Text - Moves", top.transform).transform.localPosition = new Vector3(-3, 0, 0);
            SceneKit.Image("BarFront", top.transform, "bar");
            // Four objective slots at x 1 to 4. Each has a TextMesh count and a done mark named
            // Image - V that starts inactive.
            for (int i = 1; i <= 4; i++)
            {
                var objective = SceneKit.Image("Objective" + i, top.transform, "objective").transform;
                objective.localPosition = new Vector3(i, 0, 0);
                TextMeshObj("Count" + i, objective);
                SceneKit.Image("Image - V", objective, "done", false);
            }
            SceneKit.Obj("Finger", top.transform, false).AddComponent<FingerScript>();
            // Built here so the pause panel exists when it is handed to the PanelController added
            // at the end.
            var pause = PauseButtons(canvas.transform);

            // Effects, pooled or cloned from these prefabs.
            var refs = SceneKit.Obj("References").AddComponent<ReferanceHandler>();
            refs.TileColors = new[] { Color.white, Color.cyan };
            refs.TextColor = new[] { Color.white, Color.yellow };
            refs.ScoreText = SceneKit.Prefab("ScoreText");
            // The score text prefab gets a Renderer beside its TextMesh, as TextMeshObj's objects
            // do.
            refs.ScoreText.AddComponent<TextMesh>();
            refs.ScoreText.AddComponent<Renderer>();
            refs.CurveSprite = SceneKit.Prefab("CurveSprite");
            refs.CurveSprite.AddComponent<CurveLerp>();
            refs.EndGameBoostTrailEffect = SceneKit.Prefab("EndGameBoostTrail");
            refs.EndGameBoostTrailEffect.AddComponent<CurveLerp>();
            refs.EndGameBoostTrailEffect.AddComponent<TrailRenderer>();
            refs.BoostsNearEffect = SceneKit.Prefab("BoostsNear");
            refs.BoostsNearEffect.AddComponent<ParticleSystem>();
            refs.Lightning = SceneKit.Prefab("Lightning");
            // The beam part is its own prefab, handed to the lightning's ColorDestroyEffect as its
            // partPrefab.
            var beamPart = SceneKit.Prefab("LightningPart");
            beamPart.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("beam");
            refs.Lightning.AddComponent<ColorDestroyEffect>().partPrefab = beamPart;
            refs.CreationEffect = SceneKit.Prefab("CreationEffect");
            refs.ItemExplodePartical = SceneKit.Prefab("ItemExplode");
            refs.LightningItemHitIdleParticle = SceneKit.Prefab("LightningIdle");
            refs.LightningItemHitParticle = SceneKit.Prefab("LightningHit");
            refs.TwoBombsEffect = SceneKit.Prefab("TwoBombs");
            refs.HorizontalRocketEffect = SceneKit.Prefab("HorizontalRocket");
            refs.VerticalRocketEffect = SceneKit.Prefab("VerticalRocket");
            refs.EndGameBoostCreationEffect = SceneKit.Prefab("EndGameBoostCreation");
            refs.BombExplodeParticle = SceneKit.Prefab("BombExplode");
            refs.Items = new[] { SceneKit.Sprite("item_A"), SceneKit.Sprite("item_B"), SceneKit.Sprite("item_C"), SceneKit.Sprite("item_D"), SceneKit.Sprite("item_E") };
            SceneKit.Obj("BoostCombineEffect").AddComponent<BoostCombineEffect>();
            SceneKit.Obj("BreakEffect").AddComponent<BreakEffect>();

            // The flow: GameHandler, the touch input and the in-game boosts.
            var game = SceneKit.Obj("GameHandler").AddComponent<GameHandler>();
            game.BeforeBoostsMessagePanel = SceneKit.Obj("BeforeBoostsMessage", canvas.transform, false).AddComponent<ObviNor.BeforeBoostsMessage>();
            var shuffle = SceneKit.Text("ShuffleMessage", canvas.transform, "Shuffle", false).gameObject;
            // ShuffleMessage is a private instance field, so it is set by reflection, and its
            // object starts hidden. If the field is renamed, GetField returns null and SetValue
            // throws.
            typeof(GameHandler).GetField("ShuffleMessage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, shuffle);
            game.TapToSkipEndGameBoostButton = SceneKit.Button("TapToSkip", canvas.transform, game.TapToSkipEndGameBoostOnClick, false).gameObject;
            SceneKit.Button("BackToEditorButton", canvas.transform, game.BackToEditor).transform.localPosition = new Vector3(-3.5f, 7.5f, 0);
            SceneKit.Obj("TouchListener").AddComponent<TouchListener>();
            var boosts = SceneKit.Obj("Boosts").AddComponent<BoostsHandler>();
            string[] boostButtons = { "BrushButton", "HammerButton", "WandButton" };
            // id is copied on each pass so each lambda keeps its own value. Ids 1 to 3 go to the
            // Brush, Hammer and Wand buttons at x -2, 0 and 2, along y -6.5.
            for (int i = 1; i <= 3; i++)
            {
                int id = i;
                SceneKit.Button(boostButtons[i - 1], canvas.transform, () => boosts.OnClickBoost(id)).transform.localPosition = new Vector3(-4 + 2 * i, -6.5f, 0);
            }

            // Panels, switched off until shown; the managers come last so the panels they start
            // find GameHandler and LevelObjectives awake.
            var tutorial = SceneKit.Obj("TutorialInGamePanel", canvas.transform, false).AddComponent<TutorialInGamePanel>();
            SceneKit.Text("BOX", tutorial.transform, "Boxes break when a match is made beside them", false);
            SceneKit.Button("TutorialClose", tutorial.transform, tutorial.OnClickClosePanel);
            SceneKit.Obj("StartObjectivesPanel", canvas.transform, false).AddComponent<ObviNor.UIStartObjectivesPanel>();
            // The game-over and no-moves panels are the BubbleShooter types, used here for the
            // match scene.
            var gameOver = SceneKit.Obj("GameOverPanel", canvas.transform, false).AddComponent<BubbleShooter.GameOverPanel>();
            gameOver.TitleText = SceneKit.Text("GameOverTitle", gameOver.transform);
            gameOver.ScoreText = SceneKit.Text("GameOverScore", gameOver.transform);
            gameOver.Reward = SceneKit.Obj("GameOverReward", gameOver.transform, false);
            gameOver.RewardText = SceneKit.Text("RewardText", gameOver.Reward.transform);
            SceneKit.Button("ContinueButton", gameOver.transform, gameOver.ContinueOnClick);
            var noMoves = SceneKit.Obj("NoMovesPanel", canvas.transform, false).AddComponent<BubbleShooter.NoMovesPanel>();
            noMoves.PriceText = SceneKit.Text("NoMovesPrice", noMoves.transform);
            // NoMovesPanel's two events are routed to GameHandler: MoreMoves to OnMoreMoves and
            // Lost to OnGameLose.
            noMoves.MoreMoves.AddListener(game.OnMoreMoves);
            noMoves.Lost.AddListener(game.OnGameLose);
            SceneKit.Button("BuyMovesButton", noMoves.transform, noMoves.BuyMovesOnClick);
            SceneKit.Button("GiveUpButton", noMoves.transform, noMoves.GiveUpOnClick);

            var managers = SceneKit.Obj("Managers");
            // Builds the same coin shop and lives panels as the map, with their store components
            // on these managers.
            ShopPanels(managers, canvas.transform);
            managers.AddComponent<TasksManager>();
            managers.AddComponent<Audio>();
            var over = AddGame(managers, ProjectSelector.GameType.MatchThreeTwo);
            Ads();
            managers.AddComponent<PanelController>().PauseGame = pause;
            SceneKit.Activate();
        }

        /// <summary>
        /// The first sprite name sets the renderer's starting sprite, and the whole list, in order,
        /// becomes Sprites. For example, NormalCubeUI starts as cube_A and holds cube_A to cube_F.
        /// Every call passes at least one name, because sprites[0] would throw on an empty list.
        /// </summary>
        static GameObject PieceUI<T>(string name, params string[] sprites) where T : PlayObjectBaseUI
        {
            var prefab = SceneKit.Prefab(name);
            prefab.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(sprites[0]);
            prefab.AddComponent<T>().Sprites = System.Array.ConvertAll(sprites, SceneKit.Sprite);
            return prefab;
        }

        /// <summary>
        /// The wall prefab gets a main sprite child, a dynamite child that starts at dynamite_A,
        /// the five dynamite frames, and a count TextMesh.
        /// </summary>
        static GameObject WallUI()
        {
            var prefab = SceneKit.Prefab("Wall3UI");
            var wall = prefab.AddComponent<Wall3UI>();
            wall.MainSprite = SceneKit.SpriteObj("Wall", prefab.transform, "wall");
            wall.DynamiteSprite = SceneKit.SpriteObj("Dynamite", prefab.transform, "dynamite_A");
            wall.DynamiteSprites = System.Array.ConvertAll(new[] { "dynamite_A", "dynamite_B", "dynamite_C", "dynamite_D", "dynamite_E" }, SceneKit.Sprite);
            wall.Text = TextMeshObj("WallCount", prefab.transform);
            return prefab;
        }

        /// <summary>
        /// Adds a Renderer before the TextMesh, on a plain child object.
        /// </summary>
        static TextMesh TextMeshObj(string name, Transform parent)
        {
            var go = SceneKit.Obj(name, parent);
            go.AddComponent<Renderer>();
            return go.AddComponent<TextMesh>();
        }

        // The pause menu and the lose-a-life confirmation that restart and exit go through.
        static PauseGamePanel PauseButtons(Transform canvas)
        {
            // The panel starts inactive, while the PauseButton that opens it sits on the canvas
            // itself at (3.5, 7), so that button stays visible. The panel's own buttons hide with
            // it.
            var pause = SceneKit.Obj("PauseGamePanel", canvas, false).AddComponent<PauseGamePanel>();
            pause.EventsLoseProgresWarning = SceneKit.Obj("EventsWarning", pause.transform, false);
            pause.DisableHintButtonText = SceneKit.Text("HintText", pause.transform);
            SceneKit.Button("PauseButton", canvas, pause.OnClickMenu).transform.localPosition = new Vector3(3.5f, 7, 0);
            pause.RestartButton = SceneKit.Button("RestartButton", pause.transform, pause.RestartOnClick).gameObject;
            SceneKit.Button("ExitButton", pause.transform, pause.ExitOnClick);
            SceneKit.Button("HintButton", pause.transform, pause.OnClickDisableHint);
            SceneKit.Button("ClosePauseButton", pause.transform, pause.OnClickClosePanel);
            // The lose-a-life panel is built beside the pause panel and is also inactive.
            var lose = SceneKit.Obj("LoseHeartPanel", canvas, false).AddComponent<LoseHeartPanel>();
            lose.ButtonText = SceneKit.Text("LoseHeartText", lose.transform);
            SceneKit.Button("LoseHeartButton", lose.transform, lose.ActOnClick);
            SceneKit.Button("CloseLoseHeartButton", lose.transform, lose.OnClickClosePanel);
            return pause;
        }
    }
}
