/*
 * Rebuilds the player's collision boxes and pivot objects from the custom colliders on the current
 * animation frame, and exposes the controller's state through accessors and small mutators.
 * AdjustCollidersAndPivos picks the active animator and returns early unless the frame has
 * changed. It then disables the pooled colliders and gives each named frame collider to the first
 * unused pooled entry of the matching type, then deactivates the leftovers. ForceAdjustPivos and
 * ForceAdjustCaptured place the grab and captured pivots from a named sprite definition or from
 * the current sprite, without waiting for a frame change. The rest covers blitz and combo level
 * bookkeeping, audio playback over indexed sources, head icon display, reset routines and lazily
 * found scene references.
 */
using UnityEngine;

public partial class NormalPlayerController : PlayerController
{
    /// <summary>
    /// Does its work once per new animation frame. The frame object cached in
    /// sprAnimFrame_lastFrame makes repeated calls during the same frame return at the check below,
    /// so pooled colliders and pivots are reconfigured only when the displayed frame changes.
    /// </summary>
    protected override void AdjustCollidersAndPivos()
    {
        // Each guard returns before any collider is touched, so a missing animation, animator or
        // sprite leaves the colliders from the previous frame exactly as they were.
        if (GetPlayerAnimation() == null)
        {
            return;
        }

        if (GetPlayerAnimation().GetSpriteAnimator() == null || GetPlayerAnimation().GetElementAnimator() == null)
        {
            return;
        }

        if (GetPlayerAnimation().GetSprite() == null || GetPlayerAnimation().GetElementSprite() == null)
        {
            return;
        }

        // Defaults to the main sprite and animator. When the main animator's game object is itself
        // inactive, the element animator and sprite are used instead, so the boxes follow
        // whichever of the two is active.
        tk2dSprite spriteAnimator = GetPlayerAnimation().GetSprite();
        tk2dSpriteAnimator clipAnimation = GetPlayerAnimation().GetSpriteAnimator();
        if (!clipAnimation.gameObject.activeSelf)
        {
            clipAnimation = GetPlayerAnimation().GetElementAnimator();
            spriteAnimator = GetPlayerAnimation().GetElementSprite();
        }

        // Only frame indices inside the current clip's frames array are used. Any other index
        // returns without changes and without updating the cached frame.
        if (clipAnimation.CurrentFrame < 0 || clipAnimation.CurrentFrame >= clipAnimation.CurrentClip.frames.Length)
        {
            return;
        }

        // This compares frame object references, so the same frame shown again on a later call is
        // skipped. The cache is written before reconfiguring, so a frame is processed once even if
        // later steps change nothing.
        if (sprAnimFrame_lastFrame != null && sprAnimFrame_lastFrame == clipAnimation.CurrentClip.GetFrame(clipAnimation.CurrentFrame))
        {
            return;
        }

        sprAnimFrame_lastFrame = clipAnimation.CurrentClip.GetFrame(clipAnimation.CurrentFrame);

        // Every pooled collider is disabled before matching. The matching loops below pick only
        // entries whose GetColliderInUse is false, and the final loop deactivates entries that are
        // still not in use after this frame's colliders are assigned.
        foreach (NormalPlayerColliderInfo info in list_colliders)
        {
            info.DisableCollider();
        }

        // When the running attack's configuration sets b_blinkDamage, the game objects of all HIT
        // entries are switched off here. This happens before the frame's colliders are assigned.
        if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations().b_blinkDamage)
        {
            foreach (NormalPlayerColliderInfo info in list_colliders)
            {
                if (info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT)
                {
                    info.gameObject.SetActive(false);
                }
            }
        }

        // The scale factor and the first-orientation flag are read once here. They are passed,
        // together with the current OrientationIsRight, to every ConfigureCollider call below.
        Vector3 currentScale = GetPlayerAnimation().ScaleFactor;
        bool isRightOrientation = GetPlayerAnimation().GetFirstOrientationIsRight();

        // The current sprite definition's custom colliders are dispatched by name, and names not
        // listed here are ignored. Names starting with C_ fill pooled collider entries, names
        // starting with P_ move pivot objects, and EX_LAST_POSITION shifts the player's own
        // transform.
        foreach (tk2dSpriteColliderDefinition collider in spriteAnimator.CurrentSprite.customColliders)
        {
            switch (collider.name)
            {
                // C_BODY and C_HARD_BODY both fill BODY entries. Each frame collider takes the
                // first pooled entry of the matching type that is not yet in use, then breaks. If
                // every entry of that type is taken, the frame collider is dropped: a frame with
                // three C_HIT boxes and only two HIT entries configures just the first two. Null
                // entries in list_colliders are skipped.
                case "C_BODY":
                case "C_HARD_BODY":
                {
                    foreach (NormalPlayerColliderInfo info in list_colliders)
                    {
                        if(info == null)
                        {
                            continue;
                        }
                        if (!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY)
                        {
                            info.ConfigureCollider(collider, currentScale, OrientationIsRight, isRightOrientation);
                            break;
                        }
                    }
                    break;
                }
                // Uses the same first-free matching as the body case, restricted to HIT entries.
                case "C_HIT":
                {
                    foreach (NormalPlayerColliderInfo info in list_colliders)
                    {
                        if(info == null)
                        {
                            continue;
                        }
                        if (!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT)
                        {
                            info.ConfigureCollider(collider, currentScale, OrientationIsRight, isRightOrientation);
                            break;
                        }
                    }
                    break;
                }
                // Uses the same first-free matching, for GRAB_HIT entries.
                case "C_GRAB_HIT":
                {
                    foreach (NormalPlayerColliderInfo info in list_colliders)
                    {
                        if(info == null)
                        {
                            continue;
                        }
                        if (!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.GRAB_HIT)
                        {
                            info.ConfigureCollider(collider, currentScale, OrientationIsRight, isRightOrientation);
                            break;
                        }
                    }
                    break;
                }
                // Uses the same first-free matching, for GRAB_AREA entries.
                case "C_GRAB_AREA":
                {
                    foreach (NormalPlayerColliderInfo info in list_colliders)
                    {
                        if(info == null)
                        {
                            continue;
                        }
                        if (!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.GRAB_AREA)
                        {
                            info.ConfigureCollider(collider, currentScale, OrientationIsRight, isRightOrientation);
                            break;
                        }
                    }
                    break;
                }
                // Uses the same first-free matching, for GRAB_HAND entries.
                case "C_GRAB_HAND":
                {
                    foreach (NormalPlayerColliderInfo info in list_colliders)
                    {
                        if(info == null)
                        {
                            continue;
                        }
                        if (!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.GRAB_HAND)
                        {
                            info.ConfigureCollider(collider, currentScale, OrientationIsRight, isRightOrientation);
                            break;
                        }
                    }
                    break;
                }
                // Uses the same first-free matching, for ITEM_HAND entries.
                case "C_ITEM_HAND":
                {
                    foreach (NormalPlayerColliderInfo info in list_colliders)
                    {
                        if(info == null)
                        {
                            continue;
                        }
                        if (!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.ITEM_HAND)
                        {
                            info.ConfigureCollider(collider, currentScale, OrientationIsRight, isRightOrientation);
                            break;
                        }
                    }
                    break;
                }
                // Uses the same first-free matching, for FOOT entries.
                case "C_FOOT":
                {
                    foreach (NormalPlayerColliderInfo info in list_colliders)
                    {
                        if(info == null)
                        {
                            continue;
                        }
                        if (!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.FOOT)
                        {
                            info.ConfigureCollider(collider, currentScale, OrientationIsRight, isRightOrientation);
                            break;
                        }
                    }
                    break;
                }
                // The pivot goes to the player's transform position plus the collider origin, with
                // x mirrored: x is added when facing right and subtracted when facing left.
                // Example: origin (10, 30), player at (100, 0) facing left gives a pivot at (90,
                // 30). Nothing happens when go_grabPivo is not assigned.
                case "P_GRAB":
                {
                    if (go_grabPivo != null)
                    {
                        Vector3 position = transform.position;
                        position.y += collider.origin.y;
                        if (OrientationIsRight)
                        {
                            position.x += collider.origin.x;
                        }
                        else
                        {
                            position.x -= collider.origin.x;
                        }

                        go_grabPivo.transform.position = position;
                    }

                    break;
                }
                // The captured pivot uses the same placement and mirroring rule as the grab pivot,
                // applied to go_capturedPivo.
                case "P_CAPTURED":
                {
                    if (go_capturedPivo != null)
                    {
                        Vector3 position = transform.position;
                        position.y += collider.origin.y;
                        if (OrientationIsRight)
                        {
                            position.x += collider.origin.x;
                        }
                        else
                        {
                            position.x -= collider.origin.x;
                        }

                        go_capturedPivo.transform.position = position;
                    }

                    break;
                }
                // Moves the player itself, with the x sign opposite to the pivots: facing right
                // subtracts origin.x. Example: origin (5, 0), player at x 100 facing right ends at
                // x 95. Because transform.position changes here, any P_GRAB or P_CAPTURED collider
                // processed later in this loop uses the shifted position, while earlier ones used
                // the old one. The order of customColliders therefore matters.
                case "EX_LAST_POSITION":
                {
                    Vector3 position = transform.position;
                    position.y += collider.origin.y;
                    if (OrientationIsRight)
                    {
                        position.x -= collider.origin.x;
                    }
                    else
                    {
                        position.x += collider.origin.x;
                    }

                    transform.position = position;
                    break;
                }
            }
        }

        // Entries that received no frame collider have their game objects deactivated. This means
        // a frame with fewer boxes than the pool leaves no box from an earlier frame active.
        foreach (NormalPlayerColliderInfo info in list_colliders)
        {
            if (!info.GetColliderInUse())
            {
                info.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Places both pivots from fixed sprite definitions named by the two str_ fields, looked up in
    /// collectionData_playerSprites, independent of the current animation frame. It uses the same
    /// mirroring as AdjustCollidersAndPivos. An empty name or a definition that is not found skips
    /// that pivot, and a null collection skips both.
    /// </summary>
    void ForceAdjustPivos()
    {
        if (collectionData_playerSprites == null)
        {
            return;
        }
        if (!string.IsNullOrEmpty(str_grabPositionSpriteNameInCollection))
        {
            tk2dSpriteDefinition definition = AuthorizeAnimation.GetSpriteDefinition(collectionData_playerSprites, str_grabPositionSpriteNameInCollection);
            if (definition != null)
            {
                // Every collider named P_GRAB is applied in turn, so if a definition holds
                // several, the last one decides the position.
                foreach (tk2dSpriteColliderDefinition collider in definition.customColliders)
                {
                    if (collider.name == "P_GRAB")
                    {
                        if (go_grabPivo != null)
                        {
                            Vector3 position = transform.position;
                            position.y += collider.origin.y;
                            if (OrientationIsRight)
                            {
                                position.x += collider.origin.x;
                            }
                            else
                            {
                                position.x -= collider.origin.x;
                            }

                            go_grabPivo.transform.position = position;
                        }
                    }
                }
            }
        }

        if (!string.IsNullOrEmpty(str_capturedPositionSpriteNameInCollection))
        {
            tk2dSpriteDefinition definition = AuthorizeAnimation.GetSpriteDefinition(collectionData_playerSprites, str_capturedPositionSpriteNameInCollection);
            if (definition != null)
            {
                // Like the grab case, the last P_CAPTURED collider in the definition wins.
                foreach (tk2dSpriteColliderDefinition collider in definition.customColliders)
                {
                    if (collider.name == "P_CAPTURED")
                    {
                        if (go_capturedPivo != null)
                        {
                            Vector3 position = transform.position;
                            position.y += collider.origin.y;
                            if (OrientationIsRight)
                            {
                                position.x += collider.origin.x;
                            }
                            else
                            {
                                position.x -= collider.origin.x;
                            }

                            go_capturedPivo.transform.position = position;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places go_capturedPivo from the P_CAPTURED collider of the main sprite's current definition,
    /// with the usual mirroring. Unlike AdjustCollidersAndPivos, it ignores the element sprite and
    /// does not check whether the frame changed.
    /// </summary>
    void ForceAdjustCaptured()
    {
        if (collectionData_playerSprites == null)
        {
            return;
        }
        foreach (tk2dSpriteColliderDefinition collider in GetPlayerAnimation().GetSprite().GetCurrentSpriteDef().customColliders)
        {
            if (collider.name == "P_CAPTURED")
            {
                if (go_capturedPivo != null)
                {
                    Vector3 position = transform.position;
                    position.y += collider.origin.y;
                    if (OrientationIsRight)
                    {
                        position.x += collider.origin.x;
                    }
                    else
                    {
                        position.x -= collider.origin.x;
                    }

                    go_capturedPivo.transform.position = position;
                }
            }
        }
    }

    // ---------------------------------- [GETS/SETS] ---------------------------------- //
    
    public PlayerInput GetPlayerInput()
    {
        return input_playerInput;
    }

    public NormalPlayerController.PLAYER_STATE GetPlayerState()
    {
        return enum_playerState;
    }

    public bool GetPlayerInLeftLimit()
    {
        return b_lockedLeft;
    }

    public bool GetPlayerInRightLimit()
    {
        return b_lockedRight;
    }

    public bool GetInPrepareToJumpState()
    {
        return b_prepareJumpState;
    }

    public bool GetInGroundTouchState()
    {
        return b_groundTouchState;
    }

    public float GetInvincibilityTime()
    {
        return f_currentInvincibilityTime;
    }

    public float GetTimeToRecoveryFromDamage()
    {
        return f_currentTimeToRecoveryFromDamage;
    }

    public AttackInfo.ATTACK_EFFECT GetCurrentDamageEffect()
    {
        return attackEffect_currentDamageType;
    }
    
    public bool GetStunAirDamage()
    {
        return b_stunAirDamage;
    }

    public NormalPlayerController GetBadPlayer()
    {
        return controller_hitMe;
    }

    public int GetHitCount()
    {
        return i_hitCount;
    }
    
    /// <summary>
    /// Returns the stored list itself, so a caller that modifies it changes the controller's record
    /// of recent attacks.
    /// </summary>
    public System.Collections.Generic.List<AttackInfo.ATTACK_TYPE> GetLastAttackTypes()
    {
        return list_lastAttacks;
    }

    public void SetLastAttackTypes(System.Collections.Generic.List<AttackInfo.ATTACK_TYPE> types)
    {
        // Stores a copy, so later changes to the caller's list do not reach the controller. A null
        // argument makes the List constructor throw ArgumentNullException.
        list_lastAttacks = new System.Collections.Generic.List<AttackInfo.ATTACK_TYPE>(types);
    }
    
    /// <summary>
    /// A punchFinisher of zero or less targets kick-finisher combos and sets the kick level; a
    /// positive value targets punch-finisher combos and sets the punch level. Only unlocked combos
    /// have their level forced. The level field is written inside the loop, so an empty list_combos
    /// changes neither level. Example: ComboLevelUp(1, 3) sets i_comboPunchLevel to 3 and forces
    /// level 3 on each unlocked combo whose FinisherWithPunch is true.
    /// </summary>
    public void ComboLevelUp(int punchFinisher, int level)
    {
        if (info_attacks.list_combos == null)
        {
            return;
        }

        foreach (ComboList list in info_attacks.list_combos)
        {
            if (punchFinisher <= 0)
            {
                i_comboKickLevel = level;
                if (list.FinisherWithPunch())
                {
                    continue;
                }
                
                if(list.GetComboUnlocked())
                {
                    list.ComboForceLevel(level);
                }
            }
            else
            {
                i_comboPunchLevel = level;
                if (!list.FinisherWithPunch())
                {
                    continue;
                }

                if (list.GetComboUnlocked())
                {
                    list.ComboForceLevel(level);
                }
            }
        }
    }

    /// <summary>
    /// Stores the level, but falls back to 0 when either blitz punch list is missing or the level
    /// is not positive; 0 means the blitz punch is unavailable. The upper bound is not enforced
    /// here and is clamped later, when the attack info is read.
    /// </summary>
    public void BlitzPunchLevelUp(int level)
    {
        i_blitzPunchLevel = level;

        if (info_attacks.list_blitzPunch == null || info_attacks.list_blitzPunchInCombo == null || i_blitzPunchLevel <= 0)
        {
            i_blitzPunchLevel = 0;
        }
    }

    /// <summary>
    /// Follows the same rule as BlitzPunchLevelUp, for the kick lists and i_blitzKickLevel.
    /// </summary>
    public void BlitzKickLevelUp(int level)
    {
        i_blitzKickLevel = level;

        if (info_attacks.list_blitzKick == null || info_attacks.list_blitzKickInCombo == null || i_blitzKickLevel <= 0)
        {
            i_blitzKickLevel = 0;
        }
    }

    /// <summary>
    /// The level is a 1-based index into the list chosen by inCombo. Returns null when either list
    /// is missing or empty, or when the level is not positive, even if only the unused list is
    /// empty.
    /// </summary>
    public AttackInfo GetCurrentBlitzPunchAttackInfo(bool inCombo)
    {
        AttackInfo info = null;
        if (info_attacks.list_blitzPunch == null || info_attacks.list_blitzPunchInCombo == null || i_blitzPunchLevel <= 0)
        {
            return info;
        }

        if (info_attacks.list_blitzPunch.Count == 0 || info_attacks.list_blitzPunchInCombo.Count == 0)
        {
            return info;
        }

        if (!inCombo)
        {
            // The clamp writes back to i_blitzPunchLevel, so it lowers the stored level
            // permanently. Example: level 5 with three entries in list_blitzPunch becomes level 3
            // and returns entry [2]. A later call for the other list then starts from the lowered
            // level.
            if (i_blitzPunchLevel > info_attacks.list_blitzPunch.Count)
            {
                i_blitzPunchLevel = info_attacks.list_blitzPunch.Count;
            }

            info = info_attacks.list_blitzPunch[i_blitzPunchLevel - 1];
        }
        else
        {
            if (i_blitzPunchLevel > info_attacks.list_blitzPunchInCombo.Count)
            {
                i_blitzPunchLevel = info_attacks.list_blitzPunchInCombo.Count;
            }

            info = info_attacks.list_blitzPunchInCombo[i_blitzPunchLevel - 1];
        }

        return info;
    }

    /// <summary>
    /// Mirrors GetCurrentBlitzPunchAttackInfo for kicks, including the permanent clamp of
    /// i_blitzKickLevel to the size of the list consulted.
    /// </summary>
    public AttackInfo GetCurrentBlitzKickAttackInfo(bool inCombo)
    {
        AttackInfo info = null;
        if (info_attacks.list_blitzKick == null || info_attacks.list_blitzKickInCombo == null || i_blitzKickLevel <= 0)
        {
            return info;
        }

        if (info_attacks.list_blitzKick.Count == 0 || info_attacks.list_blitzKickInCombo.Count == 0)
        {
            return info;
        }

        if (!inCombo)
        {
            if (i_blitzKickLevel > info_attacks.list_blitzKick.Count)
            {
                i_blitzKickLevel = info_attacks.list_blitzKick.Count;
            }

            info = info_attacks.list_blitzKick[i_blitzKickLevel - 1];
        }
        else
        {
            if (i_blitzKickLevel > info_attacks.list_blitzKickInCombo.Count)
            {
                i_blitzKickLevel = info_attacks.list_blitzKickInCombo.Count;
            }

            info = info_attacks.list_blitzKickInCombo[i_blitzKickLevel - 1];
        }

        return info;
    }

    /// <summary>
    /// True only when the level is positive and an attack info exists for the requested list.
    /// Calling it can lower the stored level through the clamp in GetCurrentBlitzPunchAttackInfo.
    /// </summary>
    public bool GetBlitzPunchAvailable(bool inCombo)
    {
        bool available = false;
        if (i_blitzPunchLevel <= 0)
        {
            return available;
        }

        AttackInfo info = GetCurrentBlitzPunchAttackInfo(inCombo);
        if (info != null)
        {
            available = true;
        }

        return available;
    }

    /// <summary>
    /// Kick counterpart of GetBlitzPunchAvailable, with the same clamping side effect.
    /// </summary>
    public bool GetBlitzKickAvailable(bool inCombo)
    {
        bool available = false;
        if (i_blitzKickLevel <= 0)
        {
            return available;
        }

        AttackInfo info = GetCurrentBlitzKickAttackInfo(inCombo);
        if (info != null)
        {
            available = true;
        }

        return available;
    }

    public void SetInEvent(bool inEvent)
    {
        b_inEvent = inEvent;
    }

    public bool GetInEvent()
    {
        return b_inEvent;
    }

    /// <summary>
    /// A combo counts as in action while its countdown is positive; zero or a negative value means
    /// no combo.
    /// </summary>
    public bool GetComboInAction()
    {
        if (f_currentTimeToDisableCombo > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The setter is protected, so outside code changes running only through StopRun and the
    /// ForceRun overloads.
    /// </summary>
    public bool InRun
    {
        get { return b_inRun; }
        protected set { b_inRun = value; }
    }

    public bool InForcedMovimentation
    {
        get { return b_inForcedMovimentation; }
        protected set { b_inForcedMovimentation = value; }
    }

    /// <summary>
    /// Compares only the vertical gap between the ground reference and the object. Both bounds are
    /// exclusive.
    /// </summary>
    public bool CheckObjectInLane(Vector2 objectPosition, float min, float max)
    {
        // The gap is ground reference minus object, so with y pointing up an object lower than the
        // reference gives a positive y. Example: ground y 50, object y 40, min -5, max 15 gives
        // 10, which is inside the lane.
        Vector2 distance = GetGroundReference() - objectPosition;
        if (distance.y > min && distance.y < max)
        {
            return true;
        }
        return false;
    }

    public override void KillPlayer()
    {
        CurrentLife = 0;
    }

    public void StopRun()
    {
        InRun = false;
    }

    public void ForceRun()
    {
        InRun = true;
    }

    public void LimitPlayerInScreenBounds(bool limit)
    {
        b_limitPlayerInScreenBounds = limit;
    }

    public void LimitPlayerInGamePlayLane(bool limit)
    {
        b_limitPlayerInGamePlayLane = limit;
    }

    public void DontApplySpeed(bool dontApply)
    {
        b_dontApplySpeed = dontApply;
    }

    public void SetExternalOrientationUpdate(bool externalUpdate)
    {
        b_externalOrientationUpdate = externalUpdate;
    }

    /// <summary>
    /// Returns the state to IDLE and zeroes movement, jump, damage, stun, invincibility, grab,
    /// capture, combo and forced-movement state. Life, special and position are left alone, unlike
    /// ResetPlayer.
    /// </summary>
    public void ResetToIdle()
    {
        enum_playerState = PLAYER_STATE.IDLE;

        SetCurrentSpeed(Vector2.zero);
        f_displacementToAddInXAxis = 0;
        f_displacementToAddInYAxis = 0;

        InRun = false;
        CurrentJumpPower = 0f;
        b_makeJump = false;
        b_prepareJumpState = false;
        b_groundTouchState = false;
        f_currentTimeToRecoveryFromDamage = 0;
        f_currentTimeToRecoveryFromStun = 0;
        f_currentInvincibilityTime = 0;
        f_currentTimeToDeadDestroy = 0;
        b_shakeCamInNextGroundTouch = false;

        f_currentTimeToBreakGrab = 0;
        i_currentMovesToBreakCapture = 0;
        b_lastDirectionPressedInCaptureIsRight = false;
        b_lockedYReferenceForGroundPosition = false;
        f_lastYReference = 0;

        AttackInAction = false;
        HitConfirmation = false;
        b_hitConfirmationForCombo = false;
        b_missAttack = false;
        b_authorizePlayMissAttackSound = false;
        b_authorizePlayVoiceAttackSound = false;
        f_currentTimeToDisableCombo = 0;
        f_currentTimeToEnableNextComboAttack = 0;

        b_inForcedMovimentation = false;
        b_stopForcedMovimentationWithAnimationEndTrigger = false;
        b_stopForcedMovimentationWithGroundTouchTrigger = false;
        b_stopForcedMovimentationWithTimeTrigger = false;
        f_currentTimeToStopForcedMovimentation = 0;
        f_forcedHorizontalSpeed = 0;
        f_forcedHorizontalMinSpeed = 0;
        f_forcedHorizontalDrag = 0;
        b_invertSpeedInForcedMovimentation = false;
    }

    /// <summary>
    /// Refills life, clears stun, sets the invincibility time and raises special to at least half
    /// the maximum while keeping a higher value. Example: with a maximum of 100, special 30 becomes
    /// 50 and special 80 stays 80.
    /// </summary>
    public void ResetPlayer(Vector2 position, float invincibility, bool stopUpdateProcessor = false, float distance = 60f, bool blockRpc = false)
    {
        CurrentLife = GetMaxLife();
        if (CurrentSpecial < GetMaxSpecial() / 2)
        {
            CurrentSpecial = GetMaxSpecial() / 2;
        }
        CurrentStun = 0;

        f_currentInvincibilityTime = invincibility;
        SetCurrentSpeed(Vector3.zero);
        // The ground reference is set to the given position while the transform is placed distance
        // units above it and marked in the air. Example: position (200, 40) with the default
        // distance of 60 puts the transform at (200, 100).
        SetGroundReference(position);
        transform.position = new Vector2(position.x, position.y + distance);

        InAir = true;

        DeadActionStartCalled = false;
        DeadActionFinishCalled = false;
        StopUpdateProcessor(stopUpdateProcessor);

        enum_playerState = PLAYER_STATE.IDLE;

        if (GetPlayerInput() != null)
        {
            GetPlayerInput().InvertControls(false);
        }

        // Forwards the same arguments through RPCSendPlayerResetPlayer unless blockRpc is true.
        if (!blockRpc)
        {
            RPCSendPlayerResetPlayer(position, invincibility, stopUpdateProcessor, distance);
        }
    }

    public void ForceShakeGround(bool shakeGround)
    {
        b_shakeCamInNextGroundTouch = shakeGround;
    }

    public void ChangeMinTimeToExecuteJumpAction(float time)
    {
        f_minTimeToExecuteJumpAction = time;
    }

    /// <summary>
    /// Only the owning instance changes its special. The result is clamped to the range from zero
    /// to the maximum, so a negative amount subtracts down to 0. Example: maximum 100, current 90,
    /// adding 25 gives 100.
    /// </summary>
    public void AddSpecial(float special)
    {
        if(!GetPlayerIsOwner())
        {
            return;
        }

        CurrentSpecial += special;
        CurrentSpecial = Mathf.Clamp(CurrentSpecial, 0, GetMaxSpecial());
    }

    /// <summary>
    /// Picks a random entry. The integer Random.Range excludes its upper bound, so any index from 0
    /// to Count - 1 can come out. Returns -1 when the attack info or the list is missing or empty.
    /// </summary>
    public int GetSpecial1ID() 
    {
        int id = -1;
        
        if (info_attacks != null && info_attacks.list_specialLevel1 != null && info_attacks.list_specialLevel1.Count > 0)
        {
            id = info_attacks.list_specialLevel1[Random.Range(0, info_attacks.list_specialLevel1.Count)];
        }
        
        return id;
    }

    /// <summary>
    /// Same random pick as GetSpecial1ID, for level 2 specials.
    /// </summary>
    public int GetSpecial2ID()  
    {
        int id = -1;
        
        if (info_attacks != null && info_attacks.list_specialLevel2 != null && info_attacks.list_specialLevel2.Count > 0)
        {
            id = info_attacks.list_specialLevel2[Random.Range(0, info_attacks.list_specialLevel2.Count)];
        }
        
        return id;
    }

    /// <summary>
    /// The b_addPlayerInList flag keeps registration paired: the player is added at most once and
    /// removed only after being added. Nothing happens while no stage controller can be found.
    /// </summary>
    public void AddPlayerInGlobalList()
    {
        if (!b_addPlayerInList && GetStageController() != null)
        {
            b_addPlayerInList = true;
            GetStageController().AddRemoveCharacters(this);
        }
    }

    public void RemovePlayerInGlobalList()
    {
        if (b_addPlayerInList && GetStageController() != null)
        {
            b_addPlayerInList = false;
            GetStageController().AddRemoveCharacters(this, true);
        }
    }

    /// <summary>
    /// Returns the literal string "null", not a null reference, when no weapon is held or its type
    /// has no case here.
    /// </summary>
    public string GetCurrentItemBaseName()
    {
        string baseName = "null";
        if (GetCurrentWeapon() != null)
        {
            ItemWeapon weapon = GetCurrentWeapon();
            switch (weapon.GetWeaponType())
            {
                case ItemWeapon.WEAPON_TYPE.PIPE:
                    {
                        baseName = info_animations.str_pipe;
                        break;
                    }
                case ItemWeapon.WEAPON_TYPE.KNIFE:
                    {
                        baseName = info_animations.str_knife;
                        break;
                    }
                case ItemWeapon.WEAPON_TYPE.BOTTLE:
                    {
                        baseName = info_animations.str_bottle;
                        break;
                    }
                case ItemWeapon.WEAPON_TYPE.BROKEN_BOTTLE:
                    {
                        baseName = info_animations.str_brokenBottle;
                        break;
                    }
                case ItemWeapon.WEAPON_TYPE.BAT:
                    {
                        baseName = info_animations.str_bat;
                        break;
                    }
            }
        }

        return baseName;
    }

    public bool GetAnimatedStun()
    {
        return b_stunAnim;
    }

    public void ForceRun(bool inRun)
    {
        InRun = inRun;
    }

    public void DisableReceiveHit(bool disable)
    {
        b_disableReceiveHit = disable;
    }

    public bool GetDisabledReceiveHit()
    {
        return b_disableReceiveHit;
    }

    public int GetCharacterId()
    {
        return i_characterID;
    }

    public void DisableOnlineMode(bool disable)
    {
        b_disableOnlineUpdate = disable;
    }

    public bool GetDisabledOnlineUpdate()
    {
        return b_disableOnlineUpdate;
    }

    public void DisableVOsAndRPCs(bool disable)
    {
        b_disableVOAndRPCs = disable;
    }

    public bool GetDisabledVosAndRPCs()
    {
        return b_disableVOAndRPCs;
    }

    /// <summary>
    /// StopAllCoroutines stops every coroutine on this component, not only the one driving the
    /// current action.
    /// </summary>
    public void StopCurrentAction()
    {
        f_currentTimeToResetAction = 0;
        StopAllCoroutines();
        SetInAction(false);
    }

    public void MakeInvincible(bool invincible)
    {
        b_invincible = invincible;
    }

    public bool GetInvincible()
    {
        return b_invincible;
    }

    /// <summary>
    /// Sends action code 12 through MakeAction with an empty attack list. The timestamp is set one
    /// f_timeBetweenActions before the current level time.
    /// </summary>
    public void MakeBlock()
    {
        ActionStruct info = new ActionStruct();
        info.i_action = 12;
        info.f_timeToCallNextAction = Time.timeSinceLevelLoad - f_timeBetweenActions;
        info.list_attackTypes = new System.Collections.Generic.List<AttackInfo.ATTACK_TYPE>();
        MakeAction(info, false, false);
    }

    /// <summary>
    /// Builds the same request as MakeBlock, with action code 13.
    /// </summary>
    public void CancelBlock()
    {
        ActionStruct info = new ActionStruct();
        info.i_action = 13;
        info.f_timeToCallNextAction = Time.timeSinceLevelLoad - f_timeBetweenActions;
        info.list_attackTypes = new System.Collections.Generic.List<AttackInfo.ATTACK_TYPE>();
        MakeAction(info, false, false);
    }

    public bool InBlock()
    {
        if (GetPlayerState() == PLAYER_STATE.BLOCK)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Does nothing when the sources list is missing, the bank id is NONE, the clip is null, or the
    /// channel has no source. Playback volume comes from the saved SFX preference. With
    /// playOnSpeaker, the clip is also played on the input device when the current user input
    /// implements Platform.IPlatformInput.
    /// </summary>
    public void PlayAudio(AudioClip clip, int channel, bool playOnSpeaker = false)
    {
        if (list_sources == null || enum_bankId == AudioBank.BANK_ID.NONE || clip == null)
        {
            return;
        }

        if (channel >= list_sources.Count)
        {
            return;
        }

        if (list_sources[channel] == null)
        {
            return;
        }

        if (clip != null)
        {
            list_sources[channel].PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
            if (playOnSpeaker && GetPlayerInput() != null && GetPlayerInput().GetCurrentUserInput() != null && GetPlayerInput().GetCurrentUserInput() is Platform.IPlatformInput)
            {
                Platform.IPlatformInput platform = (Platform.IPlatformInput)GetPlayerInput().GetCurrentUserInput();
                if (platform != null)
                {
                    platform.PlayAudio(clip);
                }
            }
        }
    }

    /// <summary>
    /// Resolves the clip from the player's audio bank by sfx id, then follows the same guards and
    /// speaker rule as the clip overload.
    /// </summary>
    public void PlayAudio(PlayerAudioBank.PLAYERS_SFX sfx, int channel, bool playOnSpeaker = false)
    {
        if (list_sources == null || GetAudioBank() == null || enum_bankId == AudioBank.BANK_ID.NONE)
        {
            return;
        }

        if (channel >= list_sources.Count)
        {
            return;
        }

        if (list_sources[channel] == null)
        {
            return;
        }

        PlayerAudioBank bank = GetAudioBank();
        AudioClip clip = bank.GetAudioClip(sfx);
        if (clip != null)
        {
            list_sources[channel].PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
            if (playOnSpeaker && GetPlayerInput() != null && GetPlayerInput().GetCurrentUserInput() != null && GetPlayerInput().GetCurrentUserInput() is Platform.IPlatformInput)
            {
                Platform.IPlatformInput platform = (Platform.IPlatformInput)GetPlayerInput().GetCurrentUserInput();
                if (platform != null)
                {
                    platform.PlayAudio(clip);
                }
            }
        }
    }

    /// <summary>
    /// Resolves the clip from the attack audio setup and turns off looping on the source before
    /// playing it once.
    /// </summary>
    public override void PlayAudio(AttackAudioSetup setup, int channel, bool playOnSpeaker = false)
    {
        if (list_sources == null || GetAudioBank() == null || enum_bankId == AudioBank.BANK_ID.NONE)
        {
            return;
        }

        if (channel >= list_sources.Count)
        {
            return;
        }

        if (list_sources[channel] == null)
        {
            return;
        }

        AudioClip clip = GetAudioBank().GetAudioClip(setup);
        if (clip != null)
        {
            list_sources[channel].loop = false;
            list_sources[channel].PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
            if (playOnSpeaker && GetPlayerInput() != null && GetPlayerInput().GetCurrentUserInput() != null && GetPlayerInput().GetCurrentUserInput() is Platform.IPlatformInput)
            {
                Platform.IPlatformInput platform = (Platform.IPlatformInput)GetPlayerInput().GetCurrentUserInput();
                if (platform != null)
                {
                    platform.PlayAudio(clip);
                }
            }
        }
    }

    /// <summary>
    /// Skips the call when the requested icon is already shown, unless forceSet is true. The icon
    /// is recorded before the switch. Only WAITING resets the head icon colour to white and shows
    /// the waiting box; every other icon hides it. WAITING and NONE both play the Void clip.
    /// </summary>
    public void ShowHeadIcon(PLAYER_HEAD_ICON icon, bool forceSet = false)
    {
        if (spr_headIcon == null || sprAnim_anim == null || (enum_currentIcon == icon && !forceSet))
        {
            return;
        }

        enum_currentIcon = icon;

        switch (icon)
        {
            case PLAYER_HEAD_ICON.P1:
            {
                sprAnim_anim.PlayFromFrame("P1", 0);
                ShowWaitingBox2(false);
                break;
            }
            case PLAYER_HEAD_ICON.P2:
            {
                sprAnim_anim.PlayFromFrame("P2", 0);
                ShowWaitingBox2(false);
                break;
            }
            case PLAYER_HEAD_ICON.P3:
            {
                sprAnim_anim.PlayFromFrame("P3", 0);
                ShowWaitingBox2(false);
                break;
            }
            case PLAYER_HEAD_ICON.P4:
            {
                sprAnim_anim.PlayFromFrame("P4", 0);
                ShowWaitingBox2(false);
                break;
            }
            case PLAYER_HEAD_ICON.ITEM:
            {
                sprAnim_anim.PlayFromFrame("ItemArea", 0);
                ShowWaitingBox2(false);
                break;
            }
            case PLAYER_HEAD_ICON.WAITING:
            {
                sprAnim_anim.PlayFromFrame("Void", 0);
                spr_headIcon.color = Color.white;
                ShowWaitingBox2(true);
                break;
            }
            case PLAYER_HEAD_ICON.NONE:
            {
                sprAnim_anim.PlayFromFrame("Void", 0);
                ShowWaitingBox2(false);
                break;
            }
        }
    }

    /// <summary>
    /// Stores the index that ShowMyPlayerIcon maps to a head icon.
    /// </summary>
    public void SetControllerNumber(int num)
    {
        i_myPlayerIndex = num;
    }

    /// <summary>
    /// Indices 0 to 3 map to P1 to P4. Any other index falls through to NONE, which plays the Void
    /// clip.
    /// </summary>
    public void ShowMyPlayerIcon()
    {
        PLAYER_HEAD_ICON playerIcon = PLAYER_HEAD_ICON.NONE;
        switch (i_myPlayerIndex)
        {
            case 0:
            {
                playerIcon = PLAYER_HEAD_ICON.P1;
                break;
            }
            case 1:
            {
                playerIcon = PLAYER_HEAD_ICON.P2;
                break;
            }
            case 2:
            {
                playerIcon = PLAYER_HEAD_ICON.P3;
                break;
            }
            case 3:
            {
                playerIcon = PLAYER_HEAD_ICON.P4;
                break;
            }
        }
        ShowHeadIcon(playerIcon);
    }

    /// <summary>
    /// The flag records the requested state even when go_waiting is not assigned, so GetWaitingBox
    /// reports the request rather than the object's state.
    /// </summary>
    public void ShowWaitingBox2(bool show)
    {
        if (go_waiting != null)
        {
            go_waiting.SetActive(show);
        }
        b_waitingBox = show;
    }

    public bool GetWaitingBox()
    {
        return b_waitingBox;
    }

    /// <summary>
    /// True once the fidget countdown reaches zero or below; ResetFidgetTime restarts it from
    /// f_fidgetTime.
    /// </summary>
    public bool GetInFidget()
    {
        if (f_currentTimeToFidget <= 0)
        {
            return true;
        }

        return false;
    }

    public void ResetFidgetTime()
    {
        f_currentTimeToFidget = f_fidgetTime;
    }

    public void DisableFidget(bool disable)
    {
        b_disableFidget = disable;
    }

    public bool GetDisabledFidget()
    {
        return b_disableFidget;
    }
    
    public void DisableWallCollision(bool disable)
    {
        b_disableWallCollision = disable;
    }
    
    public bool GetDisabledWallCollision()
    {
        return b_disableWallCollision;
    }

    public CollisionStruct GetCurrentCollisionStruct()
    {
        return collisionStruct_lastCollision;
    }

    /// <summary>
    /// Looks up the stage controller lazily. On the first successful find, it registers the player
    /// in the global list, registers the camera shake and subscribes the stage's Playerkiller to
    /// MY_KILLER. Because the field is set first, the nested call from AddPlayerInGlobalList
    /// returns it without searching again, and these steps run once. While no controller exists,
    /// every call searches the scene again.
    /// </summary>
    public override StageController GetStageController()
    {
        if (stageController_stageController == null)
        {
            stageController_stageController = FindObjectOfType<StageController>();
            if (stageController_stageController != null)
            {
                AddPlayerInGlobalList();
                RegisterShakeCam();

                MY_KILLER += stageController_stageController.Playerkiller;
            }
        }

        return stageController_stageController;
    }

    /// <summary>
    /// Found lazily unless SetStageReferences supplies it. Setting null makes the next call search
    /// the scene again.
    /// </summary>
    public StageReferences GetStageReferences()
    {
        if (stageRef_stageReferences == null)
        {
            stageRef_stageReferences = FindObjectOfType<StageReferences>();
        }
        return stageRef_stageReferences;
    }

    public void SetStageReferences(StageReferences references)
    {
        stageRef_stageReferences = references;
    }

    /// <summary>
    /// The scene lookup runs only outside VERSUS mode and only while no special content is stored.
    /// In VERSUS mode, whatever is already stored is returned, which may be null.
    /// </summary>
    public SpecialContent GetSpecialContent()
    {
        if (info_attacks != null && GameState.currentPlayMode != GameState.Game_Mode.VERSUS && info_attacks.specialContent_specials == null)
        {
            info_attacks.specialContent_specials = FindObjectOfType<SpecialContent>();
        }

        return info_attacks.specialContent_specials;
    }
}
