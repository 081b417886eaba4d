/*
 * Holds the boss's runtime state as plain mutable fields: state and action codes, a stun counter,
 * three point counters, life, several countdown timers, movement flags and positions. Reset
 * returns every field to zero, false or Vector2.zero.
 */
using UnityEngine;

public class CyberBrunoVO {
    public int i_playerState;
    public int i_currentAction;
    public int i_stunCount;
    public int i_leftPointOn;
    public int i_rightPointOn;
    public int i_centerPointOn;

    public float f_currentLife;
    public float f_currentTimeToRecoveryFromStun;
    public float f_currentTimeToRecoveryFromDamage;
    public float f_currentTimeToAuthorizeChargeAttack;
    public float f_currentTimeToAuthorizeWaveAttack;
    public float f_currentTimeToAuthorizeCommonAttack;
    public float f_currentTimeToAuthorizeInvertControlsAttack;

    public bool b_walkBack;
    public bool b_right;
    public bool b_inAir;
    public bool b_moveInput;

    public Vector2 v2_position;
    public Vector2 v2_currentSpeed;
    public Vector2 v2_groundReference;

    /// <summary>
    /// Reset also zeroes f_currentLife, so life must be assigned again after calling it.
    /// </summary>
    public void Reset() {
        i_playerState = 0;
        i_currentAction = 0;
        i_stunCount = 0;
        i_leftPointOn = 0;
        i_rightPointOn = 0;
        i_centerPointOn = 0;
        f_currentLife = 0;
        f_currentTimeToRecoveryFromStun = 0;
        f_currentTimeToRecoveryFromDamage = 0;
        f_currentTimeToAuthorizeChargeAttack = 0;
        f_currentTimeToAuthorizeWaveAttack = 0;
        f_currentTimeToAuthorizeCommonAttack = 0;
        f_currentTimeToAuthorizeInvertControlsAttack = 0;

        b_walkBack = false;
        b_right = false;
        b_inAir = false;
        b_moveInput = false;

        v2_position = Vector2.zero;
        v2_currentSpeed = Vector2.zero;
        v2_groundReference = Vector2.zero;
    }
}
