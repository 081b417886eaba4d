// Stand-in for the Unity player loop, driven by the host program and by tests: the build's scene list, loading a
// scene, running frames (input, Start, Update, invokes, coroutines, LateUpdate, triggers, end-of-frame coroutines,
// destroys, scene loads), holding keys, quitting and resetting all engine state between tests.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static bool s_quitRequested;
        private static readonly HashSet<KeyCode> s_heldKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_nextFrameKeys = new HashSet<KeyCode>();
        private static float s_fixedAccumulator;

        /// <summary>Raised by Reset after the engine state is cleared, so other stand-ins can clear theirs.</summary>
        public static event Action Resetting;

        internal static void WriteLine(string line) { Console.WriteLine(line); }

        // ---- scene list ----

        /// <summary>Adds a scene whose resident GameObjects each hold several components: one array of component
        /// classes per GameObject (named after its first class; a group holding Camera is the scene's main camera).</summary>
        public static int RegisterSceneObjects(string name, params Type[][] gameObjects)
        {
            List<Type[]> objects = new List<Type[]>();
            if (gameObjects != null) foreach (Type[] g in gameObjects) if (g != null) objects.Add(g);
            Scenes.s_list.Add(new Scenes.Entry { name = name, objects = objects });
            return Scenes.s_list.Count - 1;
        }


        /// <summary>Loads a scene of the list right now, as the player loads its first scene (so without
        /// OnLevelWasLoaded, which Unity does not send for the first scene). False if the name is not in the list.</summary>
        public static bool LoadScene(string name)
        {
            int index = Scenes.IndexOf(name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            Scenes.LoadNow(index, false, false);
            return true;
        }

        public static bool LoadScene(int index)
        {
            if (index < 0 || index >= Scenes.s_list.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            Scenes.LoadNow(index, false, false);
            return true;
        }

        // ---- frames ----

        /// <summary>Runs one frame of the player loop.</summary>
        public static void RunFrame()
        {
            Time.Advance();
            HashSet<KeyCode> held = new HashSet<KeyCode>(s_heldKeys);
            held.UnionWith(s_nextFrameKeys);
            s_nextFrameKeys.Clear();
            Input.BeginFrame(held);

            MonoBehaviour[] all = EngineCore.s_behaviours.ToArray();
            Phase(() => StartPass(all));
            Phase(() => FixedPass(all));
            Phase(() => CallOnAll(all, "Update"));
            Phase(Invokes.Run);
            Phase(() => Coroutines.Run(false));
            Phase(() => CallOnAll(all, "LateUpdate"));
            Phase(Physics.RunTriggers);
            Phase(() => Coroutines.Run(true));
            Phase(EngineCore.ProcessDestroys);
            Phase(Scenes.ProcessPending);
            Phase(EngineCore.Compact);
        }

        // A failure of the engine itself in one phase is logged and the frame goes on.
        private static void Phase(Action step)
        {
            try { step(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Start, once, before the first Update; none for a behaviour destroyed before its first frame
        private static void StartPass(MonoBehaviour[] all)
        {
            foreach (MonoBehaviour mb in all)
            {
                if (mb.m_started || !mb.m_awoken || !mb.isActiveAndEnabled || EngineCore.DestroyDue(mb)) continue;
                mb.m_started = true;
                object r = Messages.CallMessage(mb, "Start");
                IEnumerator routine = r as IEnumerator;
                if (routine != null && mb.isActiveAndEnabled) Coroutines.Start(mb, routine, "Start");
            }
        }

        private static void FixedPass(MonoBehaviour[] all)
        {
            s_fixedAccumulator += Time.deltaTime;
            int steps = 0;
            while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && steps < 3)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                steps++;
                CallOnAll(all, "FixedUpdate");
            }
            if (steps == 3) s_fixedAccumulator = 0f;
        }

        private static void CallOnAll(MonoBehaviour[] all, string message)
        {
            foreach (MonoBehaviour mb in all)
            {
                if (!mb.m_started || !mb.isActiveAndEnabled) continue;
                if (!Messages.Has(mb.GetType(), message)) continue;
                Messages.CallMessage(mb, message);
            }
        }

        /// <summary>Runs n frames, stopping early when the game asks to quit.</summary>
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !s_quitRequested; i++) RunFrame();
        }

        // ---- input ----

        /// <summary>Holds a key down during the next frame only (GetKeyDown in it, GetKeyUp in the one after).</summary>
        public static void HoldKeyForNextFrame(KeyCode key) { s_nextFrameKeys.Add(key); }

        /// <summary>Holds a key down from the next frame on, until ReleaseKey.</summary>
        public static void HoldKey(KeyCode key) { s_heldKeys.Add(key); }

        public static void ReleaseKey(KeyCode key) { s_heldKeys.Remove(key); }

        // ---- state ----

        /// <summary>True once Application.Quit has gone through (not cancelled).</summary>
        public static bool QuitRequested { get { return s_quitRequested; } }

        public static string ActiveSceneName { get { return Application.loadedLevelName; } }

        /// <summary>Fills a component's empty serialized references as a scene load does, then activates the new objects.</summary>
        public static void FillBlankSceneData(Component component) { SceneData.FillAndActivate(component); }

        /// <summary>Takes a GameObject out of the scene as an asset (prefab): no messages, not found, kept across loads.</summary>
        public static void MakeAsset(GameObject go)
        {
            if (Object.IsNull(go)) return;
            MarkAsset(go.transform);
        }

        private static void MarkAsset(Transform t)
        {
            t.m_gameObject.m_isAsset = true;
            foreach (Transform c in t.m_children) MarkAsset(c);
        }

        /// <summary>Destroys every object and clears all engine state (time, input, coroutines, quit flag, loads).
        /// The scene list stays.</summary>
        public static void Reset()
        {
            EngineCore.DestroyEverything();
            Coroutines.Clear();
            Invokes.Clear();
            Physics.Clear();
            Scenes.ResetState();
            Time.ResetAll();
            s_heldKeys.Clear();
            s_nextFrameKeys.Clear();
            Input.ResetInputState();
            s_quitRequested = false;
            s_fixedAccumulator = 0f;
            Application.QuitCancelled = false;
            Action h = Resetting;
            if (h != null) h();
        }
    }
}
