// Stand-in for Unity's Animator (Mecanim): a plain state machine, one layer ("Base Layer"), driven by the controller
// data in Resources/animators_*.json. Nothing is animated; states, their times, tags and parameters are kept.
//
// animators_*.json: { "Slime": { "default": "Idle", "length": 1.0,
//     "states":   { "Attack1": { "length": 0.8, "exit": "Idle", "tag": "Attack", "loop": false,
//                                "behaviours": { "ElimAtk": { "state": 1 } } } },
//     "triggers": { "Slash1": "Attack1",
//                   "Attack": [ { "from": "Attack1", "ints": { "Combo": 1 }, "to": "Attack2" }, { "to": "Attack1" } ] },
//     "bools":    { "Run": "Run", "Walk": "Walk", "StunFlg": { "from": "any", "to": "Stun" }, "SP1Flg": null } } }
// A state's "parts": { "ChildPath": [0.3, 0.8] } stands for a clip that swings a part (an arm) into reach or fires an
// effect: the colliders of a child named in any state's "parts" are enabled, and its particle systems play, only
// within its window (normalized time) of the current state.
// A trigger, Play or a true bool leads to the state named like it unless the data says otherwise (null: nowhere).
// A rule may name "from" (a state, a list, or "any"), "ints"/"bools" that must hold, and "to". Triggers are taken at
// the animator's update (after LateUpdate), one transition per frame; a trigger no rule accepts stays set, as in Unity.
// A bool rule without "from" applies in the default state and in bool-held states; its state lasts while the bool
// is true (the first true bool in data order wins) and goes back to the default state when it turns false.
// A state runs `length` seconds (default 1) then goes to its exit (default: the default state) unless it loops.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName, stateTag;
        internal float time, len;
        internal bool looping;

        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + stateName); } }
        public float normalizedTime { get { return len > 0 ? time / len : 0f; } }
        public bool IsName(string name) { return stateName != null && (name == stateName || name == "Base Layer." + stateName); }
        public bool IsTag(string tag) { return stateName != null && (stateTag ?? "") == tag; }
    }

    // Unity's StateMachineBehaviour (a ScriptableObject on an animator state): made per Animator from the state's
    // "behaviours" in the controller data, fields set from the data, Awake called once, then OnStateEnter/Update/Exit.
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public partial class Animator : Behaviour
    {
        // names the entry of animators_*.json (prefab data: "Animator": { "controller": "Slime" })
        public string controllerName;
        string controller { get { return controllerName; } set { controllerName = value; } }
        RuntimeAnimatorController controllerAsset;
        Avatar avatarAsset;
        public float speed { get; set; } = 1f;

        string resolvedName;
        AnimData data;
        string state, stateTag, exitState;
        float stateTime, stateLength;
        bool stateLoops, heldByBool;
        string pendingPlay;
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        List<string> triggers = new List<string>();
        List<string> boolOrder = new List<string>();
        Dictionary<string, StateMachineBehaviour> behaviours = new Dictionary<string, StateMachineBehaviour>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controllerAsset; }
            set { controllerAsset = value; controllerName = value == null ? null : AssetName(value.name); }
        }
        // a blank Animator answers a blank Avatar, so Instantiate(anim.avatar) works without the model
        public Avatar avatar
        {
            // Unity's Animator answers null when no avatar is assigned; here a blank one is made
            // on first read.
            get { if (ReferenceEquals(avatarAsset, null)) avatarAsset = new Avatar { name = "Avatar" }; return avatarAsset; }
            set { avatarAsset = value; }
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (var b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
                return (int)h;
            }
        }

        /// <summary>
        /// Unity sets only parameters the controller defines and warns on other names. Here
        /// SetTrigger, SetBool and SetInteger store any name, and GetBool and GetInteger answer
        /// false or 0 for an unset one without a warning.
        /// </summary>
        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); }
        public void SetBool(string name, bool value) { bools[name] = value; if (!boolOrder.Contains(name)) boolOrder.Add(name); }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out var v) ? v : 0; }
        public void Play(string stateName) { Play(stateName, -1); }
        /// <summary>
        /// The layer is ignored and any name is accepted. Unity warns and keeps the current state
        /// when the named state does not exist.
        /// </summary>
        public void Play(string stateName, int layer) { pendingPlay = StripLayer(stateName); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            // The layer argument is ignored, so any index answers the one layer's state.
            Prepare();
            return Info();
        }

        AnimatorStateInfo Info()
        {
            return new AnimatorStateInfo { stateName = state, stateTag = stateTag, time = stateTime, len = stateLength, looping = stateLoops };
        }

        protected internal override void EngineTick(float deltaTime)
        {
            if (gameObject == null || gameObject.isPrefab) return;
            Prepare();
            stateTime += deltaTime * speed;
            AnimateParts();
            if (!stateLoops && !heldByBool && stateTime >= stateLength)
            {
                // the state its clip ends into is current for at least a frame (the scripts' Update sees it, as during
                // Unity's transition) before parameters lead on
                Enter(exitState ?? DefaultState, false);
                return;
            }
            CallBehaviours(state, (b, info) => b.OnStateUpdate(this, info, 0));

            if (pendingPlay != null) { var p = pendingPlay; pendingPlay = null; Enter(p, false); return; }

            foreach (var t in triggers.ToList())
            {
                var rule = TriggerRules(t).FirstOrDefault(r => Matches(r, true));
                if (rule == null) continue;
                triggers.Remove(t);
                Enter(rule.to, false);
                return;
            }

            string target = null;
            foreach (var name in BoolNames())
            {
                if (!GetBool(name)) continue;
                var rule = BoolRules(name).FirstOrDefault(r => Matches(r, false));
                if (rule != null) { target = rule.to; break; }
            }
            if (target == null && heldByBool) target = DefaultState;
            if (target == null) return;
            if (target != state) Enter(target, target != DefaultState);
            else if (target != DefaultState) heldByBool = true;
        }

        protected internal override void OnCloned(Component source)
        {
            // a new instance starts in its controller's default state with fresh parameters
            state = null; pendingPlay = null; stateTime = 0;
            bools.Clear(); ints.Clear(); triggers.Clear(); boolOrder.Clear();
            behaviours = new Dictionary<string, StateMachineBehaviour>();
        }

        // ---- the state machine ----
        string DefaultState { get { return data?.defaultState ?? "Idle"; } }

        void Prepare()
        {
            var want = controllerName ?? "";
            if (want != resolvedName)
            {
                resolvedName = want;
                data = AnimData.Find(want);
                state = null;
                behaviours = new Dictionary<string, StateMachineBehaviour>();
            }
            if (state == null) Enter(DefaultState, false);
        }

        void Enter(string name, bool held)
        {
            if (state != null) CallBehaviours(state, (b, info) => b.OnStateExit(this, info, 0));
            state = name;
            stateTime = 0;
            heldByBool = held;
            AnimStateData sd = null;
            data?.states.TryGetValue(name, out sd);
            stateLength = sd?.length ?? data?.length ?? 1f;
            if (stateLength <= 0) stateLength = 1f;
            stateLoops = sd?.loop ?? false;
            stateTag = sd?.tag ?? "";
            exitState = sd?.exit;
            CallBehaviours(name, (b, info) => b.OnStateEnter(this, info, 0));
        }

        // the parts a clip brings into play only in part of a state (see "parts" above)
        void AnimateParts()
        {
            if (data == null || data.animatedParts.Count == 0) return;
            AnimStateData sd = null;
            if (state != null) data.states.TryGetValue(state, out sd);
            float t = stateLength > 0 ? stateTime / stateLength : 0f;
            foreach (var path in data.animatedParts)
            {
                var part = transform.FindExisting(path);
                bool on = sd != null && sd.parts.TryGetValue(path, out var w) && t >= w.from && t <= w.to;
                if (part == null) continue;
                foreach (var c in part.gameObject.components.OfType<Collider>()) c.enabled = on;
                foreach (var ps in part.gameObject.components.OfType<ParticleSystem>())
                    if (on != ps.isPlaying) { if (on) ps.Play(); else ps.Stop(); }
            }
        }

        bool Matches(AnimRule r, bool trigger)
        {
            if (string.IsNullOrEmpty(r.to)) return false;
            if (r.from == null) { if (!trigger && state != DefaultState && !heldByBool) return false; }
            else if (!r.from.Contains("any") && !r.from.Contains(state)) return false;
            if (r.ints != null) foreach (var kv in r.ints) if (GetInteger(kv.Key) != kv.Value) return false;
            if (r.bools != null) foreach (var kv in r.bools) if (GetBool(kv.Key) != kv.Value) return false;
            return true;
        }

        List<AnimRule> TriggerRules(string name)
        {
            if (data != null && data.triggers.TryGetValue(name, out var rules)) return rules;
            return new List<AnimRule> { new AnimRule { to = name } };
        }
        List<AnimRule> BoolRules(string name)
        {
            var listed = data?.bools.FirstOrDefault(b => b.name == name);
            if (listed?.name != null) return listed.Value.rules;
            return new List<AnimRule> { new AnimRule { to = name } };
        }
        IEnumerable<string> BoolNames()
        {
            var listed = data == null ? new List<string>() : data.bools.Select(b => b.name).ToList();
            return listed.Concat(boolOrder.Where(b => !listed.Contains(b)));
        }

        void CallBehaviours(string stateName, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            AnimStateData sd = null;
            if (stateName == null || data == null || !data.states.TryGetValue(stateName, out sd) || sd.behaviours.Count == 0) return;
            foreach (var (type, fields) in sd.behaviours)
            {
                var key = stateName + "/" + type;
                if (!behaviours.TryGetValue(key, out var b))
                {
                    behaviours[key] = b = MakeBehaviour(type, fields);
                    if (b == null) continue;
                }
                if (b == null) continue;
                try { call(b, Info()); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        static StateMachineBehaviour MakeBehaviour(string typeName, JsonElement fields)
        {
            var t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(x => x != null && typeof(StateMachineBehaviour).IsAssignableFrom(x));
            if (t == null) { Debug.LogWarning("animator data: no StateMachineBehaviour " + typeName); return null; }
            var b = (StateMachineBehaviour)Activator.CreateInstance(t, true);
            b.name = typeName;
            if (fields.ValueKind == JsonValueKind.Object)
                foreach (var p in fields.EnumerateObject())
                {
                    var f = t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (f == null) { Debug.LogWarning("animator data: " + typeName + " has no field " + p.Name); continue; }
                    f.SetValue(b, p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                        : p.Value.ValueKind == JsonValueKind.True || p.Value.ValueKind == JsonValueKind.False ? (object)p.Value.GetBoolean()
                        : Convert.ChangeType(p.Value.GetRawText(), f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                }
            // Only Awake is called here; Unity also calls OnEnable when a ScriptableObject is
            // created.
            for (var x = t; x != null && x != typeof(StateMachineBehaviour); x = x.BaseType)
            {
                var awake = x.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (awake == null) continue;
                try { awake.Invoke(b, null); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
                break;
            }
            return b;
        }

        static string StripLayer(string s) { return s != null && s.StartsWith("Base Layer.") ? s.Substring("Base Layer.".Length) : s; }
        static string AssetName(string s)
        {
            s = s ?? "";
            while (s.EndsWith("(Clone)")) s = s.Substring(0, s.Length - "(Clone)".Length).TrimEnd();
            return s.Substring(s.LastIndexOf('/') + 1);
        }
    }

    // ---- controller data (Resources/animators_*.json), read once and kept ----
    internal sealed class AnimRule
    {
        public string to;
        public string[] from;
        public Dictionary<string, int> ints;
        public Dictionary<string, bool> bools;
    }

    internal sealed class AnimStateData
    {
        public float? length;
        public bool loop;
        public string exit, tag;
        public List<(string type, JsonElement fields)> behaviours = new List<(string, JsonElement)>();
        public Dictionary<string, (float from, float to)> parts = new Dictionary<string, (float, float)>();
    }

    internal sealed class AnimData
    {
        public string defaultState = "Idle";
        public float length = 1f;
        public Dictionary<string, AnimStateData> states = new Dictionary<string, AnimStateData>();
        public Dictionary<string, List<AnimRule>> triggers = new Dictionary<string, List<AnimRule>>();
        public List<(string name, List<AnimRule> rules)> bools = new List<(string, List<AnimRule>)>();
        public HashSet<string> animatedParts = new HashSet<string>();

        static Dictionary<string, AnimData> all;
        static string loadedPath;

        public static AnimData Find(string name)
        {
            var path = Engine.ResourcesPath;
            if (all == null || path != loadedPath)
            {
                all = new Dictionary<string, AnimData>();
                loadedPath = path;
                if (Directory.Exists(path))
                    foreach (var file in Directory.GetFiles(path, "animators*.json").OrderBy(f => f))
                    {
                        var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
                        foreach (var c in doc.RootElement.EnumerateObject()) all[c.Name] = Parse(c.Value.Clone());
                    }
            }
            return name != null && all.TryGetValue(name, out var d) ? d : null;
        }

        static AnimData Parse(JsonElement e)
        {
            var d = new AnimData();
            if (e.TryGetProperty("default", out var def)) d.defaultState = def.GetString();
            if (e.TryGetProperty("length", out var len)) d.length = len.GetSingle();
            if (e.TryGetProperty("states", out var states))
                foreach (var s in states.EnumerateObject())
                {
                    var sd = new AnimStateData();
                    var v = s.Value;
                    if (v.TryGetProperty("length", out var l)) sd.length = l.GetSingle();
                    if (v.TryGetProperty("loop", out var lp)) sd.loop = lp.GetBoolean();
                    if (v.TryGetProperty("exit", out var ex)) sd.exit = ex.GetString();
                    if (v.TryGetProperty("tag", out var tg)) sd.tag = tg.GetString();
                    if (v.TryGetProperty("behaviours", out var bs))
                    {
                        if (bs.ValueKind == JsonValueKind.Array)
                            foreach (var b in bs.EnumerateArray()) sd.behaviours.Add((b.GetString(), default(JsonElement)));
                        else
                            foreach (var b in bs.EnumerateObject()) sd.behaviours.Add((b.Name, b.Value));
                    }
                    if (v.TryGetProperty("parts", out var parts))
                        foreach (var a in parts.EnumerateObject())
                        {
                            sd.parts[a.Name] = (a.Value[0].GetSingle(), a.Value[1].GetSingle());
                            d.animatedParts.Add(a.Name);
                        }
                    d.states[s.Name] = sd;
                }
            if (e.TryGetProperty("triggers", out var trs))
                foreach (var t in trs.EnumerateObject()) d.triggers[t.Name] = Rules(t.Value);
            if (e.TryGetProperty("bools", out var bls))
                foreach (var b in bls.EnumerateObject()) d.bools.Add((b.Name, Rules(b.Value)));
            return d;
        }

        static List<AnimRule> Rules(JsonElement v)
        {
            var list = new List<AnimRule>();
            if (v.ValueKind == JsonValueKind.Array) { foreach (var x in v.EnumerateArray()) list.AddRange(Rules(x)); return list; }
            if (v.ValueKind == JsonValueKind.String) { list.Add(new AnimRule { to = v.GetString() }); return list; }
            if (v.ValueKind != JsonValueKind.Object) return list;
            var r = new AnimRule();
            if (v.TryGetProperty("to", out var to)) r.to = to.GetString();
            if (v.TryGetProperty("from", out var from))
                r.from = from.ValueKind == JsonValueKind.Array ? from.EnumerateArray().Select(f => f.GetString()).ToArray() : new[] { from.GetString() };
            if (r.from != null) r.from = r.from.Select(f => f.StartsWith("Base Layer.") ? f.Substring(11) : f).ToArray();
            if (v.TryGetProperty("ints", out var ints)) r.ints = ints.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetInt32());
            if (v.TryGetProperty("bools", out var bools)) r.bools = bools.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetBoolean());
            list.Add(r);
            return list;
        }
    }
}
