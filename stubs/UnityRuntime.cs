// Stand-in for Unity's runtime services (UnityEngine, UnityEngine.SceneManagement): Time, Input,
// Screen, Application, PlayerPrefs, Debug, Resources, JsonUtility and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1f;
        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; }
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>Set by the host: mouse position and buttons, keys, touches and axes.</summary>
    public static class Input
    {
        static readonly bool[] buttons = new bool[3], prevButtons = new bool[3], frameButtons = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), frameKeys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;
        public static List<Touch> touches = new List<Touch>();

        public static void SetMouseButton(int b, bool down) => buttons[b] = down;
        public static void SetKey(KeyCode k, bool down) { if (down) keys.Add(k); else keys.Remove(k); }
        public static void SetAxis(string name, float v) => axes[name] = v;

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++) { prevButtons[i] = frameButtons[i]; frameButtons[i] = buttons[i]; }
            frameKeys.Clear(); frameKeys.UnionWith(keys);
        }

        public static bool GetMouseButton(int b) => frameButtons[b];
        public static bool GetMouseButtonDown(int b) => frameButtons[b] && !prevButtons[b];
        public static bool GetMouseButtonUp(int b) => !frameButtons[b] && prevButtons[b];
        public static bool GetKey(KeyCode k) => frameKeys.Contains(k);
        /// <summary>
        /// An axis never set reads as 0 here; Unity throws an ArgumentException for an axis name
        /// that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int i) => touches[i];
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// These stay at 1920 by 1080 unless the host assigns them, whereas Unity reports the real
        /// window size and makes them read-only.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class Application
    {
        /// <summary>UNITY_PERSISTENT_DATA_PATH, else the folder "save" in the working directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static readonly List<string> openedURLs = new List<string>();
        /// <summary>
        /// No browser is opened; the URL is only recorded and logged.
        /// </summary>
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Nothing stops here and only a flag on PlayerLoop is set, unlike Unity, which quits the
        /// player.
        /// </summary>
        public static void Quit() => PlayerLoop.QuitRequested = true;
    }

    /// <summary>Kept in the file playerprefs.txt in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string loadedFrom;

        static Dictionary<string, string> Data()
        {
            string file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
            if (data == null || loadedFrom != file)
            {
                loadedFrom = file;
                data = File.Exists(file)
                    ? File.ReadAllLines(file).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
                    : new Dictionary<string, string>();
            }
            return data;
        }
        static void Write() => File.WriteAllLines(loadedFrom, data.Select(kv => kv.Key + "=" + kv.Value));

        public static int GetInt(string key, int def = 0) => Data().TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : def;
        /// <summary>
        /// Each change is written to the file at once, whereas Unity writes prefs to disk on
        /// PlayerPrefs.Save or on quitting.
        /// </summary>
        public static void SetInt(string key, int v) { Data()[key] = v.ToString(); Write(); }
        public static void DeleteAll() { Data().Clear(); Write(); }
    }

    public static class Debug
    {
        public static readonly List<string> errors = new List<string>();
        public static TextWriter output = Console.Error;
        public static void Log(object m) => output.WriteLine(m);
        public static void LogError(object m) { errors.Add(m?.ToString()); output.WriteLine("error: " + m); }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Registers a prefab or asset under its Resources path (the host does this).</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) PlayerLoop.MakeAsset(go);
            assets[path] = asset;
        }

        public static Object Load(string path) => Load(path, null);
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (assets.TryGetValue(path, out var a) && (type == null || type.IsInstanceOfType(a))) return a;
            if (type == null || type == typeof(TextAsset))
            {
                foreach (var ext in new[] { ".json", ".txt" })
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file)) return new TextAsset { name = path, text = File.ReadAllText(file) };
                }
                if (type == typeof(TextAsset)) return null;
            }
            // Any other asset is a blank placeholder named after its path.
            var placeholder = (Object)Activator.CreateInstance(type ?? typeof(Material), true);
            // Unity's Resources.Load returns null for a path it does not have. Here such a path,
            // for any type but TextAsset, gets a new object that is cached and returned by later
            // loads too.
            placeholder.name = path;
            assets[path] = placeholder;
            return placeholder;
        }
    }

    /// <summary>Public and [SerializeField] fields; lists, arrays, nested [Serializable] classes,
    /// enums as numbers. Objects are made without running constructors.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            switch (v)
            {
                case null: sb.Append("null"); return;
                case string s: sb.Append(JsonSerializer.Serialize(s)); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case float f: sb.Append(f.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); return;
                case double d: sb.Append(d.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); return;
                case Enum e: sb.Append(Convert.ToInt64(e)); return;
                case IConvertible c when v.GetType().IsPrimitive: sb.Append(Convert.ToString(c, System.Globalization.CultureInfo.InvariantCulture)); return;
                case IList l:
                    sb.Append('[');
                    for (int i = 0; i < l.Count; i++) { if (i > 0) sb.Append(','); Write(sb, l[i]); }
                    sb.Append(']');
                    return;
            }
            sb.Append('{');
            bool first = true;
            foreach (var f in StandInClone.Fields(v.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append('"').Append(f.Name).Append("\":");
                Write(sb, f.GetValue(v));
            }
            sb.Append('}');
        }

        public static T FromJson<T>(string json)
        {
            try
            {
                using var doc = JsonDocument.Parse(json);
                return (T)Read(doc.RootElement, typeof(T));
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }

        static object Read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                var items = e.EnumerateArray().Select(x => Read(x, t.GetElementType())).ToList();
                var a = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in e.EnumerateArray()) l.Add(Read(x, t.GetGenericArguments()[0]));
                return l;
            }
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON: object expected for " + t.Name);
            object o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in StandInClone.Fields(t))
                if (e.TryGetProperty(f.Name, out var p)) f.SetValue(o, Read(p, f.FieldType));
            return o;
        }
    }

    static class StandInClone
    {
        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (var cur = t; cur != null && cur != typeof(object) && cur != typeof(Object); cur = cur.BaseType) chain.Insert(0, cur);
            foreach (var cur in chain)
                foreach (var f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) yield return f;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        public static string currentScene { get; private set; }

        /// <summary>The host's builder for a scene name.</summary>
        public static void RegisterBuilder(string name, Action build) => builders[name] = build;

        /// <summary>At the end of the frame every object of the scene is destroyed, then the
        /// builder makes the new one.</summary>
        public static void LoadScene(string name) => PlayerLoop.LoadScene(name);
        /// <summary>
        /// The mode is ignored, so an additive load also destroys the current scene as a single
        /// load does, unlike Unity, which keeps it.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) => PlayerLoop.LoadScene(name);

        internal static void Build(string name)
        {
            currentScene = name;
            PlayerLoop.BuildScene(builders[name]);
        }

        /// <summary>Builds the first scene directly (the host's start).</summary>
        public static void Start(string name) => Build(name);
    }
}
