/*
 * Starts an AC cutscene through Interact. When set to wait, the step reports itself as running
 * until the cutscene's IsRunning turns false. Run returns zero on every call, so progress is
 * tracked through isRunning.
 */
using UnityEngine;

[System.Serializable]
public class ActionRunCutscene : CustomEvent
{
    [SerializeField] private AC.Cutscene m_cutscene;
    [SerializeField] private bool m_waitCompletion;
    [SerializeField] private bool m_runOnlyIfSkipIsActive;

    bool m_routineCompleted;

    protected ActionRunCutscene() : base()
    {
        isDisplayed = true;
        title = "Action: RunCutscene";
    }

    public override float Run()
    {
        if (!isRunning)
        {
            // Skips the step without starting the cutscene when the skip-only flag is set and
            // cutscene dialogs are enabled.
            if (m_runOnlyIfSkipIsActive && GameState.currentCutsceneDialogsEnabled)
            {
                isRunning = false;
                return 0.0f;
            }

			isRunning = true;
            m_routineCompleted = false;
            m_cutscene.Interact();
            if (!m_waitCompletion)
            {
                isRunning = false;
                m_routineCompleted = true;
            }
		}

        if (!m_routineCompleted && !m_cutscene.IsRunning)
        {
            m_routineCompleted = true;
            isRunning = false;
        }

		return 0.0f;
	}
}
