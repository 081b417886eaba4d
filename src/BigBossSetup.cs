/*
 * Holds tuning values for a boss, grouped by inspector headers: movement speeds, timings, grab
 * limits, per-player-count damage thresholds and spiritual-hand ranges, damage factors and a wave
 * configuration. The class has no behaviour of its own; Serializable lets Unity show and save it
 * as a nested field of a component.
 */
using System;
using UnityEngine;

[Serializable]
public class BigBossSetup
{
    [Header("Boss Config Movimentation")]
    public Vector2 v2_speed;
    public Vector2 v2_grabSpeed;

    [Header("Boss Times")]
    public float f_timeToAuthorizeJokenpo;
    public float f_timeToExecuteJokenpoAction;
    public float f_timeToStopSimpleShake;
    public float f_timeToStopDoubleShake;
    public float f_timeToRecoveryFromPunch;
    public float f_timeToRecoveryFromDoublePunch;

    [Header("Boss Config Attack")]
    public float f_grabMargin;
    public int i_maxHitsInGrab;
    public float f_timeToMakeSpecial;

    [Header("Reactionary Attacks")]
    public float f_maxDamageToExecutePunchForOnePlayer;
    public float f_maxDamageToCancelSpecialForOnePlayer;
    public float f_maxDamageToExecutePunchForTwoPlayer;
    public float f_maxDamageToCancelSpecialForTwoPlayer;
    public float f_maxDamageToExecutePunchForThreePlayer;
    public float f_maxDamageToCancelSpecialForThreePlayer;
    public float f_maxDamageToExecutePunchForFourPlayer;
    public float f_maxDamageToCancelSpecialForFourPlayer;
    
    [Header("Spiritual Hands")]
    public int i_minSpiritualHandsForOnePlayer;
    public int i_maxSpiritualHandsForOnePlayer;
    public int i_minSpiritualHandsForTwoPlayer;
    public int i_maxSpiritualHandsForTwoPlayer;
    public int i_minSpiritualHandsForThreePlayer;
    public int i_maxSpiritualHandsForThreePlayer;
    public int i_minSpiritualHandsForFourPlayer;
    public int i_maxSpiritualHandsForFourPlayer;

    [Header("Boss Damage")]
    public float f_damageFactorInFingers;
    public float f_damageFactorInArm;

    [Header("Wave Setup")]
    public WaveConfig waveConfig_Config;
}
