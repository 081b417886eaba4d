// Stand-in for Unity's Object: name, instance id, the "destroyed equals null" comparison, Destroy (at frame end),
// DontDestroyOnLoad, Instantiate (deep clone with references remapped) and FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;

        internal int m_instanceId;
        internal bool m_destroyed;
        internal string m_name;

        public Object()
        {
            m_instanceId = --s_nextId;
            m_name = "";
        }

        public string name
        {
            get { return GetNameCore(); }
            set { SetNameCore(value); }
        }

        internal virtual string GetNameCore() { return m_name; }
        internal virtual void SetNameCore(string value) { m_name = value; }

        public int GetInstanceID() { return m_instanceId; }

        public override int GetHashCode() { return m_instanceId; }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            Object o = other as Object;
            if (ReferenceEquals(o, null)) return false;
            return this == o;
        }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override string ToString()
        {
            if (IsNull(this)) return "null";
            return name + " (" + GetType().FullName + ")";
        }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        // ---- destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineCore.ScheduleDestroy(obj, t);
        }

        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null))
            {
                Component c = target as Component;
                if (!ReferenceEquals(c, null)) go = c.gameObject;
            }
            // A child object here quietly marks its root GameObject, whereas Unity warns that
            // DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.
            if (!ReferenceEquals(go, null)) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }

        // ---- instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
        }


        // ---- find ----

        public static Object FindObjectOfType(Type type)
        {
            foreach (object o in EngineCore.FindAll(type, true)) return (Object)o;
            return null;
        }

        public static T FindObjectOfType<T>()
        {
            foreach (object o in EngineCore.FindAll(typeof(T), true)) return (T)o;
            return default(T);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (object o in EngineCore.FindAll(type, false)) list.Add((Object)o);
            return list.ToArray();
        }

        public static T[] FindObjectsOfType<T>()
        {
            List<T> list = new List<T>();
            foreach (object o in EngineCore.FindAll(typeof(T), false)) list.Add((T)o);
            return list.ToArray();
        }
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for Unity's UnityException (thrown by engine calls used wrongly).</summary>
    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
