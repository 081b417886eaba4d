/*
 * Plays menu button and selection sounds and menu background music through two AudioSources on one
 * object that survives scene loads and is reached through Instance. Each play call rereads the
 * saved SFX or BGM volume first, so a changed preference applies from the next sound on.
 */
using UnityEngine;

public class AudioPlayerMenus : MonoBehaviour
{
    public AudioClip buttonSfx;
    public AudioClip selectedSfx;
    public AudioSource sourceSfx;
    public AudioSource sourceBGM;

    private static AudioPlayerMenus s_instance = null;
    public static AudioPlayerMenus Instance
    {
        get
        {
            return s_instance;
        }
    }


    /// <summary>
    /// The first instance wins; any later copy destroys its whole GameObject, not just this
    /// component, and returns before claiming the instance.
    /// </summary>
    void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        s_instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void PlayButtonSfx()
    {
        sourceSfx.volume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX;
        // PlayOneShot lets quick repeated presses overlap instead of cutting the previous sound
        // off.
        sourceSfx.PlayOneShot(buttonSfx);
    }

    public void PlaySelectedSfx()
    {
        sourceSfx.volume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX;
        sourceSfx.PlayOneShot(selectedSfx);
    }

    public void PlayBGM(AudioClip aMusic, bool aLoop = true)
    {
        sourceBGM.volume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeBGM;

        // Asking for the clip already loaded keeps it playing without a restart and ignores aLoop;
        // only the volume is refreshed.
        if (aMusic != sourceBGM.clip)
        {
            sourceBGM.loop = aLoop;
            sourceBGM.clip = aMusic;
            sourceBGM.Play();
        }
    }

    public void StopBGM()
    {
        sourceBGM.Stop();
    }

    public bool IsSFXPlaying
    {
        get
        {
            return (sourceSfx.clip != null && sourceSfx.isPlaying);
        }
    }

    public bool IsBGMPlaying
    {
        get
        {
            return (sourceBGM.clip != null && sourceBGM.isPlaying);
        }
    }

    public float BGMVolume
    {
        get
        {
            return sourceBGM.volume;
        }
        set
        {
             // Clamps between zero and the saved BGM volume, so 0.8 with a saved 0.5 gives 0.5;
             // with no save data the volume becomes 1 whatever value was passed.
             sourceBGM.volume = (PlatformEnvironment.GetAppOwnerSaveData() == null) ? 1f : Mathf.Clamp(value, 0f, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeBGM);
        }
    }

    public float SFXVolume
    {
        get
        {
            return sourceSfx.volume;
        }
        set
        {
             sourceSfx.volume = (PlatformEnvironment.GetAppOwnerSaveData() == null) ? 1f : Mathf.Clamp(value, 0f, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
        }
    }

}
