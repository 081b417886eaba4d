// Stand-in for Unity's PlayerPrefs: int/float/string values kept in the file PlayerPrefs.txt under
// Application.persistentDataPath (one "type<TAB>key<TAB>value" line each, key and value Base64), written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        private static readonly object s_lock = new object();
        private static Dictionary<string, object> s_values;
        private static string s_loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (s_values == null || s_loadedFrom != path)
                {
                    s_values = Load(path);
                    s_loadedFrom = path;
                }
                return s_values;
            }
        }

        private static Dictionary<string, object> Load(string path)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            if (!File.Exists(path)) return d;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                try
                {
                    string key = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
                    string text = Encoding.UTF8.GetString(Convert.FromBase64String(parts[2]));
                    switch (parts[0])
                    {
                        case "i": d[key] = int.Parse(text, CultureInfo.InvariantCulture); break;
                        case "f": d[key] = float.Parse(text, CultureInfo.InvariantCulture); break;
                        case "s": d[key] = text; break;
                    }
                }
                catch (FormatException) { }
            }
            return d;
        }

        private static void Write()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in s_values)
            {
                string type, text;
                if (kv.Value is int) { type = "i"; text = ((int)kv.Value).ToString(CultureInfo.InvariantCulture); }
                else if (kv.Value is float) { type = "f"; text = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture); }
                else { type = "s"; text = (string)kv.Value; }
                sb.Append(type).Append('\t')
                  .Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Key))).Append('\t')
                  .Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(text))).Append('\n');
            }
            File.WriteAllText(s_loadedFrom, sb.ToString());
        }

        private static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (s_lock)
            {
                Values[key] = value;
                // Unity keeps changes in memory until Save or a normal quit; here each change is
                // on disk at once.
                Write();
            }
        }

        private static object Get(string key)
        {
            if (key == null) return null;
            lock (s_lock)
            {
                object v;
                return Values.TryGetValue(key, out v) ? v : null;
            }
        }

        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

        public static int GetInt(string key, int defaultValue) { object v = Get(key); return v is int ? (int)v : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static float GetFloat(string key, float defaultValue) { object v = Get(key); return v is float ? (float)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static string GetString(string key, string defaultValue) { object v = Get(key); return v is string ? (string)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static bool HasKey(string key) { return Get(key) != null; }

        public static void DeleteAll()
        {
            lock (s_lock)
            {
                Values.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (s_lock)
            {
                Dictionary<string, object> unused = Values;
                Write();
            }
        }
    }
}
