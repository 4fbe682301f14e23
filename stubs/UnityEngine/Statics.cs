// Stand-in for Unity's static services (UnityEngine): Time, Input, Debug, Application, PlayerPrefs, Screen,
// Gizmos, LayerMask and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class HideInInspector : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public enum RuntimePlatform { OSXPlayer, LinuxPlayer }
    public enum KeyCode { Escape }

    public static class Time
    {
        /// <summary>
        /// These are plain fields that the host writes, unlike Unity, where deltaTime, time and
        /// frameCount are read-only values that the engine updates each frame.
        /// </summary>
        public static float deltaTime, time, timeScale = 1f;
        public static int frameCount;
    }

    // What the host sets: axes, buttons, keys and the mouse that the following frames see.
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, int> downAt = new Dictionary<string, int>(), upAt = new Dictionary<string, int>();
        static readonly HashSet<string> held = new HashSet<string>();
        public static Vector3 mousePosition, acceleration;
        static int anyKeyAt = -1;

        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetButton(string name, bool down)
        {
            // A press is stamped for the next frame, so GetButtonDown and anyKeyDown report it
            // only while Time.frameCount equals that stamp: a call during frame 7 shows as down in
            // frame 8 only.
            if (down) { held.Add(name); downAt[name] = Time.frameCount + 1; anyKeyAt = Time.frameCount + 1; }
            else { held.Remove(name); upAt[name] = Time.frameCount + 1; }
        }
        public static void SetAnyKey() { anyKeyAt = Time.frameCount + 1; }

        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static bool GetButton(string name) { return held.Contains(name); }
        static bool At(Dictionary<string, int> d, string name) { int f; return d.TryGetValue(name, out f) && f == Time.frameCount; }
        public static bool GetButtonDown(string name) { return At(downAt, name); }
        public static bool GetButtonUp(string name) { return At(upAt, name); }
        public static bool GetKeyDown(KeyCode key) { return At(downAt, key.ToString()); }
        public static bool GetMouseButton(int button) { return held.Contains("mouse" + button); }
        public static bool GetMouseButtonDown(int button) { return At(downAt, "mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return At(upAt, "mouse" + button); }
        public static bool anyKeyDown { get { return anyKeyAt == Time.frameCount; } }
        public static void Reset() { axes.Clear(); downAt.Clear(); upAt.Clear(); held.Clear(); anyKeyAt = -1; mousePosition = acceleration = Vector3.zero; }
    }

    public static class Debug
    {
        public static Action<string> onLog;
        /// <summary>
        /// Nothing is printed in this stub: a message reaches only onLog, and with no handler it is
        /// dropped, unlike Unity, which writes it to the console and log.
        /// </summary>
        public static void Log(object message) { if (onLog != null) onLog(message + ""); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void DrawRay(Vector3 start, Vector3 dir) { DrawRay(start, dir, Color.white); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { Gizmos.Record("Ray", start, dir, color); }
        /// <summary>
        /// The duration is ignored in this stub and the ray is recorded once, unlike Unity, which
        /// keeps it drawn for that many seconds.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { DrawRay(start, dir, color); }
    }

    // Records each shape drawn, so that a caller can read it.
    public static class Gizmos
    {
        public static readonly List<string> drawn = new List<string>();
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        /// <summary>
        /// Shapes are recorded as text in drawn and never drawn, unlike Unity.
        /// </summary>
        internal static void Record(string shape, Vector3 a, object b, Color c) { drawn.Add(shape + " " + matrix.MultiplyPoint(a) + " " + b + " " + c); }
        public static void DrawLine(Vector3 from, Vector3 to) { Record("Line", from, matrix.MultiplyPoint(to), color); }
        public static void DrawRay(Vector3 from, Vector3 direction) { Record("Ray", from, direction, color); }
        public static void DrawCube(Vector3 center, Vector3 size) { Record("Cube", center, size, color); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { Record("WireCube", center, size, color); }
        public static void DrawSphere(Vector3 center, float radius) { Record("Sphere", center, radius, color); }
        public static void DrawWireSphere(Vector3 center, float radius) { Record("WireSphere", center, radius, color); }
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static bool lockCursor, showCursor = true;
    }

    public static class Application
    {
        public static List<string> scenes = new List<string>();
        public static string dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
        public static bool isPlaying = true, isEditor;
        public static int targetFrameRate = -1;
        public static int loadedLevel;
        public static string loadedLevelName = "";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        internal static string pendingLoad;
        static AsyncOperation pendingOp;

        public static string SceneName(string file) { return Path.GetFileNameWithoutExtension(file); }
        static string Resolve(int index) { return Resolved(index < scenes.Count ? scenes[index] : null, index); }
        static string Resolve(string name) { return Resolved(scenes.FirstOrDefault(s => SceneName(s) == name), name); }
        static string Resolved(string file, object level)
        {
            if (file == null) Debug.LogError("Level " + level + " couldn't be loaded: it is not in the scene list");
            return file;
        }
        public static void LoadLevel(int index) { pendingLoad = Resolve(index); }
        public static void LoadLevel(string name) { pendingLoad = Resolve(name); }
        public static AsyncOperation LoadLevelAsync(int index) { pendingLoad = Resolve(index); return pendingOp = new AsyncOperation(); }
        public static AsyncOperation LoadLevelAsync(string name) { pendingLoad = Resolve(name); return pendingOp = new AsyncOperation(); }
        public static void Quit() { PlayerPrefs.Save(); Engine.quit = true; }

        // Loads a scene at the end of the frame: unloads what is not kept, reads the file, runs Awake.
        internal static void DoLoad()
        {
            string file = pendingLoad; pendingLoad = null;
            var op = pendingOp; pendingOp = null;
            Engine.Clear(false);
            loadedLevel = scenes.IndexOf(file);
            loadedLevelName = SceneName(file);
            Prefab.LoadScene(file);
            if (op != null) op.isDone = true;
        }
    }

    // Values kept for the run, written to a plain file by Save and at quit.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> loaded;
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        // Read back from the file that Save writes, the first time they are used.
        static Dictionary<string, string> values { get { return loaded ?? (loaded = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>()); } }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v; return values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
        public static string GetString(string key, string defaultValue) { string v; return values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value.ToString(); }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void Save() { File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value)); }
        public static IEnumerable<KeyValuePair<string, string>> All { get { return values; } }
    }

    public struct LayerMask
    {
        static string[] names;
        public int value;
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        // ProjectSettings/Layers.txt: one "number name" line a layer.
        static string[] Names()
        {
            if (names != null) return names;
            names = new string[32];
            foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt")))
            {
                var p = line.Trim().Split(new[] { ' ' }, 2);
                if (p.Length == 2) names[int.Parse(p[0])] = p[1].Trim();
            }
            return names;
        }
        public static int NameToLayer(string layerName) { return Array.IndexOf(Names(), layerName); }
    }
}
