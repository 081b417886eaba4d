/*
 * Sets or clears the global GUI flag that blocks input for all players, and finishes immediately.
 */
using UnityEngine;

[System.Serializable]
public class ActionGUIInputControl : CustomEvent
{
	[SerializeField] private bool m_blockAllPlayers;

	protected ActionGUIInputControl() {
		isDisplayed = true;
		title = "Action: GUIInputControl";
	}

	public override float Run()
	{
		isRunning = false;

		GUIState.IsAllInputBlocked = m_blockAllPlayers;
		
		return 0f;
	}
}
