/*
 * Copies fixed left and right scroll limits onto the camera controller and, if one is set, the
 * camera target controller, finishing within one call.
 */
using UnityEngine;

[System.Serializable]
public class ActionSetCameraLimits : CustomEvent
{
    [SerializeField] CameraController m_camera;
    [SerializeField] CameraTargetController m_cameraTarget;
    [SerializeField] float m_leftLimits;
    [SerializeField] float m_rightLimits;

    private enum Mode
    {
        FadeIn = 0,
        FadeOut = 1
    }

    protected ActionSetCameraLimits() : base()
    {
        isDisplayed = true;
        title = "Action: SetCameraLimits";
    }

    public override float Run ()
	{
        // Cleared first because the step never needs more than one call.
        isRunning = false;
        m_camera.f_limitLeft = m_leftLimits;
        m_camera.f_limitRight = m_rightLimits;

        if (m_cameraTarget != null)
        {
            m_cameraTarget.SetLimits(m_leftLimits, m_rightLimits, false, true);
        }

        return 0;
	}
}
