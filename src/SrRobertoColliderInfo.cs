/*
 * Handles trigger contacts for an SrRobertoController's hit colliders. When a hit collider touches
 * the body collider of an owned NormalPlayerController that accepts the last attack, both sides
 * are told of the hit. When it touches an item container inside the allowed lane band, the
 * container takes the hit and the controller confirms it. Player colliders are checked first, so
 * an object carrying a player collider info never reaches the item branch.
 */
using UnityEngine;

public class SrRobertoColliderInfo : PlayerColliderInfo
{   
    public override void OnTriggerEnter(Collider collider)
    {
        if (GetPlayerController() == null)
        {
            return;
        }

        if (!(GetPlayerController() is SrRobertoController))
        {
            return;
        }

        SrRobertoController sr_controller = (SrRobertoController)GetPlayerController();
        NormalPlayerColliderInfo collider_playerExec = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
        ItemColliderInfo collider_item = collider.gameObject.GetComponent<ItemColliderInfo>();
        // The default lane band is -11 to 9. An attack with b_enableCustomLane replaces both ends
        // with its own lower and upper lane.
        float f_laneStart = -10f - 1;
        float f_laneFinish = 8f + 1; 

        if (sr_controller.GetLastAttackInfo() != null &&
            sr_controller.GetLastAttackInfo().GetAttackConfigurations() != null &&
            sr_controller.GetLastAttackInfo().GetAttackConfigurations().b_enableCustomLane)
        {
            f_laneStart = sr_controller.GetLastAttackInfo().GetAttackConfigurations().f_lowerLane;
            f_laneFinish = sr_controller.GetLastAttackInfo().GetAttackConfigurations().f_upperLane;
        }
        
        if(collider_playerExec != null)
        {
            if (collider_playerExec.GetPlayerController() == null)
            {
                return;
            }

            if (!(collider_playerExec.GetPlayerController() is NormalPlayerController))
            {
                return;
            }

            NormalPlayerController normalPlayer = (NormalPlayerController)collider_playerExec.GetPlayerController();
            
            // Only this collider's HIT type acts on players; other types fall through with no
            // effect.
            switch(GetColliderType())
            {
                case COLLIDER_TYPE.HIT:
                    if (collider_playerExec.GetColliderType() == COLLIDER_TYPE.BODY &&
                        normalPlayer.GetPlayerIsOwner() &&
                        normalPlayer.GenericHitConfirmation(sr_controller.GetLastAttackInfo(), sr_controller.GetFriendlyFireOn(), sr_controller.PlayerIsEnemy(), sr_controller.GetGroundReference()))
                    {
                        // ConfirmHit runs before the target's ReceiveHit, with true as its last
                        // argument here and false in the item case.
                        sr_controller.ConfirmHit(GetCollider(), collider_playerExec.GetCollider(), normalPlayer, true);
                        normalPlayer.ReceiveHit(GetCollider(), collider_playerExec.GetCollider(), sr_controller, sr_controller.GetLastAttackInfo(), sr_controller.transform.position, false, false);
                    }
                    break;
            }
        }
        else if (collider_item != null &&
                 GetColliderType() == COLLIDER_TYPE.HIT &&
                 collider_item.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER &&
                 collider_item.itemC_container != null)
        {
            // This widens the band for containers: start becomes at most -11 and finish at least
            // C_f_boxUpperLane. A custom lane of -3 to 2 becomes -11 to the larger of 2 and
            // C_f_boxUpperLane.
            f_laneStart = f_laneStart < -10f - 1 ? f_laneStart : -10f - 1;
            f_laneFinish = f_laneFinish > PlayerColliderInfo.C_f_boxUpperLane ? f_laneFinish : PlayerColliderInfo.C_f_boxUpperLane;
            
            // The container checks the controller's ground reference against the band; outside it
            // the hit is dropped without confirmation.
            bool col = collider_item.itemC_container.CheckObjectInLane(sr_controller.GetGroundReference(), f_laneStart, f_laneFinish);

            if (!col)
            {
                return;
            }

            // The sprite stays null when the controller has no animation, and is passed on as
            // null.
            tk2dSprite sprite = null;

            if (sr_controller.GetPlayerAnimation() != null)
            {
                sprite = sr_controller.GetPlayerAnimation().GetSprite();
            }
            
            collider_item.itemC_container.ReceiveHit(
                sr_controller.GetGroundReference(),
                GetCollider(),
                sprite,
                sr_controller.GetLastAttackInfo(),
                false, false);
            
            sr_controller.ConfirmHit(GetCollider(), collider_item.GetCollider(), null, false);
        }
    }
}
