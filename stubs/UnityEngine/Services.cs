// Stand-in for the Unity engine (not the engine itself): time, input, screen, camera, logging,
// application paths, PlayerPrefs kept in a file, and scene loading. See shared/DESIGN.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }

        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = 0; frameCount = 0; timeScale = 1; }
    }

    public static class Input
    {
        static readonly Queue<(Vector3 pos, bool held)> queued = new Queue<(Vector3, bool)>();
        static bool held, down, up;
        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 is reported in this stub, and its state changes only when the host queues
        /// a frame; Unity reads every mouse button from the device.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        /// Host side: the pointer's screen position and button state for one coming frame each.
        public static void Queue(Vector3 screenPosition, bool pressed) => queued.Enqueue((screenPosition, pressed));
        public static int Pending => queued.Count;

        internal static void NextFrame()
        {
            bool was = held;
            if (queued.Count > 0) { var (pos, pressed) = queued.Dequeue(); mousePosition = pos; held = pressed; }
            down = held && !was; up = !held && was;
        }

        internal static void Reset() { queued.Clear(); held = down = up = false; mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main =>
            Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>
        /// Every camera is treated as orthographic and unrotated here, whatever orthographic says,
        /// while Unity's conversion follows the camera's rotation and its perspective projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * w, c.y + (p.y / Screen.height * 2 - 1) * h, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(((p.x - c.x) / w + 1) / 2 * Screen.width, ((p.y - c.y) / h + 1) / 2 * Screen.height, p.z - c.z);
        }
    }

    public static class SystemInfo
    {
        /// A stable id of this machine (the engine's device id).
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.LogHandler(message?.ToString());
        public static void LogWarning(object message) => Engine.LogHandler("Warning: " + message);
        public static void LogError(object message) => Engine.LogHandler("Error: " + message);
        public static void LogException(Exception exception) => Engine.LogHandler("Exception: " + exception);
    }

    public static class Application
    {
        /// The shipped data folder (Assets/): GAME_ASSETS, else the nearest Assets folder above the working folder.
        public static string dataPath { get; set; } = FindAssets();
        public static string persistentDataPath => PlayerPrefs.Folder;

        /// <summary>
        /// Only raises the host's flag and logs; Unity closes the player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; Debug.Log("Application.Quit"); }
        /// <summary>
        /// Only logs the address in this stub, whereas Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        static string FindAssets()
        {
            var set = Environment.GetEnvironmentVariable("GAME_ASSETS");
            if (!string.IsNullOrEmpty(set)) return Path.GetFullPath(set);
            for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return Path.Combine(d.FullName, "Assets");
            return Path.GetFullPath("Assets");
        }
    }

    /// Kept in Folder/playerprefs.json: GAME_PREFS, else ./prefs; the host may set Folder.
    public static class PlayerPrefs
    {
        static string folder = Environment.GetEnvironmentVariable("GAME_PREFS") is string s && s != "" ? s : "prefs";
        static Dictionary<string, string> values;

        public static string Folder { get => Path.GetFullPath(folder); set { folder = value; values = null; } }
        static string FilePath => Path.Combine(Folder, "playerprefs.json");

        static Dictionary<string, string> Values =>
            values ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        static void Set(string key, string value)
        {
            // Each set writes the whole file at once here; Unity keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            Values[key] = value;
            Save();
        }

        static string Get(string key, char kind) => Values.TryGetValue(key, out var v) && v[0] == kind ? v.Substring(2) : null;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f') is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void SetString(string key, string value) => Set(key, "s:" + value);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// Like the engine: the scene changes at the end of the current frame.
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.CurrentScene };
    }
}
