// Stand-in for Unity's rendering types, state only (nothing is drawn): Renderer, MeshRenderer, MeshFilter,
// Mesh, Material, MaterialPropertyBlock, Shader, Texture, Texture2D, Sprite, Camera and Light.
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
        private Material m_material;
        private MaterialPropertyBlock m_block;
        private OwnerMark m_owner;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        /// <summary>The world box of the object's MeshFilter mesh; a point at the position without one.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mf.sharedMesh.bounds;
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

        // Like Unity, reading material gives this renderer its own copy the first time (a copy made by
        // Instantiate shares its original's fields, so it makes its own anew).
        public Material material
        {
            get
            {
                if (!OwnerMark.Owns(m_owner, this))
                {
                    m_owner = new OwnerMark(this);
                    Material copy = m_material == null ? new Material(Shader.Find("Standard")) : new Material(m_material);
                    copy.name = (m_material == null ? "Default-Material" : m_material.name) + " (Instance)";
                    m_material = copy;
                }
                return m_material;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_block = properties; }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set
            {
                m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                Bounds b = new Bounds(m_vertices.Length == 0 ? Vector3.zero : m_vertices[0], Vector3.zero);
                for (int i = 1; i < m_vertices.Length; i++) b.Encapsulate(m_vertices[i]);
                bounds = b;
            }
        }

        public Bounds bounds { get; private set; }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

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
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mainTexture = source.mainTexture;
            foreach (KeyValuePair<string, Texture> kv in source.m_textures) m_textures[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public void SetTexture(string propertyName, Texture value) { m_textures[propertyName] = value; }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Texture> m_textures = new Dictionary<int, Texture>();

        public void Clear() { m_textures.Clear(); }
        public void SetTexture(int nameID, Texture value) { m_textures[nameID] = value; }
    }

    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            return s;
        }

        public Texture2D texture { get; private set; }
    }

    // The camera maps screen pixels (origin bottom-left, Screen.width x Screen.height) to the world with a plain
    // orthographic projection around its position (its rotation turns the axes); it renders nothing.
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public int pixelWidth { get { return Math.Max(1, Screen.width); } }
        public int pixelHeight { get { return Math.Max(1, Screen.height); } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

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

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * aspect;
            Vector3 local = new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * aspect;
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
    }

    public sealed class Light : Behaviour
    {
        public Texture cookie { get; set; }
    }
}
