/*
 * Places the camera and its target controller at a marker's position in one call. The target is
 * offset by HalfCameraSizeVector, and both keep the target's current depth. Processing on both is
 * suspended while they are moved and restored one frame later by a coroutine, which is also when
 * Run lets the step finish.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class ActionSetCameraPosition : CustomEvent
{
    [SerializeField] CameraController m_camera;
    [SerializeField] CameraTargetController m_cameraTarget;
    [SerializeField] Transform m_targetPosition;

    Vector3 m_position;
    bool m_routineCompleted;
    bool m_wasPaused;
    bool m_wasPausedTarget;

    private enum Mode
    {
        FadeIn = 0,
        FadeOut = 1
    }

    protected ActionSetCameraPosition() : base()
    {
        isDisplayed = true;
        title = "Action: SetCameraPosition";
    }

    public override float Run ()
	{
        if (!isRunning)
        {
            m_wasPausedTarget = m_cameraTarget.IgnoreProcessing;
            m_cameraTarget.PauseProcessing(true);

            m_wasPaused = m_camera.b_ignoreAnyProcessing;
            m_camera.b_ignoreAnyProcessing = true;

            m_position = m_targetPosition.position;
            // Both camera and target take the target controller's z, so the marker's depth is
            // ignored.
            m_position.z = m_cameraTarget.transform.position.z;
            m_cameraTarget.transform.position = m_position + m_cameraTarget.HalfCameraSizeVector;
            m_camera.transform.position = m_position;

            isRunning = true;
            m_routineCompleted = false;
            m_cameraTarget.StartCoroutine(WaitFrame());
        }

        if (m_routineCompleted)
        {
            isRunning = false;
        }
		return 0;
	}

    IEnumerator WaitFrame()
    {
        // Processing resumes only after one frame has passed at the new positions.
        yield return null;

        m_cameraTarget.PauseProcessing(m_wasPausedTarget);
        m_camera.b_ignoreAnyProcessing = m_wasPaused;

        m_routineCompleted = true;
    }
}
