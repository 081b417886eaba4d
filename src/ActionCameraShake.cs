/*
 * Serializable event that starts a camera shake with separate per-axis settings through the
 * CameraShake singleton. It can optionally stay running until the shake reports its end, and while
 * it waits it pauses or resumes the shake to match the stage state.
 */
using UnityEngine;
using System;

[Serializable]
public class ActionCameraShake : CustomEvent
{
    protected ActionCameraShake()
    {
        isDisplayed = true;
        title = "Action: CameraShake";
    }

    [SerializeField]
	private bool m_shakeInX= true;
    [SerializeField]
	private CameraShakeMode m_shakeInXMode= CameraShakeMode.CHAOTIC;
    [SerializeField]
	private CameraEaseMode m_easeInXMode;
    [SerializeField]
	private float m_shakeStrengthInX= 1.0f;
    [SerializeField]
	private bool m_shakeInY= true;
    [SerializeField]
	private CameraShakeMode m_shakeInYMode= CameraShakeMode.CHAOTIC;
    [SerializeField]
	private CameraEaseMode m_easeInYMode;
    [SerializeField]
	private float m_shakeStrengthInY= 1.0f;
    [SerializeField]
	private float m_shakeTime= 0.5f;
    [SerializeField]
	private bool m_useUnscaledTime;
    [SerializeField]
	private bool m_waitCompletion;

	/// <summary>
	/// Reset when a shake starts and set by OnShakeEnded.
	/// </summary>
	private bool m_routineCompleted;
	
    public override float Run()
    {
        // Only a call made while not running starts a shake. Later calls made while running just
        // check progress.
        if(!this.isRunning)
        {
            isRunning = true;
            m_routineCompleted = false;
            //カメラを揺らす
            ShakeCamera();
        }

        // Without m_waitCompletion the event ends on the same call that started the shake. With
        // it, the event stays running until the end callback sets the flag.
        if (m_routineCompleted || !m_waitCompletion) {
            isRunning = false;
        }

        // While waiting, game pause or a special action pauses the shake. It resumes only if
        // CameraShake reports itself paused.
        if(isRunning)
        {
            if(StageController.IsGamePaused || StageController.SpecialInAction)
                CameraShake.Instance.PauseShake(true);
            else if(CameraShake.Instance.IsPaused)
                CameraShake.Instance.PauseShake(false);
        }

        return 0.0f;
    }

    /// <summary>
    /// カメラを揺らす
    /// </summary>
    void ShakeCamera()
    {
        // Subscribing only when waiting means the completion flag matters only in that mode.
        if(m_waitCompletion)
            CameraShake.Instance.OnShakeEnd += OnShakeEnded;
        
        CameraShake.Instance.Shake( m_shakeInX, m_shakeInXMode, m_easeInXMode, m_shakeStrengthInX, m_shakeInY, m_shakeInYMode,
                                    m_easeInYMode, m_shakeStrengthInY, m_shakeTime, m_useUnscaledTime);
    }

    public void OnShakeEnded()
    {
        //シェーク終わり
        this.m_routineCompleted = true;

        // Unsubscribing here stops later shakes from calling this handler again.
        CameraShake.Instance.OnShakeEnd -= OnShakeEnded;
    }
}
