/*
 * Unpauses both the game and the stage timer through the assigned stage controller, the reverse of
 * ActionPauseGame, finishing in one Run call.
 */
using UnityEngine;

[System.Serializable]
public class ActionResumeGame : CustomEvent
{
	[SerializeField]
	private StageController m_stageController;


	protected ActionResumeGame()
	{
		this.isDisplayed = true;
		title = "Action: ResumeGame";
	}

    override public float Run()
    {
        isRunning = false;

        m_stageController.TogglePause(false);
        m_stageController.ToggleTimerPause(false);

        return 0;
    }
}
