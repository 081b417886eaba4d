/*
 * Moves an object toward a target with a speed that eases from m_speed down to m_endSpeed as it
 * approaches, and can bend the path toward a control point. Run fixes the final target once,
 * either the target transform's position or the current position plus m_byOffset, and starts
 * MoveObject on the ActionListManager. The coroutine measures the remaining distance along all
 * axes, only y, or only x, depending on the flags. It turns the remaining fraction into an eased
 * blend factor, steps using real-time deltas, and waits while the game is paused or a special
 * runs.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActionMoveObjectSmooth : CustomEvent
{
    private enum Mode
    {
        MoveTo,
        MoveBy        
    }

    [SerializeField]
	private GameObject m_obj;
	[SerializeField]
	private Shadow m_shadowObj;
	[SerializeField]
	private float m_speed;
	[SerializeField]
	private float m_endSpeed;
	[SerializeField]
	private EaseType ease;
	[SerializeField]
	private bool m_keepSameGroundReference;
	[SerializeField]
	private float m_groundReference;
    [SerializeField]
    private bool m_isX = true;
    [SerializeField]
    private bool m_isY;
    [SerializeField]
    private bool m_setGroundReference = true;
    [SerializeField]
    private bool m_consumeAllY = true;
    [SerializeField]
    private Mode m_mode;
    [SerializeField]
    private Transform m_targetPos;
    /// <summary>
    /// Used only in MoveBy mode, where it is added to the object's position at the moment the
    /// action starts.
    /// </summary>
    [SerializeField]
    private Vector3 m_byOffset;

    /// <summary>
    /// When set together with m_isY and without m_consumeAllY, the moving target is blended between
    /// the final target and this point.
    /// </summary>
    [SerializeField]
    private Transform m_controlPoint;

    private DynamicObject m_dynObject;
	private float m_ground;
	private Transform m_curPos;
	private Vector3 m_currentTarget;
	private Vector3 m_finalTarget;

	private bool m_routineCompleted = false;


	protected ActionMoveObjectSmooth()
	{
		this.isDisplayed = true;
		title = "Action: MoveObjectSmooth";
	}
	
	override public float Run()
	{
        if (!isRunning)
        {
            isRunning = true;
            m_routineCompleted = false;

            m_curPos = m_obj.transform;

            if (m_mode == Mode.MoveBy)
            {
                m_currentTarget = m_finalTarget = m_curPos.position + m_byOffset;
            }
            else
            {
                m_currentTarget = m_finalTarget = m_targetPos.position;
            }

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
		m_dynObject = m_obj.GetComponent<DynamicObject>();

		if (m_dynObject != null)
		{
            m_ground = m_dynObject.GetGroundReference().y;
        }

		if (!m_keepSameGroundReference && m_setGroundReference)
		{
			m_ground = m_groundReference;
		}

		float lastRealtime = Time.realtimeSinceStartup;

        float distance;
        float currentDistance;

        // Full 3D distance is used when m_isX, m_isY and m_consumeAllY are all set, vertical
        // distance when only m_isY and m_consumeAllY are set, and horizontal distance in every
        // other case, including whenever m_consumeAllY is false. The same choice is repeated after
        // each frame.
        if (m_isX && m_isY && m_consumeAllY)
        {
            distance = currentDistance = Vector3.Distance(m_finalTarget, m_curPos.position);
        }
        else if (m_isY && m_consumeAllY)
        {
            distance = currentDistance = Mathf.Abs(m_finalTarget.y - m_curPos.position.y);
        }
        else
        {
            distance = currentDistance = Mathf.Abs(m_finalTarget.x - m_curPos.position.x);
        }

		// Ends within 1 unit along the chosen measure; unlike ActionMoveObject, there is no final
		// snap onto the target.
		while (currentDistance > 1f)
		{
            lastRealtime = Time.realtimeSinceStartup;

            yield return null;

            if (m_isX && m_isY && m_consumeAllY)
            {
                currentDistance = Vector3.Distance(m_finalTarget, m_curPos.position);
            }
            else if (m_isY && m_consumeAllY)
            {
                currentDistance = Mathf.Abs(m_finalTarget.y - m_curPos.position.y);
            }
            else
            {
                currentDistance = Mathf.Abs(m_finalTarget.x - m_curPos.position.x);
            }

            // t is the remaining fraction, 1 at the start and near 0 at the end, so the Lerp gives
            // m_speed first and tends toward m_endSpeed. Example: speed 100, end speed 20 and half
            // the distance left with no easing give 60 units per second.
            float t = currentDistance / distance;

            // Easing reshapes t, and any other ease value leaves it linear. With InOutSmooth, t of
            // 0.5 stays 0.5 while 0.25 becomes 0.15625.
            switch (ease)
            {
                case EaseType.In:
                    t = 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
                    break;

                case EaseType.Out:
                    t = Mathf.Sin(t * Mathf.PI * 0.5f);
                    break;

                case EaseType.InOutSmooth:
                    t = t * t * (3f - 2f * t);
                    break;
            }

            // Caps t at 1 for frames where the object is farther away than at the start.
            t = t > 1.0f ? 1.0f : t;

            float step = Mathf.Lerp(m_endSpeed, m_speed, t) * (Time.realtimeSinceStartup - lastRealtime);

            if (m_controlPoint != null && m_isY && !m_consumeAllY)
            {
                // While t is near 1 early on, the target is pulled toward the control point; as t
                // falls, the target slides to the final point, which curves the path.
                m_currentTarget = Vector3.Lerp(m_finalTarget, m_controlPoint.position, t);
            }

            m_curPos.position = Vector3.MoveTowards(m_curPos.position, m_currentTarget, step);

			if (m_shadowObj != null)
			{
				if (m_dynObject != null)
				{
					if (m_keepSameGroundReference || m_setGroundReference)
					{
						m_dynObject.SetGroundReference(m_curPos.position.x, m_ground);
					}
				}

                m_shadowObj.UpdateShadow();
			}

            // Waits frame by frame without moving while the game is paused or a special is active.
            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }
        }

		m_routineCompleted = true;
	}
}
