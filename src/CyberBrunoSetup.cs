/*
 * Holds the boss's tuning values as plain public fields, grouped into Inspector sections by Header
 * attributes; Serializable lets Unity store it inside a component. It carries no logic of its own.
 */
using UnityEngine;

[System.Serializable]
public class CyberBrunoSetup {
    [Header("Boss Config Movimentation")]
    public Vector2 v2_walkingSpeed;

    [Header("Boss Times")]
    public float f_timeToAuthorizeChargeAttack;
    public float f_timeToAuthorizeWaveAttack;
    public float f_timeToAuthorizeCommonAttack;
    public float f_timeToAuthorizeInvertControls;
    public float f_timeToRecoveryFromStun;

    [Header("Boss Attack Unlocked")]
    public bool b_authorizeInvertControls;

    [Header("Boss Attack Waves")]
    public int i_minWaveShots;
    public int i_maxWaveShots;
    public float f_timeBetweenWaves;

    [Header("Boss Attack Normal Shot")]
    public int i_minNormalShots;
    public int i_maxNormalShots;
    public float f_timeBetweenNormalShots;

    [Header("Boss Damage")]
    public int i_hitsToStun;
    public float f_damageFactor;
    public float f_damageFactorOutOfStun;

    [Header("Teleporting")]
    public float f_timeDebitForEachTeleporting;
    public int i_maxChangeSidesInEscape;
    public float f_proximitTeleportingDistance;
    public float f_escapeTeleportingDistance;
    public float f_attackTeleportingDistance;

    [Header("Wave Settings")]
    public WaveConfig waveConfig_Config;
}
