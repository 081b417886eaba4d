// Stand-in for Unity's Object.Instantiate: a deep copy of a GameObject with its children and components (a
// component as original copies its whole GameObject and returns the copy's matching component). Script fields
// are copied the way Unity's serializer would (public or [SerializeField]: values, arrays and lists copied,
// [Serializable] classes copied deeply); engine components (namespace UnityEngine) copy all their state.
// References that point inside the original's hierarchy point at the copies. Awake/OnEnable run on the copy
// before Instantiate returns if it is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_allFields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (ReferenceEquals(srcGo, null) && !ReferenceEquals(srcComp, null)) srcGo = srcComp.m_gameObject;
            if (ReferenceEquals(srcGo, null))
            {
                Object copy = original.ShallowCopy();
                copy.m_instanceId = new Object().m_instanceId;
                copy.m_destroyed = false;
                copy.m_name = original.m_name + "(Clone)";
                ScriptableObject so = copy as ScriptableObject;
                if (!ReferenceEquals(so, null)) EngineCore.RegisterScriptable(so);
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            Vector3 worldPos = srcGo.m_transform.position;
            Quaternion worldRot = srcGo.m_transform.rotation;
            EngineCore.s_suspendActivation++;
            GameObject root;
            try
            {
                root = CloneTree(srcGo, map, pairs);
                root.m_name = srcGo.m_name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
                Transform rt = root.m_transform;
                if (place)
                {
                    rt.position = position;
                    rt.rotation = rotation;
                }
                else
                {
                    rt.m_localPosition = worldPos;
                    rt.m_localRotation = worldRot;
                }
            }
            finally
            {
                EngineCore.s_suspendActivation--;
            }
            EngineCore.RefreshActivation(root);
            if (!ReferenceEquals(srcComp, null))
            {
                Object mapped;
                return map.TryGetValue(srcComp, out mapped) ? mapped : null;
            }
            return root;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.m_name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            map[src.m_transform] = go.m_transform;
            go.m_transform.m_localPosition = src.m_transform.m_localPosition;
            go.m_transform.m_localRotation = src.m_transform.m_localRotation;
            go.m_transform.m_localScale = src.m_transform.m_localScale;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component copy;
                try
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                    copy = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                    copy.m_instanceId = new Object().m_instanceId;
                }
                copy.m_name = null;
                EngineCore.Attach(go, copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.m_transform.m_children)
            {
                GameObject cc = CloneTree(child.m_gameObject, map, pairs);
                cc.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cc.m_transform);
            }
            return go;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        private static bool IsEngineType(Type t)
        {
            return t.Namespace == "UnityEngine" || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine."));
        }

        private static FieldInfo[] FieldsToCopy(Type type)
        {
            FieldInfo[] result;
            if (s_allFields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral) continue;
                    if (engine) { list.Add(f); continue; }
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializable(f.FieldType, 0)) continue;
                    list.Add(f);
                }
            }
            result = list.ToArray();
            s_allFields[type] = result;
            return result;
        }

        /// <summary>Whether Unity's serializer would keep a field of this type.</summary>
        private static bool IsSerializable(Type t, int depth)
        {
            if (depth > 2) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
            if (SceneData.IsList(t)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType) return IsEngineType(t) || t.IsSerializable;
            return t.IsSerializable;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Behaviour sb = src as Behaviour;
            if (!ReferenceEquals(sb, null)) ((Behaviour)dst).m_enabled = sb.m_enabled;
            foreach (FieldInfo f in FieldsToCopy(src.GetType()))
            {
                try
                {
                    bool engine = IsEngineType(f.DeclaringType);
                    object v = f.GetValue(src);
                    // Fields declared by an engine type go through MapShallow, so an array, list
                    // or other class object they hold is shared by the original and the copy, and
                    // only Object references are redirected to the copies; in Unity each instance
                    // keeps its own native state.
                    f.SetValue(dst, engine ? MapShallow(v, map) : CopyValue(v, map, 0));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Instantiate: could not copy " + src.GetType().Name + "." + f.Name + ": " + e.Message);
                }
            }
        }

        private static object MapShallow(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            return v;
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Type t = v.GetType();
            // A struct is returned as it stands, so a reference it holds, such as a list or array
            // inside a [Serializable] struct, is shared with the original, whereas Unity's
            // serializer gives the copy its own.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 8) return v;
            Array arr = v as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (SceneData.IsList(t))
            {
                IList src = (IList)v;
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object x in src) copy.Add(CopyValue(x, map, depth + 1));
                return copy;
            }
            if (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy;
                try { copy = Activator.CreateInstance(t, true); }
                catch { copy = RuntimeHelpers.GetUninitializedObject(t); }
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsLiteral || f.IsNotSerialized) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        // Fields of a nested class are not checked with IsSerializable or for
                        // readonly here, so a readonly field or a delegate is copied over, the
                        // delegate shared with the original; Unity leaves such fields as the new
                        // object's constructor set them.
                        f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                    }
                return copy;
            }
            return v;
        }
    }
}
