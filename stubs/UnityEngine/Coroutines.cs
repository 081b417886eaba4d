// Stand-in for Unity's coroutine scheduler and its yield instructions (YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, Coroutine, AsyncOperation), and of MonoBehaviour.Invoke/InvokeRepeating.
// A coroutine runs to its first yield when started; then, once a frame after Update: `null` or any other value
// waits one frame, WaitForSeconds waits scaled time, WaitForEndOfFrame resumes after LateUpdate, a Coroutine or a
// bare IEnumerator (started as a nested coroutine) waits until that one ends, an AsyncOperation until it is done.
// Coroutines stop when their MonoBehaviour's object is deactivated or destroyed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>An operation that finishes later (scene loads, resource loads); yield it to wait until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only isDone is given here; Unity's AsyncOperation also has progress, priority,
        /// allowSceneActivation and a completed event.
        /// </summary>
        public bool isDone { get; internal set; }

        internal void Complete() { isDone = true; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal bool m_done;

        internal const int WaitFrame = 0, WaitSeconds = 1, WaitEndOfFrame = 2, WaitChild = 3, WaitAsync = 4;
        internal int m_waitKind;
        internal int m_waitFrame;
        internal float m_waitUntil;
        internal object m_waitObject;
        internal Coroutine m_waiter; // the coroutine waiting for this one to end

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();
        internal static bool s_inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_destroyed || ReferenceEquals(owner.m_gameObject, null) || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_owner = owner;
            c.m_routine = routine;
            c.m_methodName = methodName;
            s_running.Add(c);
            Step(c);
            return c;
        }

        private static void Finish(Coroutine c)
        {
            c.m_done = true;
            Coroutine w = c.m_waiter;
            c.m_waiter = null;
            if (w != null && !w.m_done && w.m_waitKind == Coroutine.WaitChild && ReferenceEquals(w.m_waitObject, c)) Step(w);
        }

        private static void Step(Coroutine c)
        {
            if (c.m_done) return;
            MonoBehaviour owner = c.m_owner;
            if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy) { c.m_done = true; return; }
            bool more;
            try
            {
                more = c.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(c);
                return;
            }
            if (c.m_done) return; // stopped from inside
            if (!more) { Finish(c); return; }
            object y = c.m_routine.Current;
            c.m_waitObject = null;
            c.m_waitFrame = Time.frameCount;
            if (y == null) { c.m_waitKind = Coroutine.WaitFrame; return; }
            WaitForSeconds ws = y as WaitForSeconds;
            if (ws != null) { c.m_waitKind = Coroutine.WaitSeconds; c.m_waitUntil = Time.time + ws.m_Seconds; return; }
            if (y is WaitForEndOfFrame)
            {
                c.m_waitKind = Coroutine.WaitEndOfFrame;
                if (!s_inEndOfFrame) c.m_waitFrame = Time.frameCount - 1;
                return;
            }
            Coroutine child = y as Coroutine;
            if (child == null)
            {
                IEnumerator nested = y as IEnumerator;
                if (nested != null) child = Start(owner, nested, null);
            }
            if (child != null)
            {
                if (child.m_done) { c.m_waitKind = Coroutine.WaitFrame; return; }
                c.m_waitKind = Coroutine.WaitChild;
                c.m_waitObject = child;
                child.m_waiter = c;
                return;
            }
            AsyncOperation op = y as AsyncOperation;
            if (op != null) { c.m_waitKind = Coroutine.WaitAsync; c.m_waitObject = op; return; }
            c.m_waitKind = Coroutine.WaitFrame;
        }

        /// <summary>Resumes the coroutines whose wait is over (endOfFrame: the WaitForEndOfFrame ones).</summary>
        internal static void Run(bool endOfFrame)
        {
            s_inEndOfFrame = endOfFrame;
            try
            {
                Coroutine[] snapshot = s_running.ToArray();
                int frame = Time.frameCount;
                foreach (Coroutine c in snapshot)
                {
                    if (c.m_done) continue;
                    MonoBehaviour owner = c.m_owner;
                    if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy) { c.m_done = true; continue; }
                    bool resume = false;
                    switch (c.m_waitKind)
                    {
                        case Coroutine.WaitFrame: resume = !endOfFrame && frame > c.m_waitFrame; break;
                        case Coroutine.WaitSeconds: resume = !endOfFrame && frame > c.m_waitFrame && Time.time >= c.m_waitUntil; break;
                        case Coroutine.WaitEndOfFrame: resume = endOfFrame && frame > c.m_waitFrame; break;
                        case Coroutine.WaitChild: resume = !endOfFrame && ((Coroutine)c.m_waitObject).m_done && frame > c.m_waitFrame; break;
                        case Coroutine.WaitAsync: resume = !endOfFrame && ((AsyncOperation)c.m_waitObject).isDone && frame > c.m_waitFrame; break;
                    }
                    if (resume) Step(c);
                }
                s_running.RemoveAll(x => x.m_done);
            }
            finally
            {
                s_inEndOfFrame = false;
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && ReferenceEquals(c.m_owner, owner)) c.m_done = true;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in s_running)
                if (ReferenceEquals(c.m_owner, owner) && ReferenceEquals(c.m_routine, routine)) c.m_done = true;
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in s_running)
                if (ReferenceEquals(c.m_owner, owner) && c.m_methodName == methodName) c.m_done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            for (int i = 0; i < s_running.Count; i++)
                if (ReferenceEquals(s_running[i].m_owner, owner)) s_running[i].m_done = true;
        }

        internal static void Clear() { s_running.Clear(); s_inEndOfFrame = false; }
    }

    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
            public bool cancelled;
        }

        private static readonly List<Entry> s_entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            if (repeat == 0f) repeat = -1f;
            s_entries.Add(new Entry { owner = owner, method = method, time = Time.time + Math.Max(0f, delay), repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in s_entries)
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (Entry e in s_entries)
                if (!e.cancelled && ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) return true;
            return false;
        }

        /// <summary>Calls the invokes that are due (once a frame, after Update).</summary>
        internal static void Run()
        {
            foreach (Entry e in s_entries.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.m_destroyed) { e.cancelled = true; continue; }
                if (Time.time < e.time) continue;
                if (e.repeat > 0f) e.time += e.repeat; else e.cancelled = true;
                object r;
                if (!Messages.TryCall(e.owner, e.method, null, false, out r))
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    e.cancelled = true;
                }
            }
            s_entries.RemoveAll(x => x.cancelled);
        }

        internal static void Clear() { s_entries.Clear(); }
    }
}
