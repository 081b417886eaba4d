// Stand-in for Adventure Creator's Action (namespace AC): one step of a Cutscene's action list.
// The Cutscene calls Run() to start the step; while the step leaves isRunning set, the Cutscene waits
// the seconds Run() returned (or one frame when it returned 0 or less) and calls Run() again. When the
// step is done, End(actions) picks what comes next: the index of the next action, -1 to end the list,
// or -2 to wait for the cutscenes this step started (Interact) to finish before going on.
using System.Collections.Generic;
using UnityEngine;

namespace AC
{
    [System.Serializable]
    public class Action : ScriptableObject
    {
        /// <summary>Set by the step while it is still going; the Cutscene keeps calling Run() until it is cleared.</summary>
        public bool isRunning;

        /// <summary>Editor flag (whether the step is unfolded in the editor); kept as data only.</summary>
        public bool isDisplayed;

        /// <summary>The step's name, as shown in the editor.</summary>
        public string title;

        /// <summary>A short pause a step can return from Run() to wait before it is run again.</summary>
        public float defaultPauseTime = 0.1f;

        /// <summary>Does the step's work. Returns how many seconds (game time) to wait before the next Run() call
        /// while isRunning stays set. The base step does nothing and ends at once.</summary>
        public virtual float Run()
        {
            isRunning = false;
            return 0f;
        }

        /// <summary>Called when the step is done: the index of the action to run next, -1 to end the list,
        /// -2 to wait for the cutscenes started during this step before going on with the next one.
        /// The base goes on with the action after this one in the list.</summary>
        public virtual int End(List<Action> actions)
        {
            if (actions == null)
            {
                return -1;
            }
            int index = actions.IndexOf(this);
            if (index < 0 || index + 1 >= actions.Count)
            {
                return -1;
            }
            return index + 1;
        }

        /// <summary>Whether a skipped list may pass over this step. The base says no.</summary>
        public virtual bool CheckShouldSkip()
        {
            return false;
        }
    }
}
