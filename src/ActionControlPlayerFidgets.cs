/*
 * Turns idle fidgets on or off for each listed player, skipping any slot whose container gives
 * back no controller.
 */
using UnityEngine;

[System.Serializable]
public class ActionControlPlayerFidgets : CustomEvent
{
	[SerializeField] private PlayerControllerContainer[] m_players = new PlayerControllerContainer[4];
	[SerializeField] private bool m_enable = true;

	protected ActionControlPlayerFidgets() {
		isDisplayed = true;
		title = "Action: ControlPlayerFidgets";
	}

	public override float Run()
	{
		isRunning = false;

		for( int i = 0; i < m_players.Length; i++ )
		{
			NormalPlayerController player = m_players[i].AquirePlayerController();

			if( player != null )
				player.DisableFidget( !m_enable );
		}

		return 0f;
	}
}
