// Stand-in for the Unity engine: renderers, materials, meshes, textures and cameras; they keep state, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader that carries that name in this stub, whereas Unity's
        /// Shader.Find returns null when no shader of that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            name = source.name;
            CopyProperties(source);
        }

        void CopyProperties(Material s)
        {
            floats = new Dictionary<string, float>(s.floats);
            colors = new Dictionary<string, Color>(s.colors);
            offsets = new Dictionary<string, Vector2>(s.offsets);
        }

        internal override Object CloneAsset()
        {
            var m = (Material)base.CloneAsset();
            m.CopyProperties(this);
            return m;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetFloat(string n, float v) => floats[n] = v;
        public void SetColor(string n, Color v) => colors[n] = v;
        public Color GetColor(string n) => colors.TryGetValue(n, out var v) ? v : Color.white;
        public void SetTextureOffset(string n, Vector2 v) => offsets[n] = v;
        public Vector2 GetTextureOffset(string n) => offsets.TryGetValue(n, out var v) ? v : Vector2.zero;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    // Renderer.material gives this renderer its own copy of the shared material on first use, as Unity does.
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] shared = new Material[0];
        [NonSerialized] bool ownsMaterials;

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set { if (shared.Length == 0) shared = new Material[1]; else shared = (Material[])shared.Clone(); shared[0] = value; }
        }

        public Material material
        {
            get { Own(); return sharedMaterial; }
            set { sharedMaterial = value; ownsMaterials = true; }
        }

        void Own()
        {
            if (ownsMaterials) return;
            ownsMaterials = true;
            shared = (Material[])shared.Clone();
            for (int i = 0; i < shared.Length; i++)
                if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] bool ownsMesh;

        // Like Unity: reading mesh makes this filter's own copy of a shared mesh (or a new empty one).
        public Mesh mesh
        {
            get
            {
                if (!ownsMesh || sharedMesh == null)
                {
                    sharedMesh = sharedMesh != null ? Object.Instantiate(sharedMesh) : new Mesh();
                    ownsMesh = true;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; ownsMesh = true; }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    // Mesh arrays are copied in and out, as Unity does.
    public class Mesh : Object
    {
        Vector3[] v = new Vector3[0], n = new Vector3[0];
        Vector2[] uv0 = new Vector2[0];
        Color[] col = new Color[0];
        int[] tri = new int[0];
        public Bounds bounds { get; set; }

        public Mesh() { }

        internal override Object CloneAsset()
        {
            return new Mesh { v = v, n = n, uv0 = uv0, col = col, tri = tri, bounds = bounds };
        }

        public Vector3[] vertices { get => (Vector3[])v.Clone(); set => v = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])uv0.Clone(); set => uv0 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color[] colors { get => (Color[])col.Clone(); set => col = (Color[])(value ?? new Color[0]).Clone(); }
        public int[] triangles { get => (int[])tri.Clone(); set => tri = (int[])(value ?? new int[0]).Clone(); }

        public void RecalculateBounds()
        {
            if (v.Length == 0) { bounds = default; return; }
            var b = new Bounds(v[0], Vector3.zero);
            foreach (var p in v) b.Encapsulate(p);
            bounds = b;
        }

        // Area-weighted face normals summed per vertex, then normalised.
        public void RecalculateNormals()
        {
            var r = new Vector3[v.Length];
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], b = v[tri[i + 1]], c = v[tri[i + 2]];
                Vector3 f = Vector3.Cross(b - a, c - a);
                r[tri[i]] += f; r[tri[i + 1]] += f; r[tri[i + 2]] += f;
            }
            for (int i = 0; i < r.Length; i++) r[i] = r[i].normalized;
            n = r;
        }

        // Concatenates the meshes (vertices and normals through each instance's matrix), offsetting triangles.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var vs = new List<Vector3>(); var ns = new List<Vector3>(); var u0 = new List<Vector2>();
            var cs = new List<Color>(); var ts = new List<int>();
            bool anyN = false, anyU0 = false, anyC = false;
            foreach (var ci in combine) if (ci.mesh != null)
            {
                anyN |= ci.mesh.n.Length > 0; anyU0 |= ci.mesh.uv0.Length > 0; anyC |= ci.mesh.col.Length > 0;
            }
            foreach (var ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                Matrix4x4 mx = ci.transform;
                int offset = vs.Count;
                for (int i = 0; i < m.v.Length; i++)
                {
                    vs.Add(mx.MultiplyPoint3x4(m.v[i]));
                    if (anyN) ns.Add(i < m.n.Length ? mx.MultiplyVector(m.n[i]).normalized : Vector3.zero);
                    if (anyU0) u0.Add(i < m.uv0.Length ? m.uv0[i] : Vector2.zero);
                    if (anyC) cs.Add(i < m.col.Length ? m.col[i] : Color.white);
                }
                foreach (int t in m.tri) ts.Add(t + offset);
            }
            v = vs.ToArray(); n = ns.ToArray(); uv0 = u0.ToArray(); col = cs.ToArray(); tri = ts.ToArray();
            RecalculateBounds();
        }
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        [NonSerialized] public int renderCount;

        // The first live active enabled camera tagged "MainCamera", else the first live active enabled camera.
        public static Camera main
        {
            // Unity's Camera.main gives null when no enabled camera is tagged MainCamera, unlike
            // the fallback in this stub.
            get
            {
                Camera first = null;
                foreach (var c in Registry.components)
                    if (c is Camera cam && cam.isActiveAndEnabled)
                    {
                        if (cam.gameObject.tag == "MainCamera") return cam;
                        if (first == null) first = cam;
                    }
                return first;
            }
        }

        /// <summary>
        /// This stub only counts calls, whereas Unity's Camera.Render draws the camera's view into
        /// its target.
        /// </summary>
        public void Render() => renderCount++;

        // The scene's cameras are orthographic: a screen point's ray starts at its offset from the camera's centre, in world units on its right and up.
        public Ray ScreenPointToRay(Vector3 p)
        {
            // The orthographic field is never read, so a perspective camera is also treated as
            // orthographic, unlike Unity, which casts perspective rays for it.
            float h = Screen.height, k = orthographicSize;
            float a = (p.x - Screen.width / 2f) / h * 2f * k, b = (p.y - h / 2f) / h * 2f * k;
            Transform t = transform;
            return new Ray(t.position + t.right * a + t.up * b, t.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            // As in ScreenPointToRay, the orthographic flag is ignored, unlike Unity, which
            // projects with perspective when it is false.
            Transform t = transform;
            Vector3 d = w - t.position;
            float z = Vector3.Dot(d, t.forward), x = Vector3.Dot(d, t.right), y = Vector3.Dot(d, t.up);
            float k = orthographicSize, h = Screen.height;
            return new Vector3(Screen.width / 2f + x / (2f * k) * h, h / 2f + y / (2f * k) * h, z);
        }
    }
}
