/*
 * Holds the boss's Inspector-edited tuning: movement speeds, waits before each attack is allowed,
 * hit-count ranges for blocking, jump-bounce and grab settings, damage factors, recharge, wave
 * settings and lanes for calling enemies. It holds data only.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BossSetup{
  [Header("Boss Config Movimentation")]
  public Vector2 v2_walkingSpeed;
  public Vector2 v2_inAirSpeed;

  [Header("Boss Times")]
  public float f_timeToAuthorizePunch;
  public float f_timeToAuthorizePunchInArea;
  public float f_timeToAuthorizePunchAfterMiss;
  public float f_timeToAuthorizeAirCounterAttack;
  public float f_timeToAuthorizeAreaAttack;
  public float f_timeToAuthorizeAxeAttack;
  public float f_timeToCancelBlock;

  [Header("Block")]
  public int i_minHitsToBlock;
  public int i_maxHitsToBlock;

  public int i_minHitsInBlockToMakeAreaAttack;
  public int i_maxHitsInBlockToMakeAreaAttack;

  [Header("Jump Attack")]
  public float f_jumpPower;
  public int i_bounceJumps;
  public int i_stopMovimentationWithXBounces;
  public float f_coefficientOfRestitution;

  [Header("Grab Attack")]
  public int i_maxHitsInGrab;

  [Header("Boss Damage")]
  public float f_damageFactor;
  public float f_damageFactorInAttack;
  public float f_damageFactorInDefence;

  /// <summary>
  /// Range limits only the Inspector slider to 0.01–1; values assigned from code are not clamped.
  /// </summary>
  [Range(0.01f,1f)]
  [Header("Recharge")]
  public float f_rechargePercentage;
  [Range(0.01f,1f)]
  public float f_minLife;

  [Header("Wave Settings")]
  public WaveConfig waveConfig_Config;

  /// <summary>
  /// On a List, Range applies to each element in the Inspector, so every lane value is edited
  /// within 0.01–1.
  /// </summary>
  [Range(0.01f,1f)]
  [Header("Call Enemies Lanes")]
  public List<float> list_enemiesLanes = new List<float>();

}
