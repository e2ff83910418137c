// Stand-in for Unity's physics: every Collider is a sphere around its object (size from its scale); overlapping
// enabled colliders get OnTriggerEnter/Stay/Exit on both objects' scripts each frame; Rigidbody.velocity moves its
// object, and a non-trigger collider without a rigidbody stops it; Physics.Raycast hits the ground plane y = 0 and
// colliders; tagged particle systems send OnParticleCollision.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Collider : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParentStrict<Rigidbody>(); } }
        internal virtual float LocalRadius { get { return 0.5f; } }
        internal float Radius
        {
            get { var s = transform.lossyScale; return LocalRadius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        public Bounds bounds { get { var r = Radius; return new Bounds(WorldCenter, new Vector3(2 * r, 2 * r, 2 * r)); } }
        public Vector3 ClosestPointOnBounds(Vector3 p) { return bounds.ClosestPoint(p); }
    }
    public partial class SphereCollider : Collider { public float radius { get; set; } = 0.5f; internal override float LocalRadius { get { return radius; } } }
    public partial class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        internal override float LocalRadius { get { return Math.Max(size.x, Math.Max(size.y, size.z)) * 0.5f; } }
    }
    public partial class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override float LocalRadius { get { return Math.Max(radius, height * 0.5f); } }
    }
    public partial class Collider2D : Behaviour { }

    public enum RigidbodyConstraints { FreezeRotation = 112 }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public RigidbodyConstraints constraints { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string name)
        {
            int i = names.IndexOf(name);
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        // the project's physics setting "Queries Hit Triggers": off here, so that the beams' raycasts (LazerScript,
        // FireBeamScript) pass the search and activator spheres around the hero and the enemies and meet the bodies
        public static bool queriesHitTriggers { get; set; } = false;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // an object made during this frame's Update joins the physics once its scripts have started (next frame), as
        // Unity runs Start before the first FixedUpdate and its trigger messages
        static IEnumerable<Collider> Live()
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy && !PendingStart(g))
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed)
                .Where(c => c.attachedRigidbody == null || !PendingStart(c.attachedRigidbody.gameObject));
        }
        static bool PendingStart(GameObject g)
        {
            return g.components.Any(c => c is MonoBehaviour mb && mb.awoken && !mb.started && !mb.destroyed && mb.isActiveAndEnabled);
        }

        // a new start forgets the pairs that touched before (Engine.Reset)
        internal static void Reset() { touching.Clear(); }

        internal static void Step(float dt)
        {
            var solids = Live().Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
            foreach (var rb in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
                if (!rb.isKinematic && !rb.destroyed) { Move(rb, dt); Block(rb, solids); }

            var cols = Live().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject) continue;
                    var ra = a.attachedRigidbody; var rb = b.attachedRigidbody;
                    if (ra != null && ra == rb) continue;
                    if ((a.WorldCenter - b.WorldCenter).magnitude > a.Radius + b.Radius) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(key);
                }
            foreach (var p in now)
            {
                string msg = touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(p.Item1, p.Item2, msg);
                Send(p.Item2, p.Item1, msg);
            }
            foreach (var p in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (p.Item1.destroyed || p.Item2.destroyed) continue;
                Send(p.Item1, p.Item2, "OnTriggerExit");
                Send(p.Item2, p.Item1, "OnTriggerExit");
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        // velocity moves the body; with gravity it falls back to the ground (y = 0), which holds it as the floor's collider
        // does (a body on the ground moved down stays there), and slows there (friction about 0.6 g)
        static void Move(Rigidbody rb, float dt)
        {
            var t = rb.transform;
            var v = rb.velocity;
            bool airborne = t.position.y > 0.001f || v.y > 0;
            if (rb.useGravity && airborne) v += gravity * dt;
            if (v == Vector3.zero) return;
            var p = t.position + v * dt;
            if (rb.useGravity && p.y < 0 && t.position.y >= 0) { p.y = 0; v.y = 0; }
            t.position = p;
            if (rb.useGravity && p.y <= 0.001f)
            {
                var flat = new Vector3(v.x, 0, v.z);
                flat = flat.normalized * Math.Max(0f, flat.magnitude - 6f * dt);
                v = new Vector3(flat.x, v.y, flat.z);
            }
            rb.velocity = v / (1f + rb.drag * dt);
        }

        // solid colliders, plainly: a body's own non-trigger collider does not pass a non-trigger collider that has no
        // rigidbody (a wall, a barrel, a closed door); it is put back beside it on the ground and loses its speed into it
        static void Block(Rigidbody rb, List<Collider> solids)
        {
            foreach (var body in rb.gameObject.components.OfType<Collider>().Where(c => !c.isTrigger && c.enabled && !c.destroyed).ToList())
                foreach (var s in solids)
                {
                    var d = body.WorldCenter - s.WorldCenter;
                    float r = body.Radius + s.Radius, h2 = r * r - d.y * d.y;
                    var flat = new Vector3(d.x, 0, d.z);
                    if (d.magnitude >= r || h2 <= 0 || flat == Vector3.zero) continue;
                    var n = flat.normalized;
                    rb.transform.position += n * ((float)Math.Sqrt(h2) - flat.magnitude);
                    float into = Vector3.Dot(rb.velocity, n);
                    if (into < 0) rb.velocity -= n * into;
                }
        }

        // particle collisions, plainly: a playing particle system on a tagged object whose particles' reach overlaps a
        // solid (non-trigger) collider of another object sends OnParticleCollision(its object) to the scripts of the
        // collider's object, at most once per collider every half second
        internal static void ParticleCollisions(ParticleSystem ps)
        {
            var go = ps.gameObject;
            if (go.tag == "Untagged" || !go.activeInHierarchy) return;
            var root = go.transform.root;
            var center = go.transform.position;
            foreach (var c in Live().Where(c => !c.isTrigger && c.transform.root != root).ToList())
            {
                if ((c.WorldCenter - center).magnitude > ps.radius + c.Radius) continue;
                if (ps.lastHits.TryGetValue(c, out var at) && Time.time - at < 0.5f) continue;
                ps.lastHits[c] = Time.time;
                foreach (var mb in c.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed && mb.enabled && mb.started) Messages.Call(mb, "OnParticleCollision", go);
            }
        }

        // the message goes to the collider's object and, when it belongs to a rigidbody further up, to that object too
        static void Send(Collider self, Collider other, string msg)
        {
            if (self.destroyed || other.destroyed || !self.gameObject.activeInHierarchy) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed && mb.enabled && mb.started) Messages.Call(mb, msg, other);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            return Raycast(origin, direction, out hit, maxDistance, -1);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            var d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Live())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                var oc = origin - c.WorldCenter;
                float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - c.Radius * c.Radius;
                float disc = b * b - cc;
                // as in Unity, a ray does not meet a collider it starts inside
                if (disc < 0 || cc <= 0) continue;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0 || t > best) continue;
                best = t; found = true;
                hit = new RaycastHit { point = origin + d * t, distance = t, collider = c, normal = (origin + d * t - c.WorldCenter).normalized };
            }
            if (d.y < -1e-6f)
            {
                float t = -origin.y / d.y;
                if (t >= 0 && t < best) { hit = new RaycastHit { point = origin + d * t, distance = t, normal = Vector3.up }; found = true; }
            }
            return found;
        }
    }

    public static class PhysicsExtensions
    {
        internal static T GetComponentInParentStrict<T>(this GameObject go) where T : Component
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components) if (c is T x && !c.destroyed) return x;
            return null;
        }
    }
}
