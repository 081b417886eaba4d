using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActionPlayMecanimAnimation : CustomEvent
{
	[SerializeField]
	private Animator m_animator;
	[SerializeField]
	private string m_clipName;
	[SerializeField]
	private bool m_waitAnimationEnd;
	[SerializeField]
	private bool m_stopAnimation;

	private bool m_routineCompleted = false;

	protected ActionPlayMecanimAnimation()
	{
		this.isDisplayed = true;
		title = "Action: PlayMecanimAnimation";
	}
	
	override public float Run()
	{
		// Stop mode halts the Animator and ends the action without playing anything.
		if(m_stopAnimation)
		{
            m_animator.Stop();
			isRunning = false;
            return 0;
        }

        if (!isRunning)
        {
            isRunning = true;
            m_routineCompleted = false;

            ActionListManager manager = GameObject.FindObjectOfType<ActionListManager>();

            manager.StartCoroutine(PlayAnimation());
        }

		if (m_routineCompleted)
		{
			isRunning = false;
		}

		return 0;
	}

	private IEnumerator PlayAnimation()
	{
        m_animator.Play(m_clipName);

		if(m_waitAnimationEnd)
		{
			// Play takes effect on the next Animator update, so wait a frame first.
			yield return null;
			// Waits while the next state is the clip, meaning the transition into it is still
			// going on, then while the clip is playing until it reaches its end.
			while (m_animator.GetNextAnimatorStateInfo(0).IsName(m_clipName))
			{
				yield return null;
			}
			while (m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_clipName)
				&& m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				yield return null;
			}
		}

		m_routineCompleted = true;
	}
}
