// Stand-in for Unity's rendering types, state only (nothing is drawn): Renderer, MeshRenderer, SpriteRenderer,
// MeshFilter, Mesh, Material, MaterialPropertyBlock, Shader, Texture, Texture2D, Sprite, Camera and Light.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Which instance a set of tables belongs to. Instantiate copies an engine component field by field (and points
    // fields that name an Object of the original at the copy), so the owner is kept in this plain holder: a copy
    // sees a mark that is not its own and takes its own tables.
    internal sealed class OwnerMark
    {
        private readonly object m_owner;
        internal OwnerMark(object owner) { m_owner = owner; }
        internal static bool Owns(OwnerMark mark, object who) { return mark != null && ReferenceEquals(mark.m_owner, who); }
    }

    public class Renderer : Component
    {
        private bool m_enabled = true;
        private Material[] m_sharedMaterials = new Material[0];
        private bool m_materialsInstanced;
        private MaterialPropertyBlock m_block;
        private OwnerMark m_owner;

        // A copy made by Instantiate shares its original's field values; it makes its own material copies anew.
        private void Own()
        {
            if (OwnerMark.Owns(m_owner, this)) return;
            m_owner = new OwnerMark(this);
            m_materialsInstanced = false;
        }

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isVisible { get { return m_enabled && gameObject.activeInHierarchy; } }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public bool receiveShadows { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;

        /// <summary>The world box of the object's mesh (MeshFilter or sprite); a point at the position without one.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local;
                if (!TryGetLocalBounds(out local)) return new Bounds(transform.position, Vector3.zero);
                Vector3 c = local.center, e = local.extents;
                Bounds world = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                    world.Encapsulate(transform.TransformPoint(c + corner));
                }
                return world;
            }
        }

        internal virtual bool TryGetLocalBounds(out Bounds local)
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null) { local = mf.sharedMesh.bounds; return true; }
            local = new Bounds();
            return false;
        }

        public Material sharedMaterial
        {
            get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
            set
            {
                Own();
                Material[] a = m_sharedMaterials.Length == 0 ? new Material[1] : (Material[])m_sharedMaterials.Clone();
                a[0] = value;
                m_sharedMaterials = a;
                m_materialsInstanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_sharedMaterials.Clone(); }
            set { Own(); m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); m_materialsInstanced = false; }
        }

        // Like Unity, reading material(s) gives this renderer its own copies the first time.
        private void InstanceMaterials()
        {
            Own();
            if (m_materialsInstanced) return;
            Material[] a = m_sharedMaterials.Length == 0 ? new Material[1] : new Material[m_sharedMaterials.Length];
            for (int i = 0; i < a.Length; i++)
            {
                Material src = i < m_sharedMaterials.Length ? m_sharedMaterials[i] : null;
                Material copy = src == null ? new Material(Shader.Find("Standard")) : new Material(src);
                copy.name = (src == null ? "Default-Material" : src.name) + " (Instance)";
                a[i] = copy;
            }
            m_sharedMaterials = a;
            m_materialsInstanced = true;
        }

        public Material material
        {
            get { InstanceMaterials(); return m_sharedMaterials[0]; }
            set { sharedMaterial = value; m_materialsInstanced = true; }
        }

        public Material[] materials
        {
            get { InstanceMaterials(); return (Material[])m_sharedMaterials.Clone(); }
            set { sharedMaterials = value; m_materialsInstanced = true; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_block = properties == null ? null : properties.Copy();
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (dest == null) throw new ArgumentNullException("dest");
            dest.CopyFrom(m_block);
        }

        public bool HasPropertyBlock() { return m_block != null && !m_block.isEmpty; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            if (sprite != null) { local = sprite.bounds; return true; }
            return base.TryGetLocalBounds(out local);
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_mesh;
        private bool m_instanced;
        private OwnerMark m_owner;

        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; m_instanced = false; m_owner = new OwnerMark(this); } }

        public Mesh mesh
        {
            get
            {
                // A copy made by Instantiate shares its original's mesh until it asks for its own.
                if (!OwnerMark.Owns(m_owner, this)) { m_owner = new OwnerMark(this); m_instanced = false; }
                if (m_mesh == null) { m_mesh = new Mesh(); m_instanced = true; }
                else if (!m_instanced)
                {
                    Mesh copy = Instantiate(m_mesh);
                    copy.name = m_mesh.name + " Instance";
                    m_mesh = copy;
                    m_instanced = true;
                }
                return m_mesh;
            }
            set { m_mesh = value; m_instanced = true; m_owner = new OwnerMark(this); }
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector3[] m_normals = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private Vector2[] m_uv2 = new Vector2[0];
        private Color[] m_colors = new Color[0];
        private int[] m_triangles = new int[0];
        private Bounds m_bounds;

        public Mesh() { }

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
        public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); } }
        public Color32[] colors32
        {
            get { Color32[] r = new Color32[m_colors.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_colors[i]; return r; }
            set { Color[] c = new Color[value == null ? 0 : value.Length]; for (int i = 0; i < c.Length; i++) c[i] = value[i]; m_colors = c; }
        }
        public int[] triangles { get { return Copy(m_triangles); } set { m_triangles = Copy(value); } }
        public int vertexCount { get { return m_vertices.Length; } }
        public int subMeshCount { get { return 1; } set { } }
        public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

        public void SetTriangles(int[] triangles, int submesh) { m_triangles = Copy(triangles); }
        public int[] GetTriangles(int submesh) { return Copy(m_triangles); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { m_triangles = Copy(indices); }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_vertices[0], Vector3.zero);
            for (int i = 1; i < m_vertices.Length; i++) b.Encapsulate(m_vertices[i]);
            m_bounds = b;
        }

        public void RecalculateNormals()
        {
            m_normals = new Vector3[m_vertices.Length];
            for (int i = 0; i < m_normals.Length; i++) m_normals[i] = Vector3.back;
        }

        public void MarkDynamic() { }
        public void Optimize() { }
        public void UploadMeshData(bool markNoLogerReadable) { }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            m_vertices = new Vector3[0];
            m_normals = new Vector3[0];
            m_uv = new Vector2[0];
            m_uv2 = new Vector2[0];
            m_colors = new Color[0];
            m_triangles = new int[0];
            m_bounds = new Bounds();
        }
    }

    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        public int renderQueue { get { return 2000; } }
        public bool isSupported { get { return true; } }

        /// <summary>Any name is found: the shader is a named placeholder.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_shaders)
            {
                Shader s;
                if (!s_shaders.TryGetValue(name, out s) || s == null)
                {
                    s = new Shader();
                    s.name = name;
                    s_shaders[name] = s;
                }
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            if (name == null) name = string.Empty;
            lock (s_ids)
            {
                int id;
                if (!s_ids.TryGetValue(name, out id))
                {
                    id = s_ids.Count + 1;
                    s_ids[name] = id;
                }
                return id;
            }
        }

        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalTexture(string name, Texture value) { }
    }

    // Property values by Shader.PropertyToID id, shared by Material and MaterialPropertyBlock.
    internal sealed class ShaderProperties
    {
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        internal readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        internal bool IsEmpty { get { return floats.Count == 0 && vectors.Count == 0 && textures.Count == 0; } }

        internal void Clear() { floats.Clear(); vectors.Clear(); textures.Clear(); }

        internal void CopyFrom(ShaderProperties o)
        {
            Clear();
            if (o == null) return;
            foreach (KeyValuePair<int, float> kv in o.floats) floats[kv.Key] = kv.Value;
            foreach (KeyValuePair<int, Vector4> kv in o.vectors) vectors[kv.Key] = kv.Value;
            foreach (KeyValuePair<int, Texture> kv in o.textures) textures[kv.Key] = kv.Value;
        }

        internal float GetFloat(int id) { float f; return floats.TryGetValue(id, out f) ? f : 0f; }
        internal Vector4 GetVector(int id) { Vector4 v; return vectors.TryGetValue(id, out v) ? v : Vector4.zero; }
        internal Texture GetTexture(int id) { Texture t; return textures.TryGetValue(id, out t) ? t : null; }
    }

    public class Material : Object
    {
        private ShaderProperties m_ownProps = new ShaderProperties();
        private Shader m_shader;
        private HashSet<string> m_ownKeywords = new HashSet<string>();
        private OwnerMark m_owner;

        // Instantiate makes a field-by-field copy: the copy takes its own property tables at first use.
        private void Own()
        {
            if (OwnerMark.Owns(m_owner, this)) return;
            ShaderProperties p = new ShaderProperties();
            p.CopyFrom(m_ownProps);
            m_ownProps = p;
            m_ownKeywords = new HashSet<string>(m_ownKeywords);
            m_owner = new OwnerMark(this);
        }

        internal ShaderProperties m_props { get { Own(); return m_ownProps; } }
        private HashSet<string> m_keywords { get { Own(); return m_ownKeywords; } }

        private static readonly int s_color = Shader.PropertyToID("_Color");
        private static readonly int s_mainTex = Shader.PropertyToID("_MainTex");
        private static readonly int s_mainTexST = Shader.PropertyToID("_MainTex_ST");

        public Material(Shader shader)
        {
            m_shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) return;
            m_shader = source.m_shader;
            name = source.name;
            m_props.CopyFrom(source.m_props);
            renderQueue = source.renderQueue;
            foreach (string k in source.m_keywords) m_keywords.Add(k);
        }

        public Shader shader { get { return m_shader; } set { m_shader = value; } }
        public int renderQueue { get; set; } = -1;
        public string[] shaderKeywords
        {
            get { return new List<string>(m_keywords).ToArray(); }
            set { m_keywords.Clear(); if (value != null) foreach (string k in value) m_keywords.Add(k); }
        }

        public Color color { get { return GetColor(s_color); } set { SetColor(s_color, value); } }
        public Texture mainTexture { get { return GetTexture(s_mainTex); } set { SetTexture(s_mainTex, value); } }

        public Vector2 mainTextureOffset
        {
            get { Vector4 st = m_props.vectors.ContainsKey(s_mainTexST) ? m_props.GetVector(s_mainTexST) : new Vector4(1f, 1f, 0f, 0f); return new Vector2(st.z, st.w); }
            set { Vector2 sc = mainTextureScale; m_props.vectors[s_mainTexST] = new Vector4(sc.x, sc.y, value.x, value.y); }
        }

        public Vector2 mainTextureScale
        {
            get { Vector4 st = m_props.vectors.ContainsKey(s_mainTexST) ? m_props.GetVector(s_mainTexST) : new Vector4(1f, 1f, 0f, 0f); return new Vector2(st.x, st.y); }
            set { Vector2 off = mainTextureOffset; m_props.vectors[s_mainTexST] = new Vector4(value.x, value.y, off.x, off.y); }
        }

        public bool HasProperty(string propertyName) { return HasProperty(Shader.PropertyToID(propertyName)); }
        public bool HasProperty(int nameID) { return m_props.floats.ContainsKey(nameID) || m_props.vectors.ContainsKey(nameID) || m_props.textures.ContainsKey(nameID); }

        public void SetColor(string propertyName, Color value) { SetColor(Shader.PropertyToID(propertyName), value); }
        public void SetColor(int nameID, Color value) { m_props.vectors[nameID] = value; }
        public Color GetColor(string propertyName) { return GetColor(Shader.PropertyToID(propertyName)); }
        public Color GetColor(int nameID)
        {
            if (nameID == s_color && !m_props.vectors.ContainsKey(nameID)) return Color.white;
            return m_props.GetVector(nameID);
        }

        public void SetVector(string propertyName, Vector4 value) { SetVector(Shader.PropertyToID(propertyName), value); }
        public void SetVector(int nameID, Vector4 value) { m_props.vectors[nameID] = value; }
        public Vector4 GetVector(string propertyName) { return GetVector(Shader.PropertyToID(propertyName)); }
        public Vector4 GetVector(int nameID) { return m_props.GetVector(nameID); }

        public void SetFloat(string propertyName, float value) { SetFloat(Shader.PropertyToID(propertyName), value); }
        public void SetFloat(int nameID, float value) { m_props.floats[nameID] = value; }
        public float GetFloat(string propertyName) { return GetFloat(Shader.PropertyToID(propertyName)); }
        public float GetFloat(int nameID) { return m_props.GetFloat(nameID); }

        public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetTexture(string propertyName, Texture value) { SetTexture(Shader.PropertyToID(propertyName), value); }
        public void SetTexture(int nameID, Texture value) { m_props.textures[nameID] = value; }
        public Texture GetTexture(string propertyName) { return GetTexture(Shader.PropertyToID(propertyName)); }
        public Texture GetTexture(int nameID) { return m_props.GetTexture(nameID); }

        public void SetTextureOffset(string propertyName, Vector2 offset) { if (Shader.PropertyToID(propertyName) == s_mainTex) mainTextureOffset = offset; }
        public void SetTextureScale(string propertyName, Vector2 scale) { if (Shader.PropertyToID(propertyName) == s_mainTex) mainTextureScale = scale; }

        public void CopyPropertiesFromMaterial(Material mat) { if (!ReferenceEquals(mat, null)) m_props.CopyFrom(mat.m_props); }

        public void EnableKeyword(string keyword) { m_keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_keywords.Contains(keyword); }
        public void SetPass(int pass) { }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly ShaderProperties m_props = new ShaderProperties();

        public bool isEmpty { get { return m_props.IsEmpty; } }

        public void Clear() { m_props.Clear(); }

        internal MaterialPropertyBlock Copy() { MaterialPropertyBlock b = new MaterialPropertyBlock(); b.m_props.CopyFrom(m_props); return b; }
        internal void CopyFrom(MaterialPropertyBlock o) { m_props.CopyFrom(o == null ? null : o.m_props); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_props.floats[nameID] = value; }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_props.vectors[nameID] = value; }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { m_props.vectors[nameID] = value; }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { m_props.textures[nameID] = value; }

        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return m_props.GetFloat(nameID); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return m_props.GetVector(nameID); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return m_props.GetVector(nameID); }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return m_props.GetTexture(nameID); }
    }

    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            m_width = Math.Max(width, 0);
            m_height = Math.Max(height, 0);
            this.format = format;
            m_pixels = new Color[m_width * m_height];
            for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = Color.white;
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get { return 1; } }

        private static Texture2D s_white, s_black;
        public static Texture2D whiteTexture { get { if (s_white == null) { s_white = new Texture2D(4, 4); s_white.name = "UnityWhite"; } return s_white; } }
        public static Texture2D blackTexture
        {
            get
            {
                if (s_black == null)
                {
                    s_black = new Texture2D(4, 4);
                    s_black.name = "UnityBlack";
                    for (int i = 0; i < s_black.m_pixels.Length; i++) s_black.m_pixels[i] = new Color(0f, 0f, 0f, 0f);
                }
                return s_black;
            }
        }

        private int Index(int x, int y)
        {
            if (m_width == 0 || m_height == 0) return -1;
            x = Mathf.Clamp(x, 0, m_width - 1);
            y = Mathf.Clamp(y, 0, m_height - 1);
            return y * m_width + x;
        }

        public Color GetPixel(int x, int y) { int i = Index(x, y); return i < 0 ? Color.clear : m_pixels[i]; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
            m_pixels[y * m_width + x] = color;
        }
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * m_width), (int)(v * m_height)); }
        public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            if (colors == null) return;
            Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length));
        }
        public Color32[] GetPixels32()
        {
            Color32[] r = new Color32[m_pixels.Length];
            for (int i = 0; i < r.Length; i++) r[i] = m_pixels[i];
            return r;
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null) return;
            for (int i = 0; i < Math.Min(colors.Length, m_pixels.Length); i++) m_pixels[i] = colors[i];
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height)
        {
            m_width = Math.Max(width, 0);
            m_height = Math.Max(height, 0);
            m_pixels = new Color[m_width * m_height];
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_texture;
        private Rect m_rect;
        private Vector2 m_pivot;
        private float m_pixelsPerUnit = 100f;

        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.m_texture = texture;
            s.m_rect = rect;
            s.m_pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.m_pixelsPerUnit = pixelsPerUnit <= 0f ? 100f : pixelsPerUnit;
            return s;
        }

        public Texture2D texture { get { return m_texture; } }
        public Rect rect { get { return m_rect; } }
        public Rect textureRect { get { return m_rect; } }
        public Vector2 pivot { get { return m_pivot; } }
        public float pixelsPerUnit { get { return m_pixelsPerUnit; } }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0f);
                Vector3 center = new Vector3((m_rect.width / 2f - m_pivot.x) / m_pixelsPerUnit, (m_rect.height / 2f - m_pivot.y) / m_pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    // The camera maps screen pixels (origin bottom-left, Screen.width x Screen.height) to the world with a plain
    // orthographic projection around its position (its rotation turns the axes); it renders nothing.
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;

        public Rect pixelRect
        {
            get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
        }
        public int pixelWidth { get { return Math.Max(1, (int)pixelRect.width); } }
        public int pixelHeight { get { return Math.Max(1, (int)pixelRect.height); } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } set { } }

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy) return c;
                return null;
            }
        }

        public static Camera current { get { return null; } }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
                return list.ToArray();
            }
        }

        public static int allCamerasCount { get { return allCameras.Length; } }

        private float HalfHeight { get { return orthographic ? orthographicSize : Math.Max(orthographicSize, 0.0001f); } }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / pixelWidth, (position.y - p.y) / pixelHeight, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(position.x * pixelWidth + p.x, position.y * pixelHeight + p.y, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight, w = h * aspect;
            Vector3 local = new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            float h = HalfHeight, w = h * aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / w + 1f) / 2f, (local.y / h + 1f) / 2f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }

        public void Render() { }
        public void ResetAspect() { }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; this.depth = depth; }
        public int depth { get; set; }
        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
        public void Release() { }
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public Texture cookie { get; set; }
        public float cookieSize { get; set; } = 10f;
        public int cullingMask { get; set; } = -1;
    }
}
