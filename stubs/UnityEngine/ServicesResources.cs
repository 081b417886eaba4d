// Stand-in for Unity's Resources, ResourceRequest and TextAsset. Assets are read from the folder "Resources" beside
// the running assembly (the build copies src/Resources there): a TextAsset from <path>.bytes or <path>.txt (any
// other extension too), a ScriptableObject or plain object from <path>.json through JsonUtility when such a file
// exists. Everything else that is asked for is missing art and comes back as a blank placeholder of the asked type
// (a blank GameObject, a blank component on a new GameObject, ScriptableObject.CreateInstance, a 1x1 Texture2D,
// a silent AudioClip, a Sprite, a Material, a Mesh); a missing TextAsset is null, as in Unity.
// Loading the same path and type again gives the same object, as Unity does for assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text)
        {
            m_bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_bytes = bytes ?? new byte[0];
        }

        public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }

        public string text
        {
            get
            {
                byte[] b = m_bytes;
                if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
                return Encoding.UTF8.GetString(b);
            }
        }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        private static string s_folder;
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        /// <summary>The folder assets are read from (default: AppContext.BaseDirectory/Resources).</summary>
        internal static string Folder
        {
            get { return s_folder ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { s_folder = value; lock (s_cache) s_cache.Clear(); }
        }

        // The file for an asset path (without extension, '/' separated, case-insensitive); null if none.
        private static string FindFile(string path, string preferredExtension)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string folder = Folder;
            if (!Directory.Exists(folder)) return null;
            string rel = path.Replace('\\', '/').Trim('/');
            int slash = rel.LastIndexOf('/');
            string dirRel = slash < 0 ? "" : rel.Substring(0, slash);
            string baseName = slash < 0 ? rel : rel.Substring(slash + 1);
            string dir = folder;
            if (dirRel.Length > 0)
            {
                foreach (string part in dirRel.Split('/'))
                {
                    string next = null;
                    foreach (string d in Directory.GetDirectories(dir))
                        if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                    if (next == null) return null;
                    dir = next;
                }
            }
            string found = null;
            foreach (string f in Directory.GetFiles(dir))
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                if (!string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase)) continue;
                if (preferredExtension != null)
                {
                    if (string.Equals(Path.GetExtension(f), preferredExtension, StringComparison.OrdinalIgnoreCase)) return f;
                    continue;
                }
                if (found == null || string.Equals(Path.GetExtension(f), ".bytes", StringComparison.OrdinalIgnoreCase)) found = f;
            }
            return found;
        }

        private static string LastSegment(string path)
        {
            if (path == null) return "";
            string p = path.Replace('\\', '/').TrimEnd('/');
            int i = p.LastIndexOf('/');
            return i < 0 ? p : p.Substring(i + 1);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException("path");
            if (systemTypeInstance == null) systemTypeInstance = typeof(Object);
            string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant() + "|" + systemTypeInstance.AssemblyQualifiedName;
            lock (s_cache)
            {
                Object cached;
                if (s_cache.TryGetValue(key, out cached) && !Object.IsNull(cached)) return cached;
                Object made = Make(path, systemTypeInstance);
                if (!Object.IsNull(made)) s_cache[key] = made;
                return made;
            }
        }

        private static Object Make(string path, Type type)
        {
            string name = LastSegment(path);

            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = FindFile(path, null);
                if (file != null && !string.Equals(Path.GetExtension(file), ".json", StringComparison.OrdinalIgnoreCase) || file != null && type == typeof(TextAsset))
                    return new TextAsset(name, File.ReadAllBytes(file));
                if (type == typeof(TextAsset)) return null;
            }

            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                if (Object.IsNull(so)) return null;
                so.name = name;
                string json = FindFile(path, ".json");
                if (json != null) JsonUtility.FromJsonOverwrite(File.ReadAllText(json), so);
                return so;
            }

            if (type == typeof(GameObject) || type == typeof(Object)) return BlankPrefab(name);

            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                GameObject go = BlankPrefab(name);
                if (type == typeof(Transform)) return go.transform;
                Component c = go.GetComponent(type);
                return Object.IsNull(c) ? go.AddComponent(type) : c;
            }

            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                Texture2D t = new Texture2D(1, 1);
                t.name = name;
                return t;
            }
            if (type == typeof(AudioClip)) return AudioClip.CreateBlank(name);
            if (type == typeof(Sprite))
            {
                Texture2D t = new Texture2D(1, 1);
                t.name = name;
                Sprite s = Sprite.Create(t, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
                s.name = name;
                return s;
            }
            if (type == typeof(Material))
            {
                Material m = new Material(Shader.Find("Standard"));
                m.name = name;
                return m;
            }
            if (type == typeof(Shader)) return Shader.Find(name);
            if (type == typeof(Mesh))
            {
                Mesh mesh = new Mesh();
                mesh.name = name;
                return mesh;
            }
            return null;
        }

        private static GameObject BlankPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_isAsset = true;
            return go;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest(Load(path, type));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
            return r;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        /// <summary>The text assets found under the folder (only files exist here).</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            if (systemTypeInstance != typeof(Object) && systemTypeInstance != typeof(TextAsset)) return list.ToArray();
            string dir = Path.Combine(Folder, (path ?? "").Replace('\\', '/').Trim('/'));
            if (!Directory.Exists(dir)) return list.ToArray();
            List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                string rel = Path.GetRelativePath(Folder, f).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                Object o = Load(rel, typeof(TextAsset));
                if (!Object.IsNull(o)) list.Add(o);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Frees nothing and is done at once, unlike Unity, which unloads the assets no longer
        /// referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new ResourceRequest(null); }

    }

    /// <summary>Loading is immediate: the request is done when made.</summary>
    public class ResourceRequest : AsyncOperation
    {
        private readonly Object m_asset;

        internal ResourceRequest(Object asset)
        {
            m_asset = asset;
            isDone = true;
        }

        public Object asset { get { return m_asset; } }
    }
}
