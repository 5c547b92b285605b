/*
 * Builds the tree event scene the way its scene file would: a camera, a Managers object with panel
 * control, audio, the game's OverRideEvents and sprite references, and a scaled-down canvas
 * carrying TreeEventManager, its level buttons and its panels. Objects are made through SceneKit,
 * so the roots stay inactive until the final Activate, and the fields of TreeEventManager and each
 * EventLevelButton are set before any Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // The tree event: five level buttons up the screen (EventLevel1..5), the countdown, the
        // instructions, win and force-exit panels, and the start panel that plays a level in GameBbl.
        static void BuildTreeEvent()
        {
            // At 6.4 the view is 12.8 world units tall, which with the canvas scaled by 0.01 spans
            // canvas y -640 to 640, room for the buttons at -400 to 400 and the top bar at 560.
            SceneKit.Camera().orthographicSize = 6.4f;

            var managers = SceneKit.Obj("Managers");
            managers.AddComponent<PanelController>();
            managers.AddComponent<Audio>().Sounds = new[] { Clip("Click") };
            // Passes the current Scenes.Game, so the event serves the game whose scene was loaded
            // last (BubbleShooter if none was); the returned events go to the start panels below.
            var game = AddGame(managers, Game);
            var refs = managers.AddComponent<ReferanceHandler>();
            refs.BottonBarBoostSprits = new[] { SceneKit.Sprite("Brush"), SceneKit.Sprite("Hammer"), SceneKit.Sprite("Wand") };
            refs.InGameBoostSprits = new[] { SceneKit.Sprite("Missile"), SceneKit.Sprite("Bomb"), SceneKit.Sprite("Disco") };
            refs.Coin = SceneKit.Sprite("Coin");
            refs.EventLevelButtonActive = SceneKit.Sprite("EventLevelActive");

            var canvasGo = SceneKit.Obj("Canvas", rect: true);
            canvasGo.AddComponent<Canvas>();
            canvasGo.transform.localScale = Vector3.one * 0.01f;
            var canvas = canvasGo.transform;

            var tree = canvasGo.AddComponent<TreeEventManager>();
            tree.TreeMapTime = SceneKit.Text("TreeMapTime", canvas);
            tree.TreeMapTime.transform.localPosition = new Vector3(0, 560, 0);
            SceneKit.Button("ExitEventButton", canvas, tree.ExitEventOnClick).transform.localPosition = new Vector3(-300, 560, 0);

            tree.buttons = new EventLevelButton[5];
            for (int i = 0; i < 5; i++)
            {
                // No click action is given here because the EventLevelButton it must call is added
                // only on the following lines, where its OnClick is attached.
                var button = SceneKit.Button("EventLevel" + (i + 1), canvas, null);
                // The buttons zigzag upward: x is -150 for even i and 150 for odd i, y is -400 +
                // 200 i, so EventLevel1 sits at (-150, -400) and EventLevel5 at (-150, 400).
                button.transform.localPosition = new Vector3(i % 2 == 0 ? -150 : 150, -400 + 200 * i, 0);
                var level = tree.buttons[i] = button.gameObject.AddComponent<EventLevelButton>();
                button.onClick.AddListener(level.OnClick);
                level.Background = button.GetComponent<Image>();
                level.LevelText = SceneKit.Text("LevelText", button.transform);
                level.Stars = new GameObject[3];
                for (int s = 0; s < 3; s++)
                    level.Stars[s] = SceneKit.Image("Star" + (s + 1), button.transform, "Star", false).gameObject;
            }

            var instructions = Rect("InstructionsPanel", canvas, 0, 0, 600, 600, false).AddComponent<MenuPanel>();
            SceneKit.Text("InstructionsText", instructions.transform, "Win five levels before the time ends to get three prizes");
            tree.InstructionsPanel = instructions;
            SceneKit.Button("NeverShowButton", instructions.transform, tree.NeverShowOnClick);
            SceneKit.Button("CloseInstructionsButton", instructions.transform, instructions.OnClickClosePanel);

            tree.WinEventPanel = Rect("WinEventPanel", canvas, 0, 0, 600, 400, false);
            tree.WinEventImages = new Image[3];
            tree.WinEventTexts = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                tree.WinEventImages[i] = SceneKit.Image("WinEventImage" + (i + 1), tree.WinEventPanel.transform);
                tree.WinEventTexts[i] = SceneKit.Text("WinEventText" + (i + 1), tree.WinEventPanel.transform);
            }
            SceneKit.Button("WinEventButton", tree.WinEventPanel.transform, tree.OnClickWinPanelButton);

            tree.ForceExitPanel = Rect("ForceExitPanel", canvas, 0, 0, 600, 400, false);
            SceneKit.Text("ForceExitText", tree.ForceExitPanel.transform, "The event is over");
            SceneKit.Button("ForceExitButton", tree.ForceExitPanel.transform, tree.ExitEventOnClick);

            // The start panel as on the map: its boost slots, the boost shop and the play button.
            StartPanels(canvas, game);
            ShopPanels(managers, canvas);

            // Runs last, so the camera, Managers and Canvas roots switch on only now and each
            // Awake finds the fields wired above.
            SceneKit.Activate();
        }
    }
}
