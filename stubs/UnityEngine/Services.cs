// Stand-in for Unity's engine services: Time, Input (touch only, fed by the host and the tests), Screen,
// Application, Debug, PlayerPrefs (a file in Engine.DataPath), SceneManager, Random, JsonUtility and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float smoothDeltaTime { get { return deltaTime; } }

        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame;
            deltaTime = frame * timeScale;
            time += deltaTime;
            unscaledTime += frame;
            realtimeSinceStartup += frame;
            timeSinceLevelLoad += deltaTime;
        }
        internal static void ResetClock()
        {
            timeScale = 1f; deltaTime = 0; unscaledDeltaTime = 0; time = 0; unscaledTime = 0;
            realtimeSinceStartup = 0; timeSinceLevelLoad = 0; frameCount = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Touch input only: the host and the tests queue touches frame by frame.
    public static class Input
    {
        static readonly List<List<Touch>> queue = new List<List<Touch>>();
        static Touch[] current = new Touch[0];
        static readonly Dictionary<int, Vector2> last = new Dictionary<int, Vector2>();

        public static Touch[] touches { get { return current.ToArray(); } }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return current.Length > 0 ? (Vector3)current[0].position : Vector3.zero; } }
        public static bool GetMouseButton(int button) { return current.Length > 0 && button == 0; }
        public static bool GetMouseButtonDown(int button) { return current.Any(t => t.phase == TouchPhase.Began) && button == 0; }
        public static bool GetMouseButtonUp(int button) { return current.Any(t => t.phase == TouchPhase.Ended) && button == 0; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }

        static List<Touch> Frame(int index)
        {
            while (queue.Count <= index) queue.Add(new List<Touch>());
            return queue[index];
        }

        // A touch seen in the frame `frameOffset` frames after the next one.
        public static void AddTouch(Vector2 position, TouchPhase phase, int fingerId = 0, int frameOffset = 0)
        {
            Frame(frameOffset).Add(new Touch { position = position, rawPosition = position, phase = phase, fingerId = fingerId, tapCount = 1 });
        }
        public static void Tap(Vector2 position, int fingerId = 0)
        {
            AddTouch(position, TouchPhase.Began, fingerId, 0);
            AddTouch(position, TouchPhase.Ended, fingerId, 1);
        }
        // A finger held at `from`, dragged to `to` over `frames` frames, then lifted.
        public static void Drag(Vector2 from, Vector2 to, int frames, int fingerId = 0)
        {
            frames = Math.Max(1, frames);
            AddTouch(from, TouchPhase.Began, fingerId, 0);
            for (int i = 1; i <= frames; i++)
            {
                var p = Vector2.Lerp(from, to, i / (float)frames);
                AddTouch(p, p == from ? TouchPhase.Stationary : TouchPhase.Moved, fingerId, i);
            }
            AddTouch(to, TouchPhase.Ended, fingerId, frames + 1);
        }
        public static bool Pending { get { return queue.Any(f => f.Count > 0); } }

        internal static void BeginFrame()
        {
            if (queue.Count > 0) { current = queue[0].ToArray(); queue.RemoveAt(0); }
            else current = new Touch[0];
            for (int i = 0; i < current.Length; i++)
            {
                var t = current[i];
                t.deltaTime = Time.unscaledDeltaTime;
                if (last.TryGetValue(t.fingerId, out var p) && t.phase != TouchPhase.Began) t.deltaPosition = t.position - p;
                last[t.fingerId] = t.position;
                current[i] = t;
            }
        }
        internal static void Clear() { queue.Clear(); current = new Touch[0]; last.Clear(); }
    }

    public enum KeyCode { None, Escape, Space, Return, Mouse0 }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get { return 160f; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int refreshRate) { SetResolution(w, h, full); }
    }
    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum SystemLanguage { Japanese, English }

    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
        public static string dataPath { get { return Engine.ResourcesPath; } }
        public static string temporaryCachePath { get { return persistentDataPath; } }
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static bool runInBackground { get; set; }
        public static void OpenURL(string url)
        {
            Engine.OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }
        public static void Quit() { PlayerPrefs.Save(); Engine.QuitRequested = true; }
    }

    public static class Debug
    {
        public static readonly List<string> Logged = new List<string>();
        public static bool Quiet;
        static void Write(string kind, object message)
        {
            var s = kind + (message == null ? "Null" : message.ToString());
            Logged.Add(s);
            if (!Quiet) Console.WriteLine(s);
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
    }

    public class PlayerPrefsException : Exception { public PlayerPrefsException(string m) : base(m) { } }

    // Kept in a JSON file in the data folder (Engine.DataPath), so a second start sees what the first saved.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;   // the values belong to this file, even after Engine.DataPath changes
        static string File { get { return Path.Combine(Engine.DataPath, "playerprefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                loadedFrom = File;
                if (System.IO.File.Exists(File))
                    values = JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) ?? values;
                return values;
            }
        }
        internal static void Reload() { values = null; }

        public static void SetString(string key, string value) { Values[key] = "s" + value; }
        public static void SetInt(string key, int value) { Values[key] = "i" + value; }
        public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string def) { return Values.TryGetValue(key, out var v) && v[0] == 's' ? v.Substring(1) : def; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int def) { return Values.TryGetValue(key, out var v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : def; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float def) { return Values.TryGetValue(key, out var v) && v[0] == 'f' ? float.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : def; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save()
        {
            if (values == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            System.IO.File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random(12345);
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int seed { set { InitState(value); } }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static float value { get { return (float)rng.NextDouble(); } }
        public static Vector3 insideUnitSphere { get { return new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)) * 0.57f; } }
        public static Vector2 insideUnitCircle { get { return new Vector2(Range(-1f, 1f), Range(-1f, 1f)) * 0.7f; } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static string ToJson(object obj, bool pretty) { return ToJson(obj); }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspectorAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type a, Type b) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string m) { } }
    [AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public partial class AudioClip : Object { }
    public partial class RuntimeAnimatorController : Object { }
    public partial class Material : Object { }
    public partial class Sprite : Object { }
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public partial class Avatar : Object { }
    public partial class Mesh : Object { }
    public partial class TextAsset : Object
    {
        public string text { get; set; } = "";
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return true; } }
        public bool IsValid() { return true; }
    }

    // Scenes are built by the host's scene table (Engine.Scenes); a load happens at the end of the frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(sceneName); }
        public static void LoadScene(int buildIndex) { Engine.RequestScene(Engine.Scenes.Keys.ElementAtOrDefault(buildIndex) ?? ""); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { Engine.RequestScene(sceneName); return new AsyncOperation(); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene, buildIndex = Engine.Scenes.Keys.ToList().IndexOf(Engine.ActiveScene) }; }
        public static int sceneCount { get { return 1; } }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
