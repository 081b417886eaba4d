/*
 * Handles the special-screen attack and the online state sync for a player controller.
 * SpecialStart checks the last attack info and goes straight to SpecialEnd when it is missing, has
 * no configuration or is not a SPECIAL_SCREEN attack. Otherwise it notifies listeners, plays audio
 * and may deduct life and special. GeneratePlayerVO packs this player's state into one reused
 * NormalPlayerVO, and FillFromPlayerVO applies a received VO to this controller: levels, score,
 * head icon, position, orientation, state and resources. ForceOnlinePositions snaps the transform
 * and ground reference to the values FillFromPlayerVO last stored.
 */
using UnityEngine;


public partial class NormalPlayerController : PlayerController 
{
	#region public variables

	/// <summary>
	/// The integer value of each state travels in NormalPlayerVO.i_playerState and is cast back in
	/// FillFromPlayerVO, so reordering members changes what both sides read.
	/// </summary>
	public enum PLAYER_STATE
	{
		IDLE,
		WALK,
		RUN,
		JUMP,
		GRAB,
		CAPTURED,
		GET_ITEM,
		GET_ITEM_RETURN,
		STUN,
		RECOVERY,
		RECEIVE_DAMAGE,
		DEAD_TIME,
		SPECIAL_START,
		SPECIAL_ACTION,
		SPECIAL_END,
		BLOCK
	}

	#endregion


	#region protected methods - virtual

	/// <summary>
	/// Any failed check calls SpecialEnd at once, so EndSpecialAction listeners still run when the
	/// special cannot start.
	/// </summary>
	public override void SpecialStart ()
	{
		AttackInfo attackInfo = GetLastAttackInfo();

		if(attackInfo == null)
		{
			SpecialEnd();
			return;
		}

		if(attackInfo.GetAttackConfigurations() == null)
		{
			SpecialEnd();
			return;
		}

		//Verify type of attack
		if(attackInfo.enum_attackType != AttackInfo.ATTACK_TYPE.SPECIAL_SCREEN)
		{
			SpecialEnd();
			return;
		}

		//Call delegates
		if(StartSpecialAction != null)
		{
			StartSpecialAction(this, attackInfo.GetAttackConfigurations().str_animation, attackInfo);
		}

		if(GetSpecialContent() != null)
		{
			//AUDIO
			PlayAudio (GetSpecialContent().GetAudioClip(attackInfo), 1, false);
		}

		// Life and special are deducted only when the configuration asks for it; at 100 life and
		// 100 special, f_life 10 and f_special 50 assign 90 and 50.
		if(attackInfo.GetAttackConfigurations() != null && attackInfo.GetAttackConfigurations().b_consumeResourcesInAction)
		{
			//Remove your life and special
			CurrentLife -= attackInfo.GetAttackConfigurations().f_life;
			CurrentSpecial -= attackInfo.GetAttackConfigurations().f_special;
		}
	}

	/// <summary>
	/// The special lands on all enemies and bosses only here, through the HIT_ALL events, and only
	/// for a SPECIAL_SCREEN attack; the end animation plays only if the state is still
	/// SPECIAL_ACTION, and EndSpecialAction is raised last.
	/// </summary>
	public override void SpecialEnd ()
	{
		if(GetLastAttackInfo() != null && GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.SPECIAL_SCREEN)
		{
			if(HIT_ALL_ENEMIES != null)
				HIT_ALL_ENEMIES(this, GetLastAttackInfo(), true);

			if(HIT_ALL_BOSSES != null)
				HIT_ALL_BOSSES(this, GetLastAttackInfo(), true);
		}

		if(GetPlayerState() == PLAYER_STATE.SPECIAL_ACTION && GetPlayerAnimation() != null && !string.IsNullOrEmpty(info_animations.str_bigSpecialEnd)) 
		{
			GetPlayerAnimation().PlayAnimation(info_animations.str_bigSpecialEnd, false, false);
		}

		if(EndSpecialAction != null)
		{
			EndSpecialAction(this);
		}
	}

	#endregion

	#region public methods
	/// <summary>
	/// Explicit numbers keep each action's integer fixed if members are added or reordered.
	/// </summary>
	public enum PLAYER_ACTIONS
	{
		NONE = 0,
		PUNCH = 1,
		KICK = 2,
		BLITZ_PUNCH = 3,
		BLITZ_KICK = 4,
		BLITZ_PUNCH_COMBO = 5,
		BLITZ_KICK_COMBO = 6,
		JUMP = 7,
		GRAB_THROW_FRONT = 8,
		GRAB_THROW_BACK = 9,
		GRAB_ATTACK = 10,
		SPECIAL_AREA_ATTACK = 11,
		BLOCK = 12,
		CANCEL_BLOCK = 13
	}
		
	/// <summary>
	/// A single VO instance is reused, so each call overwrites the previous result; a caller that
	/// keeps the returned object sees it change on the next call.
	/// </summary>
	public NormalPlayerVO GeneratePlayerVO()
	{
		if(vo_onlineSend == null)
			vo_onlineSend = new NormalPlayerVO();
		
		vo_onlineSend.Clear();

		vo_onlineSend.i_playerState = (int)GetPlayerState();

		vo_onlineSend.i_blitzPunchLevel = i_blitzPunchLevel;
		vo_onlineSend.i_blitzKickLevel = i_blitzKickLevel;
		vo_onlineSend.i_comboPunchLevel = i_comboPunchLevel;
		vo_onlineSend.i_comboKickLevel = i_comboKickLevel;

		vo_onlineSend.i_hitCount = i_hitCount;
		// The score stays 0 when there is no session or no player at this index.
		vo_onlineSend.i_points = 0;

		if(GetGameSession() != null && GetGameSession().GetPlayer(i_myPlayerIndex) != null)
		{
			vo_onlineSend.i_points = GetGameSession().GetPlayer(i_myPlayerIndex).TotalScore;
		}

		vo_onlineSend.f_currentLife = CurrentLife;
		vo_onlineSend.f_currentStun = CurrentStun;
		vo_onlineSend.f_currentSpecial = CurrentSpecial;

		vo_onlineSend.b_inRun = b_inRun;
		vo_onlineSend.b_inAir = InAir;
		// Only held directions count as movement, and a missing input source reports none;
		// FillFromPlayerVO then drops ping compensation for this VO.
		vo_onlineSend.b_moveInput = false;
		if(GetPlayerInput() != null)
		{
			vo_onlineSend.b_moveInput = GetPlayerInput().UpDown || GetPlayerInput().DownDown || 
										GetPlayerInput().LeftDown || GetPlayerInput().RightDown;
		}
		vo_onlineSend.b_right = OrientationIsRight;
		vo_onlineSend.b_walkBack = InWalkBack;
		vo_onlineSend.b_friendlyFire = b_friendlyFire;
		vo_onlineSend.b_waitingBox = b_waitingBox;
		vo_onlineSend.v2_walkingSpeed = info_movimentation.v2_walkingSpeed;
		vo_onlineSend.v2_runningSpeed = info_movimentation.v2_runningSpeed;

		vo_onlineSend.v2_position = GetTransformPosition();
		vo_onlineSend.v2_currentSpeed = GetCurrentSpeed();

		vo_onlineSend.v2_groundReference = GetGroundReference();

		return vo_onlineSend;
	}

	/// <summary>
	/// Order matters: orientation is decided before the state fields are rewritten, so the GRAB
	/// check reads the old state, and resources are applied last.
	/// </summary>
	public void FillFromPlayerVO(NormalPlayerVO vo)
	{
		if(vo == null || GetInEvent() || GetDisabledOnlineUpdate() || GetDisabledVosAndRPCs())
			return ;

		vo_lastVo = vo;

		// A zero speed is ignored and the local speed kept; only a differing non-zero value
		// overwrites it.
		if(vo.v2_walkingSpeed != Vector2.zero && vo.v2_walkingSpeed != info_movimentation.v2_walkingSpeed)
		{
			info_movimentation.v2_walkingSpeed = vo.v2_walkingSpeed;
		}

		if(vo.v2_runningSpeed != Vector2.zero && vo.v2_runningSpeed != info_movimentation.v2_runningSpeed)
		{
			info_movimentation.v2_runningSpeed = vo.v2_runningSpeed;
		}

		// Each changed level is applied through its level-up call so effects follow the new value;
		// ComboLevelUp gets 0 for the kick combo and 1 for the punch combo.
		if(i_blitzKickLevel != vo.i_blitzKickLevel)
		{
			i_blitzKickLevel = vo.i_blitzKickLevel;
			BlitzKickLevelUp(i_blitzKickLevel);
		}

		if(i_blitzPunchLevel != vo.i_blitzPunchLevel)
		{
			i_blitzPunchLevel = vo.i_blitzPunchLevel;
			BlitzPunchLevelUp(i_blitzPunchLevel);
		}
			
		if(i_comboKickLevel != vo.i_comboKickLevel)
		{
			i_comboKickLevel = vo.i_comboKickLevel;
			ComboLevelUp(0, i_comboKickLevel);
		}

		if(i_comboPunchLevel != vo.i_comboPunchLevel)
		{
			i_comboPunchLevel = vo.i_comboPunchLevel;
			ComboLevelUp(1, i_comboPunchLevel);
		}

		i_hitCount = vo.i_hitCount;

		if(GetGameSession() != null && GetGameSession().GetPlayer(i_myPlayerIndex) != null)
		{
			// Adds the difference instead of setting the score: a sent 1200 against a local 1000
			// adds 200, and a lower sent score adds a negative amount.
			ForceAddPoints(vo.i_points - GetGameSession().GetPlayer(i_myPlayerIndex).TotalScore);
		}

		b_friendlyFire = vo.b_friendlyFire;

		// The head icon changes only when the waiting flag differs from the local one.
		if(vo.b_waitingBox != GetWaitingBox())
		{
			if(vo.b_waitingBox)
			{
				ShowHeadIcon(PLAYER_HEAD_ICON.WAITING, false);
			}
			else
			{
				ShowHeadIcon(PLAYER_HEAD_ICON.NONE, false);
			}
		}

		v2_ownerPlayerPosition = vo.v2_position;
		v2_ownerPlayerGroundReference = vo.v2_groundReference;

		bool b_isAnimationInput = false;
		if(GetPlayerInput() != null && GetPlayerInput().AnimationInput())
		{
			b_isAnimationInput = true;
		}

		// A hard snap needs both sides on the ground, no dead time, recovery or stun, no animation
		// input and ground references more than 50 units apart; references 40 apart fall through
		// to the smooth move below when its state checks pass.
		if(GetPlayerState() != PLAYER_STATE.DEAD_TIME && GetPlayerState() != PLAYER_STATE.RECOVERY &&
			GetPlayerState() != PLAYER_STATE.STUN && !InAir && !vo.b_inAir &&
			(GetGroundReference() - vo.v2_groundReference).magnitude > 50f && !b_isAnimationInput)
		{
			ForceOnlinePositions();
		}
		else if(GetPlayerState() != PLAYER_STATE.CAPTURED && GetPlayerState() != PLAYER_STATE.GRAB &&
				GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != PLAYER_STATE.DEAD_TIME && GetPlayerState() != PLAYER_STATE.RECOVERY &&
			       GetPlayerState() != PLAYER_STATE.STUN && !b_isAnimationInput)
		{
			MakeOnlineMove(true);
			// PhotonNetwork.GetPing gives the round-trip time in milliseconds; it is passed as
			// lead time only while the sender holds a direction.
			float f_ping = PhotonNetwork.GetPing();
			if(!vo.b_moveInput)
			{
				f_ping = 0;
			}

			SetMoveTarget(vo.v2_groundReference, f_ping);
		}

		// Orientation is taken from the VO unless this side is captured or recovering, or is
		// leaving damage, dead time or stun; staying in one of those last three states still
		// accepts it.
		PLAYER_STATE oldState = this.enum_playerState;
		PLAYER_STATE newState = (PLAYER_STATE)vo.i_playerState;

		if(oldState != PLAYER_STATE.CAPTURED && oldState != PLAYER_STATE.RECOVERY)
		{
			if((oldState == PLAYER_STATE.RECEIVE_DAMAGE && newState == PLAYER_STATE.RECEIVE_DAMAGE) || oldState != PLAYER_STATE.RECEIVE_DAMAGE)
			{
				if((oldState == PLAYER_STATE.DEAD_TIME && newState == PLAYER_STATE.DEAD_TIME) || oldState != PLAYER_STATE.DEAD_TIME)
				{
					if((oldState == PLAYER_STATE.STUN && newState == PLAYER_STATE.STUN) || oldState != PLAYER_STATE.STUN)
					{
						// A facing change during GRAB toggles b_frontGrab before the new
						// orientation is forced.
						if(oldState == PLAYER_STATE.GRAB && this.OrientationIsRight != vo.b_right)
							b_frontGrab = !b_frontGrab;

						ForceOrientation(vo.b_right);
					}
				}
			}
		}

		// Leaving block adopts the VO state directly; entering block sets the state, facing and
		// position in one step.
		if((this.b_block && newState != PLAYER_STATE.BLOCK) || (oldState == PLAYER_STATE.BLOCK && newState != PLAYER_STATE.BLOCK))
		{
			this.b_block = false;
			this.enum_playerState = newState;
		}

		if(newState == PLAYER_STATE.BLOCK && oldState != PLAYER_STATE.BLOCK)
		{
			this.b_block = true;
			this.enum_playerState = PLAYER_STATE.BLOCK;
			ForceOrientation(vo.b_right);
			ForceOnlinePositions();
		}

		this.InWalkBack = vo.b_walkBack;
			
		// Outside the block transitions, only the item states are written into enum_playerState
		// here.
		if(newState == PLAYER_STATE.GET_ITEM || newState == PLAYER_STATE.GET_ITEM_RETURN)
		{
			if(GetPlayerState() != newState)
			{
				this.enum_playerState = newState;
			}
		}

		this.b_inRun = vo.b_inRun;

		// Resources are overwritten with the VO values as they arrive.
		CurrentLife = vo.f_currentLife;
		CurrentStun = vo.f_currentStun;
		CurrentSpecial = vo.f_currentSpecial;
	}

	/// <summary>
	/// Only differing values are written, so repeated calls with no new VO leave the transform as
	/// it is.
	/// </summary>
	public void ForceOnlinePositions()
	{
		if(GetTransformPosition() != v2_ownerPlayerPosition)
		{
			SetTransformPosition(v2_ownerPlayerPosition);
		}

		if(GetGroundReference() != v2_ownerPlayerGroundReference)
		{
			SetGroundReference(v2_ownerPlayerGroundReference);
		}
	}

	public enum PLAYER_HEAD_ICON
	{
		NONE,
		P1,
		P2,
		P3,
		P4,
		WAITING,
		ITEM
	}
		
	#endregion

	#region private methods

	/// <summary>
	/// Any non-zero value is true; BoolToInt maps back to 1 or 0.
	/// </summary>
	private bool IntToBool(int i)
	{
		return i == 0? false:true;
	}

	private int BoolToInt(bool b)
	{
		return b? 1:0;
	}

	#endregion
}
