/*
 * Moves the camera horizontally each LateUpdate. The update is skipped while the game is paused, a
 * special is in action or b_ignoreAnyProcessing is set. If a CameraTargetController is found in
 * Awake, the camera just eases toward the position that controller reports. Otherwise it clamps
 * itself between its limits, or the wave limits while a wave is active, then picks one lead player
 * moving outward past a margin from the screen center. It shifts by that player's displacement,
 * capped by other players moving the same way. The shift is undone if it leaves any player against
 * a screen-edge anchor. SetInWave and DisableWave swap the limits and pass them on to the target
 * controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour {
	public tk2dCamera cam_mainCamera;
	public float f_limitLeft;
	public float f_limitRight;
	/// <summary>
	/// The lead player must be at least this far from the middle-center anchor before the camera
	/// follows it.
	/// </summary>
	public float f_minMargemToStartMove = 50f;
	public StageController stageController_controller;
	/// <summary>
	/// When set, the left limit is pulled up to the camera's current x every frame, so the camera
	/// can move right but never back left.
	/// </summary>
	public bool b_lockedByStep;
	/// <summary>
	/// Kept between frames: in the branch where no player is at a limit, it is only overwritten
	/// when a candidate is found, so the previous frame's choice can carry over.
	/// </summary>
	public NormalPlayerController player_lastPlayer;
	/// <summary>
	/// Horizontal distance between the stage's lower-left and upper-right anchors. It is computed
	/// once in Awake for the target controller and again every manual-mode frame.
	/// </summary>
	private float cameraSize;

	public bool b_ignoreAnyProcessing;

	public CameraTargetController m_cameraTarget;
	private Vector3 m_delta;
	private Vector3 m_difference;

	private float f_waveLimitLeft;
	private float f_waveLimitRight;
	private bool b_waveInAction;

	private GameSession m_gameSession;
	private StageReferences m_stageReferences;

	private List<NormalPlayerController> leftPlayers = new List<NormalPlayerController>();
	private List<NormalPlayerController> rightPlayers = new List<NormalPlayerController>();

	private void Awake()
	{
		this.m_gameSession = FindObjectOfType<GameSession>();
		this.m_stageReferences = Camera.main.GetComponent<StageReferences>();

		// Needs StageReferences on the main camera with both anchors set when Awake runs.
		this.cameraSize = Mathf.Abs(this.m_stageReferences.anchor_lowerLeft.transform.position.x - this.m_stageReferences.anchor_upperRight.transform.position.x);

        if (m_cameraTarget == null)
        {
            this.m_cameraTarget = FindObjectOfType<CameraTargetController>();
        }

        if (this.m_cameraTarget != null)
        {
			this.m_delta = Vector3.zero;
			this.m_cameraTarget.Initialize(this.cameraSize, this.m_gameSession, this.m_stageReferences);
		}
    }

	public float GetWaveLimitRight()
	{
		return f_waveLimitRight;
	}

	public float GetWaveLimitLeft()
	{
		return f_waveLimitLeft;
	}

	/// <summary>
	/// Until DisableWave is called, these limits replace f_limitLeft and f_limitRight in the manual
	/// clamp, and they are also forwarded to the target controller.
	/// </summary>
	public void SetInWave(float limitLeft, float limitRight)
	{
		b_waveInAction = true;

		f_waveLimitLeft = limitLeft;
		f_waveLimitRight = limitRight;

		if (m_cameraTarget != null)
		{
			m_cameraTarget.SetLimits(limitLeft, limitRight, true, false);
		}
	}

	/// <summary>
	/// Resets the wave limits to 0 and sends the configured limits back to the target controller;
	/// manual mode falls back to them because b_waveInAction is now false.
	/// </summary>
	public void DisableWave()
	{
		b_waveInAction = false;

		f_waveLimitLeft = 0;
		f_waveLimitRight = 0;

		if (m_cameraTarget != null)
		{
			m_cameraTarget.SetLimits(this.f_limitLeft, this.f_limitRight, false, false);
		}
	}

	/// <summary>
	/// Does nothing when the stage references or the effect object are missing.
	/// </summary>
	public void EnableGameBoyEffect (bool enable)
	{
		if (m_stageReferences == null)
        {
			return;
        }

		if (m_stageReferences.go_gbEffect == null)
        {
			return;
        }

		m_stageReferences.go_gbEffect.SetActive(enable);
	}

	/// <summary>
	/// Returns x = 1 when the player's left edge (position plus its lower-left anchor's local
	/// offset) is at or left of the screen's lower-left anchor, and y = 1 when its right edge
	/// reaches the upper-right anchor. For example, a player at 300 with offset -8 against an
	/// anchor at 292 gives x = 1. A null player, missing references or a missing anchor all count
	/// as 0.
	/// </summary>
	private Vector2 CheckLocked(NormalPlayerController player)
	{
		Vector2 r_vector = Vector2.zero;

		if(player == null)
			return r_vector;

		bool locked_left = false;
		bool locked_right = false;

		if (m_stageReferences == null)
		{
			return r_vector;
		}

		Vector3 groundCenter = player.GetTransformPosition();
		if(player.info_anchors.go_lowerLeftAnchor != null)
			groundCenter += player.info_anchors.go_lowerLeftAnchor.transform.localPosition;
		if(m_stageReferences.anchor_lowerLeft != null) {
			if(groundCenter.x <= m_stageReferences.anchor_lowerLeft.transform.position.x) {
				locked_left = true;
			}
			else {
				locked_left = false;
			}
		}
		else {
			locked_left = false;
		}

		groundCenter = player.GetTransformPosition();
		if(player.info_anchors.go_upperRightAnchor != null)
			groundCenter += player.info_anchors.go_upperRightAnchor.transform.localPosition;
		if(m_stageReferences.anchor_upperRight != null) {
			if(groundCenter.x >= m_stageReferences.anchor_upperRight.transform.position.x) {
				locked_right = true;
			}
			else {
				locked_right = false;
			}
		}
		else {
			locked_right = false;
		}

		r_vector = new Vector2((locked_left?1:0), (locked_right?1:0));

		return r_vector;
	}
	
	private void LateUpdate () {
		if( 
			StageController.IsGamePaused || 
			StageController.SpecialInAction || 
			this.b_ignoreAnyProcessing
		)
			return;
		if(this.m_stageReferences == null)
			return;
		if(this.m_stageReferences.anchor_lowerLeft == null || 
			this.m_stageReferences.anchor_middleCenter == null || 
			this.m_stageReferences.anchor_upperRight == null) {
			return;
		}

		if (this.m_cameraTarget != null)
        {
			// Each frame the camera covers deltaTime × MovementSpeed of the remaining gap. For a
			// gap of 10 with dt 0.02 and speed 5, the step is 1. If that step would be larger than
			// the gap on x, the whole difference is used, so the camera lands exactly instead of
			// overshooting.
			this.m_difference = this.m_cameraTarget.GetCameraPosition() - this.transform.position;
			this.m_delta = this.m_difference * Time.deltaTime * this.m_cameraTarget.MovementSpeed;

			if (Mathf.Abs(this.m_difference.x) < Mathf.Abs(this.m_delta.x))
			{
				this.m_delta = this.m_difference;
			}

			this.transform.Translate(this.m_delta);

			return;
        }

		if(b_lockedByStep)
			f_limitLeft = this.transform.position.x;
		float f_tempLimitLeft = f_limitLeft;
		float f_tempLimitRight = f_limitRight;
		float f_screenPosition = this.transform.position.x;

		cameraSize = Mathf.Abs(this.m_stageReferences.anchor_lowerLeft.transform.position.x - this.m_stageReferences.anchor_upperRight.transform.position.x);

		if(b_waveInAction) {
			f_tempLimitLeft = f_waveLimitLeft;
			f_tempLimitRight = f_waveLimitRight;
		}
		// The camera x is treated as the view's left edge, so its allowed range is left limit to
		// right limit minus width. With limits 0 and 1000 and a width of 400, an x of 650 snaps to
		// 600. If that range is empty, the camera pins to the left limit. Following is skipped in
		// any frame that needed this snap.
		if(f_screenPosition < f_tempLimitLeft
			|| f_screenPosition > f_tempLimitRight - (cameraSize)) {
			Vector3 v_set = new Vector3((f_screenPosition < f_tempLimitLeft?f_tempLimitLeft:f_tempLimitRight - (cameraSize)), this.transform.position.y, this.transform.position.z);

			if(f_tempLimitLeft >= f_tempLimitRight - (cameraSize))
				v_set.x = f_tempLimitLeft;
			
			this.transform.position = v_set;
		}
		else {
			bool player_in_left_limit = false;
			bool player_in_right_limit = false;
			bool last_player_is_right = false;

			for(int p=0; p<4; p++)
			{
				PlayerSlot player = this.m_gameSession.GetPlayer(p);

				if( player == null ) continue;
				if(player.PlayerController == null)
					continue;
				// Because of the else-if, a player reported at the left limit is never also
				// counted for the right.
				if(player.PlayerController.GetPlayerInLeftLimit())
					player_in_left_limit = true;
				else if(player.PlayerController.GetPlayerInRightLimit())
					player_in_right_limit = true;
			}

			leftPlayers.Clear();
			rightPlayers.Clear();
			for(int p=0; p<4; p++)
			{
				PlayerSlot player = this.m_gameSession.GetPlayer(p);
				if( player == null ) continue;
				if( player.PlayerController == null ) continue;

				// Players exactly on the middle anchor go into neither list, so they can never
				// lead.
				float distance = player.PlayerController.GetGroundReference().x - m_stageReferences.anchor_middleCenter.transform.position.x;
				if(distance > 0)
				{
					rightPlayers.Add(player.PlayerController);
					continue;
				}
				if(distance < 0)
				{
					leftPlayers.Add(player.PlayerController);
				}
			}

			// With players pinned at both sides, no one leads and the camera stays put.
			if(player_in_left_limit && player_in_right_limit) {
				player_lastPlayer = null;
			}
			else if(!(player_in_left_limit || player_in_right_limit)) {
				float f_lastPlayerMaxScreenDistance = 0;
				float f_lastPlayerMaxScreenDistanceNeg = 0;
				bool player_found = false;
				bool player_found_neg = false;
				NormalPlayerController player_lastPlayerNull = null;
				NormalPlayerController player_lastPlayerNeg = null;

				foreach (var item in rightPlayers)
				{
					float playerCenterScreenDistance = Mathf.Abs(item.GetGroundReference().x - m_stageReferences.anchor_middleCenter.transform.position.x);
					if(playerCenterScreenDistance > f_lastPlayerMaxScreenDistance) {
						if(item.GetGroundReference().x <= f_limitLeft - cameraSize)
							continue;
						if(item.GetGroundReference().x >= f_limitRight + cameraSize)
							continue;
						if(!(item.GetGroundReference().x - item.GetGroundPositionInLastFrame().x > 0) &&
							!(item.GetCurrentSpeed().x > 0))
							continue;
						if(item.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED)
							continue;
						if(item.AttackInAction && item.GetLastAttackInfo() != null &&
							item.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.THROW)
							continue;
						player_lastPlayerNull = item;
						f_lastPlayerMaxScreenDistance = playerCenterScreenDistance;
						player_found = true;
					}
				}
				
				foreach (var item in leftPlayers)
				{
					float playerCenterScreenDistance = Mathf.Abs(item.GetGroundReference().x - m_stageReferences.anchor_middleCenter.transform.position.x);
					if(playerCenterScreenDistance > f_lastPlayerMaxScreenDistanceNeg) {
						if(item.GetGroundReference().x <= f_limitLeft - cameraSize)
							continue;
						if(item.GetGroundReference().x >= f_limitRight + cameraSize)
							continue;
						if(!(item.GetGroundReference().x - item.GetGroundPositionInLastFrame().x < 0) &&
							!(item.GetCurrentSpeed().x < 0))
							continue;
						if(item.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED)
							continue;

						if(item.AttackInAction && item.GetLastAttackInfo() != null &&
							item.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.THROW)
							continue;
						
						player_lastPlayerNeg = item;
						f_lastPlayerMaxScreenDistanceNeg = playerCenterScreenDistance;
						player_found_neg = true;
					}
				}
				
				if(player_found) {
					player_lastPlayer = player_lastPlayerNull;
					last_player_is_right = true;
				}
				else if(player_found_neg) {
					player_lastPlayer = player_lastPlayerNeg;
					last_player_is_right = false;
				}
			}
			else if(player_in_right_limit) {
				player_lastPlayer = null;
				float f_lastPlayerMaxScreenDistance = 0;

				last_player_is_right = true;
				foreach (var item in rightPlayers)
				{
					float playerCenterScreenDistance = Mathf.Abs(item.GetGroundReference().x - m_stageReferences.anchor_middleCenter.transform.position.x);
					if(playerCenterScreenDistance > f_lastPlayerMaxScreenDistance) {
						if(item.GetGroundReference().x <= f_limitLeft - cameraSize)
							continue;
						if(item.GetGroundReference().x >= f_limitRight + cameraSize)
							continue;
						if(!(item.GetGroundReference().x - item.GetGroundPositionInLastFrame().x > 0) &&
							!(item.GetCurrentSpeed().x > 0))
							continue;
						if(item.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED)
							continue;
						if(item.AttackInAction && item.GetLastAttackInfo() != null &&
							item.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.THROW)
							continue;

						player_lastPlayer = item;

						f_lastPlayerMaxScreenDistance = playerCenterScreenDistance;
					}
				}
			}
			else if(player_in_left_limit) {
				player_lastPlayer = null;
				float f_lastPlayerMaxScreenDistance = 0;
				bool flag_continue = true;

				last_player_is_right = false;

				foreach (var item in leftPlayers)
				{
					float playerCenterScreenDistance = Mathf.Abs(item.GetGroundReference().x - m_stageReferences.anchor_middleCenter.transform.position.x);
					if(playerCenterScreenDistance > f_lastPlayerMaxScreenDistance) {
						if(item.GetGroundReference().x <= f_limitLeft - cameraSize)
							continue;
						if(item.GetGroundReference().x >= f_limitRight + cameraSize)
							continue;
						if(!(item.GetGroundReference().x - item.GetGroundPositionInLastFrame().x < 0) &&
							!(item.GetCurrentSpeed().x < 0))
							continue;
						if(item.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED)
							continue;
						if(item.AttackInAction && item.GetLastAttackInfo() != null &&
							item.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.THROW)
							continue;
						player_lastPlayer = item;

						f_lastPlayerMaxScreenDistance = playerCenterScreenDistance;
					}
				}

				flag_continue = true;
				f_lastPlayerMaxScreenDistance = 0;
				foreach(var item in rightPlayers)
				{ 
					float playerCenterScreenDistance = Mathf.Abs(item.GetGroundReference().x - m_stageReferences.anchor_middleCenter.transform.position.x);
					if(playerCenterScreenDistance > f_lastPlayerMaxScreenDistance) {
						if(item.GetGroundReference().x <= f_limitLeft - cameraSize)
							continue;
						if(item.GetGroundReference().x >= f_limitRight + cameraSize)
							continue;
						if(!(item.GetGroundReference().x - item.GetGroundPositionInLastFrame().x > 0) &&
							!(item.GetCurrentSpeed().x > 0))
							continue;
						if(item.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED)
							continue;
						if(item.AttackInAction && item.GetLastAttackInfo() != null &&
							item.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.THROW)
							continue;
						flag_continue = false;
					}
				}

				if(!flag_continue)
					player_lastPlayer = null;
			}
			
			// The lead is dropped if its speed now points back toward the center.
			if(player_lastPlayer != null) {
				if(last_player_is_right) {
					if(player_lastPlayer.GetCurrentSpeed().x < 0) {
						player_lastPlayer = null;
					}
				}
				else {
					if(player_lastPlayer.GetCurrentSpeed().x > 0) {
						player_lastPlayer = null;
					}
				}
			}

			if(player_lastPlayer != null) {
				float centerDifferenceX = Mathf.Abs(
						player_lastPlayer.GetGroundReference().x - m_stageReferences.anchor_middleCenter.transform.position.x
					);
				// For example, with the default margin of 50, a lead 30 units from center leaves
				// the camera still.
				if(centerDifferenceX < f_minMargemToStartMove) {
					player_lastPlayer = null;
				}
			}
			
			if(player_lastPlayer != null) {
				float f_movement = 0;
				
				// A lead that neither moved nor has speed is cleared, and the method returns here,
				// before the clamp and wall checks.
				if(player_lastPlayer.GetGroundReference().x == player_lastPlayer.GetGroundPositionInLastFrame().x) {
					if(player_lastPlayer.GetCurrentSpeed().x == 0) {
						player_lastPlayer = null;
						return;
					}
				}


				// The shift is capped to the smallest displacement among other players moving the
				// same way, so the camera does not outrun them. For example, a lead at +3 and
				// another player at +1 give +1; a player at -2 is ignored.
				f_movement = CalcDisplacement(player_lastPlayer);

				if(f_movement != 0) {
					bool isRight = f_movement > 0;
					for (int i = 0; i < 4; i++)
					{
						PlayerSlot player = this.m_gameSession.GetPlayer(i);
						if( player == null ) continue;
						if(player.PlayerController == null)
							continue;
						if(player.PlayerController == player_lastPlayer)
							continue;
						float move = CalcDisplacement(player.PlayerController);
						bool other_right = move > 0;
						if(move != 0) {
							if(other_right == isRight) {
								if(Mathf.Abs(move) < Mathf.Abs(f_movement))
									f_movement = move;
							}
						}
					}
				}

				Vector3 moveVector = new Vector3(f_movement, 0, 0f);
				Vector3 backup = transform.position;
				transform.Translate(moveVector);
				
				f_screenPosition = this.transform.position.x;

				// Re-clamps after the move using the same rule as the earlier snap.
				if(f_screenPosition < f_tempLimitLeft
					|| f_screenPosition > f_tempLimitRight - (cameraSize)) {
					Vector3 v_set = new Vector3((f_screenPosition < f_tempLimitLeft?f_tempLimitLeft:f_tempLimitRight - (cameraSize)), this.transform.position.y, this.transform.position.z);

					if(f_tempLimitLeft >= f_tempLimitRight - (cameraSize))
						v_set.x = f_tempLimitLeft;
					
					this.transform.position = v_set;
				}
				else {
					// If any player touches an edge anchor after the move, the camera goes back to
					// where it was this frame.
					bool playerWallLocked = false;
					
					for(int p=0; p<4; p++)
					{
						PlayerSlot player = this.m_gameSession.GetPlayer(p);
						if( player == null ) continue;
						if(player.PlayerController == null)
							continue;
						Vector2 act = CheckLocked(player.PlayerController);
						if(act.x != 0) {
							playerWallLocked = true;
							break;
						}
						if(act.y != 0) {
							playerWallLocked = true;
							break;
						}
					}

					if(playerWallLocked) {
						this.transform.position = backup;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the x the player's ground reference moved since last frame, or speed × deltaTime if
	/// it did not move. When speed is nonzero, motion against the speed gives 0, and smaller motion
	/// is raised to speed × deltaTime. With speed 60 and dt 0.02 (1.2): a move of 0.5 gives 1.2,
	/// -0.5 gives 0 and 2 gives 2. A null player gives 0.
	/// </summary>
	private float CalcDisplacement(NormalPlayerController player) {
		float result = 0;
		if(player == null)
			return result;
		result = player.GetGroundReference().x - player.GetGroundPositionInLastFrame().x;
		if(result == 0)
			result = player.GetCurrentSpeed().x * Time.deltaTime;
		if(player.GetCurrentSpeed().x != 0) {
			if(player.GetCurrentSpeed().x > 0 &&
				result < 0)
				result = 0;
			else if(player.GetCurrentSpeed().x < 0 &&
				result > 0)
				result = 0;
			else if( Mathf.Abs(result) <
				Mathf.Abs(player.GetCurrentSpeed().x * Time.deltaTime))
				result = player.GetCurrentSpeed().x * Time.deltaTime;
		}
		return result;
	}
	
	/// <summary>
	/// Draws the configured limits as magenta ticks 13 units up and down at world y 0, joined by a
	/// line.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Vector3 vecUp = new Vector3(0f, 13f, 0f);
		Vector3 vecDw = new Vector3(0f, -13f, 0f);

		Vector3 vecLeft = new Vector3(f_limitLeft, 0f, 0f);
		Vector3 vecRight = new Vector3(f_limitRight, 0f, 0f);

		Gizmos.DrawLine(vecLeft, vecLeft + vecUp);
		Gizmos.DrawLine(vecLeft, vecLeft + vecDw);
		Gizmos.DrawLine(vecRight, vecRight + vecUp);
		Gizmos.DrawLine(vecRight, vecRight + vecDw);
		Gizmos.DrawLine(vecLeft, vecRight);
	}
}
