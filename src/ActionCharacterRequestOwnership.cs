/*
 * When the game is online, asks for this client to own the character's Photon view; offline it
 * does nothing, and it always ends at once.
 */
using UnityEngine;

[System.Serializable]
public class ActionCharacterRequestOwnership : CustomEvent
{
	[SerializeField] private PlayerControllerContainer m_character;

	protected ActionCharacterRequestOwnership() {
		isDisplayed = true;
		title = "Action: CharacterRequestOwnership";
	}

	public override float Run()
	{
		isRunning = false;

		if( GameState.isOnline )
		{
			m_character.AquirePlayerController().GetPhotonView().RequestOwnership();	
		}

		return 0f;
	}
}
