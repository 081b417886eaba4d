/*
 * Holds the tuned settings for the boss: movement speeds, cooldowns before each attack may start
 * again, stun and exhausted durations, attack parameters, damage multipliers and a wave
 * configuration. It is marked serializable so Unity can store and edit it as a field of a
 * component.
 */
using UnityEngine;

[System.Serializable]
public class JujurandirSetup
{
    [Header("Boss Config Movimentation")]
    public Vector2 v2_walkingSpeed;
    public float f_climbVelocity;
    public float f_fallingVelocity;

    [Header("Boss Times")]
    public float f_timeToAuthorizeWarCry;
    public float f_timeToAuthorizeCyclonicAttack;
    public float f_timeToAuthorizeRodAttack;
    public float f_timeToAuthorizeAreaAttack;
    public float f_timeToRecoveryFromStun;
    public float f_exhaustedCyclonicTime;
    public float f_exhaustedPunchTime;
    public float f_exhaustedAreaAttackTime;
    [Header("Boss Config Attack")]

    [Range(0.1f, 1.0f)]
    public float f_getFishStunChance;
    public Vector2 v2_cyclonicVelocity;
    public Vector2 v2_cyclonicMinVelocity;
    public float f_cyclonicTime;
    public float f_stopCyclonicTime;
    public float f_aimingTime;
    public Vector2 v2_fishForce;
    public int i_validPunchs;
    public float f_shakeTime;
    
    [Header("Boss Damage")]
    public float f_damageFactor;
    public float f_damageFactorOutOfStun;
    public float f_damageFactorInExhausted;

    [Header("Wave Settings")]
    public WaveConfig waveConfig_Config;

    public JujurandirSetup()
    {
    }
}
