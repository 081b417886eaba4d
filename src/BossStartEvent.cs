/*
 * Scripts a boss intro as one coroutine. A player character flies into a wall, breaks glass and
 * slides to the floor, then a walking figure grabs it, talks, transforms and hands over to another
 * event's Run coroutine. When cutscene dialogs are disabled, the flight, slide, grab and dialogs
 * are skipped and the glass clip starts at frame 20, but the walk, transform and boss show still
 * play. Each stage waits on a flag (_onDialog, _isPlayngAnimation or _isPlayngMahAnimation) that
 * the Finish, AnimationEnd or MahAnimationEnd callback clears. Frame events on the glass and the
 * walking figure play sounds, and Vibrate rumbles controllers during the wall hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BossStartEvent : MonoBehaviour
{
	/// <summary>
	/// Its "Run" coroutine is started by name and awaited after the transform clip.
	/// </summary>
	public MonoBehaviour BossShowEvent;

	[Header("Generic Animation Names")]
	public string TrucHitAnimation;
	
	[Header("Front Glass Settings")]
	public tk2dSpriteAnimator GlassAnimation;
	public GameObject FrontGlassWall;	
	public string GlassAnimationName;
	
	[SerializeField,Header("Dialog Settings")]
	private DialogBox dialogObject;
	
	[SerializeField]
	private int _dialogId;

	[SerializeField]
	private int _dialogId2;
	
	[SerializeField]
	private int _dialogId3;
	
	[Header("Mah Settings")]
	[SerializeField]
	private PlayerControllerContainer m_character;
	
	public Shadow Shadow;

	[Header("Wall Vibration")]
	public float leftMotor;
	public float rightMotor;
	public float vibrationDuration;
	
	[Header("Animation Names")]
	public string SlideDownAnimation;
	public string SlideDownEndAnimation;
	public string RecoverAnimationName;
	public string RunAnimationName;

	[SerializeField,Header("Positions")]
	private Transform m_targetPosIni;

	[SerializeField]
	private Transform m_targetPos;
	
	[SerializeField]
	private Transform m_targetPosFloor;
	
	[SerializeField]
	private Transform m_targetPosFloorEnd;
	
	[SerializeField]
	private Transform m_targetPosWalkEnd;
	
	[SerializeField,Header("Speeds")]
	private float StartFlySpeed;
	
	[SerializeField]
	private float EndFlySpeed;
	
	[Header("Sr Roberto Settings")]
	public Transform FakeSrRoberto;
	
	public float SrRobertoWalkSpeed;
	
	public tk2dSpriteAnimator SrRobertoAnimatior;
	
	public string SrRobertoIdleName;
	
	public string SrRobertoWalkName;
	
	public string SrRobertGrabName;
	
	public string SrRobertTransformName;
	
	public Transform SrRobertoIni;

	public Transform SrRobertoGrab;
	
	public Transform SrRobertoDialog;
	
	[Header("Sounds")]
	public AudioSFX audioSFX;
	public AudioSFX mahAudioSFX;
	
	public AudioClip mahAirFall;
	public AudioClip wallHit;
	public AudioClip glassSmash;
	public AudioClip srRobertoWalk;
	public AudioClip mahShake;
	public AudioClip srRobertoGrab;
	public AudioClip srRobertoRipShirt;
	public AudioClip srRobertoSacode;
	public AudioClip srRobertoTransform;
	public AudioClip warning;
	
	/// <summary>
	/// Each flag is set before a wait loop and cleared by its callback: Finish, AnimationEnd or
	/// MahAnimationEnd.
	/// </summary>
	private bool _onDialog;
	
	private bool _isPlayngAnimation;
	private bool _isPlayngMahAnimation;
	
	/// <summary>
	/// Rumbles every in-game player among the first four slots until vibrationDuration has passed,
	/// then sets the rumble to zero.
	/// </summary>
	private IEnumerator Vibrate()
    {
		GameSession gameSession = FindObjectOfType<GameSession>();
		
        float wait = 0;

        while (wait < vibrationDuration)
        {
			for (int i = 0; i < 4; i++) {
				if (gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame) {
					gameSession.GetPlayer(i).AssignedInput.SetRumble(leftMotor, rightMotor);
				}
			}

			// While paused, rumble is held at zero and is set again on the next pass.
			while (StageController.IsGamePaused || StageController.SpecialInAction)
			{
				for (int i = 0; i < 4; i++) {
					if (gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame) {
						gameSession.GetPlayer(i).AssignedInput.SetRumble(0, 0);
					}
				}
				yield return null;	
			}
			yield return null;

            wait += Time.deltaTime;
        }
		
		for (int i = 0; i < 4; i++) {
			if (gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame) {
				gameSession.GetPlayer(i).AssignedInput.SetRumble(0, 0);
			}
		}
    }
	
	private IEnumerator Run()
	{
		// Skip mode drops the flight, slide, grab and all three dialogs.
		bool shouldSkip = GameState.currentCutsceneDialogsEnabled == false;
		
		// The cutscene ends at once if the character container cannot be acquired.
		if (!m_character.CanAquire)
			yield break;
		
		while (!m_character.IsAvailable)
			yield return null;
		
		NormalPlayerController playerController = m_character.AquirePlayerController();
		NormalPlayerAnimation playerAnimation = m_character.GetComponent<NormalPlayerAnimation>();
		
		GameObject m_obj = playerController.gameObject;
		
		UserInput originalInput = playerController.GetPlayerInput().GetCurrentUserInput();
		// Wraps the player's current input; it is installed only when not skipping.
		AnimateUserInput animInput = new AnimateUserInput(originalInput, m_character);
		
		Transform curPos = m_obj.transform;
		Vector3 startPos = curPos.position;
		// Ground stays at the starting height during the flight, so SetGroundReference keeps the
		// shadow on the original floor.
		float ground = startPos.y;
		if (!shouldSkip) {
			playerController.input_playerInput.SetUserInput(animInput);
			playerController.input_playerInput.InputLocked(false);
			
			playerAnimation.PlayAnimationFromFrame(TrucHitAnimation, 0, true);
			// With animation, controller and input disabled, only this coroutine moves the
			// character.
			playerAnimation.enabled = false;
			playerController.enabled = false;
			playerController.input_playerInput.enabled = false;
			
			float distance = Mathf.Abs(m_targetPosIni.position.x - curPos.position.x);
			
			// Runs only while the character is left of m_targetPosIni.
			while (curPos.position.x < m_targetPosIni.position.x)
			{
				yield return null;
				
				// t is the fraction of the distance still to go, eased by 1 - cos(t·π/2). At the
				// halfway point, raw 0.5 becomes about 0.29, so the speed is EndFlySpeed plus 0.29
				// of the gap to StartFlySpeed and the target lies 0.29 of the way from m_targetPos
				// to m_targetPosIni.
				float t = Mathf.Abs(m_targetPosIni.position.x - curPos.position.x) / distance;
				t = 1 - Mathf.Cos(t * Mathf.PI * 0.5f);
			
				t = t > 1 ? 1 : t;
				
				float step = Mathf.Lerp(EndFlySpeed, StartFlySpeed, t) * Time.deltaTime;
				
				Vector3 target = Vector3.Lerp(m_targetPos.position, m_targetPosIni.position, t);
				
				curPos.position = Vector3.MoveTowards(curPos.position, target, step);
				playerController.SetGroundReference(curPos.position.x, ground);
				Shadow.UpdateShadow();	
			}
			
			distance = Mathf.Abs(m_targetPos.position.x - curPos.position.x);
			
			float time = 0;
			
			if (mahAirFall != null) {
				audioSFX.PlaySFX(mahAirFall);
			}
			
			// Second flight phase: moves at a constant EndFlySpeed until within 5 units of
			// m_targetPos.
			while (Vector3.Distance(m_targetPos.position, curPos.position) > 5)
			{
				yield return null;
				
				curPos.position = Vector3.MoveTowards(curPos.position, m_targetPos.position, EndFlySpeed * Time.deltaTime);
				playerController.SetGroundReference(curPos.position.x, ground);		
				Shadow.UpdateShadow();
			}
			
			// Later ground references use the height of the final floor position.
			ground = m_targetPosFloorEnd.position.y;
			
			// The animation component is enabled only long enough to start the slide clip, then
			// switched off again.
			playerAnimation.enabled = true;
			playerAnimation.PlayAnimationFromFrame(SlideDownAnimation, 0, true);
			playerAnimation.enabled = false;
			
			if (AuthorizeAnimation.AuthorizePlayAnimation(GlassAnimation, GlassAnimationName))
			{
				GlassAnimation.PlayFromFrame(GlassAnimation.GetClipByName(GlassAnimationName), 0);
				
				// Each glass frame event plays the glass smash sound through
				// OnGlassAnimationEvent.
				GlassAnimation.AnimationEventTriggered += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(OnGlassAnimationEvent);
			}
			
			StartCoroutine(Vibrate());
			
			if (wallHit != null) {
				mahAudioSFX.PlaySFX(wallHit);
			}
			
			yield return new WaitForSeconds(0.6f);
		} else {
			// In skip mode, the glass clip starts at frame 20 with no flight.
			GlassAnimation.PlayFromFrame(GlassAnimation.GetClipByName(GlassAnimationName), 20);
		}
		
		// The slide eases from speed 10 when far from m_targetPosFloor up to 150 near it. Raw t of
		// 1 gives 10, raw t of 0 gives 150, and t is eased as in the flight.
		int endSpeed = 150;
		int speed = 10;
		
		float distance1 = m_targetPosFloor.position.y - curPos.position.y;

		if (!shouldSkip) {
			while (Vector3.Distance(m_targetPosFloor.position, curPos.position) > 5)
			{
				yield return null;
				float t = Mathf.Abs(m_targetPosFloor.position.y - curPos.position.y) / distance1;
				
				t = 1 - Mathf.Cos(t * Mathf.PI * 0.5f);
				
				t = t > 1 ? 1 : t;
					
				float step = Mathf.Lerp(endSpeed, speed, t) * Time.deltaTime;
					
				curPos.position = Vector3.MoveTowards(curPos.position, m_targetPosFloor.position, step);
				Shadow.UpdateShadow();
			}
			
			yield return null;
			
			playerAnimation.enabled = true;
			playerAnimation.PlayAnimationFromFrame(SlideDownEndAnimation, 0, true);
			playerAnimation.enabled = false;
			
			// After reaching m_targetPosFloor, the character snaps to m_targetPosFloorEnd for the
			// slide-end clip.
			curPos.position = m_targetPosFloorEnd.position;
			playerController.SetGroundReference(curPos.position.x, ground);
			Shadow.UpdateShadow();
			
			yield return new WaitForSeconds(1.2f);
		}
		
		// Runs in both modes: the front wall appears and the background music switches to the
		// warning clip, played once.
		FrontGlassWall.SetActive(true);
		
		Transform robert = FakeSrRoberto;
		
		robert.position = SrRobertoIni.position;
		
		AudioPlayer bgmPlayer = Camera.main.GetComponentInChildren<AudioPlayer>();
		
		bgmPlayer.StopBGM();
		bgmPlayer.PlayBGM(warning);
		bgmPlayer.Loop = false;

		if (srRobertoWalk != null) {
			audioSFX.PlaySFX(srRobertoWalk);
		}
		
		// Frame events of the walking figure play the grab, rip and transform sounds until the
		// handler is removed after the transform.
		SrRobertoAnimatior.AnimationEventTriggered += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(SrRobertoAnimationTrigger);
		
		if (!shouldSkip) {
			if (AuthorizeAnimation.AuthorizePlayAnimation(SrRobertoAnimatior, SrRobertoWalkName))
			{
				SrRobertoAnimatior.PlayFromFrame(SrRobertoAnimatior.GetClipByName(SrRobertoWalkName), 0);
			}
			
			while (Vector3.Distance(SrRobertoGrab.position, robert.position) > 5)
			{
				yield return null;
				
				robert.position = Vector3.MoveTowards(robert.position, SrRobertoGrab.position, SrRobertoWalkSpeed * Time.deltaTime);
			}
			
			if (AuthorizeAnimation.AuthorizePlayAnimation(SrRobertoAnimatior, SrRobertoIdleName))
			{
				SrRobertoAnimatior.PlayFromFrame(SrRobertoAnimatior.GetClipByName(SrRobertoIdleName), 0);
			}
			
			// Each dialog follows the same steps: Interact by message, subscribe Finish, request
			// the text id, then wait until Finish clears _onDialog.
			dialogObject.SendMessage("Interact");
			dialogObject.OnEndText += Finish;
			
			dialogObject.GetText(_dialogId);
			_onDialog = true;
			
			while (_onDialog)
			   yield return null;
			
			// The character is hidden while the grab clip plays and shown again afterwards.
			m_obj.SetActive(false);
			
			if (mahShake != null) {
				mahAudioSFX.PlaySFX(mahShake);
			}
			
			if (srRobertoGrab != null) {
				audioSFX.PlaySFX(srRobertoGrab);
			}
			
			if (AuthorizeAnimation.AuthorizePlayAnimation(SrRobertoAnimatior, SrRobertGrabName))
			{
				SrRobertoAnimatior.PlayFromFrame(SrRobertoAnimatior.GetClipByName(SrRobertGrabName), 0);
				// _isPlayngAnimation is set only if the clip was authorized; otherwise the wait
				// below ends at once.
				SrRobertoAnimatior.AnimationCompleted += AnimationEnd;
				
				_isPlayngAnimation = true;
			}
			
			while (_isPlayngAnimation)
				yield return null;
			
			m_obj.SetActive(true);
			if (AuthorizeAnimation.AuthorizePlayAnimation(SrRobertoAnimatior, SrRobertGrabName))
			{
				SrRobertoAnimatior.PlayFromFrame(SrRobertoAnimatior.GetClipByName(SrRobertoIdleName), 0);
				SrRobertoAnimatior.AnimationCompleted += AnimationEnd;
			}

			// MahExit runs alongside the rest of this coroutine and deactivates the character when
			// it reaches m_targetPosWalkEnd.
			StartCoroutine(MahExit(m_obj, playerAnimation, playerController));
			
			while (_isPlayngAnimation)
				yield return null;
		} else {
			// In skip mode this is the only AnimationEnd subscription, and the transform wait
			// below relies on it.
			SrRobertoAnimatior.AnimationCompleted += AnimationEnd;
		}
		
		if (AuthorizeAnimation.AuthorizePlayAnimation(SrRobertoAnimatior, SrRobertoWalkName))
		{
			SrRobertoAnimatior.PlayFromFrame(SrRobertoAnimatior.GetClipByName(SrRobertoWalkName), 0);
		}
		
		// The figure walks to the dialog point, stopping within 5 units.
		while (Vector3.Distance(SrRobertoDialog.position, robert.position) > 5)
		{
			yield return null;
			
			robert.position = Vector3.MoveTowards(robert.position, SrRobertoDialog.position, SrRobertoWalkSpeed * Time.deltaTime);
		}
		
		if (AuthorizeAnimation.AuthorizePlayAnimation(SrRobertoAnimatior, SrRobertoIdleName))
		{
			SrRobertoAnimatior.PlayFromFrame(SrRobertoAnimatior.GetClipByName(SrRobertoIdleName), 0);
		}
		if (!shouldSkip) {
			dialogObject.SendMessage("Interact");
			dialogObject.OnEndText += Finish;
			
			dialogObject.GetText(_dialogId2);
			_onDialog = true;
			
			while (_onDialog)
			   yield return null;
		}
		
		if (AuthorizeAnimation.AuthorizePlayAnimation(SrRobertoAnimatior, SrRobertTransformName))
		{
			SrRobertoAnimatior.PlayFromFrame(SrRobertoAnimatior.GetClipByName(SrRobertTransformName), 0);
			_isPlayngAnimation = true;
		}
		
		// Ends when the transform clip completes, or at once if the clip was not authorized.
		while (_isPlayngAnimation)
			yield return null;
		
		SrRobertoAnimatior.AnimationEventTriggered -= SrRobertoAnimationTrigger;
		
		// Starts "Run" on BossShowEvent by name and waits for that coroutine to finish.
		yield return BossShowEvent.StartCoroutine("Run");
		if (!shouldSkip) {
			dialogObject.SendMessage("Interact");
			dialogObject.OnEndText += Finish;
			
			dialogObject.GetText(_dialogId3);
			_onDialog = true;
			
			while (_onDialog)
			   yield return null;
		}
		
		// Removing Finish when it is not subscribed has no effect.
		dialogObject.OnEndText -= Finish;
	}

	/// <summary>
	/// Compares the frame's eventInfo case-insensitively with three event names and plays the
	/// matching sound if its clip is set.
	/// </summary>
	private void SrRobertoAnimationTrigger(tk2dSpriteAnimator p_animator, tk2dSpriteAnimationClip p_clip, int p_frame)
	{
		tk2dSpriteAnimationFrame frame = p_clip.GetFrame(p_frame);
		
		if (frame.eventInfo.ToLowerInvariant().Equals("grabmah"))
		{
			if (srRobertoSacode != null) {
				audioSFX.PlaySFX(srRobertoSacode);
			}
		} else if (frame.eventInfo.ToLowerInvariant().Equals("ripshirt"))
		{
			if (srRobertoRipShirt != null) {
				audioSFX.PlaySFX(srRobertoRipShirt);
			}
		} else if (frame.eventInfo.ToLowerInvariant().Equals("starttransform"))
		{
			if (srRobertoTransform != null) {
				audioSFX.PlaySFX(srRobertoTransform);
			}
		}
	}
	
	/// <summary>
	/// Plays the glass smash sound on every frame event of the glass clip.
	/// </summary>
	private void OnGlassAnimationEvent(tk2dSpriteAnimator p_animator, tk2dSpriteAnimationClip p_clip, int p_frame) {
		if (glassSmash != null) {
			audioSFX.PlaySFX(glassSmash);
		}
	}
	
	/// <summary>
	/// Plays the recover clip with the character's components disabled and waits for it to
	/// complete. The character then moves toward m_targetPosWalkEnd at its controller's horizontal
	/// walking speed and is deactivated within 5 units of it.
	/// </summary>
	private IEnumerator MahExit(GameObject m_obj, NormalPlayerAnimation playerAnimation, NormalPlayerController playerController) {
		playerAnimation.enabled = false;
		playerController.enabled = false;
		playerController.input_playerInput.enabled = false;
			
		playerAnimation.PlayAnimationFromFrame(RecoverAnimationName, 0, true);
		
		playerAnimation.GetSpriteAnimator().AnimationCompleted += MahAnimationEnd;
		_isPlayngMahAnimation = true;
		while (_isPlayngMahAnimation)
			yield return null;
		
		playerAnimation.PlayAnimationFromFrame(RunAnimationName, 0, true);
		
		Transform curPos = m_obj.transform;
		
		while (Vector3.Distance(m_targetPosWalkEnd.position, curPos.position) > 5)
		{
			yield return null;
			curPos.position = Vector3.MoveTowards(curPos.position, m_targetPosWalkEnd.position, playerController.info_movimentation.v2_walkingSpeed.x * Time.deltaTime);
		}
		
		m_obj.SetActive(false);
	}
	
	private void MahAnimationEnd(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
		_isPlayngMahAnimation = false;
	}
	
	private void AnimationEnd(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		_isPlayngAnimation = false;
	}
	
	/// <summary>
	/// Ends the current dialog wait and removes itself from OnEndText.
	/// </summary>
	private void Finish()
	{
		_onDialog = false;
		dialogObject.OnEndText -= Finish;
	}
}
