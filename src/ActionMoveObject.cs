/*
 * Slides a scene object to a target transform at m_speed units per real-time second, running as a
 * coroutine on the ActionListManager. The step uses realtimeSinceStartup, so it ignores
 * Time.timeScale; instead the loop waits while the game is paused or a special is active. When a
 * shadow is assigned and the object has a DynamicObject, the ground reference follows the object's
 * x at a fixed ground height, and the shadow is refreshed every step.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActionMoveObject : CustomEvent
{
	[SerializeField]
	private GameObject m_obj;
	[SerializeField]
	private Shadow m_shadowObj;
	[SerializeField]
	private Transform m_targetPos;
	[SerializeField]
	private float m_speed;
	[SerializeField]
	private bool m_keepSameGroundReference;
	[SerializeField]
	private float m_groundReference;
	[SerializeField]
	private bool m_setGroundReference = true;

	private DynamicObject m_dynObject;
	private float m_ground;

	private bool m_routineCompleted = false;


	protected ActionMoveObject()
	{
		this.isDisplayed = true;
		title = "Action: MoveObject";
	}
	
	override public float Run()
	{
        if (!isRunning)
        {
            isRunning = true;

            m_routineCompleted = false;

            ActionListManager manager = GameObject.FindObjectOfType<ActionListManager>();
            manager.StartCoroutine(MoveObject());
        }
		if (m_routineCompleted)
		{
			isRunning = false;
		}

		return 0;
	}

	private IEnumerator MoveObject()
	{
		Transform curPos = m_obj.transform;

        // The ground height comes from the DynamicObject's current reference, unless
        // m_setGroundReference without m_keepSameGroundReference requests the fixed
        // m_groundReference.
        m_dynObject = m_obj.GetComponent<DynamicObject>();

        if (m_dynObject != null)
        {
            m_ground = m_dynObject.GetGroundReference().y;
        }

        if (!m_keepSameGroundReference && m_setGroundReference)
		{
			m_ground = m_groundReference;
		}

		Vector3 startPos = curPos.position;
		float lastRealtime = Time.realtimeSinceStartup;

		// The arrival threshold is a squared distance of 10, about 3.16 units; the object is then
		// snapped exactly onto the target.
		while ((m_targetPos.position - curPos.position).sqrMagnitude > 10)
		{
			lastRealtime = Time.realtimeSinceStartup;

			yield return null;

			// The step is elapsed real time times speed, so the object covers the same distance
			// per second whatever the frame rate.
			curPos.position = Vector3.MoveTowards (curPos.position, m_targetPos.position, (Time.realtimeSinceStartup - lastRealtime) * m_speed);

			if (m_shadowObj != null)
			{
                if (m_dynObject != null)
                {
                    if (m_keepSameGroundReference || m_setGroundReference)
                    {
                        m_dynObject.SetGroundReference(curPos.position.x, m_ground);
                    }
                }

                m_shadowObj.UpdateShadow();
			}

            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }
        }

		curPos.position = m_targetPos.position;

		m_routineCompleted = true;
	}
}
