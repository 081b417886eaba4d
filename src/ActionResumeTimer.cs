/*
 * Resumes only the stage timer, the reverse of ActionPauseTimer, leaving the game's pause state
 * untouched; it finishes in one Run call.
 */
using UnityEngine;

[System.Serializable]
public class ActionResumeTimer : CustomEvent
{
	[SerializeField]
	private StageController m_stageController;


	protected ActionResumeTimer()
	{
		this.isDisplayed = true;
		title = "Action: ResumeTimer";
	}

    override public float Run()
    {
        isRunning = false;
                
        m_stageController.ToggleTimerPause(false);

        return 0;
    }
}
