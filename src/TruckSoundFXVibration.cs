/*
 * Turns truck state events into sound and controller rumble. The TruckView overrides play one-shot
 * clips on _audioSource, set a target pitch for the looping _engineSource, and arm timers.
 * LateUpdate counts the cow and engine-start timers down, fires their actions, and eases the
 * engine pitch toward its target each frame. EngineRoutine and BrokeRoutine set rumble for players
 * in slots 0 to 3 that are InGame. _clipPlayed is shared by all one-shots: it is false while a
 * one-shot counts as busy, and it gates the cow and horn clips.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TruckSoundFXVibration : TruckView
{
	[Header("Settings")]
	public float MaxPitch;
	[Range(0f, 1f)]
	public float HornProbability;
    public float cowTime;

	[Header("Vibration")]
	[Range(0f, 1f)]
	public float leftMotor;
    private float _breakVibrationTime = 0.6f;
	[Range(0f, 1f)]
	public float rightMotor;

	[Header("Sound Colection")]
    public List<AudioClipInfo> Sounds;

    [Header("Engine")]
    public float EngineIntensity;

	[Header("Audio Sources")]
	[SerializeField]
	private AudioSFX _audioSource;
	[SerializeField]
	private AudioSFX _engineSource;

    private bool _clipPlayed;
    private bool _isGamePaused;
	private	bool _firstHorn;
    private bool _isRunning;
    private float _enginePitch;
    private float _animatedEnginePitch;
    private float _cowTimeout;
    private float _startTimeout;


    private float maxVolume;

    void Start()
    {
        _engineSource.Loop = true;

        // Get settings maxVolume
        maxVolume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX;

    }

    // At late update, check if any clip has ended...
    void LateUpdate()
    {
        // Object is paused, cannot play sound effects
        if (_isGamePaused || !_isRunning)
            return;

        if (!_clipPlayed && !_audioSource.IsPlayingSFX)
        {
            _clipPlayed = true;
            OnClipEnded();
        }

        // A timer above 0 counts down, one below 0 fires, and 0 means idle; a countdown that lands
        // exactly on 0 is pushed below it so it still fires on the next frame. PlayCow re-arms the
        // timer with a positive value.
        if (_cowTimeout < 0)
        {
            // Play
            PlayCow();

        }
        else if (_cowTimeout > 0)
        {
            // Update
            _cowTimeout -= Time.deltaTime;

            if (_cowTimeout == 0)
                _cowTimeout -= Time.deltaTime;
        }

        if (_startTimeout < 0)
        {
            // Play
            StartEngine();
            _enginePitch = 1;
            // The timer goes back to 0 (idle), so each time it is armed the engine is started only
            // once.
            _startTimeout = 0;

        }
        else if (_startTimeout > 0)
        {
            // Update
            _startTimeout -= Time.deltaTime;

            if (_startTimeout == 0)
                _startTimeout -= Time.deltaTime;
        }

        // Update engine pitch
        float factors = Time.deltaTime * 5;
        // This is a smoothstep of deltaTime * 5: at 60 fps, 0.083 becomes about 0.02, so the pitch
        // covers about 2% of the remaining gap each frame.
        factors = factors * factors * (3.0f - 2.0f * factors);
        _animatedEnginePitch = Mathf.Lerp(_animatedEnginePitch, _enginePitch, factors);

        _engineSource.sfx.pitch = _animatedEnginePitch;

    }

    // On clip ended callback...
    private void OnClipEnded()
    {
		_clipPlayed = true;
	}

    //-------------------------------- Audio FX Section --------------------------------//

	// Play beginning effects
    private void StartEngine()
    {
        if (_isRunning)
        {
            // When the engine is already running, this replays the Start clip and schedules
            // PlayHorn for after the clip's length; each Find expects Sounds to hold a clip of
            // that category.
            AudioClipInfo clipInfo = Sounds.Find(x => x.category == AudioClipInfo.Category.Start);

            _audioSource.PlaySFX(clipInfo.clip);
            _audioSource.ChangeVolumeSFX(maxVolume * clipInfo.volume);
            Invoke("PlayHorn", Sounds.Find(x => x.category == AudioClipInfo.Category.Start).clip.length);

        }
        else
        {
			// On the first start, this arms the cow timer, starts the pitch from 0, and starts the
			// rumble coroutine and the looping engine clip.
			_cowTimeout = cowTime;
            _animatedEnginePitch = 0;
            _isRunning = true;

            StartCoroutine(EngineRoutine());

            // Start engine sfx
            AudioClipInfo engineClipInfo = Sounds.Find(x => x.category == AudioClipInfo.Category.Engine);
            _engineSource.PlaySFX(engineClipInfo.clip);
            _engineSource.ChangeVolumeSFX(maxVolume * engineClipInfo.volume);

        }
    }

    // Play pause effects
    private void PauseEngine()
    {
        _engineSource.PauseSFX(true, 0f);
    }

    // Play resume effects
    private void ResumeEngine()
    {
		_engineSource.PauseSFX(false, 0f);
	}

    // Stop everything
    private void StopEngine()
    {
		// Clearing _firstHorn makes the next PlayHorn play regardless of HornProbability.
		_firstHorn = false;
		_animatedEnginePitch = _enginePitch;
        // This arms the restart timer: a negative difference restarts the engine on the next
        // running frame, and exactly 0 leaves the timer idle.
        _startTimeout = Caminhao.OnBreakTime - Caminhao.BreakTime;
        _enginePitch = 0;
	}

    //Backfire
    private void PlayBackFire()
    {
        AudioClipInfo clipInfo = Sounds.Find(x => x.category == AudioClipInfo.Category.Backfire);
        _audioSource.PlaySFX(clipInfo.clip);
        _audioSource.ChangeVolumeSFX(maxVolume * clipInfo.volume);
        _clipPlayed = false;
    }

    // Cow playback effects...
    private void PlayCow()
    {
        // This is set first, so an early return tries again after cowTime + 2.2 seconds.
        _cowTimeout = cowTime + 2.2f;

		// This skips only while a one-shot is busy and no horn has played yet; after the first
		// horn, the busy flag no longer blocks cows.
		if (!_clipPlayed  && !_firstHorn)
            return;

        System.Random rand = new System.Random();
        List<AudioClipInfo> subList = Sounds.FindAll(x => x.category == AudioClipInfo.Category.Cow);

        // Next's upper bound is exclusive, so any Cow entry can be picked; at least one Cow entry
        // is expected.
        int index = rand.Next(0, subList.Count);

        _audioSource.PlaySFX(subList[index].clip);
        _audioSource.ChangeVolumeSFX(maxVolume * subList[index].volume);
        _cowTimeout = cowTime + subList[index].clip.length;
        _clipPlayed = false;
	}

    // Horn playback effects...
    private void PlayHorn()
    {
		// This returns on a busy one-shot only after the first horn; the first horn always passes
		// both this check and the probability check.
		if (!_clipPlayed && _firstHorn)
			return;

        System.Random rand = new System.Random();

		double probability = rand.NextDouble();

		// Later horns play when NextDouble() <= HornProbability, so a value of 0.3 gives about a
		// 30% chance.
		if (_firstHorn && probability > HornProbability)
			return;

		_firstHorn = true;

		List<AudioClipInfo> subList = Sounds.FindAll(x => x.category == AudioClipInfo.Category.Horn);

		int index = rand.Next(0, subList.Count);

		_audioSource.PlaySFX(subList[index].clip);
		_audioSource.ChangeVolumeSFX(maxVolume * subList[index].volume);
		// This pushes the cow timer past the horn, so the next cow waits cowTime after the horn
		// ends.
		_cowTimeout = cowTime + subList[index].clip.length;
        _clipPlayed = false;
    }

	//-------------------------------- Pad Vibration Section --------------------------------//

	//Broke routine
	IEnumerator BrokeRoutine()
    {
        _clipPlayed = false;
		AudioClipInfo clip = Sounds.Find(x => x.category == AudioClipInfo.Category.Break);
		_audioSource.PlaySFX(clip.clip);
		_audioSource.ChangeVolumeSFX(maxVolume * clip.volume);

		float wait = 0;

        // Full motor rumble lasts while the Break clip plays, for at most 0.6 seconds of scaled
        // time; frames spent in the pause loop are not added to wait.
        while (_audioSource.IsPlayingSFX && wait < _breakVibrationTime)
        {
			yield return null;
			wait += Time.deltaTime;
            for (int i = 0; i < 4; i++)
            {
                if (Caminhao.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
                {
                    Caminhao.gameSession.GetPlayer(i).AssignedInput.SetRumble(leftMotor, rightMotor);
                }
            }

            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (Caminhao.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
                    {
                        Caminhao.gameSession.GetPlayer(i).AssignedInput.SetRumble(0f, 0f);
                    }
                }
                yield return null;
            }
		}

		wait = 0;

		// The routine then waits for the clip to end before it clears rumble.
		while (_audioSource.IsPlayingSFX)
        {
            yield return null;
        }

		for (int i = 0; i < 4; i++)
		{
			if (Caminhao.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
			{
				Caminhao.gameSession.GetPlayer(i).AssignedInput.SetRumble(0f, 0f);
			}
		}
	}


    // Run to calculate vibrations per frame
    IEnumerator EngineRoutine()
    {
        // The motor values are captured once, so changes made while the engine runs are ignored.
        float leftForce = leftMotor;
        float rightForce = rightMotor;
        float engineForce = _enginePitch;

        while (_isRunning)
        {
            // Update rumble
            yield return null;
            // The full-speed target pitch is MaxPitch * 1.2, so the force nears EngineIntensity as
            // the smoothed pitch nears that target, clamped to 0..1.
            engineForce = (_animatedEnginePitch - 1) / ((MaxPitch * 1.2f - 1)) * EngineIntensity;
            engineForce = engineForce < 0 ? 0 : engineForce > 1 ? 1 : engineForce;
            for (int i = 0; i < 4; i++)
            {
                if (Caminhao.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
                {
                    float vibration = engineForce * 2;
                    // The rumble is a fixed pulse: 0.4 only while force * 2 is strictly between
                    // 0.2 and 0.3, and 0 otherwise. With MaxPitch 1.5, intensity 1 and pitch 1.1,
                    // the force is 0.125, which gives 0.4 times the motor values.
                    vibration = vibration < 0 ? 0 : (vibration > 0.2f && vibration < 0.3f)? 0.4f : 0;
                    Caminhao.gameSession.GetPlayer(i).AssignedInput.SetRumble(leftForce * vibration, rightForce * vibration);
                }
            }

            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (Caminhao.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
                    {
                        Caminhao.gameSession.GetPlayer(i).AssignedInput.SetRumble(0f, 0f);
                    }
                }
                yield return null;
            }

        }

		for (int i = 0; i < 4; i++)
		{
			if (Caminhao.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
			{
				Caminhao.gameSession.GetPlayer(i).AssignedInput.SetRumble(0f, 0f);
			}
		}
	}

    //-------------------------------- Update views Section --------------------------------//

    protected override void Broke()
	{
		StopEngine();
		StartCoroutine(BrokeRoutine());
    }

    protected override void Breaking()
	{
		PlayBackFire();
		_clipPlayed = false;
	}

	protected override void FullSpeed()
	{
        AudioClipInfo clipInfo = Sounds.Find(x => x.category == AudioClipInfo.Category.Start);
        _audioSource.PlaySFX(clipInfo.clip);
        _audioSource.ChangeVolumeSFX(maxVolume * clipInfo.volume);
        _clipPlayed = false;

        StartEngine();
		// This runs after StartEngine, so it replaces the 0 that a first start sets; as in the
		// other state handlers, the smoothed pitch snaps to the previous target before it eases
		// toward the new one.
		_animatedEnginePitch = _enginePitch;
        _enginePitch = MaxPitch * 1.2f;
	}

    protected override void SlowAdvance()
    {
        _animatedEnginePitch = _enginePitch;
        _enginePitch = MaxPitch;
    }


	protected override void Hited()
	{
        AudioClipInfo clipInfo = Sounds.Find(x => x.category == AudioClipInfo.Category.Hit);
        _audioSource.PlaySFX(clipInfo.clip);
        _audioSource.ChangeVolumeSFX(maxVolume * clipInfo.volume);
        _clipPlayed = false;
    }

	protected override void FullBreak()
	{
		StopEngine();
	}

	protected override void Stoped()
	{
        // After BreakTime * 0.8 seconds of running frames, LateUpdate calls StartEngine and sets
        // the pitch to 1.
        _startTimeout = Caminhao.BreakTime * 0.8f;
		_animatedEnginePitch = _enginePitch;
        _enginePitch = 1;
    }

	protected override void Working()
	{
		_animatedEnginePitch = _enginePitch;
		_enginePitch = 1.0f;
	}

	protected override void OnEnd()
	{
        // Clearing _isRunning ends EngineRoutine and stops LateUpdate's work.
        _isRunning = false;
        _engineSource.StopSFX(0);
		_audioSource.StopSFX(0);
		for (int i = 0; i < 4; i++)
		{
			if (Caminhao.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
			{
				Caminhao.gameSession.GetPlayer(i).AssignedInput.SetRumble(0f, 0f);
			}
		}
    }

    protected override void GamePaused()
	{
		_isGamePaused = true;
		PauseEngine();
	}

	protected override void GameResumed()
	{
		_isGamePaused = false;
		ResumeEngine();
	}

    protected override void OnScreenEdge()
    {
		for (int i = 0; i < 4; i++)
		{
			// Only GameOver slots are cleared here, unlike the other loops, which clear InGame
			// slots.
			if (Caminhao.gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.GameOver)
			{
				Caminhao.gameSession.GetPlayer(i).AssignedInput.SetRumble(0f, 0f);
			}
		}
	}
}
