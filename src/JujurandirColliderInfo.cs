/*
 * Handles trigger contacts from a Jujurandir character's colliders. Only HIT colliders act.
 * Against a normal player's HIT collider, the hit needs that player to be locally owned and to
 * pass GenericHitConfirmation. The attacker then confirms the hit and the victim receives it.
 * Against a container item, the fish's lane is widened to cover the box lane. If the attacker's
 * ground reference is in that lane, the container takes the hit and the attacker confirms it.
 */
using UnityEngine;

public class JujurandirColliderInfo : PlayerColliderInfo
{
    public override void OnTriggerEnter(Collider collider)
    {
        if (GetPlayerController() == null)
        {
            return;
        }

        if (!(GetPlayerController() is JujurandirController))
        {
            return;
        }

        JujurandirController jujurandir_controller = (JujurandirController) GetPlayerController();

        NormalPlayerColliderInfo normalPlayerColliderInfo = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
        ItemColliderInfo itemColliderInfo = collider.gameObject.GetComponent<ItemColliderInfo>();

        // Default contact lane; the last attack's custom lane replaces it when enabled.
        float f_lane_bottom = PlayerColliderInfo.C_f_contactLowerLane;
        float f_lane_upper = PlayerColliderInfo.C_f_contactUpperLane;

        if (jujurandir_controller.GetLastAttackInfo() != null && jujurandir_controller.GetLastAttackInfo().GetAttackConfigurations() != null)
        {
            if (jujurandir_controller.GetLastAttackInfo().GetAttackConfigurations().b_enableCustomLane)
            {
                f_lane_bottom = jujurandir_controller.GetLastAttackInfo().GetAttackConfigurations().f_lowerLane;
                f_lane_upper = jujurandir_controller.GetLastAttackInfo().GetAttackConfigurations().f_upperLane;
            }
        }

        if (normalPlayerColliderInfo != null)
        {
            if (normalPlayerColliderInfo.GetPlayerController() == null)
            {
                return;
            }

            if (!(normalPlayerColliderInfo.GetPlayerController() is NormalPlayerController))
            {
                return;
            }

            NormalPlayerController normalPlayerController = (NormalPlayerController) normalPlayerColliderInfo.GetPlayerController();

            PlayerColliderInfo.COLLIDER_TYPE localType = GetColliderType();

            if (localType == COLLIDER_TYPE.HIT)
            {
                
                // The checks short-circuit, so GenericHitConfirmation only runs for a HIT collider
                // on a locally owned player.
                if (normalPlayerColliderInfo.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT 
                    && normalPlayerController.GetPlayerIsOwner() == true
                    && normalPlayerController.GenericHitConfirmation(
                            jujurandir_controller.GetLastAttackInfo(),
                            jujurandir_controller.GetFriendlyFireOn(),
                            jujurandir_controller.PlayerIsEnemy(),
                            jujurandir_controller.GetGroundReference()))
                {
                    // The attacker confirms the hit before the victim receives it.
                    jujurandir_controller.ConfirmHit(GetCollider(), normalPlayerColliderInfo.GetCollider(), normalPlayerController, true);
                    normalPlayerController.ReceiveHit(
                                GetCollider(), normalPlayerColliderInfo.GetCollider(),
                                jujurandir_controller, jujurandir_controller.GetLastAttackInfo(), jujurandir_controller.transform.position, false, false);
                }
            }
        }
        else
        {
            // Items are only checked when the other collider is not a normal player's.
            if (itemColliderInfo != null && GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT)
            {
                if (itemColliderInfo.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER)
                {
                    if (itemColliderInfo.itemC_container == null)
                    {
                        return;
                    }

                    // Takes the lower of the two bottoms and the higher of the two tops. For
                    // example, an attack lane of -0.2..0.2 and a box lane of -0.5..0.5 give
                    // -0.5..0.5.
                    f_lane_bottom = f_lane_bottom < PlayerColliderInfo.C_f_boxLowerLane ? f_lane_bottom : PlayerColliderInfo.C_f_boxLowerLane;
                    f_lane_upper = f_lane_upper > PlayerColliderInfo.C_f_boxUpperLane ? f_lane_upper : PlayerColliderInfo.C_f_boxUpperLane;
                    bool b_inLane = itemColliderInfo.itemC_container.CheckObjectInLane(jujurandir_controller.GetGroundReference(), f_lane_bottom, f_lane_upper);
                    if (!b_inLane)
                    {
                        return;
                    }

                    // Stays null when the controller has no animation component.
                    tk2dSprite attackerSprite = null;
                    if (jujurandir_controller.GetPlayerAnimation() != null)
                    {
                        attackerSprite = jujurandir_controller.GetPlayerAnimation().GetSprite();
                    }
                    itemColliderInfo.itemC_container.ReceiveHit(jujurandir_controller.GetGroundReference(), GetCollider(), attackerSprite, jujurandir_controller.GetLastAttackInfo(), false, false);

                    // A container has no player controller, so null is passed.
                    jujurandir_controller.ConfirmHit(GetCollider(), itemColliderInfo.GetCollider(), null, false);
                }
            }
        }
    }
}
