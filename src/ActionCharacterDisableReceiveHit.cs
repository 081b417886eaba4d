/*
 * Switches whether a character can take hits, and finishes in the same call.
 */
using UnityEngine;

[System.Serializable]
public class ActionCharacterDisableReceiveHit : CustomEvent
{
	[SerializeField] private PlayerControllerContainer m_character;
	[SerializeField] private bool m_enabled = true;

	public ActionCharacterDisableReceiveHit() {
		isDisplayed = true;
		title = "Action: CharacterDisableReceiveHit";
	}

	public override float Run()
	{
		isRunning = false;

		if ( m_character != null && m_character.AquirePlayerController() != null )
		{
			// The flag is passed inverted, so m_enabled true passes false and hits stay on; this
			// is skipped when there is no container or no controller.
			m_character.AquirePlayerController().DisableReceiveHit( !m_enabled );
		}

		return 0f;
	}
}
