/*
 * Puts a character into or out of an event and then resets its owner positions, all in a single
 * call that ends at once.
 */
using UnityEngine;

[System.Serializable]
public class ActionCharacterSetInEvent : CustomEvent
{
	[SerializeField] private PlayerControllerContainer m_character;
	[SerializeField] private bool m_inEvent;

	protected ActionCharacterSetInEvent() {
		isDisplayed = true;
		title = "Action: CharacterSetInEvent";
	}

	public override float Run()
	{
		isRunning = false;

		// Both calls are skipped when the container is unset or gives back no controller.
		if ( m_character != null && m_character.AquirePlayerController() != null )
		{
			m_character.AquirePlayerController().SetInEvent( m_inEvent );
			m_character.AquirePlayerController().ResetOwnerPositions();
		}

		return 0f;
	}
}
