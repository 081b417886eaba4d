/*
 * Fades one or both assigned sprites in or out over m_duration seconds of real time, and keeps the
 * action running until a fade ends. FadeIn takes alpha from 1 down to 0, which clears the overlay,
 * and FadeOut takes it from 0 up to 1. Both coroutines set the same m_routineCompleted, so
 * whichever finishes first ends the action.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActionFadeCamera : CustomEvent
{
	private enum Mode { FadeIn, FadeOut }
	[SerializeField] private tk2dSprite m_fadeObj;
	[SerializeField] private tk2dTiledSprite m_fadeTiledObj;
	[SerializeField] private Mode m_mode;
	[SerializeField] private float m_duration = 0.2f;
	private bool m_routineCompleted;

	protected ActionFadeCamera() {
		isDisplayed = true;
		title = "Action: FadeCamera";
	}

	public override float Run()
	{
		if ( !isRunning ) 
		{
			isRunning = true;

			m_routineCompleted = false;
			if( m_fadeObj != null )
			{
				m_fadeObj.gameObject.SetActive( true );
				// The coroutine runs on the sprite's own object, so that object has to be active
				// first, which is why SetActive comes before it.
				m_fadeObj.StartCoroutine( m_mode==Mode.FadeIn?(FadeIn( m_fadeObj )):(FadeOut( m_fadeObj )) );
			}

			if( m_fadeTiledObj != null )
			{
				m_fadeTiledObj.gameObject.SetActive( true );
				m_fadeTiledObj.StartCoroutine( m_mode==Mode.FadeIn?(FadeIn( m_fadeTiledObj )):(FadeOut( m_fadeTiledObj )) );
			}
		}

		if( m_routineCompleted )
		{ 
			isRunning = false;
		}

		return 0f;
	}

	private IEnumerator FadeIn( tk2dBaseSprite p_sprite )
	{
		// Alpha moves by 1/m_duration per real second; with 0.2 that is 5 per second, so a frame
		// of 0.05 seconds takes 0.25 off alpha.
		float fadeFactor = 1f/m_duration;
		float lastRealtime = Time.realtimeSinceStartup;

		float alpha = 1f;
		Color color = new Color( p_sprite.color.r, p_sprite.color.g, p_sprite.color.b, alpha );
		p_sprite.color = color;

		while( alpha > 0f )
		{
			// Uses unscaled real time, so the fade still moves when Time.timeScale is zero.
			lastRealtime = Time.realtimeSinceStartup;
			yield return null;
			color.a = alpha;
			p_sprite.color = color;

			alpha -= fadeFactor * ( Time.realtimeSinceStartup - lastRealtime );
		}

		// The last step can push alpha below zero, so it is set to exactly 0 here.
		color.a = 0;	
		p_sprite.color = color;

		m_routineCompleted = true;
		yield break;
	}

	private IEnumerator FadeOut( tk2dBaseSprite p_sprite )
	{
		float fadeFactor = 1f/m_duration;
		float lastRealtime = Time.realtimeSinceStartup;

		float alpha = 0f;
		Color color = new Color( p_sprite.color.r, p_sprite.color.g, p_sprite.color.b, alpha );
		p_sprite.color = color;

		while( alpha < 1f )
		{
			lastRealtime = Time.realtimeSinceStartup;
			yield return null;
			color.a = alpha;
			p_sprite.color = color;

			alpha += fadeFactor * ( Time.realtimeSinceStartup - lastRealtime );
		}

		// The last step can push alpha above one, so it is set to exactly 1 here.
		color.a = 1;	
		p_sprite.color = color;

		m_routineCompleted = true;
		yield break;
	}
}
