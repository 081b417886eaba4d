/*
 * Toggles a camera shake tied to a looping train sound. While running, each frame requests a
 * constant vertical shake unless a stronger shake is in progress. When the loop's playback time
 * first passes m_audioTimeToSync, the current shake is stopped and a stronger two-axis shake
 * starts. Its end handler re-enables the constant shake and unsubscribes itself. Once playback
 * time falls below the sync point again, the stronger shake is re-armed. Interact flips running
 * and starts the loop if it is not playing; Kill stops running and the shake.
 */
using UnityEngine;

public class TranFXController : MonoBehaviour
{
    [Header("Constant Shake")]
    [SerializeField] CameraShakeMode m_constantShakeMode;
    [SerializeField] float m_constantShakeStrength = 0.5f;
    [SerializeField] float m_constantShakeTime = 0.25f;

    [Header("Stronger Shake")]
    [SerializeField] AudioSFX m_trainAudioLoop;
    [SerializeField] float m_audioTimeToSync = 1.5f;

    [SerializeField] CameraEaseMode m_easeInXMode;
    [SerializeField] bool m_shakeInX = true;
    [SerializeField] CameraShakeMode m_shakeInXMode = CameraShakeMode.CHAOTIC;
    [SerializeField] float m_shakeStrengthInX = 1;

    [SerializeField] CameraEaseMode m_easeInYMode;
    [SerializeField] bool m_shakeInY = true;
    [SerializeField] CameraShakeMode m_shakeInYMode = CameraShakeMode.CHAOTIC;
    [SerializeField] float m_shakeStrengthInY = 1;

    [SerializeField] float m_shakeTime = 0.5f;
    [SerializeField] bool m_useUnscaledTime = false;

    bool m_shaked = false;
    bool m_canShakeConstant = true;

    bool m_running = false;


    void OnShakeEnd()
    {
        if(m_shaked)
        {
            m_canShakeConstant = true;
        }

        CameraShake.Instance.OnShakeEnd -= OnShakeEnd;
    }

	void Update () 
    {
        if(m_running)
        {
            if(m_trainAudioLoop != null)
            {
                if (!m_shaked && m_trainAudioLoop.sfx.time >= m_audioTimeToSync)
                {
                    CameraShake.Instance.StopShake();
                    m_canShakeConstant = false;
                    m_shaked = true;

                    CameraShake.Instance.OnShakeEnd += OnShakeEnd;
                    CameraShake.Instance.Shake(m_shakeInX, m_shakeInXMode, m_easeInXMode, m_shakeStrengthInX, m_shakeInY, m_shakeInYMode, m_easeInYMode, m_shakeStrengthInY, m_shakeTime, m_useUnscaledTime);
                }

                if (m_trainAudioLoop.sfx.time < m_audioTimeToSync)
                {
                    m_shaked = false;
                }
            }

            // The constant shake is requested again every frame rather than once.
            if(m_canShakeConstant)
            {
                CameraShake.Instance.ShakeInY(m_constantShakeMode, CameraEaseMode.CONSTANT, m_constantShakeStrength, m_constantShakeTime, true);
            }
        }
	}

    public void Kill()
    {
        m_running = false;
        CameraShake.Instance.StopShake();
    }

    public void Interact()
    {
        m_running = !m_running;

        if(m_trainAudioLoop != null && !m_trainAudioLoop.IsPlayingSFX)
        {
            m_trainAudioLoop.PlaySFX();
        }

        // Each toggle also stops whatever shake is currently playing.
        CameraShake.Instance.StopShake();
    }
}
