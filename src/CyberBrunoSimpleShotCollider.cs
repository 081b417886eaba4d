/*
 * Decides what a shot does when its trigger touches something. OnTriggerEnter stops unless the
 * energy ball and its firing controller exist, then takes the hit lane from the PlayerColliderInfo
 * contact constants, or from the attack configurations when a custom lane is on. A player is hit
 * only if its controller is a NormalPlayerController other than the shooter, this collider is HIT,
 * the target is in the lane, its collider is BODY and GenericHitConfirmation agrees. Then shooter,
 * victim and ball are told. A container item is hit using a lane widened to the box range.
 * OnDrawGizmos draws the box in the editor.
 */
using UnityEngine;

public class CyberBrunoSimpleShotCollider : EnergyBallColliderInfo {
    public override void OnTriggerEnter(Collider collider) {
        //Verificação da Energy Ball====
        if (energyBall_ball == null) {
            return;
        }

        if (GetPlayerController() == null) {
            return;
        }

        // The firing controller: later steps use it to exclude self-hits, run the lane check and
        // receive ConfirmHit.
        PlayerController playerController_attacker = GetPlayerController();
        if (playerController_attacker == null) {
            return;
        }
        //==============================

        PlayerColliderInfo colliderInfo_player = collider.gameObject.GetComponent<PlayerColliderInfo>();
        ItemColliderInfo itemColliderInfo_item = collider.gameObject.GetComponent<ItemColliderInfo>();

        //Verifica se a Energy Ball tem configurações de attack
        float f_lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
        float f_upperLane = PlayerColliderInfo.C_f_contactUpperLane;
        if (energyBall_ball.attackInfo_myAttackInfo != null && energyBall_ball.attackInfo_myAttackInfo.GetAttackConfigurations() != null && energyBall_ball.attackInfo_myAttackInfo.GetAttackConfigurations().b_enableCustomLane) {
            f_lowerLane = energyBall_ball.attackInfo_myAttackInfo.GetAttackConfigurations().f_lowerLane;
            f_upperLane = energyBall_ball.attackInfo_myAttackInfo.GetAttackConfigurations().f_upperLane;
        }

        //Comportamento caso o collider seja de um jogador
        if (colliderInfo_player != null) {
            if (colliderInfo_player.GetPlayerController() == null) {
                return;
            }

            //Offset de alcance vertical do hit
            Vector3 v3_offSet = energyBall_ball.GetGroundReference();
            v3_offSet.x -= 30;
            if (energyBall_ball.OrientationIsRight == false) {
                v3_offSet.x += (30 * 2);
            }

            // The `is` checks run in order, so any controller that matches one of these types
            // returns here and never reaches the NormalPlayerController branch, even if it also
            // derives from it.
            if ((colliderInfo_player.GetPlayerController() is HardIzzyController) == true) {
                return;
            }
            else if ((colliderInfo_player.GetPlayerController() is EspirroController) == true) {
                return;
            }
            else if ((colliderInfo_player.GetPlayerController() is JujurandirController) == true) {
                return;
            }
            else if ((colliderInfo_player.GetPlayerController() is CyberBrunoController) == true) {
                return;
            }
            else if ((colliderInfo_player.GetPlayerController() is SrRobertoController) == true) {
                return;
            }
            else if ((colliderInfo_player.GetPlayerController() is BossController) == true) {
                return;
            }
            else if ((colliderInfo_player.GetPlayerController() is BigBossController) == true) {
                return;
            }
            else if ((colliderInfo_player.GetPlayerController() is NormalPlayerController) == true) {//Comportamento caso seja um jogador normal
                //Caso não seja um NormalPlayer o processamento termina aqui
                if ((colliderInfo_player.GetPlayerController() is NormalPlayerController) == false) {
                    return;
                }

                NormalPlayerController normalController_player = (NormalPlayerController)colliderInfo_player.GetPlayerController();
                if (normalController_player == null) {
                    return;
                }

                //Não há verificação de hit do próprio player que disparou a Energy Ball
                if (playerController_attacker == normalController_player) {
                    return;
                }

                //Caso não seja hit o processamento termina aqui
                if (GetColliderType() != COLLIDER_TYPE.HIT) {
                    return;
                }

                //Caso o NormalPlayer não esteja na lane o processamento termina aqui
                if (playerController_attacker.CheckObjectInLane(normalController_player.GetGroundReference(), f_lowerLane, f_upperLane) == false) {
                    return;
                }

                //Caso o collider do jogador normal seja de corpo e o hit seja confirmado
                if (colliderInfo_player.GetColliderType() == COLLIDER_TYPE.BODY && normalController_player.GenericHitConfirmation(energyBall_ball.attackInfo_myAttackInfo, playerController_attacker.GetFriendlyFireOn(), playerController_attacker.PlayerIsEnemy(), energyBall_ball.GetGroundReference()) == true) {
                    //Confirma o hit para o Collider Owner
                    playerController_attacker.ConfirmHit(GetCollider(), colliderInfo_player.GetCollider(), normalController_player);

                    //Confirma o hit para o Collider Victim
                    if (normalController_player.GetPlayerIsOwner() == true) {
                        normalController_player.ReceiveHit(GetCollider(), colliderInfo_player.GetCollider(), playerController_attacker, energyBall_ball.attackInfo_myAttackInfo, v3_offSet);
                    }

                    // The ball is confirmed last, after both controllers have been notified.
                    energyBall_ball.ConfirmHit(true);
                }
            }
            else {//Comportamento caso seja um NPC
            }
        }
        else if (itemColliderInfo_item != null) {//Comportamento caso o collider seja de um item
            // Containers react only to HIT colliders of a CONTAINER-type item that has a container
            // set.
            if (GetColliderType() == COLLIDER_TYPE.HIT && itemColliderInfo_item.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER && itemColliderInfo_item.itemC_container != null) {
                // Widens the lane to at least the box range: lower becomes the smaller value and
                // upper the larger. A lane of 10..20 with a box range of 5..30 becomes 5..30.
                if (f_lowerLane > PlayerColliderInfo.C_f_boxLowerLane) {
                    f_lowerLane = PlayerColliderInfo.C_f_boxLowerLane;
                }
                if (f_upperLane < PlayerColliderInfo.C_f_boxUpperLane) {
                    f_upperLane = PlayerColliderInfo.C_f_boxUpperLane;
                }

                // Here the ball's position is tested against the container's lane, the reverse of
                // the player case.
                if (itemColliderInfo_item.itemC_container.CheckObjectInLane(energyBall_ball.GetGroundReference(), f_lowerLane, f_upperLane) == false) {
                    return;
                }

                // Stays null when the attacker has no animation component; the container still
                // receives the hit.
                tk2dSprite spr_player = null;
                if (playerController_attacker.GetPlayerAnimation() != null) {
                    spr_player = playerController_attacker.GetPlayerAnimation().GetSprite();
                }

                //Confirma o hit com o container
                itemColliderInfo_item.itemC_container.ReceiveHit(energyBall_ball.GetGroundReference(), GetCollider(), spr_player, energyBall_ball.attackInfo_myAttackInfo);
                // No victim controller exists for an item, so null is passed together with the
                // extra true flag.
                playerController_attacker.ConfirmHit(GetCollider(), itemColliderInfo_item.GetCollider(), null, true);
                energyBall_ball.ConfirmHit(true);
            }
        }
    }

    /// <summary>
    /// Editor-only drawing. The matrix maps the transform's position, rotation and scale, so the
    /// cube is drawn in local space, centered on the transform origin and sized by the collider.
    /// </summary>
    private void OnDrawGizmos() {
        if (collider_boxCollider == null) {
            return;
        }

        //Cor do gizmos de collider
        Matrix4x4 matrix4X4_rotation = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        Gizmos.matrix = matrix4X4_rotation;
        Gizmos.color = new Color(1, 0.2f, 0.2f);
        Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);

        // A translucent fill drawn over the wire outline.
        Gizmos.color = new Color(1, 0, 0, 0.3f);
        Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
    }
}
