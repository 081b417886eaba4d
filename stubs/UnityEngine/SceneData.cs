// Stand-in for what a Unity scene file would hold for its objects' references ("blank scene data"): every
// serialized field (public or [SerializeField], not [NonSerialized], not static) of a component whose type is
// GameObject or a Component type and that is null gets the scene's resident of that type if there is one, else a
// new blank GameObject named after the field (a child of the component's object) holding a new component of that
// type, itself filled the same way down to a few levels. Null arrays and List<T> fields become empty, and a null
// field of a [Serializable] plain class gets a new instance (filled the same way), as Unity's serializer does. The
// types the game makes at run time (fighters, the session) are never made blank: such a field stays null. Everything
// else keeps its initial value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneData
    {
        internal const int MaxDepth = 3;

        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        private static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        /// <summary>The serialized instance fields of a script class, its base classes' included.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (s_fields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    list.Add(f);
                }
            }
            result = list.ToArray();
            s_fields[type] = result;
            return result;
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // the game's classes that only its code makes (PlayerController and its subclasses, GameSession)
        private static bool MadeAtRunTime(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Name == "PlayerController" || t.Name == "GameSession") return true;
            return false;
        }

        private static bool IsSerializablePlain(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        // a null array or list becomes empty, a null [Serializable] class field a new instance filled the same way
        private static bool FillPlainField(object o, FieldInfo f, int depth)
        {
            Type ft = f.FieldType;
            object made;
            if (ft.IsArray) made = Array.CreateInstance(ft.GetElementType(), 0);
            else if (IsList(ft)) made = Activator.CreateInstance(ft);
            else if (IsSerializablePlain(ft) && depth < 8)
            {
                made = Activator.CreateInstance(ft);
                foreach (FieldInfo g in SerializedFields(ft)) if (g.GetValue(made) == null) FillPlainField(made, g, depth + 1);
            }
            else return false;
            f.SetValue(o, made);
            return true;
        }

        internal static void Fill(Component c, int depth, List<Component> sceneComponents)
        {
            if (Object.IsNull(c) || depth >= MaxDepth + 1) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type ft = f.FieldType;
                object v;
                try { v = f.GetValue(c); } catch { continue; }
                if (v != null) continue;
                try
                {
                    if (FillPlainField(c, f, 0)) continue;
                    if (ft == typeof(GameObject))
                    {
                        f.SetValue(c, NewBlank(f.Name, c));
                        continue;
                    }
                    if (!typeof(Component).IsAssignableFrom(ft)) continue;
                    if (ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || MadeAtRunTime(ft)) continue;
                    if (ft != typeof(Transform) && sceneComponents != null)
                    {
                        Component found = null;
                        foreach (Component s in sceneComponents)
                            if (!Object.IsNull(s) && ft.IsInstanceOfType(s)) { found = s; break; }
                        if (found != null) { f.SetValue(c, found); continue; }
                    }
                    if (ft == typeof(Transform))
                    {
                        f.SetValue(c, NewBlank(f.Name, c).transform);
                        continue;
                    }
                    if (depth >= MaxDepth) continue;
                    Type concrete = EngineCore.ConcreteFor(ft);
                    if (concrete == null || MadeAtRunTime(concrete)) continue;
                    GameObject go = NewBlank(f.Name, c);
                    Component made = go.GetComponent(concrete) ?? EngineCore.AddComponent(go, concrete, false);
                    if (made == null) continue;
                    f.SetValue(c, made);
                    Fill(made, depth + 1, sceneComponents);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[scene] could not fill " + c.GetType().Name + "." + f.Name + ": " + e.Message);
                }
            }
        }

        private static GameObject NewBlank(string name, Component holder)
        {
            GameObject go = new GameObject(name);
            Transform t = go.m_transform;
            Transform p = holder.m_gameObject.m_transform;
            t.m_parent = p;
            p.m_children.Add(t);
            return go;
        }

        /// <summary>Fills one component built outside a scene load; the new objects are then activated.</summary>
        internal static void FillAndActivate(Component c)
        {
            List<GameObject> created = new List<GameObject>();
            List<Component> scene = new List<Component>();
            foreach (MonoBehaviour mb in EngineCore.s_behaviours)
                if (!mb.m_destroyed && !ReferenceEquals(mb, c) && mb.m_gameObject.m_transform.m_parent == null) scene.Add(mb);
            EngineCore.s_suspendActivation++;
            List<GameObject> prev = EngineCore.s_createdWhileSuspended;
            EngineCore.s_createdWhileSuspended = created;
            try
            {
                Fill(c, 0, scene);
            }
            finally
            {
                EngineCore.s_createdWhileSuspended = prev;
                EngineCore.s_suspendActivation--;
            }
            foreach (GameObject go in created) if (!go.m_destroyed) EngineCore.RefreshActivation(go);
        }
    }
}
