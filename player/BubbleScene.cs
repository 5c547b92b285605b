/*
 * Builds the bubble shooter's scene in code. It picks the level, sets up the camera and a 5.625 x
 * 10 canvas, and adds the wall and ceiling colliders. It then creates the grid with its top and
 * lowest edges and a Game object that carries the handler, player, input, GUI, objectives, prefab
 * and reference components. BallPrefabs fills the prefab reference with piece prefabs, giving a
 * BombUI prefab to each public field still empty. BubblePanels adds the audio, ads and game
 * overrides and the menu panels, each created switched off through Panel. Activate runs last.
 */
using System;
using BubbleShooter;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// "GameBbl": the bubble shooter plays level GameHandler.FileLevel (Assets/JsonBubbles/N.json).
        /// The screen is 5.625 x 10 world units; the grid is ten balls of 0.5625 across, the shooter
        /// at (0, -3.6), the waiting ball at (-1.4, -4.3).
        /// </summary>
        static void BuildBubble()
        {
            // A requested level sets both LevelNumber and FileLevel and is then cleared. Otherwise
            // a FileLevel of 0 counts as unset and both become 1, while any other value is kept.
            if (Level.HasValue)
            {
                GameHandler.LevelNumber = GameHandler.FileLevel = Level.Value;
                Level = null;
            }
            else if (GameHandler.FileLevel == 0)
                GameHandler.LevelNumber = GameHandler.FileLevel = 1;
            var camera = Camera();
            // An orthographic size of 5 shows 10 world units of height, the same as the canvas
            // height set below.
            camera.orthographicSize = 5;
            var canvas = Obj("Canvas", rect: true);
            canvas.AddComponent<Canvas>();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(5.625f, 10);

            // The side walls reach from just under the shooter to far above the screen.
            var left = Wall("WallLeft", 9, new Vector2(1, 500), new Vector2(-0.5f, 246));
            // Each wall box is 1 wide and spans y -4 to 496 relative to its object, since the
            // offset 246 minus half of 500 gives -4. The x offsets of -0.5 and 0.5 put each wall's
            // inner face on its object's x.
            var right = Wall("WallRight", 9, new Vector2(1, 500), new Vector2(0.5f, 246));
            // The ceiling is on layer 13, not the walls' layer 9. Its 20x1 box covers y 0 to 1
            // above its object.
            var ceiling = Wall("Ceiling", 13, new Vector2(20, 1), new Vector2(0, 0.5f));

            var gridObject = Obj("Grid");
            var movement = gridObject.AddComponent<GridMovement>();
            // The lowest edge at y -5 matches the bottom of the visible area for a camera size of
            // 5.
            movement.TopEdge = Obj("TopEdge", null, new Vector3(0, 4.2f)).transform;
            movement.LowestEdge = Obj("LowestEdge", null, new Vector3(0, -5)).transform;
            var grid = gridObject.AddComponent<GameGrid>();
            grid.BallsParent = Obj("Balls", gridObject.transform).transform;
            // The grid gets the wall and ceiling transforms, not their colliders.
            grid.TopBar = ceiling.transform;
            grid.LeftCollider = left.transform;
            grid.RightCollider = right.transform;

            var game = Obj("Game");
            var handler = game.AddComponent<GameHandler>();
            var player = game.AddComponent<PlayerHandler>();
            game.AddComponent<InputHandler>();
            game.AddComponent<BallsAnimations>();
            var gui = game.AddComponent<GameGui>();
            var objectives = game.AddComponent<LevelObjectives>();
            BallPrefabs(game.AddComponent<PrefabReferance>());
            var refs = game.AddComponent<ReferanceHandler>();
            refs.ScoreText = Prefab("ScoreText");
            refs.ScoreText.AddComponent<TextMesh>();
            refs.ScoreText.AddComponent<Renderer>();
            refs.TextColor = new[] { Color.white, Color.yellow };
            refs.BubbleExplode = Prefab("BubbleExplode");
            refs.BubbleExplode.AddComponent<ParticleSystem>();
            refs.CreationEffect = Prefab("CreationEffect");
            refs.CreationEffect.AddComponent<ParticleSystem>();
            refs.CurveSprite = Prefab("CurveSprite");
            // The curve sprite reuses the block game's CurveLerp component.
            refs.CurveSprite.AddComponent<ObviNorTwo.CurveLerp>();

            player.ShootingBallPos = Obj("ShootingBallPos", null, new Vector3(0, -3.6f)).transform;
            player.WaitingBallPos = Obj("WaitingBallPos", null, new Vector3(-1.4f, -4.3f)).transform;
            // The trail object starts switched off.
            player.BallTrail = Obj("BallTrail", null, false);
            player.BallTrail.AddComponent<TrailRenderer>();
            player.BallPathParent = Obj("BallPath").transform;
            player.BallPathPrefab = Prefab("PathDot");
            var dot = player.BallPathPrefab.AddComponent<BallPathScript>();
            dot.sprite = player.BallPathPrefab.AddComponent<SpriteRenderer>();
            dot.sprite.sprite = Sprite("PathDot");
            // The switch-ball finger is a child of the waiting-ball point, so it follows that
            // point.
            player.SwitchBallFinger = SpriteObj("SwitchBallFinger", player.WaitingBallPos, "Finger").gameObject;

            var switchButton = Button("SwitchBall", canvas.transform, player.SwitchBallOnClick);
            gui.SwitchBallButton = (RectTransform)switchButton.transform;
            // The switch button is 1x1 unit, and its arrows image is a child that the GUI spins.
            gui.SwitchBallButton.sizeDelta = Vector2.one;
            gui.SpinnigSwitch = (RectTransform)Image("SwitchArrows", switchButton.transform).transform;
            Button("Menu", canvas.transform, gui.OnClickMenu).transform.localPosition = new Vector3(2.3f, 4.6f);
            // The four boost buttons sit on y -4.4 at x 0.6, 1.2, 1.8 and 2.4.
            Boost("Fireball", BallBaseLogic.BallObjectType.FIREBALL, canvas.transform, 0.6f);
            Boost("Bomb", BallBaseLogic.BallObjectType.BOMB, canvas.transform, 1.2f);
            Boost("Rockets", BallBaseLogic.BallObjectType.ROCKETS, canvas.transform, 1.8f);
            Boost("ColorBomb", BallBaseLogic.BallObjectType.MULTI_COLOR_BOMB, canvas.transform, 2.4f);

            // The top panel hangs under a separate CanvasWorld object and starts switched off. Its
            // three stars sit at x -0.5, 0 and 0.5.
            var top = Obj("TopPanel_1", Obj("CanvasWorld").transform, false);
            top.transform.localPosition = new Vector3(0, 4.6f);
            var topPanel = top.AddComponent<TopPanel>();
            topPanel.ScoreBar = Image("ScoreBar", top.transform);
            // The score bar starts empty with a fill of 0.
            topPanel.ScoreBar.fillAmount = 0;
            handler.TopBar = topPanel;
            handler.StarsUI = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                handler.StarsUI[i] = SpriteObj("Star" + (i + 1), top.transform, "Star").transform;
                handler.StarsUI[i].localPosition = new Vector3(-0.5f + 0.5f * i, 0.3f);
            }
            handler.MovesText = Obj("Moves", top.transform, new Vector3(-2.2f, 0)).AddComponent<TextMesh>();
            // Only one objective text is added to the list.
            objectives.ObjectivesTextsUI.Add(Obj("Objective1", top.transform, new Vector3(1.6f, 0)).AddComponent<TextMesh>());

            BubblePanels(canvas.transform, handler);
            Activate();
        }

        /// <summary>
        /// The shell's objects and the panels the level uses, each Button wired to its panel's method.
        /// </summary>
        static void BubblePanels(Transform canvas, GameHandler handler)
        {
            Obj("Audio").AddComponent<Audio>();
            Ads();
            // The GameType is what separates this scene's AddGame call from the block game's, and
            // the returned game is not used here.
            AddGame(Obj("OverRideEvents"), ProjectSelector.GameType.BubbleShooter);

            var pause = Panel<PauseGamePanel>("PausePanel", canvas);
            pause.DisableHintButtonText = Text("HintText", pause.transform);
            Button("Hint", pause.transform, pause.OnClickDisableHint);
            pause.RestartButton = Button("Restart", pause.transform, pause.RestartOnClick).gameObject;
            Button("Exit", pause.transform, pause.ExitOnClick);
            Button("ClosePause", pause.transform, pause.OnClickClosePanel);
            pause.EventsLoseProgresWarning = Text("EventsWarning", pause.transform, "you will lose your event progress").gameObject;

            var loseHeart = Panel<LoseHeartPanel>("LoseHeartPanel", canvas);
            loseHeart.ButtonText = Text("LoseHeartText", loseHeart.transform);
            Button("LoseHeart", loseHeart.transform, loseHeart.ActOnClick);
            Button("CloseLoseHeart", loseHeart.transform, loseHeart.OnClickClosePanel);
            ShopPanels(Obj("Shop"), canvas);

            var over = Panel<GameOverPanel>("GameOverPanel", canvas);
            over.TitleText = Text("GameOverTitle", over.transform);
            over.ScoreText = Text("GameOverScore", over.transform);
            over.Reward = Image("Reward", over.transform, "Coins").gameObject;
            over.RewardText = Text("RewardText", over.Reward.transform);
            Button("Continue", over.transform, over.ContinueOnClick);
            var noMoves = Panel<NoMovesPanel>("NoMovesPanel", canvas);
            noMoves.PriceText = Text("NoMovesPrice", noMoves.transform);
            noMoves.MoreMoves.AddListener(handler.OnMoreMoves);
            // Giving up calls OnDidntGetMoreMoves here, where the block game calls OnGameLose.
            noMoves.Lost.AddListener(handler.OnDidntGetMoreMoves);
            Button("BuyMoves", noMoves.transform, noMoves.BuyMovesOnClick);
            Button("GiveUp", noMoves.transform, noMoves.GiveUpOnClick);
            var buyBoost = Panel<BuyBoostPanel>("BuyBoostPanel", canvas);
            buyBoost.Icon = Image("BuyBoostIcon", buyBoost.transform);
            buyBoost.NameText = Text("BuyBoostName", buyBoost.transform);
            buyBoost.PriceText = Text("BuyBoostPrice", buyBoost.transform);
            Button("BuyBoost", buyBoost.transform, buyBoost.OnClickBuy);
            Button("CloseBuyBoost", buyBoost.transform, buyBoost.OnClickClosePanel);
            var objectives = Panel<ObviNor.UIStartObjectivesPanel>("ObjectivesPanel", canvas);
            Button("ObjectivesOk", objectives.transform, objectives.Close);

            // The PanelController is created only after the pause panel exists, so it can be given
            // that panel.
            Obj("PanelController").AddComponent<PanelController>().PauseGame = pause;
        }

        static T Panel<T>(string name, Transform canvas) where T : MenuPanel =>
            Obj(name, canvas, false, rect: true).AddComponent<T>();

        static GameObject Wall(string name, int layer, Vector2 size, Vector2 offset)
        {
            var wall = Obj(name);
            wall.layer = layer;
            var box = wall.AddComponent<BoxCollider2D>();
            box.size = size;
            box.offset = offset;
            return wall;
        }

        static void Boost(string name, BallBaseLogic.BallObjectType type, Transform canvas, float x)
        {
            // The button is made with no click action. BoostOnClick is hooked up at the end, once
            // the BoostGui component exists.
            var button = Button(name, canvas, null);
            button.transform.localPosition = new Vector3(x, -4.4f);
            var boost = button.gameObject.AddComponent<BoostGui>();
            boost.boostType = type;
            boost.BoostName = name;
            boost.Fill = Image(name + "Fill", button.transform);
            boost.Fill.fillAmount = 0;
            boost.Effect = Image(name + "Glow", button.transform, active: false);
            boost.Plus = Image(name + "Plus", button.transform, "Plus").gameObject;
            boost.Finger = Image(name + "Finger", button.transform, "Finger", false).gameObject;
            button.onClick.AddListener(boost.BoostOnClick);
        }

        /// <summary>
        /// A piece prefab on layer 12: its UI, a collider, a body that falls once let go, and a
        /// child sprite (and animation when the UI plays one).
        /// </summary>
        static T BallPrefab<T>(string name, params string[] clips) where T : BallBaseUI
        {
            var go = Prefab(name);
            // Every piece prefab is put on layer 12, the layer that separates pieces from the
            // walls' 9 and the ceiling's 13.
            go.layer = 12;
            var ui = go.AddComponent<T>();
            go.AddComponent<CircleCollider2D>();
            // The body starts kinematic, so physics does not move it until the game changes that.
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            var sprite = SpriteObj(name, go.transform);
            foreach (var field in new[] { "MainSprite", "SizeRefSprite" })
                typeof(T).GetField(field)?.SetValue(ui, sprite);
            // Only Balloon, Bat and Bouncer are given clip names. Each becomes an empty
            // AnimationClip with that name.
            if (clips.Length > 0)
            {
                go.AddComponent<Animation>();
                // Unlike the sprite fields above, a missing "clips" field is not skipped here, and
                // the call throws.
                typeof(T).GetField("clips").SetValue(ui, Array.ConvertAll(clips, c => new AnimationClip { name = c }));
            }
            return ui;
        }

        static Sprite[] ColourSprites(string name) =>
            Array.ConvertAll(new[] { "A", "B", "C", "D", "E", "F" }, c => Sprite(name + "_" + c));

        static void BallPrefabs(PrefabReferance prefabs)
        {
            var normal = BallPrefab<NormalBallUI>("Ball");
            normal.BubblesSprites = ColourSprites("Ball");
            prefabs.NORMAL_BUBBLE = normal.gameObject;
            var balloon = BallPrefab<BalloonUI>("Balloon", "idle");
            balloon.BubblesSprites = ColourSprites("Balloon");
            prefabs.BALLOON = balloon.gameObject;
            prefabs.BAT = BallPrefab<BatUI>("Bat", "fly", "idle").gameObject;
            prefabs.BOUNCER = BallPrefab<BouncerUI>("Bouncer", "hit").gameObject;
            // Every public instance field of PrefabReferance that is still null gets a BombUI
            // prefab named after the field. The four prefabs set above are skipped because they
            // are already filled.
            foreach (var field in typeof(PrefabReferance).GetFields())
                if (!field.IsStatic && field.GetValue(prefabs) == null)
                    field.SetValue(prefabs, BallPrefab<BombUI>(field.Name).gameObject);
        }
    }
}
