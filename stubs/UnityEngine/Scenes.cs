// Stand-in for Unity's scene loading: Application.LoadLevel... / loadedLevel / Quit (the scene part of the partial
// class Application) and UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode).
// A scene is an entry of the host's scene list (name, resident classes); a load asked for during a frame happens at
// the end of it: everything not DontDestroyOnLoad is destroyed, each resident class becomes a GameObject named after
// it holding that component, the residents' empty serialized references are filled with blank objects
// (SceneData.Fill; a single load also adds a "Main Camera" object tagged MainCamera, as every Unity scene has one),
// then Awake/OnEnable run and OnLevelWasLoaded(index) goes to every script. An additive load only
// adds the residents. A name not in the list logs an error and loads nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Application
    {
        private static bool s_quitting;

        public static int loadedLevel { get { return Scenes.s_activeIndex; } }
        public static string loadedLevelName { get { return Scenes.NameOf(Scenes.s_activeIndex) ?? ""; } }

        public static void LoadLevel(string name) { Scenes.Request(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Scenes.Request(name, true); }

        /// <summary>Sends OnApplicationQuit to every script; unless one of them calls CancelQuit, the host stops.</summary>
        public static void Quit()
        {
            if (s_quitting) { EngineHost.s_quitRequested = true; return; }
            QuitCancelled = false;
            s_quitting = true;
            try
            {
                foreach (MonoBehaviour mb in EngineCore.s_behaviours.ToArray())
                    if (!mb.m_destroyed) Messages.CallMessage(mb, "OnApplicationQuit");
            }
            finally
            {
                s_quitting = false;
            }
            if (!QuitCancelled) EngineHost.s_quitRequested = true;
            QuitCancelled = false;
        }
    }

    internal static class Scenes
    {
        internal sealed class Entry
        {
            public string name;
            public List<Type[]> objects; // the component classes of each resident GameObject
        }

        private sealed class Pending
        {
            public int index;
            public bool additive;
            public AsyncOperation op;
        }

        internal static readonly List<Entry> s_list = new List<Entry>();
        internal static int s_activeIndex = -1;
        internal static readonly List<int> s_loaded = new List<int>();
        private static readonly List<Pending> s_pending = new List<Pending>();

        internal static string NameOf(int index) { return index >= 0 && index < s_list.Count ? s_list[index].name : null; }

        internal static int IndexOf(string name)
        {
            for (int i = 0; i < s_list.Count; i++) if (s_list[i].name == name) return i;
            return -1;
        }

        internal static AsyncOperation Request(string name, bool additive)
        {
            int index = IndexOf(name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            return Request(index, additive);
        }

        internal static AsyncOperation Request(int index, bool additive)
        {
            if (index < 0 || index >= s_list.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            if (!additive) s_pending.RemoveAll(p => !p.additive);
            Pending pd = new Pending { index = index, additive = additive, op = new AsyncOperation() };
            s_pending.Add(pd);
            return pd.op;
        }

        /// <summary>Runs the loads asked for during the frame (called at its end).</summary>
        internal static void ProcessPending()
        {
            while (s_pending.Count > 0)
            {
                Pending p = s_pending[0];
                s_pending.RemoveAt(0);
                LoadNow(p.index, p.additive);
                p.op.Complete();
            }
        }

        internal static void LoadNow(int index, bool additive, bool sendLevelWasLoaded = true)
        {
            Entry e = s_list[index];
            if (!additive)
            {
                foreach (GameObject go in EngineCore.s_objects.ToArray())
                    if (!go.m_destroyed && !go.m_isAsset && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad)
                        EngineCore.DestroyNow(go);
                EngineCore.Compact();
                Physics.Clear();
                s_activeIndex = index;
                s_loaded.Clear();
                Time.LevelLoaded();
            }
            if (!s_loaded.Contains(index)) s_loaded.Add(index);

            List<GameObject> created = new List<GameObject>();
            List<Component> residents = new List<Component>();
            EngineCore.s_suspendActivation++;
            List<GameObject> prevCreated = EngineCore.s_createdWhileSuspended;
            EngineCore.s_createdWhileSuspended = created;
            try
            {
                // Every scene has its main camera, as a new Unity scene does: a group holding Camera is that
                // camera; otherwise a "Main Camera" object is added (not for additive loads).
                bool hasCamera = false;
                foreach (Type[] group in e.objects) if (Array.IndexOf(group, typeof(Camera)) >= 0) hasCamera = true;
                if (!additive && !hasCamera)
                {
                    GameObject cam = new GameObject("Main Camera");
                    cam.tag = "MainCamera";
                    Component camera = EngineCore.AddComponent(cam, typeof(Camera), false);
                    if (camera != null) residents.Add(camera);
                }
                foreach (Type[] group in e.objects)
                {
                    if (group == null || group.Length == 0) continue;
                    bool isCamera = Array.IndexOf(group, typeof(Camera)) >= 0;
                    GameObject go = null;
                    foreach (Type t in group)
                    {
                        if (t == null) continue;
                        if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
                        {
                            Debug.LogWarning("[scene] resident " + t.Name + " is not a component class; skipped");
                            continue;
                        }
                        if (go == null)
                        {
                            go = new GameObject(isCamera ? "Main Camera" : t.Name);
                            if (isCamera) go.tag = "MainCamera";
                        }
                        Component c = go.GetComponent(t) ?? EngineCore.AddComponent(go, t, false);
                        if (c != null && !residents.Contains(c)) residents.Add(c);
                    }
                }
                foreach (Component c in residents) SceneData.Fill(c, 0, residents);
            }
            finally
            {
                EngineCore.s_createdWhileSuspended = prevCreated;
                EngineCore.s_suspendActivation--;
            }

            List<string> names = new List<string>();
            foreach (Component c in residents) names.Add(c.GetType().Name);
            EngineHost.WriteLine("[scene] loaded " + e.name + " (" + index + ")" + (additive ? " additively" : "") + ": " + string.Join(", ", names));

            // Awake/OnEnable: the residents first, then the objects made for their references.
            foreach (Component c in residents)
                if (!c.m_destroyed && !c.m_gameObject.m_destroyed) EngineCore.RefreshActivation(c.m_gameObject);
            foreach (GameObject go in created)
                if (!go.m_destroyed) EngineCore.RefreshActivation(go);

            if (!additive && sendLevelWasLoaded)
            {
                foreach (MonoBehaviour mb in EngineCore.s_behaviours.ToArray())
                {
                    if (mb.m_destroyed || !mb.m_gameObject.activeInHierarchy) continue;
                    if (!Messages.Has(mb.GetType(), "OnLevelWasLoaded")) continue;
                    object r;
                    Messages.TryCallMessage(mb, "OnLevelWasLoaded", index, true, out r);
                    IEnumerator routine = r as IEnumerator;
                    if (routine != null && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Coroutines.Start(mb, routine, "OnLevelWasLoaded");
                }
            }
        }

        internal static void ResetState()
        {
            s_activeIndex = -1;
            s_loaded.Clear();
            s_pending.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int m_Index;
        private readonly bool m_Valid;

        internal Scene(int index)
        {
            m_Index = index;
            m_Valid = index >= 0 && index < Scenes.s_list.Count;
        }

        public string name { get { return m_Valid ? Scenes.NameOf(m_Index) : null; } }
        public int buildIndex { get { return m_Valid ? m_Index : -1; } }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Math.Max(1, Scenes.s_loaded.Count); } }

        public static Scene GetActiveScene() { return new Scene(Scenes.s_activeIndex); }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= Scenes.s_loaded.Count)
            {
                if (index == 0) return new Scene(Scenes.s_activeIndex);
                throw new ArgumentException("Index out of bounds");
            }
            return new Scene(Scenes.s_loaded[index]);
        }

        public static void LoadScene(string sceneName) { Scenes.Request(sceneName, false); }
        public static void LoadScene(int sceneBuildIndex) { Scenes.Request(sceneBuildIndex, false); }
    }
}
