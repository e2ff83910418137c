// Stand-in for Unity's rendering: renderers, materials, textures, sprites, meshes, line renderers, particle systems,
// cameras and quality settings keep their state (colours, pixels, vertices, playing) and draw nothing. Cameras send
// OnWillRenderObject to the scripts of the renderers in their view, and project points with a plain perspective.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool ownMaterials;   // Unity gives a renderer its own copy of its materials on the first .material access

        public bool enabled { get; set; } = true;

        public Material material
        {
            get { return Own()[0]; }
            set { if (mats.Length == 0) mats = new Material[1]; else mats = (Material[])mats.Clone(); mats[0] = value; ownMaterials = true; }
        }

        Material[] Own()
        {
            if (mats.Length == 0) { mats = new[] { new Material { name = "Default-Material" } }; ownMaterials = true; }
            if (!ownMaterials)
            {
                mats = mats.Select(m => m == null ? new Material { name = "Default-Material" } : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                ownMaterials = true;
            }
            return mats;
        }

        protected internal override void OnCloned(Component source) { ownMaterials = false; }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds: " + index); return; }
            points = (Vector3[])points.Clone();
            points[index] = position;
        }
    }

    public partial class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string name, float value) { floats = new Dictionary<string, float>(floats) { [name] = value }; }
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    // Pixels are kept as 8-bit RGBA (as an RGB24/RGBA32 texture holds them), made on first use, white at first.
    public partial class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        // a placeholder (Resources.Load of missing art) is a small white texture
        public Texture2D() : this(32, 32) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipmap argument is ignored in this stub, unlike Unity, which builds a mip chain for
        /// the texture when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
        }

        Color32[] Pixels()
        {
            if (pixels == null || pixels.Length != width * height)
            {
                pixels = new Color32[Math.Max(0, width * height)];
                for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 255, 255, 255);
            }
            return pixels;
        }

        public Color[] GetPixels() { return GetPixels(0, 0, width, height); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var px = Pixels();
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int sx = x + i, sy = y + j;
                    r[j * blockWidth + i] = sx < width && sy < height && sx >= 0 && sy >= 0 ? (Color)px[sy * width + sx] : Color.clear;
                }
            return r;
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Texture2D.SetPixels: the array is smaller than the block");
            var px = Pixels();
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int dx = x + i, dy = y + j;
                    if (dx >= 0 && dy >= 0 && dx < width && dy < height) px[dy * width + dx] = colors[j * blockWidth + i];
                }
        }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Apply uploads the pixel changes to the
        /// GPU; here GetPixels reads the same in-memory array that SetPixels writes, so changes
        /// show without Apply.
        /// </summary>
        public void Apply() { }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
        }
    }

    public enum MeshTopology { Triangles = 0, Quads = 2 }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    // Arrays are copied in and out, as Unity does, so a mesh shared by clones is never changed behind their back.
    public partial class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[][] indices = { new int[0] };
        MeshTopology[] topologies = { MeshTopology.Triangles };

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
        public int vertexCount { get { return verts.Length; } }
        public int subMeshCount
        {
            get { return indices.Length; }
            set
            {
                int n = Math.Max(1, value);
                var ni = new int[n][]; var nt = new MeshTopology[n];
                for (int i = 0; i < n; i++) { ni[i] = i < indices.Length ? indices[i] : new int[0]; nt[i] = i < topologies.Length ? topologies[i] : MeshTopology.Triangles; }
                indices = ni; topologies = nt;
            }
        }
        public int[] triangles
        {
            get { return Enumerable.Range(0, indices.Length).Where(i => topologies[i] == MeshTopology.Triangles).SelectMany(i => indices[i]).ToArray(); }
            // No index is checked against the vertex count in this stub, unlike Unity, which
            // refuses triangles that point past the vertices and logs an error.
            set { indices = new[] { value == null ? new int[0] : (int[])value.Clone() }; topologies = new[] { MeshTopology.Triangles }; }
        }

        public int[] GetIndices(int submesh) { return (int[])indices[submesh].Clone(); }
        public void SetIndices(int[] newIndices, MeshTopology topology, int submesh)
        {
            if (submesh >= indices.Length) subMeshCount = submesh + 1;
            indices = (int[][])indices.Clone(); topologies = (MeshTopology[])topologies.Clone();
            indices[submesh] = (int[])newIndices.Clone();
            topologies[submesh] = topology;
        }
        public void SetVertices(List<Vector3> inVertices) { verts = inVertices.ToArray(); }
        /// <summary>
        /// Only channel 0 is kept in this stub, and any other channel is dropped without a message,
        /// unlike Unity, which stores the extra UV channels.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> inUvs) { if (channel == 0) uvs = inUvs.ToArray(); }

        // per-vertex normals: the sum of the faces' normals (triangles and quads) around each vertex, normalized
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int s = 0; s < indices.Length; s++)
            {
                int k = topologies[s] == MeshTopology.Triangles ? 3 : topologies[s] == MeshTopology.Quads ? 4 : 0;
                if (k == 0) continue;
                var idx = indices[s];
                for (int f = 0; f + k <= idx.Length; f += k)
                {
                    var face = Vector3.Cross(verts[idx[f + 1]] - verts[idx[f]], verts[idx[f + 2]] - verts[idx[f]]);
                    for (int j = 0; j < k; j++) n[idx[f + j]] += face;
                }
            }
            norms = n.Select(v => v.sqrMagnitude > 0 ? v.normalized : v).ToArray();
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var nm = new List<Vector3>(); var u = new List<Vector2>();
            var subs = new List<int[]>(); var tops = new List<MeshTopology>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                var m = ci.mesh;
                int b = v.Count;
                for (int i = 0; i < m.verts.Length; i++)
                {
                    v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(m.verts[i]) : m.verts[i]);
                    var n = i < m.norms.Length ? m.norms[i] : Vector3.zero;
                    nm.Add(useMatrices ? ci.transform.MultiplyVector(n).normalized : n);
                    u.Add(i < m.uvs.Length ? m.uvs[i] : Vector2.zero);
                }
                int sub = Math.Min(Math.Max(ci.subMeshIndex, 0), m.indices.Length - 1);
                subs.Add(m.indices[sub].Select(x => x + b).ToArray());
                tops.Add(m.topologies[sub]);
            }
            verts = v.ToArray(); norms = nm.ToArray(); uvs = u.ToArray();
            if (subs.Count == 0) { indices = new[] { new int[0] }; topologies = new[] { MeshTopology.Triangles }; }
            else if (mergeSubMeshes) { indices = new[] { subs.SelectMany(x => x).ToArray() }; topologies = new[] { tops[0] }; }
            else { indices = subs.ToArray(); topologies = tops.ToArray(); }
        }

        internal Mesh Copy()
        {
            var c = (Mesh)CloneAsset();
            c.name = name + " Instance";
            return c;
        }
    }

    public partial class MeshFilter : Component
    {
        Mesh m;
        bool ownMesh;   // Unity gives a filter its own copy of its mesh on the first .mesh access

        public Mesh mesh
        {
            get
            {
                if (ReferenceEquals(m, null)) { m = new Mesh { name = "Mesh" }; ownMesh = true; }
                else if (!ownMesh) { m = m.Copy(); ownMesh = true; }
                return m;
            }
            set { m = value; ownMesh = true; }
        }
        // lenient: a blank filter (missing art) answers an empty mesh rather than null
        public Mesh sharedMesh
        {
            get { if (ReferenceEquals(m, null)) m = new Mesh { name = "Mesh" }; return m; }
            set { m = value; ownMesh = false; }
        }

        protected internal override void OnCloned(Component source) { ownMesh = false; }
    }

    // Alive while playing: for `duration` seconds after Play (scaled time), or until Stop when it loops.
    // It starts by itself on its first frame (or first question) when playOnAwake is set, as Unity's does.
    public partial class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool playOnAwake = true;
        bool looping;
        bool playing, started;
        float elapsed;

        public bool loop { get { return looping; } set { looping = value; } }
        public bool isPlaying { get { AutoStart(); return playing; } }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            AutoStart();
            // Alive here means only still playing, so Stop ends it at once, unlike Unity, where
            // IsAlive stays true while particles already emitted are still alive.
            return playing || (withChildren && Children().Any(p => p.IsAlive(false)));
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            started = true; playing = true; elapsed = 0;
            if (withChildren) foreach (var p in Children()) p.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            started = true; playing = false;
            if (withChildren) foreach (var p in Children()) p.Stop(false);
        }

        IEnumerable<ParticleSystem> Children() { return GetComponentsInChildren<ParticleSystem>().Where(p => p != this); }

        void AutoStart()
        {
            if (started || gameObject == null || gameObject.isPrefab || !gameObject.activeInHierarchy) return;
            started = true;
            if (playOnAwake) { playing = true; elapsed = 0; }
        }

        // how far its particles fly around the object (the stand-in's whole emission shape), for particle collisions
        public float radius = 1f;
        internal readonly Dictionary<Collider, float> lastHits = new Dictionary<Collider, float>();

        protected internal override void EngineTick(float deltaTime)
        {
            if (gameObject.isPrefab) return;
            AutoStart();
            if (!playing) return;
            elapsed += deltaTime;
            Physics.ParticleCollisions(this);
            if (!looping && elapsed >= duration) playing = false;
        }

        protected internal override void OnCloned(Component source) { started = false; playing = false; elapsed = 0; lastHits.Clear(); }
    }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;

        public float aspect { get { return Screen.height == 0 ? 1f : Screen.width / (float)Screen.height; } }

        // the first enabled Camera on an active object tagged "MainCamera"
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                        foreach (var c in go.components) if (c is Camera cam && !cam.destroyed && cam.enabled) return cam;
                return null;
            }
        }
        // the camera rendering now (set while OnWillRenderObject is sent)
        public static Camera current { get; private set; }

        // camera space (x right, y up, z forward) to pixels: a plain perspective (or orthographic) projection
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * (Math.Abs(local.z) < 1e-5f ? 1e-5f : local.z);
            return new Vector3(Screen.width * 0.5f * (1f + local.x / (half * aspect)), Screen.height * 0.5f * (1f + local.y / half), local.z);
        }

        bool Sees(Transform t)
        {
            var local = Quaternion.Inverse(transform.rotation) * (t.position - transform.position);
            var s = t.lossyScale;
            float r = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            // Visibility is judged from the object's position widened by its largest scale axis,
            // unlike Unity, which culls by the renderer's bounds.
            if (local.z + r < nearClipPlane || local.z - r > farClipPlane) return false;
            float half = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * Math.Max(local.z, 0f);
            return Math.Abs(local.y) <= half + r && Math.Abs(local.x) <= half * aspect + r;
        }

        // "rendering": OnWillRenderObject to the scripts on each enabled renderer in view
        static readonly Dictionary<Type, MethodInfo> willRender = new Dictionary<Type, MethodInfo>();
        protected internal override void EngineTick(float deltaTime)
        {
            if (gameObject.isPrefab) return;
            var targets = new List<(MonoBehaviour mb, MethodInfo m)>();
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || !go.components.Any(c => c is Renderer r && r.enabled && !r.destroyed) || !Sees(go.transform)) continue;
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed && WillRender(mb.GetType()) is MethodInfo m) targets.Add((mb, m));
            }
            if (targets.Count == 0) return;
            current = this;
            try
            {
                foreach (var (mb, m) in targets)
                {
                    if (mb.destroyed) continue;
                    try { m.Invoke(mb, null); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
                }
            }
            finally { current = null; }
        }

        static MethodInfo WillRender(Type t)
        {
            lock (willRender)
            {
                if (willRender.TryGetValue(t, out var m)) return m;
                for (var x = t; x != null && m == null && x != typeof(MonoBehaviour); x = x.BaseType)
                    m = x.GetMethod("OnWillRenderObject", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return willRender[t] = m;
            }
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
