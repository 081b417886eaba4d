/*
 * Plain data snapshot of a boss's runtime state: state and action stored as ints of the
 * controller's enums, stun count, life, timers, position, speed, ground reference and five barrel
 * positions. Reset puts every field back to its start value.
 */
using UnityEngine;

public class HardIzzyVO
{
    public int i_playerState;
    public int i_currentAction;
    public int i_currentHitsToStun;
    public float f_currentLife;
    public float f_currentBossActionTime;    
    public float f_currentTimeToRecoveryFromStun;
    public float f_currentTimeToRecoveryFromDamage;
    public Vector2 v2_position;
    public Vector2 v2_currentSpeed;
    public Vector2 v2_groundReference;

    public Vector3 v3_barrel1;
    public Vector3 v3_barrel2;
    public Vector3 v3_barrel3;
    public Vector3 v3_barrel4;
    public Vector3 v3_barrel5;
    
    public void Reset()
    {
            // Enums are cast to int, so the object holds only plain values.
            i_playerState = (int) HardIzzyController.PLAYER_STATE.IDLE;
            i_currentAction = (int)HardIzzyController.ACTION_TYPE.NONE;
            i_currentHitsToStun = 0;
            f_currentLife = 0;
            // This is the only field that Reset sets to -1 instead of zero.
            f_currentBossActionTime = -1;
            f_currentTimeToRecoveryFromStun = 0;
            f_currentTimeToRecoveryFromDamage = 0;
            v2_position = Vector2.zero;
            v2_currentSpeed = Vector2.zero;
            v2_groundReference = Vector2.zero;

            v3_barrel1 = Vector3.zero;
            v3_barrel2 = Vector3.zero;
            v3_barrel3 = Vector3.zero;
            v3_barrel4 = Vector3.zero;
            v3_barrel5 = Vector3.zero;
    }
}
