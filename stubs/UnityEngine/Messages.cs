// Stand-in for the part of Unity that calls script methods by name (the messages Awake, Start, Update, ...,
// SendMessage/BroadcastMessage/SendMessageUpwards, Invoke, StartCoroutine(string)). A method is found on the
// most-derived class that declares it, whatever its access; lookups are cached per type and name. An exception
// thrown by the called method is logged in one line (Debug.LogException) and the caller goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache =
            new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        private static readonly MethodInfo[] s_none = new MethodInfo[0];

        private static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        /// <summary>Instance methods called <paramref name="name"/> with 0 or 1 parameter, most-derived class first.</summary>
        internal static MethodInfo[] Lookup(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_cache[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            List<MethodInfo> list = null;
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    // an override is represented by its most-derived declaration only
                    if (list != null && m.IsVirtual && list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) continue;
                    if (list == null) list = new List<MethodInfo>();
                    list.Add(m);
                }
            }
            found = list == null ? s_none : list.ToArray();
            byName[name] = found;
            return found;
        }

        private static MethodInfo Select(MethodInfo[] candidates, object arg, bool hasArg, out object[] args)
        {
            args = null;
            if (candidates.Length == 0) return null;
            if (hasArg)
            {
                foreach (MethodInfo m in candidates)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != 1) continue;
                    object converted;
                    if (TryConvert(arg, ps[0].ParameterType, out converted)) { args = new object[] { converted }; return m; }
                }
            }
            foreach (MethodInfo m in candidates)
                if (m.GetParameters().Length == 0) return m;
            if (!hasArg)
            {
                foreach (MethodInfo m in candidates)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].HasDefaultValue) { args = new object[] { ps[0].DefaultValue }; return m; }
                }
            }
            return null;
        }

        private static bool TryConvert(object arg, Type target, out object converted)
        {
            converted = arg;
            if (arg == null) return !target.IsValueType || Nullable.GetUnderlyingType(target) != null;
            if (target.IsInstanceOfType(arg)) return true;
            if (target.IsPrimitive && arg.GetType().IsPrimitive)
            {
                try { converted = Convert.ChangeType(arg, target); return true; } catch { return false; }
            }
            return false;
        }

        /// <summary>Calls the method; an exception inside it is logged. Returns what the method returned.</summary>
        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>Calls a method by name on one object. False when no fitting method exists.</summary>
        internal static bool TryCall(Object target, string name, object arg, bool hasArg, out object result)
        {
            result = null;
            if (Object.IsNull(target) || name == null) return false;
            object[] args;
            MethodInfo m = Select(Lookup(target.GetType(), name), arg, hasArg, out args);
            if (m == null) return false;
            result = Invoke(m, target, args);
            return true;
        }

        /// <summary>Calls an engine message (Awake, Start, OnTriggerEnter, ...) if the object's class has it.</summary>
        internal static bool TryCallMessage(Object target, string name, object arg, bool hasArg, out object result)
        {
            return TryCall(target, name, arg, hasArg, out result);
        }

        internal static object CallMessage(Object target, string name)
        {
            object r;
            TryCall(target, name, null, false, out r);
            return r;
        }

        internal static bool Has(Type type, string name) { return Lookup(type, name).Length > 0; }

        // ---- SendMessage family ----

        private static int SendTo(GameObject go, string name, object arg, bool hasArg)
        {
            int count = 0;
            if (Object.IsNull(go) || !go.activeInHierarchy) return 0;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.m_destroyed) continue;
                object r;
                if (TryCall(mb, name, arg, hasArg, out r)) count++;
            }
            return count;
        }

        private static void NoReceiver(GameObject go, string name, SendMessageOptions options, int count)
        {
            if (count == 0 && options == SendMessageOptions.RequireReceiver && go.activeInHierarchy)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
        {
            NoReceiver(go, name, options, SendTo(go, name, arg, hasArg));
        }

        internal static void Broadcast(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
        {
            List<GameObject> all = new List<GameObject>();
            Collect(go.m_transform, all);
            int count = 0;
            foreach (GameObject g in all) count += SendTo(g, name, arg, hasArg);
            NoReceiver(go, name, options, count);
        }

        private static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.m_gameObject);
            foreach (Transform c in t.m_children) Collect(c, into);
        }

        internal static void Upwards(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
        {
            List<GameObject> all = new List<GameObject>();
            for (Transform t = go.m_transform; t != null; t = t.m_parent) all.Add(t.m_gameObject);
            int count = 0;
            foreach (GameObject g in all) count += SendTo(g, name, arg, hasArg);
            NoReceiver(go, name, options, count);
        }
    }
}
