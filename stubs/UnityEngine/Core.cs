// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and RectTransform, with Unity's lifecycle (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy), coroutines and Invoke. Plain and deterministic; only what src/ calls. The frame loop is Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextId = 1;
        int instanceId = nextId++;
        internal bool destroyed;
        public string name { get; set; } = "";

        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        internal Object CloneAsset()
        {
            var c = (Object)MemberwiseClone();
            c.instanceId = nextId++;
            c.destroyed = false;
            c.name = name + "(Clone)";
            return c;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, position, rotation); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity applies DontDestroyOnLoad only to root objects and warns for any other. This
            // stub instead marks the root of the given object's hierarchy, so passing a child
            // keeps its whole tree across scene loads.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
                return Engine.SceneObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToArray();
            return Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).Cast<Object>().ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
    }

    public enum SendMessageOptions { DontRequireReceiver }

    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool dontDestroy;
        internal bool isPrefab;
        public Transform transform { get; internal set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
            transform = t;
            if (!prefab) Engine.Register(this);
        }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            if (isPrefab) return;
            bool after = activeInHierarchy;
            if (before != after) Engine.ActivationChanged(this, after);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is RectTransform rt) { ReplaceTransform(rt); return rt; }
            components.Add(c);
            if (!isPrefab) Engine.ComponentAdded(c);
            return c;
        }

        internal void ReplaceTransform(Transform nt)
        {
            var old = transform;
            nt.gameObject = this;
            nt.CopyFrom(old);
            components[components.IndexOf(old)] = nt;
            transform = nt;
        }

        static bool IsEngineType(Type t)
        {
            return (t.Assembly == typeof(GameObject).Assembly || t.Namespace == "TextFx") && !t.IsAbstract
                && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // Unity returns null when the object has no such component. This stub instead swaps in
            // a RectTransform on request, taking over the old Transform's pose, parent and
            // children, so asking for that type never gives null.
            if (type == typeof(RectTransform))
            {
                var rt = new RectTransform();
                ReplaceTransform(rt);
                return rt;
            }
            // A missing component of a concrete type from this stub assembly or the TextFx
            // namespace is also added on the spot and returned, where Unity would give null. Other
            // script types still give null, and so does a destroyed object.
            if (typeof(Component).IsAssignableFrom(type) && IsEngineType(type) && !destroyed) return AddComponent(type);
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type)
        {
            foreach (var c in components)
                for (var t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == type && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(transform, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, List<T> list, bool inactive)
        {
            if (!inactive && !t.gameObject.activeSelf) return;
            foreach (var c in t.gameObject.components) if (c is T x && !c.destroyed) list.Add(x);
            foreach (var ch in t.children.ToArray()) Collect(ch, list, inactive);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToArray())
                Messages.Call(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = root.transform.FindExisting(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public new string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        // engine components: per-frame work (animator, particles), after LateUpdate
        protected internal virtual void EngineTick(float deltaTime) { }
        // engine components: fix-up after Instantiate copied the fields
        protected internal virtual void OnCloned(Component source) { }
    }

    public partial class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (gameObject != null && !gameObject.isPrefab && gameObject.activeInHierarchy && this is MonoBehaviour mb && mb.awoken)
                    Messages.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && gameObject.activeInHierarchy; } }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitFor;
        internal float resumeAt;
        internal int frame;
        internal bool done;
        internal string methodName;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<(string method, float at, float repeat)> invokes = new List<(string, float, float)>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName);
            // Unity logs an error when no method of that name exists rather than throwing. This
            // stub throws MissingMethodException.
            if (m == null) throw new MissingMethodException(GetType().Name, methodName);
            var co = StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
            if (co != null) co.methodName = methodName;
            return co;
        }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; }

        public void Invoke(string methodName, float time) { invokes.Add((methodName, Time.time + time, -1f)); }

        public static void print(object message) { Debug.Log(message); }
    }

    // Finds and calls Unity's message methods (Awake, Start, Update, OnTriggerEnter, OnClick ...) by name, any visibility.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                cache[(type, name)] = m;
                return m;
            }
        }

        public static object Call(Component c, string name, object arg = null)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                var result = m.Invoke(c, ps.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                return result;
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
                return null;
            }
        }
    }

    public partial class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal void CopyFrom(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            parentT = old.parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var c in children) c.parentT = this;
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            // When p is null, no OnEnable or OnDisable is sent here even if activeInHierarchy
            // changes. Unity sends them whenever an object's activeInHierarchy changes.
            if (p != null && !gameObject.isPrefab && p.gameObject.isPrefab == false && gameObject.activeInHierarchy != wasActive)
                Engine.ActivationChanged(gameObject, gameObject.activeInHierarchy);
        }
        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Vector3 lossyScale
        {
            get { var s = localScale; return parentT == null ? s : Vector3.Scale(parentT.lossyScale, s); }
        }
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }

        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d);
        }

        // Unity finds only existing children; the stand-in creates a blank one when the art (prefab child) is missing.
        public Transform Find(string path) { return FindExisting(path) ?? Create(path); }
        public Transform FindChild(string path) { return Find(path); }
        internal Transform FindExisting(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = part == ".." ? t.parentT : t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        Transform Create(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (next == null)
                {
                    var go = new GameObject(part, gameObject.isPrefab);
                    go.transform.SetParent(t, false);
                    if (!go.isPrefab) Engine.ActivationChanged(go, go.activeInHierarchy, onlyAwake: true);
                    next = go.transform;
                }
                t = next;
            }
            return t;
        }
    }

    public partial class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get { return new Vector2(localPosition.x, localPosition.y); } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }

    // Instantiate: clones a GameObject tree with its components' fields, re-pointing references inside the clone.
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return original.CloneAsset();

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(srcGo, map);
            copy.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc) CopyFields(sc, (Component)pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, pos.HasValue);
            if (pos.HasValue) copy.transform.position = pos.Value;
            if (rot.HasValue) copy.transform.rotation = rot.Value;
            foreach (var pair in map) if (pair.Value is Component c) c.OnCloned((Component)pair.Key);
            Engine.Instantiated(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer; go.activeSelfFlag = src.activeSelfFlag;
            if (src.transform is RectTransform) go.ReplaceTransform(new RectTransform());
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.transform.children)
            {
                var cc = CopyTree(ch.gameObject, map);
                cc.transform.parentT = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(t, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var x = t; x != null && x != typeof(Object); x = x.BaseType)
                    list.AddRange(x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                return fieldCache[t] = list.ToArray();
            }
        }

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            var engine = IsEngine(src.GetType());
            foreach (var f in Fields(src.GetType()))
            {
                if (f.IsInitOnly || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(MonoBehaviour)) continue;
                if (f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(Behaviour)) { if (f.DeclaringType == typeof(Behaviour)) f.SetValue(dst, f.GetValue(src)); continue; }
                // engine parts keep all state; scripts only their serialized fields, the others keep the clone's initialisers
                if (!engine && !Serialized(f)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, engine));
            }
        }

        // Unity serializes a script's fields that are public or [SerializeField], not [NonSerialized], of a type it
        // serializes: primitives, enums, strings, structs, engine objects, [Serializable] classes, arrays and Lists of them
        static bool Serialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                && !f.Name.Contains("k__BackingField") && Serialized(f.FieldType);
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            // Unity serializes a custom struct only when it is marked [Serializable]. Here every
            // value type passes, so a script's public field of an unmarked struct is still copied
            // into the clone.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t));
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engine)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engine), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(CopyValue(x, map, engine));
                return nl;
            }
            if (engine && v is IDictionary d)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) nd[e.Key] = e.Value;
                return nd;
            }
            if (Serialized(t) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nv = Activator.CreateInstance(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (engine ? !f.IsInitOnly : Serialized(f)) f.SetValue(nv, CopyValue(f.GetValue(v), map, engine));
                return nv;
            }
            return v;
        }
    }
}
