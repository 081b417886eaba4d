/*
 * Runs the per-frame work of a player controller: keeping positions inside a walkable box through
 * the stage's collision map, ticking grab timers, turning input into attack actions, picking up
 * items, updating animation and sprite layers, and reacting to animation completion and frame
 * events. AttackProcessor reads input and state, settles on one PLAYER_ACTIONS value and packs it
 * into an ActionStruct for MakeAction. ActionProcessor instead executes actions queued in
 * GetActionsForExecution. Both tick the same hit, combo and next-combo timers. The animation
 * callbacks end attacks and move multi-step states forward, such as GET_ITEM to GET_ITEM_RETURN to
 * IDLE.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class NormalPlayerController : PlayerController
{
	#region Collision
	/// <summary>
	/// Resets the stored collision to "no wall, requested point" first, so when any guard fails (no
	/// stage, no map, missing anchor, wall collision disabled) the input point comes back
	/// unchanged. Otherwise the map's whole result, including the wall it hit, is kept in
	/// collisionStruct_lastCollision.
	/// </summary>
	private Vector2 CalculateValidPoint (Vector2 point)
	{
		collisionStruct_lastCollision.wall_lastWall = null;
		collisionStruct_lastCollision.v2_point = point;
		if(GetStageController() != null && GetStageReferences() != null && GetStageController().GetCollisionMap() != null &&
			GetStageReferences().anchor_lowerLeft != null && GetStageReferences().anchor_upperRight != null && !GetDisabledWallCollision()){
			collisionStruct_lastCollision = GetStageController().GetCollisionMap().GetValidPoint(collisionStruct_lastCollision.v2_point, GenerateWalkArea());
		}
		return collisionStruct_lastCollision.v2_point;
	}

	/// <summary>
	/// Like CalculateValidPoint, but the result is returned instead of stored. aabb is only checked
	/// for null; the area passed to the map comes from GenerateWalkArea. If the stage controller or
	/// aabb is null, a default struct is returned rather than the input point.
	/// </summary>
	public CollisionStruct CheckValidPoint (Vector2 point, AABBObject aabb)
	{
		CollisionStruct ret = new CollisionStruct();
		if(GetStageController() != null && aabb != null){
			ret.v2_point = point;
			if(GetStageController().GetCollisionMap() != null && GetStageReferences() != null &&
				GetStageReferences().anchor_lowerLeft != null && GetStageReferences().anchor_upperRight != null && !GetDisabledWallCollision()){
				ret = GetStageController().GetCollisionMap().GetValidPoint(ret.v2_point, GenerateWalkArea());
			}
		}
		return ret;
	}

	/// <summary>
	/// Reuses the single aabb_area instance. When stage references or either anchor are missing, it
	/// is returned with whatever area it last held.
	/// </summary>
	public AABBObject GenerateWalkArea()
	{
		if(aabb_area == null)
			aabb_area = new AABBObject();

		if (GetStageReferences() == null)
			return aabb_area;
		if(GetStageReferences().anchor_lowerLeft != null && GetStageReferences().anchor_upperRight != null){
			Vector2 aux_lower = GetStageReferences().anchor_lowerLeft.transform.position;
			Vector2 aux_upper = GetStageReferences().anchor_upperRight.transform.position;
			
			// Vertical bounds come from the gameplay lane limits, or open to ±1000 when the lane
			// limit is off.
			if(b_limitPlayerInGamePlayLane){
				aux_lower.y = info_movimentation.f_lowerLimit;
				aux_upper.y = info_movimentation.f_upperLimit;
			}else{
				aux_lower.y = -1000;
				aux_upper.y = 1000;
			}
			// Unbounded horizontally for enemies or when the screen limit is off: the box becomes
			// a window around the current x, so at x = 12 it spans -988 to 1012.
			if(!b_limitPlayerInScreenBounds || PlayerIsEnemy()){
				if(GetStageController() != null){
					aux_lower.x = GetTransformPosition().x - 1000;
					aux_upper.x = GetTransformPosition().x + 1000;
				}else{
					aux_lower.x = GetTransformPosition().x - 1000;
					aux_upper.x = GetTransformPosition().x + 1000;
				}
			}
			aabb_area.SetArea(aux_lower, aux_upper);
		}
		return aabb_area;
	}
	#endregion

	#region Grab
	/// <summary>
	/// Ticks timers for the captured and grabbing sides of a grab and releases a grab that has run
	/// out or no longer fits the state.
	/// </summary>
	private void GrabProcessor ()
	{
		if (GetPlayerState () == PLAYER_STATE.CAPTURED)
		{
			if (f_currentTimeToRecoveryFromDamage > 0)
			{
				// Recovery time counts down by frame time and is clamped at zero instead of going
				// negative.
				f_currentTimeToRecoveryFromDamage -= GetFrameTime ();
				if (f_currentTimeToRecoveryFromDamage < 0)
				{
					f_currentTimeToRecoveryFromDamage = 0;
				}
			}
		}
		else if (GetPlayerState () == PLAYER_STATE.GRAB)
		{
			// The break timer is frozen while a throw is running, so a throw in progress is not
			// cut off by a timeout.
			if (f_currentTimeToBreakGrab > 0 && !b_throw)
			{
				f_currentTimeToBreakGrab -= GetFrameTime ();
				if (f_currentTimeToBreakGrab <= 0)
				{
					f_currentTimeToBreakGrab = 0;
					BreakGrab (true, false);
				}
			}
			if (GetPlayerCapturedByMe () != null)
			{
				// A grab counts as from behind when both players face the same way. That decides
				// which grab moves AttackProcessor offers.
				b_frontGrab = true;
				if ((OrientationIsRight && GetPlayerCapturedByMe ().OrientationIsRight) ||
					(!OrientationIsRight && !GetPlayerCapturedByMe ().OrientationIsRight))
				{
					b_frontGrab = false;
				}
			}
		}
		// A grabber that has dropped back to IDLE while still holding someone releases them.
		if (GetPlayerState () == PLAYER_STATE.IDLE && GetPlayerCapturedByMe () != null)
		{
			BreakGrab (true, false);
		}
	}
	#endregion

	#region Actions

	/// <summary>
	/// Counts down the hit, combo and next-combo timers and runs queued actions.
	/// </summary>
	protected override void ActionProcessor ()
	{
		if (f_currentTimeToClearHits > 0)
		{
			f_currentTimeToClearHits -= GetFrameTime ();
		}
		else
		{
			f_currentTimeToClearHits = 0;
			// Only the owning instance resets the hit count when the clear timer lapses.
			if (GetPlayerIsOwner ())
			{
				i_hitCount = 0;
			}
		}
		if (f_currentTimeToDisableCombo > 0)
		{
			f_currentTimeToDisableCombo -= GetFrameTime ();
		}
		else
		{
			f_currentTimeToDisableCombo = 0;
			b_hitConfirmationForCombo = false;
		}
		if (f_currentTimeToEnableNextComboAttack > 0)
			f_currentTimeToEnableNextComboAttack -= GetFrameTime ();
		else
		{
			f_currentTimeToEnableNextComboAttack = 0;
		}
		
		// Once no attack is running and the combo window has closed, the combo history is dropped,
		// so the next attack starts a fresh chain.
		if (AttackInAction == false && f_currentTimeToDisableCombo <= 0)
		{
			list_lastAttacks.Clear ();
			attackInfo_currentAttack = null;
			b_hitConfirmationForCombo = false;
		}
		
		// Handles only the head of the queue per call. It is removed only when MakeAction reports
		// success, so a refused action is retried next frame and holds back the actions behind it.
		if (GetActionsForExecution () != null && GetActionsForExecution ().Count > 0)
		{
			bool ret = MakeAction (GetActionsForExecution ()[0], false, true);
			if (ret)
			{
				GetActionsForExecution ().RemoveAt (0);
			}
		}
	}

	protected override void AttackProcessor ()
	{
		// When GetEnableMakeActions is true, nothing here runs, not even the timers.
		if(GetEnableMakeActions ())
			return;
		if (GetPlayerInput () == null)
			return;
		if (f_currentTimeToClearHits > 0)
			f_currentTimeToClearHits -= GetFrameTime ();
		else
		{
			f_currentTimeToClearHits = 0;
			if (GetPlayerIsOwner ())
			{
				i_hitCount = 0;
			}
		}
		if (f_currentTimeToDisableCombo > 0)
			f_currentTimeToDisableCombo -= GetFrameTime ();
		else
		{
			f_currentTimeToDisableCombo = 0;
			b_hitConfirmationForCombo = false;
		}
		if (f_currentTimeToEnableNextComboAttack > 0)
			f_currentTimeToEnableNextComboAttack -= GetFrameTime ();
		else
		{
			f_currentTimeToEnableNextComboAttack = 0;
		}
		
		if (AttackInAction == false && f_currentTimeToDisableCombo <= 0)
		{
			list_lastAttacks.Clear ();
			attackInfo_currentAttack = null;
			b_hitConfirmationForCombo = false;
		}
		
		// Timers above still tick while the processor is stopped; only input handling is skipped.
		if (GetStopedAttackProcessor ())
		{
			return;
		}
		// The area-attack sequence is tested in its stored order, then reversed in place and
		// tested again. The list flips on every call, but both directions are checked each frame.
		bool specialPressed = GetPlayerInput ().CheckValidSequence (AttackInfo.ConvertSequenceInInputList (list_seqAreaAttack, OrientationIsRight));
		list_seqAreaAttack.Reverse ();
		specialPressed = specialPressed || GetPlayerInput ().SpecialPressed || GetPlayerInput ().CheckValidSequence (AttackInfo.ConvertSequenceInInputList (list_seqAreaAttack, OrientationIsRight));
		// A disabled area special cancels the special input whichever way it was detected.
		if(!info_attacks.attackInfo_areaSpecialAttack.b_attackEnabled)
			specialPressed = false;
		
		// Locked states take no attack input. A captured player may still act, but only with the
		// special.
		if (GetPlayerState () == PLAYER_STATE.DEAD_TIME || GetPlayerState () == PLAYER_STATE.STUN ||
			GetPlayerState () == PLAYER_STATE.RECOVERY || GetPlayerState () == PLAYER_STATE.GET_ITEM ||
			GetPlayerState () == PLAYER_STATE.GET_ITEM_RETURN || (GetPlayerState () == PLAYER_STATE.CAPTURED && !specialPressed) ||
			GetPlayerState () == PLAYER_STATE.SPECIAL_START || GetPlayerState () == PLAYER_STATE.SPECIAL_END ||
			GetPlayerState () == PLAYER_STATE.SPECIAL_ACTION || GetInPrepareToJumpState () || GetInGroundTouchState ())
		{
			return;
		}
		
		PLAYER_ACTIONS aux_action = PLAYER_ACTIONS.NONE;
		
		// The default minimum time is f_minTimeToExecuteAction. Combo punches and kicks overwrite
		// it with the current level time minus f_timeBetweenActions, e.g. 30.0 - 0.2 = 29.8.
		float aux_minTime = f_minTimeToExecuteAction;
		// A captured player's only way out is the area special, and not while being thrown.
		if (GetPlayerState () == PLAYER_STATE.CAPTURED)
		{
			if (specialPressed && !GetThrown ())
			{
				aux_action = PLAYER_ACTIONS.SPECIAL_AREA_ATTACK;
			}else{
				return;
			}
		}
		else if (GetPlayerState () == PLAYER_STATE.RECEIVE_DAMAGE)
		{
			if (specialPressed && !InAir)
			{
				aux_action = PLAYER_ACTIONS.SPECIAL_AREA_ATTACK;
			}else{
				return;
			}
		}
		else if (GetPlayerState () == PLAYER_STATE.GRAB)
		{
			// Forward means the held direction matches facing. Facing right and holding left
			// counts as a backward throw.
			bool grabForwardThrow = ((GetPlayerInput ().RightDown && OrientationIsRight) || (GetPlayerInput ().LeftDown && !OrientationIsRight));
			bool grabBackwardThrow = ((GetPlayerInput ().RightDown && !OrientationIsRight) || (GetPlayerInput ().LeftDown && OrientationIsRight));
			if (!AttackInAction)
			{
				if (specialPressed)
				{
					aux_action = PLAYER_ACTIONS.SPECIAL_AREA_ATTACK;
				}
				else if (GetPlayerInput ().PunchPressed || GetPlayerInput ().KickPressed)
				{
					// For a front grab, priority is forward throw, back throw, finisher once
					// i_currentGrabHits reaches the maximum, then common hit. Both the finisher
					// and the common hit map to GRAB_ATTACK. A grab from behind only offers the
					// suplex.
					if (b_frontGrab)
					{
						if (info_attacks.attackInfo_grabForwardThrow.b_attackEnabled && grabForwardThrow)
						{
							aux_action = PLAYER_ACTIONS.GRAB_THROW_FRONT;
						}
						else if (info_attacks.attackInfo_grabBackThrow.b_attackEnabled && grabBackwardThrow)
						{
							aux_action = PLAYER_ACTIONS.GRAB_THROW_BACK;
						}
						else if (i_currentGrabHits >= info_grabInfo.i_maxGrabHits && info_attacks.attackInfo_grabFinisherAttack.b_attackEnabled)
						{
							aux_action = PLAYER_ACTIONS.GRAB_ATTACK;
						}
						else if (info_attacks.attackInfo_grabCommonAttack.b_attackEnabled)
						{
							aux_action = PLAYER_ACTIONS.GRAB_ATTACK;
						}
					}
					else if (info_attacks.attackInfo_grabSuplexThrow.b_attackEnabled)
					{
						aux_action = PLAYER_ACTIONS.GRAB_ATTACK;
					}
				}
			}
		}
		else if (InAir)
		{
			// In the air, only jump punch or jump kick, each when enabled.
			if (!AttackInAction)
			{
				if (GetPlayerInput ().PunchPressed && info_attacks.attackInfo_jumpPunch.b_attackEnabled)
				{
					aux_action = PLAYER_ACTIONS.PUNCH;
				}
				else if (GetPlayerInput ().KickPressed && info_attacks.attackInfo_jumpKick.b_attackEnabled)
				{
					aux_action = PLAYER_ACTIONS.KICK;
				}
			}
		}
		else if (InRun)
		{
			if (!AttackInAction)
			{
				if (specialPressed)
				{
					aux_action = PLAYER_ACTIONS.SPECIAL_AREA_ATTACK;
				}
				else if (GetCurrentWeapon () != null)
				{
					if (GetPlayerInput ().PunchPressed)
					{
						aux_action = PLAYER_ACTIONS.BLITZ_PUNCH;
					}
					else if (GetPlayerInput ().KickPressed)
					{
						aux_action = PLAYER_ACTIONS.BLITZ_KICK;
					}
				}
				else if (GetPlayerInput ().PunchPressed)
				{
					// Without a weapon, the pressed blitz is preferred and the other one is the
					// fallback when it isn't available.
					if (GetBlitzPunchAvailable (false))
					{
						aux_action = PLAYER_ACTIONS.BLITZ_PUNCH;
					}
					else if (GetBlitzKickAvailable (false))
					{
						aux_action = PLAYER_ACTIONS.BLITZ_KICK;
					}
				}
				else if (GetPlayerInput ().KickPressed)
				{
					if (GetBlitzKickAvailable (false))
					{
						aux_action = PLAYER_ACTIONS.BLITZ_KICK;
					}
					else if (GetBlitzPunchAvailable (false))
					{
						aux_action = PLAYER_ACTIONS.BLITZ_PUNCH;
					}
				}
			}
		}
		else if (f_currentTimeToDisableCombo > 0)
		{
			if (specialPressed)
			{
				aux_action = PLAYER_ACTIONS.SPECIAL_AREA_ATTACK;
			}
			else if (GetLastAttackInfo ().GetAttackConfigurations ().b_authorizeCombo && f_currentTimeToEnableNextComboAttack <= 0 && b_hitConfirmationForCombo)
			{
				AttackInfo.ATTACK_TYPE enum_type = AttackInfo.ATTACK_TYPE.NONE;
				if (GetPlayerInput ().PunchPressed)
				{
					enum_type = AttackInfo.ATTACK_TYPE.PUNCH;
					aux_action = PLAYER_ACTIONS.PUNCH;
					aux_minTime = Time.timeSinceLevelLoad - f_timeBetweenActions;
				}
				else if (GetPlayerInput ().KickPressed)
				{
					enum_type = AttackInfo.ATTACK_TYPE.KICK;
					aux_action = PLAYER_ACTIONS.KICK;
					aux_minTime = Time.timeSinceLevelLoad - f_timeBetweenActions;
				}
				// A blitz sequence overrides the punch or kick just set and clears enum_type. If
				// neither blitz is available, the plain punch or kick stays.
				if (GetPlayerInput ().CheckValidSequence (AttackInfo.ConvertSequenceInInputList (list_seqBlitzPunch, OrientationIsRight)))
				{
					if (GetBlitzPunchAvailable (true))
					{
						enum_type = AttackInfo.ATTACK_TYPE.NONE;
						aux_action = PLAYER_ACTIONS.BLITZ_PUNCH_COMBO;
					}
					else if (GetBlitzKickAvailable (true))
					{
						enum_type = AttackInfo.ATTACK_TYPE.NONE;
						aux_action = PLAYER_ACTIONS.BLITZ_KICK_COMBO;
					}
				}
				else if (GetPlayerInput ().CheckValidSequence (AttackInfo.ConvertSequenceInInputList (list_seqBlitzKick, OrientationIsRight)))
				{
					if (GetBlitzKickAvailable (true))
					{
						enum_type = AttackInfo.ATTACK_TYPE.NONE;
						aux_action = PLAYER_ACTIONS.BLITZ_KICK_COMBO;
					}
					else if (GetBlitzPunchAvailable (true))
					{
						enum_type = AttackInfo.ATTACK_TYPE.NONE;
						aux_action = PLAYER_ACTIONS.BLITZ_PUNCH_COMBO;
					}
				}
				else if (CheckValidComboAttack (enum_type) == null)
				{
					if (enum_type == AttackInfo.ATTACK_TYPE.NONE)
						return;
					else if(enum_type == AttackInfo.ATTACK_TYPE.PUNCH){
						aux_action = PLAYER_ACTIONS.PUNCH;
						aux_minTime = Time.timeSinceLevelLoad - f_timeBetweenActions;
					}else{
						aux_action = PLAYER_ACTIONS.KICK;
						aux_minTime = Time.timeSinceLevelLoad - f_timeBetweenActions;
					}
				}
			}
		}
		else if (!AttackInAction)
		{
			// Super special calls SpecialScreen directly and queues no action.
			if (GetPlayerInput ().SuperSpecialPressed)
			{
				aux_action = PLAYER_ACTIONS.NONE;
				SpecialScreen ();
			}
			else if (specialPressed)
			{
				aux_action = PLAYER_ACTIONS.SPECIAL_AREA_ATTACK;
			}
			else if (GetPlayerInput ().PunchPressed && info_attacks.attackInfo_commonPunch.b_attackEnabled)
			{
				aux_action = PLAYER_ACTIONS.PUNCH;
			}
			else if (GetPlayerInput ().KickPressed && info_attacks.attackInfo_commonKick.b_attackEnabled)
			{
				aux_action = PLAYER_ACTIONS.KICK;
			}
		}
		// An area special cannot interrupt an attack that is already running, whichever branch
		// chose it.
		if (aux_action == PLAYER_ACTIONS.SPECIAL_AREA_ATTACK && AttackInAction)
			return;
		
		
		// Only the owning instance builds and sends actions.
		if (aux_action != PLAYER_ACTIONS.NONE && GetPlayerIsOwner ())
		{
			ActionStruct action = new ActionStruct();
			action.i_action = (int)aux_action;
			action.f_timeToCallNextAction = aux_minTime;
			// The recorded attack types are copied, so later changes to the history don't affect
			// this action.
			action.list_attackTypes = new List<AttackInfo.ATTACK_TYPE>(GetLastAttackTypes ());	
			bool side = OrientationIsRight;
			// Grab moves keep the current facing. Other actions face the held or pressed
			// direction, with right winning when both are held.
			if (aux_action != PLAYER_ACTIONS.GRAB_ATTACK && aux_action != PLAYER_ACTIONS.GRAB_THROW_BACK &&
			    aux_action != PLAYER_ACTIONS.GRAB_THROW_FRONT)
			{
				if (GetPlayerInput ().LeftPressed || GetPlayerInput ().LeftDown)
					side = false;
				if (GetPlayerInput ().RightPressed || GetPlayerInput ().RightDown)
					side = true;
			}
			action.b_side = side;
			action.b_lastHitBoss = b_lastHitBoss;
			MakeAction (action, true, false);
		}
	}

	/// <summary>
	/// Clears the attack flags and forced movement, then lets UpdateState work out the state from
	/// block, air and speed.
	/// </summary>
	private void CancelAttack ()
	{
		AttackInAction = false;			
		b_missAttack = false;
		b_authorizePlayMissAttackSound = false;
		b_authorizePlayVoiceAttackSound = false;
		StopForcedMovimentation ();
		UpdateState ();
	}

	/// <summary>
	/// Finds the next combo step of the given type from the current combo of each unlocked list, or
	/// returns null when there is none.
	/// </summary>
	private AttackInfo CheckValidComboAttack (AttackInfo.ATTACK_TYPE type)
	{
		int i_list = list_lastAttacks.Count;
		AttackInfo ret = null;
		if (type == AttackInfo.ATTACK_TYPE.NONE)
			return ret;
		if (info_attacks.list_combos == null)
			return ret;
		List<Combo> auxList = new List<Combo> ();
		foreach (ComboList comboList in info_attacks.list_combos)
		{
			if (comboList.GetComboUnlocked ())
			{
				auxList.Add (comboList.GetCurrentValidCombo ());
			}
		}
		if (auxList.Count == 0)
			return ret;
		
		// With more than one recorded attack, a combo must have at least i_list entries. Entry i-1
		// is compared with recorded attack i. With 3 recorded attacks, entries 0 and 1 are checked
		// against records 1 and 2, and entry 2 is returned if it is enabled and of the requested
		// type. The first combo that matches wins.
		if (i_list > 1)
		{
			foreach (Combo combo in auxList)
			{
				if (combo.enable && combo.attackList.Count > i_list - 1)
				{
					bool valid = true;
					for (int i = 1; i < i_list; i++)
					{
						if (combo.attackList[i - 1].enum_attackType != list_lastAttacks[i])
						{
							valid = false;
							break;
						}
					}
					if (valid)
					{
						if (combo.attackList[i_list - 1].enum_attackType == type && combo.attackList[i_list - 1].b_attackEnabled)
						{
							ret = combo.attackList[i_list - 1];
							break;
						}
						else
							ret = null;
					}
				}
			}
		}
		else
		{
			// With zero or one recorded attack, only each combo's first entry is checked.
			foreach (Combo combo in auxList)
			{
				if (combo.attackList[0].enum_attackType == type && combo.attackList[0].b_attackEnabled)
				{
					ret = combo.attackList[0];
					break;
				}
			}
		}
		return ret;
	}
	#endregion
	#region Item
	/// <summary>
	/// Lets an idle or walking player pick up the item at their feet by pressing punch.
	/// </summary>
	private void CatchItemProcessor ()
	{
		if (GetPlayerInput () == null)
			return;

		// During the pickup animation the item reference is dropped, so the pickup cannot restart
		// mid-animation.
		if (GetPlayerState () == PLAYER_STATE.GET_ITEM || GetPlayerState () == PLAYER_STATE.GET_ITEM_RETURN)
		{
			SetItemInFoot (null);
			return;
		}
		// Pickup authorization is withdrawn every frame before the checks below.
		AuthorizeCatchItem (false);
		if (GetItemInFoot () == null)
		{
			return;
		}
		// An item no longer in the scene, or already in use, is forgotten.
		if (!GetItemInFoot ().GetItemInScene () || GetItemInFoot ().GetItemInUse ())
		{
			SetItemInFoot (null);
			return;
		}
		if (GetPlayerState () != PLAYER_STATE.IDLE && GetPlayerState () != PLAYER_STATE.WALK)
		{
			return;
		}
		// Starting GET_ITEM hands the rest to AnimationCompleted, which moves to GET_ITEM_RETURN
		// and then to IDLE.
		if (GetPlayerInput ().PunchPressed)
		{
			enum_playerState = PLAYER_STATE.GET_ITEM;
			SetItemInFoot (null);
		}
	}
	#endregion
	#region AnimationController
	/// <summary>
	/// Updates the player's animation and, during a grab, places the captured player's sprites
	/// relative to the grabber's.
	/// </summary>
	protected override void AnimationProcessor ()
	{
		if (GetPlayerAnimation () == null)
			return;
		// During a special the sprite animation is forced, even when normal updates are stopped
		// below.
		if (StageController.SpecialInAction)
		{
			GetPlayerAnimation ().ForceSpriteAnimationExibition ();
		}
		if (GetStopedAnimationUpdate ())
			return;
		
		GetPlayerAnimation ().UpdateAnimation ();
		// A captured player skips its own sorting, because the grabber sets its layers in the step
		// below.
		if (GetPlayerState () != PLAYER_STATE.CAPTURED)
			GetPlayerAnimation ().MakeLayerSorting ();
		if (GetPlayerState () == PLAYER_STATE.GRAB && GetPlayerCapturedByMe () != null &&
			GetPlayerCapturedByMe ().GetPlayerAnimation () != null)
		{
			int auxSortingOrder = GetPlayerAnimation ().GetPlayerSortingOrder ();
			// With no bonus, the captured base sits one below the grabber and its front two below.
			// With bonus 3 and order 10, they go to 13 and 12.
			if (i_capturedPlayerLayerBonus == 0)
			{
				GetPlayerCapturedByMe ().GetPlayerAnimation ().ForceSpriteBaseLayer (auxSortingOrder - 1);
				GetPlayerCapturedByMe ().GetPlayerAnimation ().ForceSpriteFrontLayer (auxSortingOrder - 2);
			}
			else
			{
				GetPlayerCapturedByMe ().GetPlayerAnimation ().ForceSpriteBaseLayer (auxSortingOrder + i_capturedPlayerLayerBonus);
				GetPlayerCapturedByMe ().GetPlayerAnimation ().ForceSpriteFrontLayer (auxSortingOrder + i_capturedPlayerLayerBonus - 1);
			}
		}
	}
	#endregion
	/// <summary>
	/// States driven by damage, grabs, items or specials are left alone. Otherwise block wins, then
	/// air, then any speed as walk or run, else idle.
	/// </summary>
	private void UpdateState ()
	{
		if (GetPlayerState () == PLAYER_STATE.RECEIVE_DAMAGE ||
			GetPlayerState () == PLAYER_STATE.STUN || GetPlayerState () == PLAYER_STATE.RECOVERY ||
			GetPlayerState () == PLAYER_STATE.GRAB || GetPlayerState () == PLAYER_STATE.GET_ITEM ||
			GetPlayerState () == PLAYER_STATE.GET_ITEM_RETURN || GetPlayerState () == PLAYER_STATE.CAPTURED ||
			GetPlayerState () == PLAYER_STATE.DEAD_TIME || GetPlayerState () == PLAYER_STATE.SPECIAL_ACTION ||
			GetPlayerState () == PLAYER_STATE.SPECIAL_END || GetPlayerState () == PLAYER_STATE.SPECIAL_START)
		{
			return;
		}
		if (b_block)
		{
			enum_playerState = PLAYER_STATE.BLOCK;
			return;
		}
		if (InAir)
		{
			enum_playerState = PLAYER_STATE.JUMP;
		}
		else if (GetCurrentSpeed ().x != 0 || GetCurrentSpeed ().y != 0)
		{
			enum_playerState = PLAYER_STATE.WALK;
			if (InRun)
			{
				enum_playerState = PLAYER_STATE.RUN;
			}
		}
		else
		{
			enum_playerState = PLAYER_STATE.IDLE;
		}
	}
	#region AnimationCallbacks
	/// <summary>
	/// Called when a clip ends; finishes whatever the clip was for.
	/// </summary>
	protected override void AnimationCompleted (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		if (InForcedMovimentation)
		{
			if (b_stopForcedMovimentationWithAnimationEndTrigger)
			{
				StopForcedMovimentation ();
			}
		}
		// The end of the prepare-to-jump clip arms b_makeJump, so the jump itself comes after the
		// windup.
		if (GetInPrepareToJumpState ())
		{
			b_prepareJumpState = false;
			b_makeJump = true;
		}
		if (GetInGroundTouchState ())
		{
			b_groundTouchState = false;
		}
		
		if (AttackInAction)
		{
			if (GetPlayerState () == PLAYER_STATE.SPECIAL_START)
			{
				enum_playerState = PLAYER_STATE.SPECIAL_ACTION;
				SpecialStart ();
			}else if (GetPlayerState () == PLAYER_STATE.SPECIAL_END)
			{
				enum_playerState = PLAYER_STATE.IDLE;
			}
			else if (GetPlayerState () == PLAYER_STATE.GRAB)
			{
				// A finished throw returns to IDLE and releases the captured player. Any other
				// grab clip ending keeps holding.
				if (b_throw)
				{
					enum_playerState = PLAYER_STATE.IDLE;
					b_throw = false;
					if (GetPlayerCapturedByMe () != null)
						BreakGrab (true, false);
				}
				else
					enum_playerState = PLAYER_STATE.GRAB;
			}
			else if (!InAir)
			{
				enum_playerState = PLAYER_STATE.IDLE;
			}
			
			// SPECIAL_ACTION keeps AttackInAction set so the special carries on. Any other end
			// clears it and plays the miss sound at most once.
			if (GetPlayerState () != PLAYER_STATE.SPECIAL_ACTION)
			{
				if (b_missAttack && b_authorizePlayMissAttackSound)
				{
					PlayAudio (GetLastAttackInfo ().GetAttackConfigurations ().audioS_miss, 0, false);
					b_authorizePlayMissAttackSound = false;
				}
				b_authorizePlayMissAttackSound = false;
				AttackInAction = false;
			}
		}
		else if (GetPlayerState () == PLAYER_STATE.STUN)
		{
			// Stun moves to recovery, and recovery to idle, only on the ground. Landing from
			// recovery grants the stun-recovery invincibility time.
			if (!InAir)
			{
				f_currentTimeToRecoveryFromStun = 0;
				enum_playerState = PLAYER_STATE.RECOVERY;
			}
		}
		else if (GetPlayerState () == PLAYER_STATE.RECOVERY)
		{
			if (!InAir)
			{
				enum_playerState = PLAYER_STATE.IDLE;
				f_currentInvincibilityTime = info_damage.f_invincibilityTimeFromStunRecovery;
			}
		}
		else if (GetPlayerState () == PLAYER_STATE.GET_ITEM)
		{
			enum_playerState = PLAYER_STATE.GET_ITEM_RETURN;
		}
		else if (GetPlayerState () == PLAYER_STATE.GET_ITEM_RETURN)
		{
			enum_playerState = PLAYER_STATE.IDLE;
		}
		else if (GetPlayerState () == PLAYER_STATE.IDLE)
		{
			ResetFidgetTime ();
		}
	}

	/// <summary>
	/// Runs the named events of a frame. One frame can carry several names.
	/// </summary>
	protected override void AnimationEventTriggered (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber)
	{
		tk2dSpriteAnimationFrame frame = clip.GetFrame (frameNumber);
		string[] eventCode = {
			"||"
		};
		// Spaces are removed and the text is split on "||", so "Shake || DropItem" runs both
		// events.
		string[] events = frame.eventInfo.Replace (" ", string.Empty).Split (eventCode, System.StringSplitOptions.None);
		
		foreach (string i_event in events)
		{
			if (i_event == "AttackLevelUp")
			{
				if (GetLastAttackInfo () != null)
					GetLastAttackInfo ().LevelUp ();
			}
			else if (i_event == "ForceMovimentationXSpeed")
			{
				if (InForcedMovimentation)
				{
					f_forcedHorizontalSpeed = frame.eventFloat;
					f_forcedHorizontalMinSpeed = frame.eventFloat;
				}
			}
			else if (i_event == "CreateEnergyBall")
			{
				if (GetLastAttackInfo () == null)
					continue;
				if (GetLastAttackInfo ().GetAttackConfigurations () == null)
					continue;
				// The ball spawns at the current sprite's custom collider named P_BULLET. Other
				// colliders are ignored.
				foreach (tk2dSpriteColliderDefinition col in GetPlayerAnimation ().GetSprite ().CurrentSprite.customColliders)
				{
					switch(col.name)
					{
					case "P_BULLET":
						if (GetLastAttackInfo ().GetAttackConfigurations ().i_energyBallIndex <= -1)
							break;
						EnergyBall ball = GetEnergyBall (GetLastAttackInfo ().GetAttackConfigurations ().i_energyBallIndex);
						if (ball != null)
						{
							// An active ball is disabled before it is reused, so it restarts from
							// the new position.
							if (ball.GetActiveEnergyBall ())
							{
								ball.DisableEnergyBall ();
							}
						}
						if (ball == null)
							break;
						// Facing left mirrors the collider's x offset: with x at 5 and offset 2,
						// the ball goes to 7 facing right and to 3 facing left.
						Vector3 energyPos = transform.position + col.origin;	
						if(!OrientationIsRight)
							energyPos.x = transform.position.x - col.origin.x;
						ball.transform.position = energyPos;
						bool ballSide = false;
						// A negative eventInt sets the ball's side flag.
						if (frame.eventInt < 0)
						{
							ballSide = true;
						}
						ball.Setup (this, GetPlayerAnimation ().GetSprite (), ballSide);
						ball.EnableEnergyBall (true);
						if (GetPlayerIsOwner ())
						{
							RPCSendPlayerCreateEnergyBall (energyPos, GetLastAttackInfo ().GetAttackConfigurations ().i_energyBallIndex, ballSide, OrientationIsRight);
						}
						break;
					default:
						break;
					}
				}
			}
			else if (i_event == "ChangeCapturedState")
			{
				if (GetPlayerCapturedByMe () != null)
				{
					// eventInt 0, 1 and 2 choose NORMAL, HORIZONTAL and VERTICAL. Other values
					// leave the state as it is. A nonzero eventFloat flips the captured player's
					// facing.
					switch(frame.eventInt){
					case 0:
						GetPlayerCapturedByMe ().SetCapturedState (CAPTURED_STATE.NORMAL);
						break;
					case 1:
						GetPlayerCapturedByMe ().SetCapturedState (CAPTURED_STATE.HORIZONTAL);
						break;
					case 2:
						GetPlayerCapturedByMe ().SetCapturedState (CAPTURED_STATE.VERTICAL);
						break;
					}
					if(frame.eventFloat != 0f)
					{
						GetPlayerCapturedByMe().ForceOrientation(!GetPlayerCapturedByMe().OrientationIsRight);
					}
				}
			}
			else if (i_event == "CapturedPlayerBonusLayer")
			{
				i_capturedPlayerLayerBonus = frame.eventInt;				
			}
			else if (i_event == "ChangeWalkHorizontalSpeed")
			{
				// Walking speed changes are written into info_movimentation and stay after the
				// clip ends.
				info_movimentation.v2_walkingSpeed.x = frame.eventFloat;
			}
			else if (i_event == "ChangeWalkVerticalSpeed")
			{
				info_movimentation.v2_walkingSpeed.y = frame.eventFloat;
			}
			else if (i_event == "MissAttack")
			{
				if (GetLastAttackInfo () == null)
					continue;
				
				if (b_missAttack && b_authorizePlayMissAttackSound)
				{
					PlayAudio (GetLastAttackInfo ().GetAttackConfigurations ().audioS_miss, 0, false);
					b_authorizePlayMissAttackSound = false;
				}
			}else if(i_event == "PlayVoice")
			{
				if(b_authorizePlayVoiceAttackSound)
				{
					// A positive eventInt is passed as true in PlayAudio's third argument. The
					// voice plays once per authorization.
					PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_voice, 1, frame.eventInt > 0? true : false);
					b_authorizePlayVoiceAttackSound = false;
				}
			}else if(i_event == "PlayReceiveHit")
			{
				PlayReceiveHitSound();
			}else if(i_event == "Shake")
			{
				if(SHAKE_CAM != null)
				{
					SHAKE_CAM();
				}
			}else if(i_event == "DropItem")
			{
				DropItem();
			}else if(i_event == "ThrowItem")
			{
				ThrowItem();
			}
			else if (i_event == "RemoveShadow")
			{
				if (GetPlayerAnimation () != null)
					GetPlayerAnimation ().ShowShadow (false);
			}
			else if (i_event == "ShowShadow")
			{
				if (GetPlayerAnimation () != null)
					GetPlayerAnimation ().ShowShadow (true);
			}
		}
	}
	#endregion
	/// <summary>
	/// Clears every forced-movement trigger and zeroes its speeds, min speed and drag, so the next
	/// forced move starts from nothing.
	/// </summary>
	private void StopForcedMovimentation ()
	{
		InForcedMovimentation = false;
		b_stopForcedMovimentationWithAnimationEndTrigger = false;
		b_stopForcedMovimentationWithGroundTouchTrigger = false;
		b_stopForcedMovimentationWithTimeTrigger = false;
		f_currentTimeToStopForcedMovimentation = 0;
		f_forcedHorizontalSpeed = 0;
		f_forcedHorizontalMinSpeed = 0;
		f_forcedHorizontalDrag = 0f;
		b_invertSpeedInForcedMovimentation = false;
	}
}
