// Stand-in for Adventure Creator's Cutscene (namespace AC): a MonoBehaviour holding a list of
// Actions. Interact() runs the list as a coroutine on this component, after triggerTime seconds:
// for each action it calls Run(); while the action keeps isRunning set it waits the seconds Run()
// returned (scaled game time, WaitForSeconds; one frame when 0 or less) and calls Run() again. Then
// End(actions) picks the next action (index; -1 ends; -2 waits for the cutscenes started during
// that action to finish, then goes on with the next one). IsRunning is true from Interact() until
// the list ends or is killed (ActionListManager.KillAllLists, or the GameObject deactivated).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AC
{
    public class Cutscene : MonoBehaviour
    {
        /// <summary>The steps, run in order from the first (or from the index given to Interact).</summary>
        public List<Action> actions = new List<Action>();

        /// <summary>Seconds (game time) between Interact() and the first step.</summary>
        public float triggerTime = 0f;

        // Lists running now, for ActionListManager and for the -2 wait.
        private static readonly List<Cutscene> s_running = new List<Cutscene>();
        // Counts Interact() calls; each run remembers its number, so a step can tell which lists it started.
        private static int s_startCounter;

        static Cutscene()
        {
            // A reset of the engine destroys every object; forget the lists that were running.
            EngineHost.Resetting += () => s_running.Clear();
        }

        private bool m_isRunning;
        private int m_startStamp;
        private int m_runId;
        private Coroutine m_routine;
        private Action m_currentAction;

        /// <summary>True from Interact() until the list has ended or was killed.</summary>
        public bool IsRunning
        {
            get { return m_isRunning; }
        }

        /// <summary>The step being run now, or null.</summary>
        public Action CurrentAction
        {
            get { return m_isRunning ? m_currentAction : null; }
        }

        /// <summary>Runs the list from the first action (restarting it if it was running).</summary>
        public void Interact()
        {
            Interact(0);
        }

        /// <summary>Runs the list from the action at this index (restarting it if it was running).</summary>
        public void Interact(int startIndex)
        {
            StopRun();

            if (!gameObject.activeInHierarchy)
            {
                // Like Unity: a coroutine cannot start on an inactive GameObject, so the list does not run.
                Debug.LogWarning("Cutscene '" + name + "' cannot run: its GameObject is inactive.");
                return;
            }

            m_isRunning = true;
            m_startStamp = ++s_startCounter;
            if (!s_running.Contains(this))
            {
                s_running.Add(this);
            }
            int runId = ++m_runId;
            m_routine = StartCoroutine(RunList(startIndex, runId));
        }

        private IEnumerator RunList(int startIndex, int runId)
        {
            if (triggerTime > 0f)
            {
                yield return new WaitForSeconds(triggerTime);
                if (runId != m_runId)
                {
                    yield break;
                }
            }

            int index = startIndex;
            while (actions != null && index >= 0 && index < actions.Count)
            {
                Action action = actions[index];
                if (action == null)
                {
                    index++;
                    continue;
                }

                m_currentAction = action;
                action.isRunning = false;
                int stampBefore = s_startCounter;

                float wait;
                bool ok = TryRun(action, out wait);
                if (runId != m_runId)
                {
                    yield break; // killed or restarted by the step itself
                }
                if (!ok)
                {
                    Finish(runId);
                    yield break;
                }

                while (action.isRunning)
                {
                    if (wait > 0f)
                    {
                        yield return new WaitForSeconds(wait);
                    }
                    else
                    {
                        yield return null;
                    }
                    if (runId != m_runId)
                    {
                        yield break;
                    }

                    ok = TryRun(action, out wait);
                    if (runId != m_runId)
                    {
                        yield break;
                    }
                    if (!ok)
                    {
                        Finish(runId);
                        yield break;
                    }
                }

                int next;
                try
                {
                    next = action.End(actions);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    next = -1;
                }
                if (runId != m_runId)
                {
                    yield break;
                }

                if (next == -2)
                {
                    while (AnyStartedSince(stampBefore))
                    {
                        yield return null;
                        if (runId != m_runId)
                        {
                            yield break;
                        }
                    }
                    next = index + 1;
                }

                if (next < 0)
                {
                    break;
                }
                if (next <= index)
                {
                    // Going back in the list: let a frame pass so a loop of instant steps cannot hang the game.
                    yield return null;
                    if (runId != m_runId)
                    {
                        yield break;
                    }
                }
                index = next;
            }

            Finish(runId);
        }

        // Runs one step; an exception is logged and ends the list (like an exception ending a Unity coroutine).
        private static bool TryRun(Action action, out float wait)
        {
            try
            {
                wait = action.Run();
                return true;
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                action.isRunning = false;
                wait = 0f;
                return false;
            }
        }

        private void Finish(int runId)
        {
            if (runId != m_runId)
            {
                return;
            }
            m_isRunning = false;
            m_currentAction = null;
            m_routine = null;
            s_running.Remove(this);
        }

        private void StopRun()
        {
            m_runId++;
            if (m_routine != null)
            {
                StopCoroutine(m_routine);
                m_routine = null;
            }
            if ((object)m_currentAction != null && m_isRunning)
            {
                m_currentAction.isRunning = false;
            }
            m_currentAction = null;
            m_isRunning = false;
            s_running.Remove(this);
        }

        private bool AnyStartedSince(int stamp)
        {
            for (int i = s_running.Count - 1; i >= 0; i--)
            {
                Cutscene other = s_running[i];
                if (!ReferenceEquals(other, this) && other != null && other.m_isRunning && other.m_startStamp > stamp)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnDisable()
        {
            // Deactivating the GameObject stops its coroutines, so the list has ended.
            if (m_isRunning && !gameObject.activeInHierarchy)
            {
                StopRun();
            }
        }

        private void OnDestroy()
        {
            StopRun();
        }

        // ---- For ActionListManager ----

        /// <summary>True if any list is running.</summary>
        internal static bool AnyRunning()
        {
            for (int i = s_running.Count - 1; i >= 0; i--)
            {
                Cutscene c = s_running[i];
                if (c == null)
                {
                    s_running.RemoveAt(i); // destroyed
                    continue;
                }
                if (c.m_isRunning)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Kills every running list.</summary>
        internal static void KillAll()
        {
            Cutscene[] running = s_running.ToArray();
            foreach (Cutscene c in running)
            {
                if ((object)c != null)
                {
                    c.StopRun();
                }
            }
            s_running.Clear();
        }
    }
}
