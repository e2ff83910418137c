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

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int refreshRate) { SetResolution(w, h, full); }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }

    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static void OpenURL(string url)
        {
            // The address is only recorded and printed in this stub, unlike Unity, which hands it
            // to the system to open.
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
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
    }

    public class PlayerPrefsException : Exception { }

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
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string def) { return Values.TryGetValue(key, out var v) && v[0] == 's' ? v.Substring(1) : def; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void Save()
        {
            if (values == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            System.IO.File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
        }
    }

    public static class Random
    {
        /// <summary>
        /// A fixed seed makes every run give the same sequence, unlike Unity, which seeds its
        /// generator differently at each start.
        /// </summary>
        static System.Random rng = new System.Random(12345);
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>
        /// The maximum is never returned here, unlike Unity's float Range, which includes it.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspectorAttribute : Attribute { }
    /// <summary>
    /// The bounds are dropped in this stub, unlike Unity, which keeps them for the inspector
    /// slider.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
    /// <summary>
    /// The type is ignored in this stub, unlike Unity, which adds the required component when the
    /// script is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    public partial class AudioClip : Object { }
    public partial class RuntimeAnimatorController : Object { }
    public partial class Material : Object { }
    public partial class Sprite : Object { }
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public partial class Avatar : Object { }
    public partial class Mesh : Object { }
}

namespace UnityEngine.SceneManagement
{

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    // Scenes are built by the host's scene table (Engine.Scenes); a load happens at the end of the frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene, buildIndex = Engine.Scenes.Keys.ToList().IndexOf(Engine.ActiveScene) }; }
    }
}
