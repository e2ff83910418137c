// Stand-in for the Unity player loop: the scene's objects, one frame per Step() with a fixed delta, lifecycle calls,
// coroutines, delayed Destroy and scene loading through the scene table that the host fills (Engine.Scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static float FrameTime = 1f / 30f;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string ServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        public static string DataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "data");
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static string ActiveScene = "";

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static string pendingScene;
        static int building;
        static readonly List<Component> deferred = new List<Component>();

        // Destroys everything and starts over, the way a quit and a new start of the app would (PlayerPrefs are saved, then read again).
        public static void Reset()
        {
            PlayerPrefs.Save();
            foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); destroyQueue.Clear(); deferred.Clear();
            pendingScene = null; ActiveScene = ""; QuitRequested = false; OpenedUrls.Clear(); building = 0;
            Time.ResetClock();
            // Unity seeds its random generator differently at each start. The fixed seed here
            // makes every Reset repeat the same random sequence.
            Random.InitState(12345);
            Physics.Reset();
            Input.Clear();
            PlayerPrefs.Reload();
            Resources.ClearCache();
            Debug.Logged.Clear();
        }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static List<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToList(); }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (building > 0) { deferred.Add(c); return; }
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Messages.Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable");
        }

        internal static void Instantiated(GameObject root)
        {
            var all = new List<GameObject>();
            Subtree(root.transform, all, true);
            foreach (var g in all) { g.isPrefab = false; Register(g); }
            var comps = all.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            if (building > 0) { deferred.AddRange(comps); return; }
            foreach (var mb in comps) if (mb.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void ActivationChanged(GameObject go, bool active, bool onlyAwake = false)
        {
            var all = new List<GameObject>();
            Subtree(go.transform, all, false);
            foreach (var mb in all.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed) continue;
                if (active)
                {
                    if (building > 0) { if (!mb.awoken) deferred.Add(mb); continue; }
                    if (!mb.awoken) Wake(mb);
                    else if (!onlyAwake && mb.enabled) Messages.Call(mb, "OnEnable");
                }
                else
                {
                    foreach (var co in mb.coroutines) co.done = true;
                    if (mb.awoken && mb.enabled) Messages.Call(mb, "OnDisable");
                }
            }
        }

        static void Subtree(Transform t, List<GameObject> list, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeSelf && list.Count > 0) return;
            list.Add(t.gameObject);
            foreach (var c in t.children.ToArray()) Subtree(c, list, includeInactive);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            // Destroy on a prefab's GameObject is dropped silently here, while Unity refuses it
            // with a logged error about destroying assets.
            if (obj is GameObject g && g.isPrefab) return;
            destroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go.transform, all, true);
                bool wasActive = go.activeInHierarchy;
                foreach (var g in all)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                    {
                        if (wasActive && g.activeInHierarchy && mb.awoken && mb.enabled) Messages.Call(mb, "OnDisable");
                        if (mb.awoken) Messages.Call(mb, "OnDestroy");
                        foreach (var co in mb.coroutines) co.done = true;
                    }
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnDisable");
                    if (mb.awoken) Messages.Call(mb, "OnDestroy");
                    foreach (var co in mb.coroutines) co.done = true;
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // ---- scenes ----
        internal static void RequestScene(string name) { pendingScene = name; }

        // Loads a scene at once (the host's first scene); LoadScene during a frame waits for the frame's end.
        public static void LoadSceneNow(string name)
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.transform.root.gameObject.dontDestroy) DestroyNow(go);
            ActiveScene = name;
            Time.timeSinceLevelLoad = 0;
            if (Scenes.TryGetValue(name, out var build)) Build(build);
            else Debug.LogWarning("Scene '" + name + "' is not in the scene table");
        }

        // Runs a scene builder; Awake/OnEnable wait until it has set the inspector references, as in a loaded scene.
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building > 0) return;
            var list = deferred.ToList();
            deferred.Clear();
            foreach (var c in list)
                if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        // ---- the frame ----
        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();

            for (int pass = 0; pass < 8; pass++)
            {
                var toStart = AllBehaviours().Where(mb => mb.awoken && !mb.started && mb.isActiveAndEnabled).ToList();
                if (toStart.Count == 0) break;
                foreach (var mb in toStart)
                    if (!mb.destroyed && !mb.started && mb.isActiveAndEnabled) { mb.started = true; Messages.Call(mb, "Start"); }
            }

            var live = AllBehaviours().Where(mb => mb.started).ToList();
            foreach (var mb in live) if (!mb.destroyed && mb.isActiveAndEnabled) Messages.Call(mb, "Update");

            foreach (var mb in AllBehaviours())
            {
                if (mb.invokes.Count == 0 || !mb.gameObject.activeInHierarchy) continue;
                foreach (var inv in mb.invokes.Where(i => i.at <= Time.time + 1e-4f).ToList())
                {
                    mb.invokes.Remove(inv);
                    if (inv.repeat > 0) mb.invokes.Add((inv.method, inv.at + inv.repeat, inv.repeat));
                    if (!mb.destroyed) Messages.Call(mb, inv.method);
                }
            }

            foreach (var mb in AllBehaviours())
            {
                if (mb.coroutines.Count == 0) continue;
                foreach (var co in mb.coroutines.ToList()) if (!co.done && Ready(co)) Advance(co);
                mb.coroutines.RemoveAll(c => c.done);
            }

            // Physics advances once per frame, after Update, Invoke and coroutines. Unity runs its
            // fixed-step physics before Update, possibly several times per frame.
            Physics.Step(Time.deltaTime);

            foreach (var mb in AllBehaviours().Where(m => m.started).ToList())
                if (!mb.destroyed && mb.isActiveAndEnabled) Messages.Call(mb, "LateUpdate");

            foreach (var go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToList())
                    if (!c.destroyed && !(c is MonoBehaviour) && (!(c is Behaviour b) || b.enabled)) c.EngineTick(Time.deltaTime);
            }

            foreach (var d in destroyQueue.Where(d => d.at <= Time.time + 1e-4f).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }

            if (pendingScene != null)
            {
                var s = pendingScene;
                pendingScene = null;
                LoadSceneNow(s);
            }
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = (int)Math.Ceiling(maxSeconds / FrameTime);
            for (int i = 0; i < frames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        static List<MonoBehaviour> AllBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                if (!go.destroyed)
                    foreach (var c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        // ---- coroutines ----
        static bool Ready(Coroutine co)
        {
            if (co.owner.destroyed) { co.done = true; return false; }
            if (co.frame >= Time.frameCount) return false;
            switch (co.waitFor)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-4f;
                case WWW w: return w.isDone;
                case Coroutine c: return c.done;
                // Every other yielded value resumes on the next frame. Unity would wait, for
                // example, until an AsyncOperation has finished or, for WaitForEndOfFrame, until
                // the end of the frame.
                default: return true;
            }
        }

        internal static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = cur;
                if (cur is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
                return;
            }
            co.done = true;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
}
