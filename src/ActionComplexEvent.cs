/*
 * Starts the coroutine named Run on the assigned script and keeps this action running until that
 * coroutine ends.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActionComplexEvent : CustomEvent
{
	[SerializeField] private MonoBehaviour m_complexEventScript;
	private bool m_routineCompleted;
	
	protected ActionComplexEvent() {
		isDisplayed = true;
		title = "Action: ComplexEvent";
	}

	public override float Run()
	{
		// The first call starts the wrapper coroutine, and later calls only check the flag that
		// RunComplexEvent sets once the inner coroutine is done.
		if ( !isRunning ) 
		{
			isRunning = true;

			m_routineCompleted = false;
			m_complexEventScript.StartCoroutine( RunComplexEvent() );
		}

		if( m_routineCompleted )
		{ 
			isRunning = false;
		}

		return 0f;
	}

	private IEnumerator RunComplexEvent()
	{
		yield return m_complexEventScript.StartCoroutine( "Run" );
		m_routineCompleted = true;
		yield break;
	}
}
