/*
 * Plays an escort car's engine, backfire, breakdown and explosion sounds on two AudioSources, and
 * drives controller rumble for players in slots 0 to 3 that are InGame. The engine clip loops from
 * Start. PlayBackfire starts the breakdown chain, StartBreaking then EngineBreaking; both measure
 * real time and set rumble to zero while the stage is paused. PlaySkippedVersion instead fades the
 * engine out, and Escort.Run calls PlayCarExplosion when the car arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EscortAudio : MonoBehaviour
{
    public Escort Car;

    [Header("Audio")]
    public AudioClip Engine;
    public AudioClip EngineBreak;
    public AudioClip Backfire;
    public AudioClip CarExplosion;

    [Header("Vibration")]
    [Range(0f, 1f)]
    public float leftMotor;
    private float _breakVibrationTime = 2.8f;
    [Range(0f, 1f)]
    public float rightMotor;

    [SerializeField]
    [Header("Audio Source")]
    private AudioSource _engineSource;
    [SerializeField]
    private AudioSource _backfireSource;

    private bool once;

    void Start()
    {
        Car.OnTrigger += StartBreak;

        _engineSource.loop = true;
        _engineSource.clip = Engine;
        _engineSource.Play();
    }

    // Backfire
    public void PlayBackfire()
    {
        _backfireSource.loop = false;
        _backfireSource.clip = Backfire;
        _backfireSource.Play();

        // Only the first call schedules a repeat after 1.2 seconds; once is set afterwards, so the
        // repeat schedules no further call. Each call, including the repeat, starts its own
        // StartBreaking coroutine, so two run overlapped.
        if (!once)
            Invoke("PlayBackfire", 1.2f);

        StartCoroutine(StartBreaking());
        once = true;
    }

    // Skip start backfire
    public void PlaySkippedVersion()
    {
        _backfireSource.loop = false;
        _backfireSource.clip = Backfire;
        _backfireSource.Play();

        _engineSource.loop = false;
        StartCoroutine(FadeOutAudioRoutine(_engineSource, 1));
    }

    IEnumerator StartBreaking()
    {
        float wait = 0;
        while (wait < _breakVibrationTime)
        {
			// realtimeSinceStartup is not affected by Time.timeScale, and lastRealtime is taken
			// fresh each pass, so frames spent in the pause loop below are not added to wait.
			float lastRealtime = Time.realtimeSinceStartup;
			yield return null;
			wait += Time.realtimeSinceStartup - lastRealtime;
            // Over 2.8 seconds the pitch falls from 1.2 to 1 and rumble falls from 80% of the
            // motor values to 0; at 1.4 s the pitch is 1.1 and the left motor gets leftMotor *
            // 0.4.
            _engineSource.pitch = Mathf.Lerp(1.2f, 1f, wait / _breakVibrationTime);
            for (int i = 0; i < 4; i++)
            {
                if (Car.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
                {
                    Car.gameSession.GetPlayer(i).AssignedInput.SetRumble(Mathf.Lerp(leftMotor * 0.8f, 0, wait / _breakVibrationTime), Mathf.Lerp(rightMotor * 0.8f, 0, wait / _breakVibrationTime));
                }
            }
			while (StageController.IsGamePaused || StageController.SpecialInAction)
			{
				for (int i = 0; i < 4; i++)
				{
					if (Car.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
					{
						Car.gameSession.GetPlayer(i).AssignedInput.SetRumble(0f, 0f);
					}
				}
				yield return null;
			}
		}
		for (int i = 0; i < 4; i++)
		{
			if (Car.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
			{
				Car.gameSession.GetPlayer(i).AssignedInput.SetRumble(0f, 0f);
			}
		}

        StartCoroutine(EngineBreaking());

    }

    IEnumerator EngineBreaking()
    {
        _engineSource.loop = false;
        _engineSource.clip = EngineBreak;
        _engineSource.pitch = 1;
        _engineSource.Play();
        float wait = 0;

        while (_engineSource.isPlaying)
        {
			float lastRealtime = Time.realtimeSinceStartup;
            yield return null;
			wait += Time.realtimeSinceStartup - lastRealtime;
			for (int i = 0; i < 4; i++)
            {
                if (Car.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
                {
                    // wait / 2.8 * 2 reaches 1 after 1.4 seconds, and Mathf.Lerp clamps its t, so
                    // rumble stays at 0 for the rest of a longer clip.
                    Car.gameSession.GetPlayer(i).AssignedInput.SetRumble(Mathf.Lerp(leftMotor, 0, wait / _breakVibrationTime * 2), Mathf.Lerp(rightMotor, 0, wait / _breakVibrationTime * 2));
                }
            }
			while (StageController.IsGamePaused || StageController.SpecialInAction)
			{
				for (int i = 0; i < 4; i++)
				{
					if (Car.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
					{
						Car.gameSession.GetPlayer(i).AssignedInput.SetRumble(0f, 0f);
					}
				}
				yield return null;
			}
		}
		for (int i = 0; i < 4; i++)
		{
			if (Car.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
			{
				Car.gameSession.GetPlayer(i).AssignedInput.SetRumble(0f, 0f);
			}
		}
    }

    // Fade out audio coroutine
    IEnumerator FadeOutAudioRoutine(AudioSource aSource, float aFadeTime)
    {
        // The fade rate is the saved SFX volume per second, or the source's own volume when that is
        // 0. For example, a volume of 0.8 with aFadeTime 1 falls by 0.8 each second of real time.
        float sfxVolume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX;
        float fadeFactor = (sfxVolume > 0f ? sfxVolume : aSource.volume) / aFadeTime;

		while (aSource.volume > 0)
		{
			float lastRealtime = Time.realtimeSinceStartup;
			yield return null;
			aSource.volume -= fadeFactor * (Time.realtimeSinceStartup - lastRealtime);
		}

        // The final assignment of 0 clears the small negative overshoot left by the last
        // subtraction; the backfire source is replayed once the fade ends.
        _backfireSource.Play();
        aSource.volume = 0;
    }

    public void PlayCarExplosion()
    {
        // Pitch is reset because StartBreaking may leave it above 1; loop is left as it was set.
        // Escort.Run calls this twice, which restarts the clip each time.
        _engineSource.pitch = 1;
        _engineSource.clip = CarExplosion;
        _engineSource.Play();
    }

    private void StartBreak()
    {
    }
}
