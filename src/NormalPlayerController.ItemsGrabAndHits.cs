/*
 * Handles a player's item pickups, weapon drop and throw, grab/capture pairing, hit validation and
 * damage, plus lazy lookup of the audio bank, game session and network event manager. CatchItem
 * sends each item down a branch by its subtype, and a caught weapon stays in weapon_curretWeapon
 * until DropItem or ThrowItem releases it. GrabPlayer and CapturedByPlayer link two controllers
 * through controller_playerCapturedByMe and controller_playerWhoCapturedMe, and BreakGrab unlinks
 * both sides. GenericHitConfirmation decides whether an attack may land, ReceiveHit applies
 * damage, stun or death and then sends at most one RPC, and ConfirmHit updates the attacker's
 * combo timers, points and weapon. The blockRpc parameters suppress the outgoing RPC while still
 * applying the local effects.
 */
using System;
using UnityEngine;

public partial class NormalPlayerController : PlayerController
{

    //getters and setters
    public PlayerAudioBank GetAudioBank()
    {
        // The bank is looked up lazily: first through the stage controller's master audio bank,
        // then by searching the scene. While nothing is found, this lookup runs again on every
        // call.
        if (audioBank_myBank == null)
        {
            bool findAudioBank = false;
            if (GetStageController() != null && GetStageController().GetMasterAudioBank() != null)
            {
                audioBank_myBank = stageController_stageController.GetMasterAudioBank().GetAudioBank(enum_bankId);
                findAudioBank = true;
            }

            if (!findAudioBank)
            {
                MasterAudioBank localBank = FindObjectOfType<MasterAudioBank>();
                if (localBank != null)
                {
                    audioBank_myBank = localBank.GetAudioBank(enum_bankId);
                }
            }
        }


        // The cast result is cached only once. If the found bank is not a PlayerAudioBank,
        // pab_playerAudioBank stays null and that null is returned on every call.
        if (audioBank_myBank != null && pab_playerAudioBank == null && audioBank_myBank is PlayerAudioBank)
        {
            pab_playerAudioBank = (PlayerAudioBank)audioBank_myBank;
        }

        return pab_playerAudioBank;
    }

    public GameSession GetGameSession()
    {
        // In VERSUS mode the scene search is skipped, so the result is null unless the field was
        // assigned elsewhere.
        if (gs_gameSession == null && GameState.currentPlayMode != GameState.Game_Mode.VERSUS)
        {
            gs_gameSession = FindObjectOfType<GameSession>();
        }

        return gs_gameSession;
    }
    public NetworkEventManager GetNetworkEventManager()
    {
        // The manager is only searched for while online. Offline, the field is returned as it
        // stands, which is null unless it was assigned elsewhere.
        if (nem_eventManager == null && GameState.isOnline)
        {
            nem_eventManager = FindObjectOfType<NetworkEventManager>();
        }

        return nem_eventManager;
    }

    //item
    public void CatchItem(Item item, bool blockRpc = false)
    {
        // Rejects null items, items that already have an owner, items already marked in use and
        // blocked items, before any state changes.
        if (item == null)
        {
            return;
        }

        if (item.GetPlayerOwner() != null)
        {
            return;
        }

        if (item.GetItemInUse())
        {
            return;
        }

        if (item.GetBlockedItem())
        {
            return;
        }

        // A true flag blocks catching. The weapon branch below sets it to true, so once a weapon
        // is taken, every later catch returns here until AuthorizeCatchItem(false) is called.
        if (GetAuthorizeCatchItem())
        {
            return;
        }

        // The item is marked in use before branching, so an overlapping second catch of the same
        // item fails the GetItemInUse check above.
        SetItemInFoot(null);
        item.SetItemInUse(true);

        // GET_ITEM fires for every item that passed the guards, including a weapon the
        // broken-weapon check below then refuses.
        if (GET_ITEM != null)
        {
            GET_ITEM(this, item.GetItemType());
        }

        if (item is ItemResources)
        {
            ItemResources itemR = (ItemResources)item;

            if (itemR != null)
            {
                bool addPoints = false;
                bool food = false;

                // With positive f_life the item counts as food. For example, life 80, max 100 and
                // f_life 30 clamps to 100 and gives no points. At full life the item gives
                // i_points instead of healing. Non-food items always give points.
                if (itemR.f_life > 0)
                {                    
                    food = true;

                    if (CurrentLife == GetMaxLife())
                    {
                        addPoints = true;
                    }
                    else
                    {
                        CurrentLife = Mathf.Clamp(CurrentLife + itemR.f_life, 0, GetMaxLife());
                    }
                }
                else
                {
                    addPoints = true;
                }

                // Special is added for every resource item, whether or not it healed, and is
                // clamped to 0 through GetMaxSpecial.
                CurrentSpecial = Mathf.Clamp(CurrentSpecial + itemR.f_special, 0, GetMaxSpecial());

                if (addPoints)
                {
                    AddPoints(itemR.i_points);
                }

                if (food)
                {
                    PlayAudio(PlayerAudioBank.PLAYERS_SFX.GET_FOOD, 1, true);
                }
                else
                {
                    PlayAudio(PlayerAudioBank.PLAYERS_SFX.GET_POINTS, 1, true);
                }


                // The catch is broadcast only when not suppressed and only from the side that owns
                // the item.
                if (!blockRpc)
                {
                    if (item.GetItemIsOwner())
                    {
                        RPCSendPlayerCatchItem(item);
                    }
                }

             
                // Only the owning player's instance asks the item to destroy itself over the
                // network.
                if (GetPlayerIsOwner())
                {
                    itemR.RPCSendDestroy();
                }
            }
        }
        else if (item is ItemWeapon)
        {
            ItemWeapon itemW = (ItemWeapon)item;

            if (itemW != null)
            {
                // A broken weapon is not taken, and the player keeps whatever weapon it already
                // holds.
                if (!itemW.WeaponIsBroken())
                {
                    // The previous weapon is released first. DropItem only acts on the owning
                    // instance, and it also clears the item-in-foot reference.
                    DropItem();
                    AuthorizeCatchItem(true);

                    weapon_curretWeapon = itemW;
                    weapon_curretWeapon.HideWeapon(false);
                    weapon_curretWeapon.SetPlayerOwner(this);

                    if (!blockRpc)
                    {
                        if (weapon_curretWeapon.GetItemIsOwner())
                        {
                            RPCSendPlayerCatchItem(item);
                        }
                    }
                }
            }
        }
        else if (item is ItemNewStage)
        {
            // A stage item changes no stats. It only plays the points sound, is broadcast, and is
            // destroyed by the owner.
            ItemNewStage itemNS = (ItemNewStage)item;

            if (itemNS != null)
            {
               

                PlayAudio(PlayerAudioBank.PLAYERS_SFX.GET_POINTS, 1, true);

                if (!blockRpc)
                {
                    if (item.GetItemIsOwner())
                    {
                        RPCSendPlayerCatchItem(item);
                    }
                }

    
                if (GetPlayerIsOwner())
                {
                    itemNS.RPCSendDestroy();
                }
            }
        }

    }
    public void DropItem()
    {
        // Non-owner instances return here and leave weapon_curretWeapon untouched.
        if (!GetPlayerIsOwner())
        {
            return;
        }

        if (weapon_curretWeapon != null)
        {
            // The release point is the center anchor when it is set, otherwise the player's own
            // position.
            Vector3 worldPosition = transform.position;
            if (info_anchors.go_centerAnchor != null)
            {
                worldPosition = info_anchors.go_centerAnchor.transform.position;
            }

            // The ground target is the ground reference lowered by 2 units. ThrowItem uses the
            // same offset.
            Vector2 groundPosition = GetGroundReference();
            groundPosition.y -= 2;


            // The weapon's drop counter is decremented before it is released.
            weapon_curretWeapon.DecrementDrop();

            // The weapon receives the opposite of the facing direction, while ThrowItem passes the
            // facing direction itself. The same values go to the RPC so remote copies repeat the
            // drop.
            weapon_curretWeapon.DropItem(worldPosition, groundPosition, !OrientationIsRight, false);
            RPCSendPlayerDropItem(worldPosition, groundPosition, !OrientationIsRight);
        }

        // The weapon reference is cleared even when no weapon was held.
        weapon_curretWeapon = null;
        SetItemInFoot(null);
    }
    public void ThrowItem()
    {
        if (!GetPlayerIsOwner())
        {
            return;
        }

        if (weapon_curretWeapon != null)
        {
            Vector3 worldPosition = transform.position;
            // The launch point comes from a "P_BULLET" custom collider on the current sprite
            // frame, with its x mirrored when facing left. For example, at x 10 with origin x 3,
            // the point is 13 facing right and 7 facing left. If there are several such colliders
            // the last one wins, and if there are none the player's position is used.
            foreach (tk2dSpriteColliderDefinition col in GetPlayerAnimation().GetSprite().CurrentSprite.customColliders)
            {
                switch (col.name)
                {
                    case "P_BULLET":
                        {
                            Vector3 tmp = transform.position + col.origin;

                            if (!OrientationIsRight)
                            {
                                tmp.x = transform.position.x - col.origin.x;
                            }

                            worldPosition = tmp;
                        }
                        break;
                }
            }

            // The ground target is lowered by 2 units, matching DropItem.
            Vector2 groundPosition = GetGroundReference();
            groundPosition.y -= 2;


            weapon_curretWeapon.ThrowWeapon(worldPosition, groundPosition, OrientationIsRight, false);
            RPCSendPlayerThrownItem(worldPosition, groundPosition, OrientationIsRight);
        }

        weapon_curretWeapon = null;
        SetItemInFoot(null);
    }
    public ItemWeapon GetCurrentWeapon()
    {
        return weapon_curretWeapon;
    }
    
    public void AuthorizeCatchItem(bool authorizeCatchItem)
    {
        b_authorizeCatchItem = authorizeCatchItem;
    }
    public bool GetAuthorizeCatchItem()
    {
        return b_authorizeCatchItem;
    } 

    public void SetItemInFoot(Item item)
    {
        item_inBase = item;
    }
    public Item GetItemInFoot()
    {
        return item_inBase;
    }

    /// <summary>
    /// Draws editor markers for the anchors, pivots and online move target. Positions add each
    /// anchor's localPosition to the player's world position, and the marker size is 5 times
    /// f_gizmosSize.
    /// </summary>
    void OnDrawGizmos()
    {
        if (b_blockGizmos)
        {
            return;
        }

        Gizmos.color = Color.white;

        float offset = 5 * f_gizmosSize;

        Vector3 lineA, lineB;
        lineA = Vector3.zero;
        lineB = Vector3.zero;

        // The lower-left anchor is drawn as a corner pointing right and up, and the upper-right
        // anchor as a corner pointing left and down.
        if (info_anchors.go_lowerLeftAnchor != null)
        {
            lineA = transform.position + info_anchors.go_lowerLeftAnchor.transform.localPosition;
            lineB = new Vector3((lineA.x + (offset)), lineA.y, lineA.z);

            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3(lineA.x, (lineA.y + offset), lineA.z);

            Gizmos.DrawLine(lineA, lineB);
        }


        if (info_anchors.go_upperRightAnchor != null)
        {
            lineA = transform.position + info_anchors.go_upperRightAnchor.transform.localPosition;
            lineB = new Vector3((lineA.x - (offset)), lineA.y, lineA.z);

            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3(lineA.x, (lineA.y - offset), lineA.z);

            Gizmos.DrawLine(lineA, lineB);
        }

        // The center anchor is drawn as a white cross.
        if (info_anchors.go_centerAnchor != null)
        {
            lineA = transform.position + info_anchors.go_centerAnchor.transform.localPosition; 
            lineB = new Vector3((lineA.x + (offset)), lineA.y, lineA.z);

            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3((lineA.x - (offset)), lineA.y, lineA.z);

            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3(lineA.x, (lineA.y + offset), lineA.z);

            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3(lineA.x, (lineA.y - offset), lineA.z);

            Gizmos.DrawLine(lineA, lineB);    
        }

        // The captured pivot is shown as a translucent red square with a solid outline, and only
        // while CAPTURED.
        if (go_capturedPivo != null && GetPlayerState() == PLAYER_STATE.CAPTURED)
        {
            lineA = transform.position + go_capturedPivo.transform.localPosition;
            lineB = new Vector3((lineA.x + (offset)), lineA.y, lineA.z);

            Gizmos.color = new Color(1, 0, 0, 0.3f);
            Gizmos.DrawCube(lineA, new Vector3(offset, offset, 0));

            Gizmos.color = new Color(1, 0, 0, 1);
            Gizmos.DrawWireCube(lineA, new Vector3(offset, offset, 0));
        }

        // The grab pivot is shown as a yellow cross, and only while GRAB.
        if (go_grabPivo != null && GetPlayerState() == PLAYER_STATE.GRAB)
        {
            Gizmos.color = new Color(1, 1, 0, 1);
            lineA = transform.position + go_grabPivo.transform.localPosition;
            lineB = new Vector3((lineA.x + (offset)), lineA.y, lineA.z);

            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3((lineA.x - (offset)), lineA.y, lineA.z);

            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3(lineA.x, (lineA.y + offset), lineA.z);

            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3(lineA.x, (lineA.y - offset), lineA.z);

            Gizmos.DrawLine(lineA, lineB);     
        }

        // A zero vector counts as no online move target, so nothing is drawn for it.
        if (v2_targetPositionForOnlineMove != Vector2.zero)
        {
            Gizmos.color = Color.cyan;

            lineA = v2_targetPositionForOnlineMove;
            lineB = new Vector3((lineA.x + (offset)), lineA.y, lineA.z);

            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3((lineA.x - (offset)), lineA.y, lineA.z);
            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3(lineA.x, (lineA.y + offset), lineA.z);
            Gizmos.DrawLine(lineA, lineB);

            lineB = new Vector3(lineA.x, (lineA.y - offset), lineA.z);
            Gizmos.DrawLine(lineA, lineB);
        }
    }


    //grab
    public override void GrabPlayer(PlayerController capturedPlayer, bool blockRpc = false)
    {
        // A null target is ignored without touching any state.
        if (capturedPlayer == null)
        {
            return;
        }

        // Any existing pairing is cleared first, on both sides, and a break RPC is sent if a
        // partner existed. BreakGrab also sets the state to IDLE, which is why GRAB is set further
        // down.
        BreakGrab(true, false);
        ResetToIdle();
        ForceAdjustPivos();
        
        // The captured side runs its own BreakGrab inside CapturedByPlayer, so the link to it is
        // stored only after that call.
        capturedPlayer.CapturedByPlayer(this);
        controller_playerCapturedByMe = capturedPlayer;

        // The break timer starts at full length. ConfirmHit refills it on each hit landed while
        // grabbing.
        f_currentTimeToBreakGrab = info_grabInfo.f_timeToBreakGrab;


        // The grab is a front grab unless both players face the same way. For example, a grabber
        // facing right and a target facing left gives true, and both facing right gives false.
        b_frontGrab = true;
        if (OrientationIsRight && capturedPlayer.OrientationIsRight)
        {
            b_frontGrab = false;
        }
        else if (!OrientationIsRight && !capturedPlayer.OrientationIsRight)
        {
            b_frontGrab = false;
        }

        enum_playerState = PLAYER_STATE.GRAB;
        i_capturedPlayerLayerBonus = 0;

        if (!blockRpc)
        {
            RPCSendPlayerGrabPlayer();
        }
    }
    public override void CapturedByPlayer(PlayerController playerWhoCapturedMe)
    {
        // BreakGrab nulls controller_playerWhoCapturedMe at its end, so the captor must be
        // assigned after it, never before.
        BreakGrab(true, false);
        controller_playerWhoCapturedMe = playerWhoCapturedMe;


        if (b_lockedYReferenceForGroundPosition)
        {
            transform.position = new Vector3(transform.position.x, f_lastYReference, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(transform.position.x, GetGroundReference().y, transform.position.z);
        }

        ResetToIdle();
        ForceAdjustPivos();


        // Any stun built up before the capture is discarded.
        CurrentStun = 0;

        enum_playerState = PLAYER_STATE.CAPTURED;
        SetCapturedState(CAPTURED_STATE.NORMAL);

        // The ground y is locked to the captor's ground reference, and BreakGrab clears the lock
        // again. CapturedMovimentationXY runs last, after the state and ground reference are set.
        b_lockedYReferenceForGroundPosition = true;
        f_lastYReference = playerWhoCapturedMe.GetGroundReference().y;
        SetYGroundReference(f_lastYReference);

        CapturedMovimentationXY();
    }
    public override void BreakGrab(bool selfCall = true, bool blockRpc = false)
    {
        // Any state except GRAB (including CAPTURED) also clears the attack flag and the captured
        // sub-state.
        if (GetPlayerState() != PLAYER_STATE.GRAB)
        {
            AttackInAction = false;
            SetCapturedState(CAPTURED_STATE.NORMAL);
        }

        // Whatever the player holds is dropped on every break. This has effect only on the owning
        // instance.
        DropItem();
     

        // The ground lock, break timer and escape-move count are reset, so the next grab or
        // capture starts fresh.
        b_lockedYReferenceForGroundPosition = false;
        f_lastYReference = 0;
        f_currentTimeToBreakGrab = 0;
        i_currentMovesToBreakCapture = 0;

        SetThrown(false);


        // With selfCall true, this side tells its partner with selfCall false, and the partner
        // does not call back, which ends the mutual recursion. The RPC is sent only when a partner
        // existed and blockRpc is false.
        if (selfCall)
        {
            if (GetPlayerState() == PLAYER_STATE.CAPTURED)
            {
                enum_playerState = PLAYER_STATE.IDLE;
               

                if (controller_playerWhoCapturedMe != null)
                {
                    controller_playerWhoCapturedMe.BreakGrab(false, false);

                    if (!blockRpc)
                    {
                        RPCSendPlayerBreakGrab();
                    }
                }
            }
            else
            {
                enum_playerState = PLAYER_STATE.IDLE;

                if (GetPlayerCapturedByMe() != null)
                {
                    GetPlayerCapturedByMe().BreakGrab(false, false);
                 

                    if (!blockRpc)
                    {
                        RPCSendPlayerBreakGrab();
                    }
                }
            }

        }
        else
        {
            // A partner-initiated break only returns this side to IDLE.
            enum_playerState = PLAYER_STATE.IDLE;
        }

        // Both links are cleared on every path, so a stale partner is never kept.
        controller_playerCapturedByMe = null;
        controller_playerWhoCapturedMe = null;
    }


    //hit	
    public override bool GenericHitConfirmation(AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference)
    {
        // Returns true only when the attacker is on the opposing side (or friendly fire is on),
        // the target shares its lane and is hittable, and neither the height rule nor this
        // player's defense rejects it.
        bool validHit = false;

        // The default lane limits are the PlayerColliderInfo constants. An attack with
        // b_enableCustomLane replaces them with its own.
        float laneLowerLimit = PlayerColliderInfo.C_f_contactLowerLane;
        float laneUpperLimit = PlayerColliderInfo.C_f_contactUpperLane;

        bool ignoreDamageForMultiHit = false;

        if (attackInfo != null)
        {
            ignoreDamageForMultiHit = attackInfo.GetIgnoreDamageForMultiHit(this);

            if (attackInfo.GetAttackConfigurations() != null)
            {
                if (attackInfo.GetAttackConfigurations().b_enableCustomLane)
                {
                    laneLowerLimit = attackInfo.GetAttackConfigurations().f_lowerLane;
                    laneUpperLimit = attackInfo.GetAttackConfigurations().f_upperLane;
                }
            }
        }

        bool checkLane = CheckObjectInLane(otherGroundReference, laneLowerLimit, laneUpperLimit);

        if (checkLane)
        {
            // Stun, recovery, being thrown, remaining invincibility time, disabled hits,
            // invincibility and a multi-hit ignore each make the hit invalid.
            if (GetPlayerState() != PLAYER_STATE.STUN && GetPlayerState() != PLAYER_STATE.RECOVERY
                && !GetThrown()
                && GetInvincibilityTime() <= 0
                && !GetDisabledReceiveHit()
                && !GetInvincible()
                && !ignoreDamageForMultiHit)
            {
                // An enemy attacker hits this player only if this player is not an enemy, and a
                // non-enemy attacker hits only enemies. Friendly fire makes either case valid.
                if (isEnemy)
                {
                    if (!PlayerIsEnemy() || friendlyFire)
                    {
                        validHit = true;
                    }
                }
                else if (!isEnemy)
                {
                    if (PlayerIsEnemy() || friendlyFire)
                    {
                        validHit = true;
                    }
                }


                if (attackInfo != null && attackInfo.GetAttackConfigurations() != null)
                {
                    AttackConfigurations attackConfig = attackInfo.GetAttackConfigurations();

                    // The checks from here on can only turn validHit false. A non-negative
                    // f_height spares an airborne target higher than it: f_height 4 at height 5
                    // misses. A negative f_height spares a target closer to the ground than its
                    // magnitude: f_height -2 misses at height 1 and hits at 3.
                    if (attackConfig.b_heightDamage)
                    {
                        float distance = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);

                        if (attackConfig.f_height >= 0)
                        {
                            if (InAir && distance > attackConfig.f_height)
                            {
                                validHit = false;
                            }
                        }
                        else if (attackConfig.f_height < 0)
                        {
                            if (distance < Mathf.Abs(attackConfig.f_height))
                            {
                                validHit = false;
                            }
                        }
                       
                    }

                    // While this player is attacking, an incoming i_attack below its own attack's
                    // i_defense is rejected. For example, 2 against 3 misses, while equal values
                    // still hit.
                    if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null)
                    {
                        if (attackConfig.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense)
                        {
                            validHit = false;
                        }
                    }


                }
            }
        }


        return validHit;
    }
    public override void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound, bool validHit, bool stopMovimentation)
    {
        // The hit is confirmed first. The flag is then stored in b_lastHitBoss and, when true,
        // forced movement is halted.
        ConfirmHit(myCollider, otherCollider, other, playSound, validHit);
        b_lastHitBoss = stopMovimentation;

        if (stopMovimentation)
        {
            StopForcedMovimentationValues();
        }
    }
    public override void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound)
    {
        // This overload always treats the hit as valid.
        ConfirmHit(myCollider, otherCollider, other, playSound, true);
    }
    public override void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound, bool validHit)
    {
        if (GetLastAttackInfo() != null)
        {
            if (GetLastAttackInfo().GetAttackConfigurations() != null)
            {
                // Each confirmation reloads the combo windows from the last attack's
                // configuration.
                f_currentTimeToEnableNextComboAttack = GetLastAttackInfo().GetAttackConfigurations().f_timeToEnableNextComboAttack;
                f_currentTimeToDisableCombo = GetLastAttackInfo().GetAttackConfigurations().f_timeToDisableCombo;


                if (GetPlayerIsOwner())
                {
                    if (GetLastAttackInfo().GetAttackConfigurations().b_consumeResourcesInHit)
                    {
                        if (b_missAttack)
                        {

                            if (GetPlayerIsOwner())
                            {
                                CurrentLife -= GetLastAttackInfo().GetAttackConfigurations().f_life;
                                CurrentSpecial -= GetLastAttackInfo().GetAttackConfigurations().f_special;
                            }
                        }
                    }
                }


            }

            if (playSound)
            {
                PlayConfirmHitSound(GetLastAttackInfo());
            }
           
        }

        // Only a valid hit raises CONFIRM_HIT, adds 10 points and restarts the clear-hits timer.
        // The hit count grows only on the owner.
        if (validHit)
        {
            if (CONFIRM_HIT != null)
            {
                CONFIRM_HIT(this, other);
            }
            AddPoints(10);

            if (GetPlayerIsOwner())
            {
                i_hitCount++;
            }

            f_currentTimeToClearHits = f_timeToClearHitCounts;
        }

        // These flags are set even for an invalid hit.
        HitConfirmation = true;
        b_hitConfirmationForCombo = true;
        b_missAttack = false;


        // In GRAB each hit adds to the grab hit count, refills the break timer and zeroes the
        // combo-disable timer.
        if (GetPlayerState() == PLAYER_STATE.GRAB)
        {
            i_currentGrabHits++;
        }

        if (GetPlayerState() == PLAYER_STATE.GRAB)
        {
            f_currentTimeToBreakGrab = info_grabInfo.f_timeToBreakGrab;
            f_currentTimeToDisableCombo = 0;
        }

        // Holding a weapon cancels the combo flag set above and passes damage to the weapon. Blitz
        // punches and kicks use f_hitBlitzDamage instead of f_hitDamage.
        if (GetCurrentWeapon() != null)
        {
            b_hitConfirmationForCombo = false;
            float damage = GetCurrentWeapon().f_hitDamage;

            if (GetLastAttackInfo() != null)
            {
                if (GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.BLITZ_PUNCH || GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.BLITZ_KICK)
                {
                    damage = GetCurrentWeapon().f_hitBlitzDamage;
                }
            }

            GetCurrentWeapon().ConfirmHit(damage, false, GetPointOfContact(otherCollider, myCollider));
        }

    }

    public override bool ReceiveHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, AttackInfo receivedAttackInfo, Vector3 damageOrigin = default(Vector3), bool forceHitSuccess = false, bool blockRPC = false)
    {
        // Several states are captured before anything changes: whether the player was already in
        // RECEIVE_DAMAGE, friendly fire, and the life and stun before the hit. These later decide
        // which RPC is sent and what it carries.
        bool wasReceivingDamage = GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE;
        bool mePlayerStunPreviously = false;
        bool mePlayerStunNow = false;
        bool deathNow = false;
        bool friendlyFireXsOn = false;
        bool friendlyFire = false;
        bool enemyIsPlayerOrBoss = false;

        if (GameState.isOnline && GetNetworkEventManager() != null)
        {
            // When online, friendly fire or VERSUS mode removes the repeat-hit filter on the
            // damage RPC below.
            if (GetNetworkEventManager().IsFriendlyFireOn || GameState.currentPlayMode == GameState.Game_Mode.VERSUS)
            {
                friendlyFireXsOn = true;
            }
        }

        float lifeBeforeHit = CurrentLife;
        float stunBeforeHit = CurrentStun;

        // A missing attack or configuration returns false with no change.
        if (receivedAttackInfo == null)
        {
            return false;
        }

        AttackConfigurations attackConfig = receivedAttackInfo.GetAttackConfigurations();


        if (attackConfig == null)
        {
            return false;
        }

        // These two flags are copied before the invincibility checks, so they are overwritten even
        // when the hit is then refused.
        b_shakeCamInNextGroundTouch = attackConfig.b_shakeCam;
        b_stunAirDamage = attackConfig.b_stunAirDamage;

   

        bool hitWithSpecial = receivedAttackInfo.enum_attackType == AttackInfo.ATTACK_TYPE.SPECIAL_SCREEN ? true : false;

        // Invincibility time, stun, recovery, dead time and an earlier hit in this frame refuse
        // the hit unless forceHitSuccess is set.
        if (GetInvincibilityTime() > 0
            || GetPlayerState() == PLAYER_STATE.STUN || GetPlayerState() == PLAYER_STATE.RECOVERY || GetPlayerState() == PLAYER_STATE.DEAD_TIME
            || ReciveDamageInThisFrame)
        {
            if (!forceHitSuccess)
            {
                return false;
            }
        }


        // The special states and the disabled or invincible flags below refuse the hit even when
        // it is forced.
        if (GetPlayerState() == PLAYER_STATE.SPECIAL_START || GetPlayerState() == PLAYER_STATE.SPECIAL_END || GetPlayerState() == PLAYER_STATE.SPECIAL_ACTION)
        {
            return false;
        }

        if (GetDisabledReceiveHit() || GetInvincible())
        {
            return false;
        }


        tk2dSprite hitSpark = null;

        // The spark sprite comes from the attacker. A BigBossController uses the hand sprite of
        // the arm that last hit, and any other attacker uses its own sprite.
        if (hitMe != null)
        {
            if (hitMe is BigBossController)
            {
                BigBossController hitMeConc = (BigBossController)hitMe;

                if (hitMeConc != null && hitMeConc.GetPlayerAnimation() != null)
                {
                    BigBossAnimation hitMeConcAnimator = (BigBossAnimation)hitMeConc.GetPlayerAnimation();

                    if (hitMeConcAnimator != null)
                    {
                        if (hitMeConc.LastHitInLeftArm() && hitMeConcAnimator.spr_leftHand != null)
                        {
                            hitSpark = hitMeConcAnimator.spr_leftHand;
                        }
                        else if (hitMeConcAnimator.spr_rightHand != null)
                        {
                            hitSpark = hitMeConcAnimator.spr_rightHand;
                        }
                    }
                }
            }
            else if (hitMe.GetPlayerAnimation() != null)
            {
                hitSpark = hitMe.GetPlayerAnimation().GetSprite();
            }



            // controller_hitMe is only assigned for NormalPlayerController attackers. The listed
            // enemy types set enemyIsPlayerOrBoss instead, which loosens the damage RPC filter.
            if (hitMe is NormalPlayerController)
            {
                controller_hitMe = (NormalPlayerController)hitMe;
            }
            else if (hitMe is SrRobertoController || hitMe is HardIzzyController || hitMe is EspirroController || hitMe is JujurandirController || hitMe is CyberBrunoController
                || hitMe is SrRobertoController || hitMe is BossController || hitMe is BigBossController)
            {
                enemyIsPlayerOrBoss = true;
            }
        }



        // The spark is shown before the block check, so a countered hit still shows one.
        Vector2 sparkPos = ShowHitSpark(myCollider, otherCollider, hitSpark, attackConfig.enum_hitSpark);

        // A thrown state is cancelled by any hit except a THROW.
        if (GetThrown() && receivedAttackInfo.enum_attackType != AttackInfo.ATTACK_TYPE.THROW)
        {
            SetThrown(false);
        }



        if (RECEIVE_HIT != null)
        {
            RECEIVE_HIT(this, controller_hitMe);
        }

        // invertOrientation is true when the damage origin is at or left of this player. For
        // example, origin x 3 and position x 5 gives true.
        bool invertOrientation = damageOrigin.x - transform.position.x > 0 ? false : true;

        bool enter_in_counter_attack = false;
        // An unforced hit while blocking is countered only if the player faces the origin: facing
        // left for an origin on the left, facing right for one on the right.
        if (GetPlayerState() == PLAYER_STATE.BLOCK && !forceHitSuccess)
        {
            if (invertOrientation && !OrientationIsRight)
            {
                enter_in_counter_attack = true;
            }
            else if (!invertOrientation && OrientationIsRight)
            {
                enter_in_counter_attack = true;
            }
        }



        // Run, jump, attack and combo state is cleared for every hit that gets this far, including
        // a countered one.
        b_prepareJumpState = false;
        b_groundTouchState = false;
        InRun = false;
        AttackInAction = false;

        b_hitConfirmationForCombo = false;
        HitConfirmation = false;

        f_currentTimeToClearHits = 0;
        f_currentTimeToDisableCombo = 0;
        f_currentTimeToEnableNextComboAttack = 0;

        list_lastAttacks.Clear();
        attackInfo_currentAttack = null;

        // Hits from a NormalPlayerController add this player to the attack's AddTargetToCancelHits
        // targets.
        if (hitMe != null)
        {
            if (hitMe is NormalPlayerController)
            {
                receivedAttackInfo.AddTargetToCancelHits(this);
            }
        }


        // A counter breaks any grab and pushes the player back at 75% of the attack's speeds. For
        // example, a horizontal speed of 8 becomes 6. It returns false with no damage and no RPC.
        if (enter_in_counter_attack)
        {
            BreakGrab(true, false);

            f_currentTimeToRecoveryFromStun = 0;

            float star_speed_factor = 0.75f;

            SetForcedMovimentationWithGroundTouchTrigger(
                attackConfig.f_enemyHorizontalSpeed * star_speed_factor, attackConfig.f_enemyHorizontalMinSpeed * star_speed_factor, attackConfig.f_enemyHorizontalDrag * star_speed_factor, attackConfig.f_enemyVerticalSpeed * star_speed_factor, true);

            return false;
        }

        // Reaching here while blocking means the hit was forced or came from behind, so the block
        // is cancelled.
        if (GetPlayerState() == PLAYER_STATE.BLOCK && !enter_in_counter_attack)
        {
            CancelBlock();
        }

        PlayReceiveHitSound();


        // The attack's effect is written into the stored stun-air attack configuration.
        if(info_damage.attackInfo_stunAirDamage.GetAttackConfigurations() != null)
        {
            info_damage.attackInfo_stunAirDamage.GetAttackConfigurations().enum_effect = attackConfig.enum_effect;
        }

        if (!info_damage.b_ignoreElementalDamage)
        {
            attackEffect_currentDamageType = attackConfig.enum_effect;
        }


        // Life drops only on the owning instance, while stun builds on every instance unless
        // ignored.
        if (GetPlayerIsOwner())
        {
            CurrentLife -= attackConfig.f_damage;
        }

        if (!info_damage.b_ignoreStun)
        {
            CurrentStun += attackConfig.f_stun;
        }

        // An airborne hit taken outside RECEIVE_DAMAGE or CAPTURED fills the stun meter, which
        // forces the stun branch below.
        if (InAir && GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != PLAYER_STATE.CAPTURED && !info_damage.b_ignoreStun)
        {
            CurrentStun = GetMaxStun();
        }

        // capturedByMe is true when the attacker is this player's own captor.
        bool capturedByMe = false;
        if (GetPlayerState() == PLAYER_STATE.CAPTURED)
        {
            if (GetPlayerWhoCapturedMe() != null)
            {
                if (GetPlayerWhoCapturedMe() == hitMe)
                {
                    capturedByMe = true;
                }
            }

        }

        // This flag makes any second hit in the same frame fail the check near the top.
        ReciveDamageInThisFrame = true;
        DropItem();

        f_currentTimeToEnableNextComboAttack = 0;
        f_currentTimeToDisableCombo = 0;

        // Death is only decided on the owner. The knockback speeds are scaled by f_hitFactor while
        // drag is not: speed 10 with factor 1.5 gives 15.
        if (CurrentLife <= 0 && GetPlayerIsOwner())
        {
            OrientationIsRight = !invertOrientation;
            DeadStart();


            SetForcedMovimentationWithGroundTouchTrigger(
                attackConfig.f_enemyHorizontalSpeed * info_damage.f_hitFactor, attackConfig.f_enemyHorizontalMinSpeed * info_damage.f_hitFactor, attackConfig.f_enemyHorizontalDrag, attackConfig.f_enemyVerticalSpeed * info_damage.f_hitFactor, true);

            deathNow = true;
        }
        else
        {
            // Stun comes from b_forceStun or a full meter, unless info_damage ignores stun. It
            // breaks any grab, resets the meter and starts the recovery timer.
            if (attackConfig.b_forceStun || CurrentStun >= GetMaxStun())
            {
                if (!info_damage.b_ignoreStun)
                {

                    OrientationIsRight = !invertOrientation;
                    BreakGrab(true, false);

                    enum_playerState = PLAYER_STATE.STUN;

                    f_currentTimeToRecoveryFromStun = info_damage.f_timeToRecoveryFromStun;
                    f_currentTimeToRecoveryFromDamage = 0;
                    CurrentStun = 0;


                    SetForcedMovimentationWithGroundTouchTrigger(
                        attackConfig.f_enemyHorizontalSpeed * info_damage.f_hitFactor, attackConfig.f_enemyHorizontalMinSpeed * info_damage.f_hitFactor, attackConfig.f_enemyHorizontalDrag, attackConfig.f_enemyVerticalSpeed * info_damage.f_hitFactor, true);



                    // Random.Range on floats includes both ends, so an f_animatedStunChance of 0.3
                    // picks the animated stun about 30% of the time.
                    b_stunAnim = UnityEngine.Random.Range(0.0f, 1.0f) <= info_animations.f_animatedStunChance ? true : false;

                    mePlayerStunNow = true;
                }
            }

            // Without stun, a hit from this player's own captor keeps it CAPTURED with no
            // knockback, and any other hit breaks grabs and enters RECEIVE_DAMAGE with scaled
            // knockback. mePlayerStunPreviously marks this ordinary damage outcome.
            if (!mePlayerStunNow)
            {
                if (GetPlayerState() == PLAYER_STATE.CAPTURED && capturedByMe)
                {
                    enum_playerState = PLAYER_STATE.CAPTURED;

                    f_currentTimeToRecoveryFromStun = 0;
                    f_currentTimeToRecoveryFromDamage = 0;


                    f_currentTimeToRecoveryFromDamage = attackConfig.f_timeToRecoveryFromDamage;
                    CurrentStun = 0;

                    if (GetPlayerAnimation() != null)
                    {
                        GetPlayerAnimation().SetChangeHitSprite(true);
                    }


                    mePlayerStunPreviously = true;
                }
                else
                {
                    OrientationIsRight = !invertOrientation;
                    BreakGrab(true, false);
                    enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;

                    f_currentTimeToRecoveryFromStun = 0;
                    f_currentTimeToRecoveryFromDamage = attackConfig.f_timeToRecoveryFromDamage;

                    SetForcedMovimentationWithGroundTouchTrigger(
                        attackConfig.f_enemyHorizontalSpeed * info_damage.f_hitFactor, attackConfig.f_enemyHorizontalMinSpeed * info_damage.f_hitFactor, attackConfig.f_enemyHorizontalDrag, attackConfig.f_enemyVerticalSpeed * info_damage.f_hitFactor, true);


                    if (GetPlayerAnimation() != null)
                    {
                        GetPlayerAnimation().SetChangeHitSprite(true);
                    }


                    mePlayerStunPreviously = true;
                }
            }


            
        }


        // With blockRPC set, every local effect has already been applied and only the broadcast is
        // skipped.
        if (blockRPC)
        {
            return true;
        }

        // Exactly one RPC is chosen: damage, stun or death. Without friendly fire or VERSUS, the
        // damage RPC is skipped when the player was already in RECEIVE_DAMAGE, unless the attacker
        // is one of the listed enemy types.
        if (mePlayerStunPreviously)
        {
            if (!friendlyFireXsOn)
            {
                if (!wasReceivingDamage || enemyIsPlayerOrBoss)
                {
                    RPCSendPlayerReceiveHit(hitMe, attackConfig, hitWithSpecial, damageOrigin, lifeBeforeHit, stunBeforeHit,
                        forceHitSuccess, sparkPos, enemyIsPlayerOrBoss);
                }
            }
            else
            {
                RPCSendPlayerReceiveHit(hitMe, attackConfig, hitWithSpecial, damageOrigin, lifeBeforeHit, stunBeforeHit, forceHitSuccess, sparkPos, enemyIsPlayerOrBoss);
            }

        }
        else if (mePlayerStunNow)
        {
            RPCSendPlayerStun(hitMe, CurrentLife, attackConfig, hitWithSpecial, GetAnimatedStun(), sparkPos);
        }
        else if (deathNow)
        {
            RPCSendPlayerDeath(transform.position, GetGroundReference(), OrientationIsRight,
                attackConfig.f_enemyHorizontalSpeed, attackConfig.f_enemyHorizontalMinSpeed,
                attackConfig.f_enemyHorizontalDrag, attackConfig.f_enemyVerticalSpeed);
        }

        // Any hit that passed the checks returns true, whichever outcome it had.
        return true;
    }

    public override void PlayConfirmHitSound(AttackInfo attack)
    {
        // The voice line plays only while b_authorizePlayVoiceAttackSound is set, and that flag is
        // then cleared. A held weapon's hit clip replaces the attack's hit sound.
        if (attack == null || attack.GetAttackConfigurations() == null)
        {
            return;
        }

        if (b_authorizePlayVoiceAttackSound)
        {
            PlayAudio(attack.GetAttackConfigurations().audioS_voice, 1);
            b_authorizePlayVoiceAttackSound = false;
        }

        if (GetCurrentWeapon() != null)
        {
            PlayAudio(GetCurrentWeapon().GetHitClip(),0);
        }
        else
        {
            PlayAudio(attack.GetAttackConfigurations().audioS_hit,0);
        }
    }
    public override void PlayReceiveHitSound()
    {
        // The same bank sound plays for every received hit.
        PlayAudio(PlayerAudioBank.PLAYERS_SFX.RECEIVE_DAMAGE, 0);
    }
}
