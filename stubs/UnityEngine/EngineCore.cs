// Stand-in for the Unity player's object bookkeeping: the live GameObjects, MonoBehaviours and colliders, the
// Awake/OnEnable/OnDisable life cycle on activation changes, AddComponent, Destroy at the end of the frame
// (OnDisable, OnDestroy) and the searches behind FindObjectOfType(s) and GetComponent(s)InChildren.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineCore
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> s_colliders = new List<Collider>();
        internal static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
        private static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();

        /// <summary>While above zero, AddComponent and SetActive send no Awake/OnEnable (scene building, cloning).</summary>
        internal static int s_suspendActivation;

        /// <summary>Components made while building a scene or a clone, to be activated afterwards.</summary>
        internal static List<GameObject> s_createdWhileSuspended;

        // ---- registration ----

        internal static void RegisterGameObject(GameObject go)
        {
            s_objects.Add(go);
            if (s_createdWhileSuspended != null) s_createdWhileSuspended.Add(go);
        }

        internal static void RegisterScriptable(ScriptableObject so) { s_scriptables.Add(so); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < s_objects.Count; i++)
            {
                GameObject go = s_objects[i];
                if (!go.m_destroyed && !go.m_isAsset) yield return go;
            }
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_gameObject = go;
            go.m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null)) s_behaviours.Add(mb);
            Collider col = c as Collider;
            if (!ReferenceEquals(col, null)) s_colliders.Add(col);
        }

        private static readonly Dictionary<Type, Type> s_concrete = new Dictionary<Type, Type>();

        /// <summary>A type that can be added for <paramref name="t"/>: itself, or for an abstract class a concrete subclass.</summary>
        internal static Type ConcreteFor(Type t)
        {
            if (t == null) return null;
            if (!t.IsAbstract && !t.IsInterface) return t;
            Type found;
            if (s_concrete.TryGetValue(t, out found)) return found;
            if (t == typeof(Collider)) found = typeof(BoxCollider);
            else
            {
                List<Type> cands = new List<Type>();
                try
                {
                    foreach (Type x in t.Assembly.GetTypes())
                        if (!x.IsAbstract && !x.IsGenericTypeDefinition && t.IsAssignableFrom(x) && typeof(Component).IsAssignableFrom(x)
                            && x.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                            cands.Add(x);
                }
                catch (ReflectionTypeLoadException) { }
                cands.Sort((a, b) => string.CompareOrdinal(a.FullName, b.FullName));
                // the closest subclass (fewest steps down) is preferred
                int best = int.MaxValue;
                foreach (Type x in cands)
                {
                    int d = 0;
                    for (Type y = x; y != null && y != t; y = y.BaseType) d++;
                    if (d < best) { best = d; found = x; }
                }
            }
            s_concrete[t] = found;
            return found;
        }

        internal static Component AddComponent(GameObject go, Type type, bool activate)
        {
            // A destroyed GameObject throws NullReferenceException here, where Unity throws
            // MissingReferenceException.
            if (Object.IsNull(go)) throw new NullReferenceException("AddComponent on a destroyed GameObject");
            if (type == null || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.FullName));
                return null;
            }
            if (type == typeof(Transform)) return go.m_transform;
            if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition)
            {
                Debug.LogError("AddComponent: cannot add " + type.Name + " because it is abstract");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req == null || go.GetComponent(req) != null) continue;
                    Type concrete = ConcreteFor(req);
                    if (concrete != null && concrete != type) AddComponent(go, concrete, activate);
                }
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            c.m_name = null;
            Attach(go, c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (activate && s_suspendActivation == 0 && !ReferenceEquals(mb, null)) RefreshBehaviour(mb);
            return c;
        }

        // ---- activation ----

        private static void CollectBehaviours(Transform t, List<MonoBehaviour> into)
        {
            foreach (Component c in t.m_gameObject.m_components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null)) into.Add(mb);
            }
            foreach (Transform ch in t.m_children) CollectBehaviours(ch, into);
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (s_suspendActivation > 0 || go.m_destroyed) return;
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            CollectBehaviours(go.m_transform, list);
            foreach (MonoBehaviour mb in list) RefreshBehaviour(mb);
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (s_suspendActivation > 0 || mb.m_destroyed || ReferenceEquals(mb.m_gameObject, null)) return;
            GameObject go = mb.m_gameObject;
            if (go.m_isAsset) return;
            if (!mb.m_awoken && go.activeInHierarchy)
            {
                mb.m_awoken = true;
                Messages.CallMessage(mb, "Awake");
                if (mb.m_destroyed) return;
            }
            bool activeH = go.activeInHierarchy;
            bool should = activeH && mb.m_enabled && mb.m_awoken;
            if (should && !mb.m_onEnableSent)
            {
                mb.m_onEnableSent = true;
                Messages.CallMessage(mb, "OnEnable");
            }
            else if (!should && mb.m_onEnableSent)
            {
                mb.m_onEnableSent = false;
                Messages.CallMessage(mb, "OnDisable");
            }
            if (!activeH) Coroutines.StopAll(mb);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, delay <= 0f ? float.NegativeInfinity : Time.time + delay));
        }

        /// <summary>Whether a Destroy due by this frame's end takes the behaviour (itself, its object or a parent).</summary>
        internal static bool DestroyDue(MonoBehaviour mb)
        {
            foreach (KeyValuePair<Object, float> p in s_pendingDestroy)
            {
                if (p.Value > Time.time) continue;
                if (ReferenceEquals(p.Key, mb)) return true;
                for (Transform t = mb.m_gameObject.m_transform; t != null; t = t.m_parent)
                    if (ReferenceEquals(p.Key, t.m_gameObject)) return true;
            }
            return false;
        }

        /// <summary>Destroys what is due (called at the end of each frame).</summary>
        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 16 && s_pendingDestroy.Count > 0; guard++)
            {
                List<Object> due = new List<Object>();
                for (int i = s_pendingDestroy.Count - 1; i >= 0; i--)
                {
                    if (s_pendingDestroy[i].Value <= Time.time)
                    {
                        due.Add(s_pendingDestroy[i].Key);
                        s_pendingDestroy.RemoveAt(i);
                    }
                }
                if (due.Count == 0) break;
                due.Reverse();
                foreach (Object o in due) DestroyNow(o);
            }
            Compact();
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null)) { DestroyGameObject(go); return; }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            Component c = obj as Component;
            if (!ReferenceEquals(c, null)) { DestroyComponent(c); return; }
            ScriptableObject so = obj as ScriptableObject;
            if (!ReferenceEquals(so, null))
            {
                Messages.CallMessage(so, "OnDisable");
                Messages.CallMessage(so, "OnDestroy");
                s_scriptables.Remove(so);
            }
            obj.m_destroyed = true;
        }

        private static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.m_gameObject);
            foreach (Transform c in t.m_children) Collect(c, into);
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed) return;
            List<GameObject> all = new List<GameObject>();
            Collect(go.m_transform, all);
            foreach (GameObject g in all)
                foreach (Component c in g.m_components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (ReferenceEquals(mb, null) || mb.m_destroyed || !mb.m_onEnableSent) continue;
                    mb.m_onEnableSent = false;
                    Messages.CallMessage(mb, "OnDisable");
                }
            foreach (GameObject g in all)
                foreach (Component c in g.m_components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (ReferenceEquals(mb, null) || mb.m_destroyed) continue;
                    Coroutines.StopAll(mb);
                    Invokes.Cancel(mb, null);
                    if (mb.m_awoken) Messages.CallMessage(mb, "OnDestroy");
                }
            if (go.m_destroyed) return;
            Transform p = go.m_transform.m_parent;
            if (p != null) { p.m_children.Remove(go.m_transform); go.m_transform.m_parent = null; }
            foreach (GameObject g in all)
            {
                g.m_destroyed = true;
                foreach (Component c in g.m_components)
                {
                    c.m_destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null)) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
                }
            }
            s_dirty = true;
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                if (mb.m_onEnableSent) { mb.m_onEnableSent = false; Messages.CallMessage(mb, "OnDisable"); }
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
                if (mb.m_awoken && !mb.m_destroyed) Messages.CallMessage(mb, "OnDestroy");
            }
            if (c.m_destroyed) return;
            if (!ReferenceEquals(c.m_gameObject, null)) c.m_gameObject.m_components.Remove(c);
            c.m_destroyed = true;
            s_dirty = true;
        }

        private static bool s_dirty;

        internal static void Compact()
        {
            if (!s_dirty) return;
            s_dirty = false;
            s_objects.RemoveAll(g => g.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_colliders.RemoveAll(c => c.m_destroyed);
        }

        // ---- searches ----

        internal static IEnumerable<object> FindAll(Type type, bool firstOnly)
        {
            if (type == null) yield break;
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            bool wantComp = type.IsInterface || typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component));
            for (int i = 0; i < s_objects.Count; i++)
            {
                GameObject go = s_objects[i];
                if (go.m_destroyed || go.m_isAsset || !go.activeInHierarchy) continue;
                if (wantGo) yield return go;
                if (!wantComp) continue;
                List<Component> comps = go.m_components;
                for (int j = 0; j < comps.Count; j++)
                    if (type.IsInstanceOfType(comps[j])) yield return comps[j];
            }
            if (type.IsInterface || typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(ScriptableObject)))
                foreach (ScriptableObject so in s_scriptables.ToArray())
                    if (!so.m_destroyed && type.IsInstanceOfType(so)) yield return so;
        }

        internal static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> into, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            Walk(go.m_transform, type, includeInactive, into, firstOnly);
        }

        private static bool Walk(Transform t, Type type, bool includeInactive, List<Component> into, bool firstOnly)
        {
            GameObject g = t.m_gameObject;
            if (!includeInactive && !g.m_activeSelf) return false;
            foreach (Component c in g.m_components)
            {
                if (type.IsInstanceOfType(c))
                {
                    into.Add(c);
                    if (firstOnly) return true;
                }
            }
            foreach (Transform ch in t.m_children)
                if (Walk(ch, type, includeInactive, into, firstOnly)) return true;
            return false;
        }

        // ---- reset ----

        internal static void DestroyEverything()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.m_transform.m_parent == null) DestroyNow(go);
            foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed) DestroyNow(go);
            foreach (ScriptableObject so in s_scriptables.ToArray()) so.m_destroyed = true;
            s_objects.Clear();
            s_behaviours.Clear();
            s_colliders.Clear();
            s_scriptables.Clear();
            s_pendingDestroy.Clear();
            s_suspendActivation = 0;
            s_createdWhileSuspended = null;
            s_dirty = false;
        }
    }
}
