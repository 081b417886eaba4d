/*
 * Scrolls the camera like the plain scroll step, but speed varies along the path. Each frame the
 * speed is interpolated between m_endSpeed and m_speed by the fraction of distance remaining,
 * shaped by an easing curve. Position is tracked in an unrounded cached vector and can be floored
 * to whole units when written to the transform. The coroutine runs on the target controller if
 * set, else on the camera controller. It suspends that component's processing during the move,
 * restores it afterwards and signals completion to Run through m_routineCompleted.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class ActionScrollCameraSmooth : CustomEvent
{
    [SerializeField] CameraController m_camera;
    [SerializeField] CameraTargetController m_cameraTarget;
    [SerializeField] Transform m_target;
    [SerializeField] Vector3 m_byOffset;
    [SerializeField] Mode m_mode;
    [SerializeField] float m_speed = 150;
    /// <summary>
    /// Speed approached as the remaining distance nears zero; m_speed applies at the start of the
    /// scroll.
    /// </summary>
    [SerializeField] float m_endSpeed;
    [SerializeField] EaseType ease;
    /// <summary>
    /// When set, the transform gets floored coordinates each frame while movement continues from
    /// the unfloored value.
    /// </summary>
    [SerializeField] bool m_floorToIntPositions;
    
    bool m_routineCompleted;
    bool m_wasPaused;
    bool m_wasPausedTarget;

    private enum Mode
    {
        ScrollTo = 0,
        ScrollBy = 1
    }

    protected ActionScrollCameraSmooth() : base()
    {
        isDisplayed = true;
        title = "Action: ScrollCameraSmooth";
    }

    public override float Run ()
	{
		if(!isRunning)
		{
			isRunning = true;
            m_routineCompleted = false;

            if (m_cameraTarget != null)
            {
                if (m_mode == Mode.ScrollTo)
                {
                    m_cameraTarget.StartCoroutine(MoveToTarget());
                }
                else
                {
                    m_cameraTarget.StartCoroutine(MoveByOffset());
                }
            }
            else if (m_camera != null)
            {
                if (m_mode == Mode.ScrollTo)
                {
                    m_camera.StartCoroutine(MoveToTarget());
                }
                else
                {
                    m_camera.StartCoroutine(MoveByOffset());
                }
            }
        }

        if (m_routineCompleted)
        {
            isRunning = false;
        }
		
		return 0;
	}

    IEnumerator MoveToTarget()
    {
        Transform camTrasform = null;

        if (m_cameraTarget != null)
        {
            m_wasPausedTarget = m_cameraTarget.IgnoreProcessing;
            camTrasform = m_cameraTarget.transform;
            m_cameraTarget.PauseProcessing(true);
        }
        else
        {
            m_wasPaused = m_camera.b_ignoreAnyProcessing;
            camTrasform = m_camera.transform;
            m_camera.b_ignoreAnyProcessing = true;
        }

        // The coroutine moves this copy instead of reading the transform back, since the transform
        // may hold floored values.
        Vector3 cachedPosition = camTrasform.position;

        Vector3 targetPos = new Vector3(m_target.position.x, cachedPosition.y, cachedPosition.z);

        if (m_cameraTarget != null)
        {
            targetPos.x += m_cameraTarget.HalfCameraSize;
        }

        float lastRealtime = Time.realtimeSinceStartup;
        // This is taken as an absolute value, so t stays within 0..1 for a scroll in either
        // direction.
        float distance = Mathf.Abs(targetPos.x - cachedPosition.x);

        while (Mathf.Abs(targetPos.x - cachedPosition.x) > 1)
        {
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;

            // t is the fraction of distance still left, 1 at the start and near 0 at the end;
            // under no easing, speeds of 150 and 20 with half the distance left give Lerp(20, 150,
            // 0.5) = 85 units per second.
            float t = Mathf.Abs(targetPos.x - cachedPosition.x) / distance;
            // Ease values without a case leave t linear.
            switch (ease)
            {
                case EaseType.In:
                    // Keeps t lower over most of the range, e.g. 0.5 becomes about 0.29.
                    t = 1.0f - Mathf.Cos(t * Mathf.PI * 0.5f);
                    break;
                case EaseType.Out:
                    // Raises t over most of the range, e.g. 0.5 becomes about 0.71.
                    t = Mathf.Sin(t * Mathf.PI * 0.5f);
                    break;
                case EaseType.InOutSmooth:
                    // Smoothstep: 0.5 stays 0.5 and 0.25 becomes about 0.16.
                    t = t * t * (3.0f - 2.0f * t);
                    t = t > 1.0f ? 1.0f : t;
                    break;
            }

            // Division by distance is safe here because the loop runs only when more than 1 unit
            // remained at the start.
            t = t > 1.0f ? 1.0f : t;

            // Movement is applied to the cached vector and flooring to a separate copy, so that
            // flooring does not feed back into the movement.
            cachedPosition = Vector3.MoveTowards(cachedPosition, targetPos, Mathf.Lerp(m_endSpeed, m_speed, t) * (Time.realtimeSinceStartup - lastRealtime));
            Vector3 drawPosition = cachedPosition;
            if (m_floorToIntPositions)
            {
                // FloorToInt rounds down, so the drawn position can sit up to a unit left of the
                // cached one.
                drawPosition.x = Mathf.FloorToInt(cachedPosition.x);
                drawPosition.y = Mathf.FloorToInt(cachedPosition.y);
                drawPosition.z = Mathf.FloorToInt(cachedPosition.z);
            }

            camTrasform.position = drawPosition;

            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }
        }

        // Snaps to the exact unfloored target and holds one frame before processing is restored.
        camTrasform.position = targetPos;

        yield return null;

        if (m_cameraTarget != null)
        {
            m_cameraTarget.PauseProcessing(m_wasPausedTarget);
        }
        else
        {
            m_camera.b_ignoreAnyProcessing = m_wasPaused;
        }

        m_routineCompleted = true;
    }

    IEnumerator MoveByOffset()
    {
        Transform camTrasform = null;

        if (m_cameraTarget != null)
        {
            m_wasPausedTarget = m_cameraTarget.IgnoreProcessing;
            camTrasform = m_cameraTarget.transform;
            m_cameraTarget.PauseProcessing(true);
        }
        else
        {
            m_wasPaused = m_camera.b_ignoreAnyProcessing;
            camTrasform = m_camera.transform;
            m_camera.b_ignoreAnyProcessing = true;
        }


        Vector3 cachedPosition = camTrasform.position;

        Vector3 targetPos = new Vector3(cachedPosition.x + m_byOffset.x, cachedPosition.y + m_byOffset.y, cachedPosition.z + m_byOffset.z);

        float lastRealtime = Time.realtimeSinceStartup;

        // Unlike MoveToTarget, no absolute value is taken here, and the easing is always
        // smoothstep whatever ease is set to.
        float distance = targetPos.x - cachedPosition.x;

        // Runs only while more than 1 unit remains to the right, so an x offset of 1 or less skips
        // the loop and the camera is placed at targetPos directly.
        while (targetPos.x - cachedPosition.x > 1)
        {
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;

            float t = Mathf.Abs(targetPos.x - cachedPosition.x) / distance;
            t = t * t * (3.0f - 2.0f * t);
            t = t > 1.0f ? 1.0f : t;

            cachedPosition = Vector3.MoveTowards(cachedPosition, targetPos, Mathf.Lerp(m_endSpeed, m_speed, t) * (Time.realtimeSinceStartup - lastRealtime));
            Vector3 drawPosition = cachedPosition;
            if(m_floorToIntPositions)
            {
                drawPosition.x = Mathf.FloorToInt(cachedPosition.x);
                drawPosition.y = Mathf.FloorToInt(cachedPosition.y);
                drawPosition.z = Mathf.FloorToInt(cachedPosition.z);
            }

            camTrasform.position = drawPosition;

            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }
        }

        camTrasform.position = targetPos;

        yield return null;

        if (m_cameraTarget != null)
        {
            m_cameraTarget.PauseProcessing(m_wasPausedTarget);
        }
        else
        {
            m_camera.b_ignoreAnyProcessing = m_wasPaused;
        }

        m_routineCompleted = true;
    }
}
