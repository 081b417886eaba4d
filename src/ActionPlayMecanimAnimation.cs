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
			// Waits while the next state is the clip, meaning the transition into it is still
			// going on; it does not wait for the clip to finish playing.
			while (m_animator.GetNextAnimatorStateInfo(0).IsName(m_clipName))
			{
				yield return null;
			}
		}

		m_routineCompleted = true;
	}
}
