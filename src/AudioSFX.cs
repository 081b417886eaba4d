using UnityEngine;
using System.Collections;

/// <summary>
/// Plays one AudioSource at maxVolume times the saved SFX preference, capped at 1. It pauses itself
/// while the game is paused or a special is in action.
/// </summary>
public class AudioSFX : MonoBehaviour
{

    public AudioSource sfx;
    public float maxVolume = 1f;

    private float volume;
    private SaveData.Preferences savePreferences;

    private bool wasLastFramePaused;

    public bool IsPlayingSFX
    {
        get
        {
            return sfx.isPlaying;
        }
    }

    public bool Loop
    {
        get
        {
            return this.sfx.loop;
        }
        set
        {
            this.sfx.loop = value;
        }
    }


    void Start()
    {
        savePreferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
        // For example, maxVolume 1.5 with VolumeSFX 0.8 gives 1.2, which is clamped to 1.
        volume = Mathf.Clamp(maxVolume * savePreferences.VolumeSFX, 0f, 1f);

        // Falls back to an AudioSource on the same object when none is assigned.
        if (sfx == null)
        {
            sfx = GetComponent<AudioSource>();
        }
        sfx.volume = volume;
    }

    /// <summary>
    /// Runs before Start on the first enable. savePreferences must be set before LateUpdate reads
    /// it.
    /// </summary>
    void OnEnable()
    {
        savePreferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
        volume = Mathf.Clamp(maxVolume * savePreferences.VolumeSFX, 0f, 1f);
    }

	void LateUpdate() {

        // Recomputed every frame, but applied to the source only on unpause, PlaySFX(clip), fades
        // and ChangeVolumeSFX.
        volume = Mathf.Clamp(maxVolume * savePreferences.VolumeSFX, 0f, 1f);

        // wasLastFramePaused makes this edge-triggered. Pause and mute happen once on entering the
        // pause and UnPause once on leaving it, not every frame.
        if (StageController.IsGamePaused || StageController.SpecialInAction)
        {
            if (wasLastFramePaused == false)
            {
                wasLastFramePaused = true;
                sfx.Pause();
                sfx.volume = 0;
            }
        }
        else if (wasLastFramePaused)
        {
            wasLastFramePaused = false;
            sfx.UnPause();
            // This can differ from the pre-pause volume if the preference or maxVolume changed
            // meanwhile.
            sfx.volume = volume;
        }
    }

    /// <summary>
    /// Called to play immediatly the current sfx without fade
    /// </summary>
    public void PlaySFX()
    {
        // Keeps the current clip and whatever volume the source already has.
        sfx.Play();
    }

    /// <summary>
    /// Called to play immediatly a sfx without fade
    /// </summary>
    /// <param name="aClip"></param>
    public void PlaySFX(AudioClip aClip)
    {
        sfx.clip = aClip;
        sfx.volume = volume;
        sfx.Play();
    }

    /// <summary>
    /// Called to fade out AudioClip and chage for next and fade in
    /// </summary>
    /// <param name="aClip"></param>
    /// <param name="aFadeTime"></param>
    public void ChangeSFX(AudioClip aClip, float aFadeTime)
    {
        StartCoroutine(ChangeAudioRoutine(sfx, aClip, aFadeTime));
    }

    /// <summary>
    /// Stop sfx, if is there fade time, a fade out will applied when stoping sfx
    /// </summary>
    /// <param name="aFadeTime"></param>
    public void StopSFX(float aFadeTime = 0.0f)
    {
        if (aFadeTime > 0.0f)
        {
            StartCoroutine(FadeOutAudioAndStopRoutine(sfx, aFadeTime));
        }
        else
        {
            sfx.Stop();
        }
    }

    /// <summary>
    /// Pause or Unpause the sfx if is there fade time, a fade out (to pause) or fade in (to unpause) will appliend when pausing or unpausing;
    /// </summary>
    /// <param name="aPause"> True to pause the music or False to unpause the music</param>
    /// <param name="aFadeTime"></param>
    public void PauseSFX(bool aPause, float aFadeTime = 0.0f)
    {
        if (aFadeTime > 0.0f)
        {
            if (aPause)
            {
                if (sfx.isPlaying)
                {
                    StartCoroutine(FadeOutAudioAndPauseRoutine(sfx, aFadeTime));
                }
            }
            else
            {
                if (!sfx.isPlaying)
                {
                    StartCoroutine(FadeInAudioUnpauseRoutine(sfx, aFadeTime));
                }
            }
        }
        else
        {
            if (aPause)
            {
                if (sfx.isPlaying)
                {
                    sfx.Pause();
                }
            }
            else
            {
                if (!sfx.isPlaying)
                {
                    sfx.UnPause();
                }
            }
        }
    }

    public void ChangeVolumeSFX(float aVolume)
    {
        // aVolume replaces the per-object scale, and the saved preference still multiplies it. For
        // example, 0.5 × 0.8 gives 0.4.
        maxVolume = aVolume;
        volume = Mathf.Clamp(maxVolume * savePreferences.VolumeSFX, 0f, 1f);
        sfx.volume = volume;
    }

    IEnumerator FadeOutAudioRoutine(AudioSource aSource, float aFadeTime)
    {
        // The rate comes from the target volume, or from the source's current volume when the target
        // is zero. For example, 0.6 over 3 s is 0.2 per second.
        float _fadeFactor = (volume > 0f ? volume : aSource.volume) / aFadeTime;

        while (aSource.volume > 0.0f)
        {
            yield return null;
            aSource.volume -= _fadeFactor * Time.deltaTime;
        }
        aSource.volume = 0;
    }

    IEnumerator FadeInAudioRoutine(AudioSource aSource, float aFadeTime)
    {
        float _fadeFactor = volume / aFadeTime;

        while (aSource.volume < volume)
        {
            yield return null;
            aSource.volume += _fadeFactor * Time.deltaTime;
        }
        aSource.volume = volume;
    }

    IEnumerator FadeOutAudioAndStopRoutine(AudioSource aSource, float aFadeTime)
    {
        yield return StartCoroutine(FadeOutAudioRoutine(aSource, aFadeTime));
        aSource.Stop();
    }

    IEnumerator FadeOutAudioAndPauseRoutine(AudioSource aSource, float aFadeTime)
    {
        yield return StartCoroutine(FadeOutAudioRoutine(aSource, aFadeTime));
        aSource.Pause();
    }

    IEnumerator FadeInAudioUnpauseRoutine(AudioSource aSource, float aFadeTime)
    {
        aSource.volume = 0;
        aSource.UnPause();

        yield return StartCoroutine(FadeInAudioRoutine(aSource, aFadeTime));
    }

    /// <summary>
    /// The clip swap happens only after the fade-out has stopped the source. The fade-in then rises
    /// from zero to volume.
    /// </summary>
    IEnumerator ChangeAudioRoutine(AudioSource aSource, AudioClip aNextClip, float aFadeTime)
    {
        yield return StartCoroutine(FadeOutAudioAndStopRoutine(aSource, aFadeTime));
        aSource.clip = aNextClip;
        aSource.Play();
        yield return StartCoroutine(FadeInAudioRoutine(aSource, aFadeTime));
    }
}
