/*
 * Scrolls the camera either to a target transform's x or by a fixed offset, moving at m_speed
 * units per real-time second. The movement runs as a coroutine hosted on the camera target
 * controller if one is set, otherwise on the camera controller. That component's processing is
 * switched off for the move and restored to its prior state afterwards. Run starts the coroutine
 * once and keeps isRunning true until the coroutine sets m_routineCompleted.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class ActionScrollCamera : CustomEvent
{
    [SerializeField] CameraController m_camera;
    [SerializeField] CameraTargetController m_cameraTarget;
    [SerializeField] Transform m_target;
    [SerializeField] Vector3 m_byOffset;
    [SerializeField] Mode m_mode;
    [SerializeField] float m_speed = 150;

    /// <summary>
    /// Set by the coroutine as its last step; Run polls it to clear isRunning.
    /// </summary>
    bool m_routineCompleted;
    /// <summary>
    /// Processing states saved before the move so they are restored as they were rather than forced
    /// back on.
    /// </summary>
    bool m_wasPaused;
    bool m_wasPausedTarget;

    private enum Mode
    {
        ScrollTo = 0,
        ScrollBy = 1
    }

    protected ActionScrollCamera() : base()
    {
        isDisplayed = true;
        title = "Action: ScrollCamera";
    }

    public override float Run ()
	{
		if(!isRunning)
		{
			isRunning = true;
            m_routineCompleted = false;

            // The target controller takes precedence; if neither reference is set no coroutine
            // starts and m_routineCompleted stays false.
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
            m_cameraTarget.PauseProcessing(true);
            camTrasform = m_cameraTarget.transform;
        }
        else
        {
            m_wasPaused = m_camera.b_ignoreAnyProcessing;
            m_camera.b_ignoreAnyProcessing = true;
            camTrasform = m_camera.transform;
        }

        // Only x comes from the target; y and z keep the camera's current values.
        Vector3 targetPos = new Vector3(m_target.position.x, camTrasform.position.y, camTrasform.position.z);

        if (m_cameraTarget != null)
        {
            // The destination x is shifted by HalfCameraSize for the target controller, e.g. a
            // target at 100 with a half size of 160 gives 260.
            targetPos.x += m_cameraTarget.HalfCameraSize;
        }

        float lastRealtime = Time.realtimeSinceStartup;

        // Stops within 1 unit on x and the assignment after the loop covers the rest; each step
        // moves m_speed times one frame's real time, e.g. 150 × 0.016 s = 2.4 units.
        while (Mathf.Abs(targetPos.x - camTrasform.position.x) > 1)
        {
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;
            camTrasform.position = Vector3.MoveTowards(camTrasform.position, targetPos, m_speed * (Time.realtimeSinceStartup - lastRealtime));

            // lastRealtime is reset at the top of the next pass, so frames spent waiting here add
            // no movement.
            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }
        }

        camTrasform.position = targetPos;

        // One frame passes with processing still off before the saved state is restored, and the
        // position is set again afterwards.
        yield return null;

        if (m_cameraTarget != null)
        {
            m_cameraTarget.PauseProcessing(m_wasPausedTarget);
        }
        else
        {
            m_camera.b_ignoreAnyProcessing = m_wasPaused;
        }

        camTrasform.position = targetPos;

        m_routineCompleted = true;
    }

    IEnumerator MoveByOffset()
    {
        Transform camTrasform = null;

        if (m_cameraTarget != null)
        {
            m_wasPausedTarget = m_cameraTarget.IgnoreProcessing;
            m_cameraTarget.PauseProcessing(true);
            camTrasform = m_cameraTarget.transform;
        }
        else
        {
            m_wasPaused = m_camera.b_ignoreAnyProcessing;
            m_camera.b_ignoreAnyProcessing = true;
            camTrasform = m_camera.transform;
        }

        Vector3 targetPos = new Vector3(camTrasform.position.x + m_byOffset.x, camTrasform.position.y + m_byOffset.y, camTrasform.position.z + m_byOffset.z);

        float lastRealtime = Time.realtimeSinceStartup;

        // The loop tests x only and runs while the camera is left of the target, so for an x
        // offset of zero or less it exits at once and the camera is placed at targetPos directly.
        while (camTrasform.position.x < targetPos.x)
        {
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;
            camTrasform.position = Vector3.MoveTowards(camTrasform.position, targetPos, m_speed * (Time.realtimeSinceStartup - lastRealtime));

            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }
        }

        if (m_cameraTarget != null)
        {
            m_cameraTarget.PauseProcessing(m_wasPausedTarget);
        }
        else
        {
            m_camera.b_ignoreAnyProcessing = m_wasPaused;
        }

        camTrasform.position = targetPos;

        m_routineCompleted = true;
    }
}
