/*
 * Starts the assigned sound effect and finishes at once, without waiting for playback.
 */
using UnityEngine;

[System.Serializable]
public class ActionPlaySFX : CustomEvent
{
	[SerializeField]
	private AudioSFX m_audio;


	protected ActionPlaySFX()
	{
		this.isDisplayed = true;
		title = "Action: PlaySFX";
	}
	
	override public float Run()
	{
		m_audio.sfx.Play();
			
		isRunning = false;

		return 0;
	}
}
