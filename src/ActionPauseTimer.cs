/*
 * Pauses only the stage timer on the assigned stage controller, leaving the game running; it
 * finishes in one Run call.
 */
using UnityEngine;

[System.Serializable]
public class ActionPauseTimer : CustomEvent
{
	[SerializeField]
	private StageController m_stageController;


	protected ActionPauseTimer()
	{
		this.isDisplayed = true;
		title = "Action: PauseTimer";
	}

    override public float Run()
    {
        isRunning = false;

        m_stageController.ToggleTimerPause(true);

        return 0;
    }
}
