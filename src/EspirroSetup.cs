/*
 * Serializable settings for the Espirro boss, edited in the Unity inspector and grouped by
 * headers: movement speeds and timings, attack cadence and throw physics, stun and damage factors,
 * search stay time, the ghost hit rule and the wave configuration.
 */
using UnityEngine;

/* 
 * EspirroSetup, classe template com as configurações do chefe Espirro
*/
[System.Serializable]
public class EspirroSetup
{
	//configuracao do Espirro
	[Header("Boss Config Movimentation")]
	public Vector2 v2_walkingVelocity;
	public float f_runningVelocity;
	public float f_blitzVelocity;
	public float f_timeToAlign;
	public float f_timeToChangeSide;
	
	[Header("Boss Config Attack")]
	public float f_startBlitzMargin;
	public float f_timeToAuthorizeThrowEvandrinho;
	public float f_timeBetweenFireAttacks;
	public float f_timeBetweenPunchAttacks;
	public float f_throwForce;
	public float f_throwMinForce;
	public float f_throwDrag;
	public float f_noGravityTime;

	[Header("Boss Config Damage")]
	public int i_maxHitsToStun;
	public float f_timeToRecoveryFromStun;
	public float f_timeToRecoveryFromDamage;
	public float f_damageFactor;
	public float f_damageFactorOutOfStun;
	/// <summary>
	/// Range only limits the inspector slider to 0.1 to 1; values assigned from code are not
	/// clamped.
	/// </summary>
	[Range(0.1f, 1f)]
	public float f_stunChance;

	[Header("Boss Config Stay Time")]
	public float f_stayTimeToSearchEvandrinho;

	[Header("Boss Config Ghost")]
	public bool b_killGhostInAnyHit;

	[Header("Wave Settings")]
	public WaveConfig waveConfig_Config;
}
