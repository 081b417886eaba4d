/*
 * Pauses both the game and the stage timer through the assigned stage controller, finishing in a
 * single Run call.
 */
using UnityEngine;

[System.Serializable]
public class ActionPauseGame : CustomEvent
{
	[SerializeField]
	private StageController m_stageController;


	protected ActionPauseGame()
	{
		this.isDisplayed = true;
		title = "Action: PauseGame";
	}

    override public float Run()
    {
        isRunning = false;

        m_stageController.TogglePause(true);
        m_stageController.ToggleTimerPause(true);

        return 0;
    }
}
