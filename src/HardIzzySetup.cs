/*
 * Serializable tuning values for a boss: move speed, a range for how many spots it moves to, wait
 * times around barrel throws, baths and area attacks, a range for barrel count, stun limits,
 * damage factors in and out of stun, and a wave configuration.
 */
using UnityEngine;
using System;

[Serializable]
public class HardIzzySetup
{
    [Header("Boss Config Movimentation")]
    public float f_velocity;
    public int i_minSpots;
    public int i_maxSpots;

    [Header("Boss Config Stay Times")]
    public float f_stayTimeToStartThrowBarrels;
    public float f_stayTimeAfterThrowBarrels;
    public float f_stayTimeToStartBath;
    public float f_stayTimeAfterBath;
    public float f_stayTimeAfterAreaAttackInNomalHits;

    [Header("Boss Config Barrels")]
    public int i_minBarrels;
    public int i_maxBarrels;

    [Header("Boss Config Damage")]
    public int i_maxHitsToStun;
    public float f_timeToRecoveryFromStun;
    public float f_damageFactor;
    public float f_damageFactorOutOfStun;

    [Header("Wave Settings")]
    public WaveConfig waveConfig_Config;
}
