/*
 * Applies one audio operation to a music player, a sound-effect player, or both, depending on
 * which references are set. Play, pause, resume, stop, volume and loop changes are passed to the
 * players in a single call. Pitch and stereo-pan changes run as coroutines hosted on the player
 * components. These ramp the value over m_fadeAmount seconds of unscaled time and stall while the
 * game is paused or a special is in action. onCoroutine and isRunning together decide whether Run
 * starts an operation or only reports that a ramp is in progress.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class ActionSFXPitchControl : CustomEvent
{
    [SerializeField] AudioPlayer m_audioPlayer;
    [SerializeField] AudioSFX m_audioSFX;
    [SerializeField] Operation m_operation;
    /// <summary>
    /// Fade length in seconds for play, pause, resume and stop, and ramp duration for pitch and pan
    /// changes; the ramps replace a value of zero or less with 0.1.
    /// </summary>
    [SerializeField] float m_fadeAmount;
    [SerializeField] bool m_shouldTransition;
    [SerializeField] AudioClip m_audioClip;
    /// <summary>
    /// Serves as the target for volume, pitch and stereo pan alike, depending on m_operation.
    /// </summary>
    [SerializeField] float m_targetVol = 1.0f;
    [SerializeField] bool m_loop = true;
    /// <summary>
    /// Only read by pitch and pan changes: when true the step stays running until the ramp ends.
    /// </summary>
    [SerializeField] bool m_waitFinish = true;

    /// <summary>
    /// Set when a pitch or pan ramp is started; while it is true, Run neither resets isRunning nor
    /// enters the operation switch, so the ramp coroutine alone clears isRunning at its end.
    /// </summary>
    bool onCoroutine = false;

    public enum Operation
    {
        Play = 0,
        Pause = 1,
        Resume = 2,
        Stop = 3,
        VolumeChange = 4,
        PitchChange = 5,
        StereoPanChange = 6,
        LoopChange = 7
    }

    protected ActionSFXPitchControl() : base()
    {
        isDisplayed = true;
        title = "Action: SFX PitchControl";
    }

    public override float Run()
    {
        // Cleared unless a transition is in progress, so only a wait-on-finish transition started
        // below keeps the step running.
        if (!onCoroutine)
        {
            isRunning = false;
        }

        if (!onCoroutine && !isRunning)
        {
            switch (m_operation)
            {
                case Operation.Play:
                    // With a transition, the Change calls receive m_fadeAmount as the fade length;
                    // otherwise the clip is played directly.
                    if (m_shouldTransition)
                    {
                        if (m_audioPlayer != null)
                        {
                            m_audioPlayer.ChangeBGM(m_audioClip, m_fadeAmount);
                        }
                        if (m_audioSFX != null)
                        {
                            m_audioSFX.ChangeSFX(m_audioClip, m_fadeAmount);
                        }
                    }
                    else
                    {
                        if (m_audioPlayer != null)
                        {
                            m_audioPlayer.PlayBGM(m_audioClip);
                        }
                        if (m_audioSFX != null)
                        {
                            m_audioSFX.PlaySFX(m_audioClip);
                        }
                    }
                    break;
                case Operation.Pause:
                    if (m_audioPlayer != null)
                    {
                        m_audioPlayer.PauseBGM(true, m_fadeAmount);
                    }
                    if (m_audioSFX != null)
                    {
                        m_audioSFX.PauseSFX(true, m_fadeAmount);
                    }

                    break;
                case Operation.Resume:
                    if (m_audioPlayer != null)
                    {
                        m_audioPlayer.PauseBGM(false, m_fadeAmount);
                    }
                    if (m_audioSFX != null)
                    {
                        m_audioSFX.PauseSFX(false, m_fadeAmount);
                    }
                    break;
                case Operation.Stop:
                    if (m_audioPlayer != null)
                    {
                        m_audioPlayer.StopBGM(m_fadeAmount);
                    }
                    if (m_audioSFX != null)
                    {
                        m_audioSFX.StopSFX(m_fadeAmount);
                    }
                    break;
                case Operation.VolumeChange:
                    if (m_audioPlayer != null)
                    {
                        m_audioPlayer.ChangeVolumeBGM(m_targetVol);
                    }
                    if (m_audioSFX != null)
                    {
                        m_audioSFX.ChangeVolumeSFX(m_targetVol);
                    }
                    break;
                case Operation.PitchChange:
                    // isRunning is raised only when waiting is wanted, so without it the step
                    // finishes this call while the ramp carries on in the background.
                    if (m_waitFinish)
                    {
                        isRunning = true;
                    }
                    onCoroutine = true;
                    if (m_audioPlayer != null)
                    {
                        // When both players are set, two ramps start, and each writes to both
                        // players from the same start value.
                        m_audioPlayer.StartCoroutine(PitchChange());
                    }
                    if (m_audioSFX != null)
                    {
                        m_audioSFX.StartCoroutine(PitchChange());
                    }
                    break;
                case Operation.StereoPanChange:
                    if (m_waitFinish)
                    {
                        isRunning = true;
                    }
                    onCoroutine = true;
                    if (m_audioPlayer != null)
                    {
                        m_audioPlayer.StartCoroutine(StereoPanChange());
                    }
                    if (m_audioSFX != null)
                    {
                        m_audioSFX.StartCoroutine(StereoPanChange());
                    }
                    break;
                case Operation.LoopChange:
                    if (m_audioPlayer != null)
                    {
                        m_audioPlayer.Loop = m_loop;
                    }
                    if (m_audioSFX != null)
                    {
                        m_audioSFX.Loop = m_loop;
                    }
                    break;
            }
        }

        return 0;
    }

    /// <summary>
    /// Moves pitch linearly from its current value to m_targetVol over m_fadeAmount seconds of real
    /// time; for example, a start of 1, a target of 2 and a fade of 0.5 s give t = 0.5 and pitch
    /// 1.5 after 0.25 s.
    /// </summary>
    IEnumerator PitchChange()
    {
        float time = 0.0f;
        float t = 0.0f;
        float lastRealtime = Time.realtimeSinceStartup;
        float pitchStart = 0;

        // The start pitch is read from the music player when present, else from the effect player,
        // and one start value drives both players.
        if (m_audioPlayer != null)
        {
            pitchStart = m_audioPlayer.bgm.pitch;
        }
        else if(m_audioSFX != null)
        {
            pitchStart = m_audioSFX.sfx.pitch;
        }

        // Keeps the division below away from zero; this overwrites the serialized field, so later
        // runs of this step also use 0.1.
        if (m_fadeAmount <= 0)
        {
            m_fadeAmount = 0.1f;
        }

        // The loop exits before t reaches 1, so the target is set once more after it ends.
        while (time < m_fadeAmount)
        {
            t = time / m_fadeAmount;//song go 0.0~1.0

            if (m_audioPlayer != null)
            {
                m_audioPlayer.bgm.pitch = Mathf.Lerp(pitchStart, m_targetVol, t);
            }
            if (m_audioSFX != null)
            {
                m_audioSFX.sfx.pitch = Mathf.Lerp(pitchStart, m_targetVol, t);
            }
            
            // Pause time is kept out of the ramp because elapsed time is measured only across the
            // single frame yielded after this wait.
            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }

            // realtimeSinceStartup makes the ramp independent of Time.timeScale.
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;
            time += Time.realtimeSinceStartup - lastRealtime;
        }
        if (m_audioPlayer != null)
        {
            m_audioPlayer.bgm.pitch = m_targetVol;
        }
        if (m_audioSFX != null)
        {
            m_audioSFX.sfx.pitch = m_targetVol;
        }
        // This is what releases a wait-on-finish step; onCoroutine is left set.
        isRunning = false;
    }

    /// <summary>
    /// Same ramp as PitchChange applied to panStereo, with m_targetVol as the target pan on Unity's
    /// scale of -1 (left) to 1 (right).
    /// </summary>
    IEnumerator StereoPanChange()
    {
        float time = 0.0f;
        float t = 0.0f;
        float lastRealtime = Time.realtimeSinceStartup;
        float panStart = 0;

        if (m_audioPlayer != null)
        {
            panStart = m_audioPlayer.bgm.panStereo;
        }
        else if(m_audioSFX != null)
        {
            panStart = m_audioSFX.sfx.panStereo;
        }

        if (m_fadeAmount <= 0)
        {
            m_fadeAmount = 0.1f;
        }

        while (time < m_fadeAmount)
        {
            t = time / m_fadeAmount;//song go 0.0~1.0

            if (m_audioPlayer != null)
            {
                m_audioPlayer.bgm.panStereo = Mathf.Lerp(panStart, m_targetVol, t);
            }
            if (m_audioSFX != null)
            {
                m_audioSFX.sfx.panStereo = Mathf.Lerp(panStart, m_targetVol, t);
            }

            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }

            lastRealtime = Time.realtimeSinceStartup;
            yield return null;
            time += Time.realtimeSinceStartup - lastRealtime;
        }
        if (m_audioPlayer != null)
        {
            m_audioPlayer.bgm.panStereo = m_targetVol;
        }
        if (m_audioSFX != null)
        {
            m_audioSFX.sfx.panStereo = m_targetVol;
        }
        isRunning = false;
    }
}
