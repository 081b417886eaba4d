using UnityEngine;
using System.Collections;

/// <summary>
/// Plays one AudioSource with fades. Its volume ceiling, maxVolume, comes from the saved SFX or BGM
/// preference depending on isSFX.
/// </summary>
public class AudioPlayer : MonoBehaviour {

    public AudioSource bgm;
    public float maxVolume;
    public bool isSFX;

    public bool IsPlayingBGM
    {
        get
        {
            return bgm.isPlaying;
        }
    }

    public bool Loop
    {
        get
        {
            return this.bgm.loop;
        }
        set
        {
            this.bgm.loop = value;
        }
    }


    void Start()
    {
        // Within this class maxVolume is set only here, so a preference changed after Start does
        // not reach this component.
        if (isSFX)
        {
            maxVolume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX;
        }
        else
        {
            maxVolume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeBGM;
        }
        // The volume set on the source beforehand is treated as a 0..1 fraction of maxVolume. For
        // example, 0.5 with VolumeBGM 0.8 gives 0.4.
        ChangeVolumeBGM(bgm.volume);
    }

    
    /// <summary>
    /// Called to play immediatly a bgm without fade
    /// </summary>
    /// <param name="aClip"></param>
    public void PlayBGM( AudioClip aClip )
    {
        bgm.clip = aClip;
        bgm.Play();
    }

    /// <summary>
    /// Called to fade out AudioClip and chage for next and fade in
    /// </summary>
    /// <param name="aClip"></param>
    /// <param name="aFadeTime"></param>
    public void ChangeBGM( AudioClip aClip, float aFadeTime )
    {
        StartCoroutine( ChangeAudioRoutine( bgm, aClip, aFadeTime ) );
    }

    /// <summary>
    /// Stop BGM, if is there fade time, a fade out will applied when stoping BGM
    /// </summary>
    /// <param name="aFadeTime"></param>
    public void StopBGM( float aFadeTime = 0.0f )
    {
        if( aFadeTime > 0.0f ) 
        {
            StartCoroutine( FadeOutAudioAndStopRoutine( bgm, aFadeTime ) );
        }
        else 
        {
            bgm.Stop();
        }      
    }

    /// <summary>
    /// Pause or Unpause the BGM if is there fade time, a fade out (to pause) or fade in (to unpause) will appliend when pausing or unpausing;
    /// </summary>
    /// <param name="aPause"> True to pause the music or False to unpause the music</param>
    /// <param name="aFadeTime"></param>
    public void PauseBGM( bool aPause, float aFadeTime = 0.0f ) 
    {
        if( aFadeTime > 0.0f ) 
        {
            if( aPause ) 
            {
                if( bgm.isPlaying ) 
                {
                    StartCoroutine( FadeOutAudioAndPauseRoutine( bgm, aFadeTime ) );
                }
            }
            else 
            {
                if( !bgm.isPlaying ) 
                {
                    StartCoroutine( FadeInAudioUnpauseRoutine( bgm, aFadeTime ) );
                }
            }
        }
        else 
        {
            if( aPause ) 
            {
                if( bgm.isPlaying ) 
                {
                    bgm.Pause();
                }
            }
            else 
            {
                if( !bgm.isPlaying ) 
                {
                    bgm.UnPause();
                }
            }
        }
    }
    
    public void ChangeVolumeBGM( float aVolume )
    {
        // Values above 1 give maxVolume and negative values give 0.
        bgm.volume = Mathf.Clamp(maxVolume * aVolume, 0f, maxVolume);
    }
    
    IEnumerator FadeOutAudioRoutine( AudioSource aSource, float aFadeTime )
    {
        // The rate is volume per second, taken from maxVolume rather than the current volume. For
        // example, maxVolume 0.8 over 2 s is 0.4/s, so a quieter source reaches zero sooner than
        // aFadeTime.
        float _fadeFactor = maxVolume / aFadeTime;
        
        while( aSource.volume > 0.0f ) 
        {
            // Yielding first makes each step use the elapsed frame time; the first change lands
            // next frame.
            yield return null;
            aSource.volume -= _fadeFactor * Time.deltaTime;
        }
        // The last step can overshoot past zero, so the volume is pinned to the exact end value.
        aSource.volume = 0;
    }
    
    IEnumerator FadeInAudioRoutine( AudioSource aSource, float aFadeTime )
    {
        float _fadeFactor = maxVolume / aFadeTime;
        
        while( aSource.volume < maxVolume ) 
        {
            yield return null;
            aSource.volume += _fadeFactor * Time.deltaTime;
        }
        aSource.volume = maxVolume;
    }
    
    IEnumerator FadeOutAudioAndStopRoutine( AudioSource aSource, float aFadeTime )
    {
        yield return StartCoroutine( FadeOutAudioRoutine( aSource, aFadeTime ) );
        aSource.Stop();
    }
    
    IEnumerator FadeOutAudioAndPauseRoutine( AudioSource aSource, float aFadeTime )
    {
        yield return StartCoroutine( FadeOutAudioRoutine( aSource, aFadeTime ) );
        aSource.Pause();
    }
    
    IEnumerator FadeInAudioUnpauseRoutine( AudioSource aSource, float aFadeTime )
    {
        // Starts silent before unpausing so the clip does not resume at its old volume.
        aSource.volume = 0;
        aSource.UnPause();
        
        yield return StartCoroutine( FadeInAudioRoutine( aSource, aFadeTime ) );
    }
    
    IEnumerator ChangeAudioRoutine( AudioSource aSource, AudioClip aNextClip, float aFadeTime )
    {
        // The clip swap happens only after the fade-out has stopped the source. The fade-in then
        // starts from the zero volume it left.
        yield return StartCoroutine( FadeOutAudioAndStopRoutine( aSource, aFadeTime ) );
        aSource.clip = aNextClip;
        aSource.Play();
        yield return StartCoroutine( FadeInAudioRoutine( aSource, aFadeTime ) );
    }
}
