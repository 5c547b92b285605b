/*
 * Drives a running scene from typed lines. Run parses one command and then does one of two things:
 * it queues pointer input at screen points worked out from world points, or it sets UI components
 * found by name. It then steps the Engine so the scene reacts before the next line. Show prints
 * the active objects that display text or a sprite. When a command fails to parse, Run prints a
 * message rather than throwing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// The typed commands: tap X Y, drag X1 Y1 X2 Y2, click NAME, type NAME TEXT, pick NAME N,
    /// wait SECONDS, show, scene NAME, quit. X and Y are world points.
    public class Commands
    {
        readonly TextWriter output;
        public Commands(TextWriter output) { this.output = output; }

        /// <summary>
        /// Invariant culture makes "1.5" parse the same on every machine locale. Bad text throws
        /// FormatException, which Run reports as a bad number.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// Runs one command line; false once the player should end.
        public bool Run(string line)
        {
            // The split keeps at most three pieces, so the last one holds the rest of the line:
            // "type Name hello world" gives Name and "hello world". A blank line gives no words
            // and is skipped.
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            try
            {
                switch (words[0])
                {
                    case "tap": Tap(new Vector3(F(words[1]), F(words[2]))); break;
                    case "drag":
                        // drag needs four numbers, which the three-piece split would merge into
                        // one piece, so the line is split again without a limit.
                        var rest = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        Drag(new Vector3(F(rest[1]), F(rest[2])), new Vector3(F(rest[3]), F(rest[4])));
                        break;
                    case "click": Click(words[1]); break;
                    case "type": Type(words[1], words.Length > 2 ? words[2] : ""); break;
                    case "pick": Pick(words[1], int.Parse(words[2])); break;
                    case "wait": Engine.Run(F(words[1])); break;
                    case "show": Show(); break;
                    case "scene": Engine.LoadScene(words[1]); Engine.Step(); break;
                    case "quit": return false;
                    default: output.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (IndexOutOfRangeException) { output.WriteLine("missing argument: " + line); }
            catch (FormatException) { output.WriteLine("bad number: " + line); }
            // The caller's loop also ends when the Engine has a quit request, whatever command
            // ran. Exceptions other than the two caught above pass to the caller.
            return !Engine.QuitRequested;
        }

        /// <summary>
        /// Without a main camera, the world point is used unchanged as the screen point.
        /// </summary>
        static Vector3 Screen(Vector3 world) => Camera.main != null ? Camera.main.WorldToScreenPoint(world) : world;

        public static void Tap(Vector3 world)
        {
            // The same point is queued first with true and then with false, the same shape Drag
            // ends with. Three Engine steps follow.
            Input.Queue(Screen(world), true);
            Input.Queue(Screen(world), false);
            Engine.Step(); Engine.Step(); Engine.Step();
        }

        public static void Drag(Vector3 from, Vector3 to)
        {
            const int steps = 10;
            // Eleven points at t = 0, 0.1 ... 1, each queued with true. From (0,0) to (1,0) they
            // lie 0.1 apart in x. One false at the end point then closes the drag.
            for (int i = 0; i <= steps; i++) Input.Queue(Screen(Vector3.Lerp(from, to, (float)i / steps)), true);
            Input.Queue(Screen(to), false);
            for (int i = 0; i < steps + 3; i++) Engine.Step();
        }

        /// <summary>
        /// Returns the first active object with exactly this name that carries T. Objects without T
        /// are skipped, and null means none matched.
        /// </summary>
        static T Find<T>(string name) where T : Component =>
            Engine.SceneObjects().Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        void Click(string name)
        {
            var button = Find<Button>(name);
            if (button == null) { output.WriteLine("no button " + name); return; }
            button.Click();
            Engine.Step();
        }

        void Type(string name, string text)
        {
            var field = Find<InputField>(name);
            if (field == null) { output.WriteLine("no input field " + name); return; }
            // Assigning text does not raise onEndEdit, so it is invoked by hand with the same
            // text, as a finished edit would do.
            field.text = text;
            field.onEndEdit.Invoke(text);
            Engine.Step();
        }

        void Pick(string name, int index)
        {
            var dropdown = Find<Dropdown>(name);
            if (dropdown == null) { output.WriteLine("no dropdown " + name); return; }
            // Unity's Dropdown raises onValueChanged from this setter only when the new value
            // differs from the current one.
            dropdown.value = index;
            Engine.Step();
        }

        /// Each active object that has text or a sprite: name, world position, text or sprite name.
        public void Show()
        {
            output.WriteLine("scene " + Engine.CurrentScene);
            foreach (var g in Engine.SceneObjects().Where(o => o.activeInHierarchy))
            {
                // The first match wins, in this order: enabled Text, TextMesh, enabled Image with
                // a sprite, enabled SpriteRenderer with a sprite. Objects with none of these are
                // skipped.
                string what = g.GetComponent<Text>() is Text t && t.enabled ? "\"" + t.text + "\""
                    : g.GetComponent<TextMesh>() is TextMesh m && m != null ? "\"" + m.text + "\""
                    : g.GetComponent<Image>() is Image i && i.enabled && i.sprite != null ? "[" + i.sprite.name + "]"
                    : g.GetComponent<SpriteRenderer>() is SpriteRenderer s && s != null && s.enabled && s.sprite != null ? "[" + s.sprite.name + "]"
                    : null;
                if (what == null) continue;
                var p = g.transform.position;
                // Prints at most two decimals and no z: an object named Score at (1.5, -2, 0)
                // showing 12 prints Score (1.5, -2) "12".
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.##}, {2:0.##}) {3}", g.name, p.x, p.y, what));
            }
        }
    }
}
