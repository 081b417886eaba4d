/*
 * Sets a character's input lock, lane limit and event state from a coroutine started on the
 * character's container. The coroutine waits until the controller is available. The action stays
 * running until the coroutine sets m_routineCompleted.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActionControlPlayerInput : CustomEvent
{
	[SerializeField] private PlayerControllerContainer m_character;
	[SerializeField] private bool m_lock;
	[SerializeField] private bool m_limitInGamePlayLane = true;
	[SerializeField] private bool m_setInEvent = true;
	[SerializeField] private bool m_executeOnlyIfIsOwner;
	private bool m_routineCompleted;

	protected ActionControlPlayerInput() {
		isDisplayed = true;
		title = "Action: ControlPlayerInput";
	}

	public override float Run()
	{
		// The first call starts ControlInput, and later calls only check whether it has completed.
		if ( !isRunning ) 
		{
			isRunning = true;

			m_routineCompleted = false;
			m_character.StartCoroutine( ControlInput() );
		}

		if( m_routineCompleted )
		{ 
			isRunning = false;
		}

		return 0f;
	}

	private IEnumerator ControlInput()
	{
		// If the container can never hand out a controller, the action finishes without changing
		// anything.
		if ( !m_character.CanAquire ) 
		{
			m_routineCompleted = true;
			yield break;
		}

		// Waits one frame per check until the character is available, and the action keeps running
		// meanwhile.
		while( !m_character.IsAvailable )
			yield return null;

		
		NormalPlayerController playerController = m_character.AquirePlayerController();


		// With the owner check off, the settings always apply; with it on, they apply only on the
		// client that owns the player.
		if( m_executeOnlyIfIsOwner == false || ( m_executeOnlyIfIsOwner && playerController.GetPlayerIsOwner() ) )
		{
			playerController.GetPlayerInput().InputLocked( m_lock );
			playerController.LimitPlayerInGamePlayLane( m_limitInGamePlayLane );
			playerController.SetInEvent( m_setInEvent );
			playerController.ResetOwnerPositions();	
		}

		m_routineCompleted = true;
		yield break;
	}
}
