/*
 * Serializable event that stores a player controller and a list of timed input groups, each
 * listing inputs marked as press or release. Run finishes at once and returns zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class ActionAnimateUserInput : CustomEvent {
	[SerializeField] NormalPlayerController m_player;
	[SerializeField] List<InputDataList> m_inputSequence = new List<InputDataList>();

    protected ActionAnimateUserInput() {
        isDisplayed = true;
        title = "Action: AnimateUserInput";
    }

    /// <summary>
    /// Clearing isRunning on the first call marks this event as done in a single step.
    /// </summary>
    public override float Run() {
        isRunning = false;
		return 0.0f;
    }

	public void SetPlayerController(NormalPlayerController aPlayer) {
		m_player = aPlayer;
	}

	[System.Serializable]
	public class InputData
	{
		public PlayerInput.INPUT_TYPE input;

		public enum InputMode
		{
			Press,
			Release,
		}
		public InputMode inputMode;
	}

	[System.Serializable]
	public class InputDataList
	{
		public string comments;

		public float amountTime;

		public List<InputData> inputList= new List<InputData>();
	}
}
