/*
 * Level object with two modes. By default it plays a balcony pan-hit animation with a sound and a
 * camera shake on HitFrame. With IsDeadObject set, CheckDonaGraca waits for the container's
 * controller, subscribes OnDead and finds its AnimatedSprite child; only then does
 * MovimentationProcessor copy that controller's position and the child's rotation. OnDead finishes
 * the current wave, kills every listed enemy and unlocks an achievement for each in-game player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DonaGracaObject : DynamicLevelObject
{
	/// <summary>
	/// In dead-object mode, the sprite is hidden at start when this is set; ReactivateSpriteOnDead
	/// sets its state on death.
	/// </summary>
	public bool DeactivateSprite = true;
	public bool IsDeadObject;
	
	public bool ReactivateSpriteOnDead = true;
	
	bool isdead;

	public PlayerControllerContainer DonaGracaContainer;

	NormalPlayerController _donaGraca;

	public Transform DonaGracaAnimation;

	public string AnimationName = "Balcony_Event";

	[SerializeField,Space()]
	private bool _shakeCamera = true;
	
	[SerializeField]
	private CameraShakeMode _shakeModeX = CameraShakeMode.CHAOTIC;
	
	[SerializeField]
	private CameraEaseMode _shakeEaseX = CameraEaseMode.OUT;
	
	[SerializeField]
	private float _shakeStrengthX = 3;
	
	[SerializeField]
	private CameraShakeMode _shakeModeY = CameraShakeMode.CHAOTIC;
	
	[SerializeField]
	private CameraEaseMode _shakeEaseY = CameraEaseMode.OUT;
	
	[SerializeField]
	private float _shakeStrengthY = 3;
	
	[SerializeField]
	private float _shakeTime = 0.25f;
	
	public AudioSFX audioSFX;
	public AudioClip PanHit;
	
	public int HitFrame;
	
	protected override void OnStart()
	{
		base.OnStart();
		
		if (IsDeadObject)
		{
			StartCoroutine(CheckDonaGraca());

			if (DeactivateSprite)
				_animatedSprite.gameObject.SetActive(false);
		} else {
			if (audioSFX != null) {
				// Assigns the clip so that the argument-less PlaySFX in BalconyHitRoutine plays
				// PanHit.
				audioSFX.sfx.clip = PanHit;
			}
		}
	}
	
	/// <summary>
	/// Set once CheckDonaGraca has the controller; until then, MovimentationProcessor does nothing.
	/// </summary>
	bool isOk;
	
	public void HitBalcony() {
		StartCoroutine("BalconyHitRoutine");
	}
	
	IEnumerator BalconyHitRoutine() {
		_animatedSprite.animation.PlayFromFrame(AnimationName, 0);
		yield return null;
		
		// The hit frame is checked once per unpaused update while the clip plays; pausing holds
		// the check.
		while (_animatedSprite.animation.IsPlaying(AnimationName)) {
			while (StageController.IsGamePaused || StageController.SpecialInAction)
			{
				yield return null;
			}
			
			if (_animatedSprite.animation.CurrentFrame == HitFrame) {
				audioSFX.PlaySFX();
				
				if (_shakeCamera)
					CameraShake.Instance.Shake(true, _shakeModeX, _shakeEaseX, _shakeStrengthX, true, _shakeModeY, _shakeEaseY, _shakeStrengthY, _shakeTime, true);
			}
			
			yield return null;
		}
	}
	
	IEnumerator CheckDonaGraca()
	{
		// Waits one frame at a time until the container has a controller.
		while (DonaGracaContainer.playerController == null)
			yield return null;

		_donaGraca = DonaGracaContainer.playerController;
		_donaGraca.DEAD += OnDead;
		DonaGracaAnimation = _donaGraca.transform.FindChild("AnimatedSprite");

		isOk = true;
	}
	void OnDead(PlayerController arg1, Vector2 arg2)
	{
		Debug.Log("Dead Graça");
		_animatedSprite.gameObject.SetActive(ReactivateSpriteOnDead);
		isdead = true;
		
		Kill();
		
		// Achievements are skipped when no game session is found.
		GetGameSession();
		
		if (gameSession == null) {
			return;
		}
		
		for (int i = 0; i < 4; i++) {
			if (gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame) {
				PlatformEnvironment.UnlockAchievement(GameAchievement.BeatDonaGraca, gameSession.GetPlayer(i).AssignedInput);
			}
		}
	}

	/// <summary>
	/// Does nothing if there is no StageController; otherwise ends the current wave, if any, and
	/// kills each listed enemy.
	/// </summary>
	public void Kill()
	{
		StageController controller = FindObjectOfType<StageController>();
		
		if (controller != null)
		{
			if (controller.GetCurrentWave()) {
				controller.GetCurrentWave().FinishWave();
			}
			
			foreach (PlayerController enemy in controller.GetEnemyList())
			{
				enemy.KillPlayer();
			}
		}
	}
	
	protected override void MovimentationProcessor()
	{
		// Followed only in dead-object mode, after setup and before death.
		if (!IsDeadObject || isdead || !isOk)
			return;
		
		base.MovimentationProcessor();
		
		transform.position = _donaGraca.transform.position;

		if (DonaGracaAnimation != null)
		{
			_animatedSprite.transform.rotation = DonaGracaAnimation.rotation;
		}
	}
}
