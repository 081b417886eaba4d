/*
 * Plays or stops a clip on a tk2d sprite animator, optionally reversed or from a given frame. Run
 * completes at once when the animator is missing or inactive, or when stopping. Otherwise it
 * starts PlayAnimation on the animator and finishes when that routine sets m_routineCompleted.
 * WaitAnimationEnd waits for the clip to end and deactivates the object afterwards when
 * m_removeOnFinish is set.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActionPlaySpriteAnimation : CustomEvent
{
	[SerializeField]
	private tk2dSpriteAnimator m_spriteAnimator;
	[SerializeField]
	private string m_clipName;
	[SerializeField]
	private bool m_waitAnimationEnd;
	[SerializeField]
	private bool m_stopAnimation;
	[SerializeField]
	private bool m_removeOnFinish;
	[SerializeField]
	private bool m_playReversed;
	[SerializeField]
	private int m_playFromFrame;

	private bool m_routineCompleted = false;

	private tk2dSpriteAnimationClip m_clip;


	protected ActionPlaySpriteAnimation()
	{
		this.isDisplayed = true;
		title = "Action: PlaySpriteAnimation";
	}
	
	override public float Run()
	{
        if (m_spriteAnimator == null ||
            !m_spriteAnimator.gameObject.activeSelf)
        {
            isRunning = false;

            return 0;
        }

        if (m_stopAnimation)
        {
            m_spriteAnimator.Stop();
            isRunning = false;

            return 0;
        }

        if (!isRunning)
        {
            isRunning = true;

            m_routineCompleted = false;

            m_spriteAnimator.StartCoroutine(PlayAnimation());
        }

		if (m_routineCompleted)
		{
			isRunning = false;
		}

        return 0;
    }

	private IEnumerator PlayAnimation()
	{
		// Without a clip name, the animator's current clip is played again.
		m_clip = m_spriteAnimator.CurrentClip;

		if(!string.IsNullOrEmpty(m_clipName))
		{
			m_clip = m_spriteAnimator.Library.GetClipByName(m_clipName);
		}

		if(m_playReversed)
		{
			m_clip = m_clip.Reverse();
		}

		// Frame 0 starts from the beginning through Play; any other value starts at that frame.
		if(m_playFromFrame == 0)
		{
			m_spriteAnimator.Play(m_clip);
		}
		else
		{
			m_spriteAnimator.PlayFromFrame(m_clip, m_playFromFrame);
		}

		// When waiting, the action finishes only after the clip ends. With only m_removeOnFinish
		// set, the end is watched in the background and the action finishes immediately.
		if(m_waitAnimationEnd)
		{
			yield return m_spriteAnimator.StartCoroutine(WaitAnimationEnd());
		}
		else if(m_removeOnFinish)
		{
			m_spriteAnimator.StartCoroutine(WaitAnimationEnd());
		}

		m_routineCompleted = true;
	}

	private IEnumerator WaitAnimationEnd()
	{
        while (m_spriteAnimator.IsPlaying(m_clip))
        {
            yield return null;
        }

        // Sets the active state to the opposite of m_removeOnFinish, so the object is hidden when
        // removal is requested and active otherwise.
        m_spriteAnimator.gameObject.SetActive(!m_removeOnFinish);
	}
}
