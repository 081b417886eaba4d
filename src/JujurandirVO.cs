/*
 * Holds the boss's changing runtime state, kept apart from its fixed settings: state and action
 * codes, life, countdown timers, facing and movement flags, and position, speed and ground
 * reference vectors. Reset returns all of it to a blank starting point.
 */
using UnityEngine;

public class JujurandirVO
{
    public int i_playerState;
    public int i_currentAction;
    public float f_currentLife;
    public float f_currentTimeToRecoveryFromStun;
    public float f_currentTimeToRecoveryFromDamage;
    public float f_currentTimeToAuthorizeWarCry;
    public float f_currentTimeToAuthorizeRodAttack;
    public float f_currentTimeToAuthorizeTreeAttack;
    public float f_currentAimingTime;
    public float f_currentExhaustedTime;
    public bool b_cyclonicOrientationIsRight;
    public bool b_walkBack;
    public bool b_right;
    public bool b_inAir;
    public bool b_moveInput;
    public Vector2 v2_position;
    public Vector2 v2_currentSpeed;
    public Vector2 v2_groundReference;
    
    public JujurandirVO()
    {
    }

    /// <summary>
    /// Sets every field back to its default: zero for numbers, false for flags and Vector2.zero for
    /// vectors. Life is therefore 0 after a reset as well.
    /// </summary>
    public void Reset()
    {
        i_playerState = 0;
        i_currentAction = 0;
        f_currentLife = 0;
        f_currentTimeToRecoveryFromStun = 0;
        f_currentTimeToRecoveryFromDamage = 0;
        f_currentTimeToAuthorizeWarCry = 0;
        f_currentTimeToAuthorizeRodAttack = 0;
        f_currentTimeToAuthorizeTreeAttack = 0;
        f_currentAimingTime = 0;
        f_currentExhaustedTime = 0;
        b_cyclonicOrientationIsRight = false;
        b_walkBack = false;
        b_right = false;
        b_inAir = false;
        b_moveInput = false;
        v2_position = Vector2.zero;
        v2_currentSpeed = Vector2.zero;
        v2_groundReference = Vector2.zero;
    }
}
