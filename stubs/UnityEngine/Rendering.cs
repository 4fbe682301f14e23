// Stand-in for Unity's rendering objects (UnityEngine): nothing is drawn; meshes, materials and renderers keep their data.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [System.NonSerialized] Material own;
        public Material material
        {
            get { if (own == null || own != sharedMaterial) { own = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial); sharedMaterial = own; } return own; }
            set { sharedMaterial = value; own = value != null && value.asset ? null : value; }
        }
        /// <summary>
        /// Visibility here is only enabled and active in the hierarchy, unlike Unity, where
        /// isVisible is true only while some camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }
    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        // A loaded mesh asset is copied on first use, so that editing it leaves the asset as it is.
        public Mesh mesh
        {
            get { if (sharedMesh == null || sharedMesh.asset) sharedMesh = sharedMesh == null ? new Mesh() : (Mesh)sharedMesh.CloneAsset(); return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public struct CombineInstance { public Mesh mesh; public Matrix4x4 transform; }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
        public Color32[] colors32 { get { return colors.Select(c => (Color32)c).ToArray(); } set { colors = value.Select(c => (Color)c).ToArray(); } }
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            bounds = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) bounds.Encapsulate(v);
        }
        /// <summary>
        /// RecalculateNormals does nothing in this stub, unlike Unity, which computes vertex
        /// normals from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void CombineMeshes(CombineInstance[] combine)
        {
            var vs = new List<Vector3>(); var us = new List<Vector2>(); var cs = new List<Color>(); var ts = new List<int>();
            foreach (var c in combine)
            {
                int offset = vs.Count;
                vs.AddRange(c.mesh.vertices.Select(v => c.transform.MultiplyPoint(v)));
                us.AddRange(c.mesh.uv);
                cs.AddRange(c.mesh.colors);
                ts.AddRange(c.mesh.triangles.Select(i => i + offset));
            }
            vertices = vs.ToArray(); uv = us.ToArray(); colors = cs.ToArray(); triangles = ts.ToArray();
            RecalculateBounds();
        }
        internal override Object CloneAsset()
        {
            var m = (Mesh)base.CloneAsset();
            m.vertices = (Vector3[])vertices.Clone(); m.uv = (Vector2[])uv.Clone(); m.colors = (Color[])colors.Clone(); m.triangles = (int[])triangles.Clone();
            return m;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Find always gives a new shader with the requested name in this stub, unlike Unity, which
        /// gives null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { public int width, height; }
    /// <summary>
    /// The depth argument is ignored and Release does nothing in this stub, unlike Unity, where
    /// Release frees the texture's GPU memory.
    /// </summary>
    public class RenderTexture : Texture { public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; } public void Release() { } }

    // Nothing is drawn: the renderer is not rebuilt.
    public static class Graphics { public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { } }

    // A blank placeholder material: it keeps the values set on it.
    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; shader = source.shader; values = new Dictionary<string, object>(source.values); }
        T Get<T>(string key) { object v; return values.TryGetValue(key, out v) ? (T)v : default(T); }
        public void SetFloat(string key, float value) { values[key] = value; }
        public float GetFloat(string key) { return Get<float>(key); }
        public void SetColor(string key, Color value) { values[key] = value; }
        public Color GetColor(string key) { return values.ContainsKey(key) ? Get<Color>(key) : Color.white; }
        public void SetVector(string key, Vector4 value) { values[key] = value; }
        public void SetTexture(string key, Texture value) { values[key] = value; }
        public Texture GetTexture(string key) { return Get<Texture>(key); }
        public void SetTextureOffset(string key, Vector2 offset) { values[key + "_Offset"] = offset; }
        internal override Object CloneAsset() { return new Material(this) { name = name + "(Clone)" }; }
    }

    public class TextAsset : Object
    {
        public string text;
        /// <summary>
        /// Unlike Unity, which gives the file's raw bytes, this stub gives the text re-encoded as
        /// UTF-8.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }
}
