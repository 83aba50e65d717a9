// Stand-in for Unity's engine services: Time, Input, KeyCode, PlayerPrefs (kept in one file), Resources, Debug, Application,
// Screen, scene loading (SceneManager, AsyncOperation) and WWW reading local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        internal static float time, realtime;
        internal static bool inFixed;
        public static int frameCount { get; private set; }
        public static float deltaTime => inFixed ? Engine.FrameTime : Engine.FrameTime * timeScale;
        /// <summary>
        /// Unity's fixedDeltaTime is a settable interval that defaults to 0.02 seconds; here it is
        /// read-only and equals the engine's frame time, so FixedUpdate steps and frames have the
        /// same length.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameTime;
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float realtimeSinceStartup => realtime;
        internal static void Reset() { timeScale = 1; time = 0; realtime = 0; frameCount = 0; }
        internal static void BeginFrame() { frameCount++; realtime += Engine.FrameTime; time += Engine.FrameTime * timeScale; }
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        JoystickButton0 = 330, JoystickButton1 = 331,
    }

    public static class Input
    {
        internal static readonly List<KeyCode> pending = new List<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static void Reset() { pending.Clear(); down.Clear(); }
        /// <summary>One queued key a frame, so two presses never land in the same frame.</summary>
        internal static void BeginFrame() { down.Clear(); if (pending.Count > 0) { down.Add(pending[0]); pending.RemoveAt(0); } }
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
    }

    /// <summary>Kept in one file: read at start, written on Save() and at quit.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;
        internal static void Load(string path)
        {
            file = path; values.Clear();
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                var p = line.Split('\t');
                if (p.Length < 3) continue;
                string key = Unescape(p[1]), v = Unescape(p[2]);
                values[key] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
                if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
                else sb.Append(s[i]);
            return sb.ToString();
        }
        public static void Save()
        {
            if (file == null) return;
            var lines = values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" +
                Escape(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString()));
            File.WriteAllLines(file, lines);
        }
        public static int GetInt(string k, int d = 0) => values.TryGetValue(k, out var v) && v is int i ? i : d;
        public static void SetInt(string k, int v) => values[k] = v;
        public static float GetFloat(string k, float d = 0) => values.TryGetValue(k, out var v) && v is float f ? f : d;
        public static void SetFloat(string k, float v) => values[k] = v;
        public static string GetString(string k, string d = "") => values.TryGetValue(k, out var v) && v is string s ? s : d;
        public static void SetString(string k, string v) => values[k] = v ?? "";
        public static bool HasKey(string k) => values.ContainsKey(k);
        public static void DeleteAll() => values.Clear();
    }

    public static class Resources
    {
        /// <summary>"config" comes from the Resources folder; every other path is a blank placeholder, one per path (built by the start program's prefab table where it has one).</summary>
        public static Object Load(string path) => Engine.LoadResource(path, null);
        public static T Load<T>(string path) where T : Object => Engine.LoadResource(path, typeof(T)) as T;
    }

    public class TextAsset : Object { public string text { get; } public TextAsset(string t) { text = t; } }
    public class AudioClip : Object { }
    public class Sprite : Object { }

    public static class Debug
    {
        public static void Log(object o) => Engine.Log(o?.ToString() ?? "Null");
        public static void LogError(object o) => Engine.Log("Error: " + (o?.ToString() ?? "Null"));
        public static void LogWarning(object o) => Engine.Log("Warning: " + (o?.ToString() ?? "Null"));
    }

    public enum RuntimePlatform { WindowsEditor = 7, LinuxPlayer = 13 }
    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Always reports LinuxPlayer, whereas Unity reports the platform that is actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static void Quit() { PlayerPrefs.Save(); Engine.Quit = true; }
    }
    public static class SleepTimeout { public const int NeverSleep = -1; }
    /// <summary>
    /// width and height are plain fields that start at 1280 by 720 and change only when a script
    /// writes them, whereas Unity's read-only properties report the real window size.
    /// </summary>
    public static class Screen { public static int sleepTimeout; public static int width = 1280, height = 720; }

    public class AsyncOperation : YieldInstruction
    {
        internal static readonly List<AsyncOperation> open = new List<AsyncOperation>();
        internal string scene;
        public bool allowSceneActivation = true;
        public bool isDone { get; private set; }
        /// <summary>
        /// Unity's progress climbs from 0 while loading and stops at 0.9 while activation is held;
        /// here it reads 0.9 from the start until Finish builds the scene.
        /// </summary>
        public float progress => isDone ? 1f : 0.9f;
        internal AsyncOperation(string scene) { this.scene = scene; open.Add(this); }
        /// <summary>At the end of a frame: held loads wait at 0.9 until allowSceneActivation, then the scene is built.</summary>
        internal static void Finish()
        {
            foreach (var op in open.ToList())
                if (op.allowSceneActivation) { open.Remove(op); Engine.BuildScene(op.scene, true); op.isDone = true; }
        }
    }

    /// <summary>Reads local files only (the scripts read StreamingAssets with it), at once.</summary>
    public class WWW
    {
        public bool isDone => true;
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            try { bytes = File.ReadAllBytes(path); } catch (Exception e) { error = e.Message; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Additive = 1 }
    public static class SceneManager
    {
        public static void LoadScene(string name) => Engine.LoadScene(name);
        /// <summary>
        /// The mode argument is ignored here.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => new AsyncOperation(name);
        public static void UnloadScene(string name) => Engine.UnloadScene(name);
    }
}
