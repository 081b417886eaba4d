/*
 * Holds the settings for one level of an attack as Inspector-editable, serializable data:
 * animation, hit effect and spark, energy bullet, defense and attack values, damage and stun,
 * resource costs, displacement, combo timing, push applied to the enemy, and audio. The copy
 * constructor duplicates the fields one by one. AttackInfo uses it to give a copied attack its own
 * list of configurations.
 */
using UnityEngine;

[System.Serializable]
public class AttackConfigurations {
	[Header("Attack Animation")]
	public string str_animation;
	public AttackInfo.ATTACK_EFFECT enum_effect;
	public AttackInfo.HIT_SPARK_COLOR enum_hitSpark;

	[Header("Attack Energy Bullet")]
	public EnergyBall EnergyBall_bullet;
	
	/// <summary>
	/// Starts at -1 rather than 0, so an unconfigured instance differs from one that selects index
	/// 0.
	/// </summary>
	public int i_energyBallIndex = -1;

	[Header("Resistance")]
	public int i_defense = 0;
	public int i_attack = 0;

	[Header("Blink Damage")]
	public bool b_blinkDamage = false;

	[Header("Stun Air Damage")]
	public bool b_stunAirDamage = false;

	[Header("Height Damage")]
	public bool b_heightDamage = false;
	public float f_height = 0;

	[Header("Custom Lane")]
	public bool b_enableCustomLane = false;
	/// <summary>
	/// Default bounds are -10 and 10 whenever a configuration is built without Inspector values or
	/// copied from null.
	/// </summary>
	public float f_lowerLane = -10;
	public float f_upperLane = 10;

	[Header("Attack Damage")]
	public float f_damage;
	public float f_stun;
	public float f_timeToRecoveryFromDamage = 0.6f;
	public bool b_forceStun = false;

	[Header("Attack Resources")]
	public bool b_consumeResourcesInAction = false;
	public bool b_consumeResourcesInHit = false;
	public float f_life;
	public float f_special;

	[Header("Attack Displacement")]
	public float f_attackDisplacementInX = 0;
	public float f_attackMinDisplacementInX;
	public float f_attackDisplacementDrag;

	[Header("Combo Setup")]
	public bool b_authorizeCombo = true;
	public float f_timeToDisableCombo;
	public float f_timeToEnableNextComboAttack = 0.0f;

	[Header("Enemy Effect")]
	public float f_enemyHorizontalSpeed;
	public float f_enemyHorizontalMinSpeed;
	public float f_enemyHorizontalDrag;
	public float f_enemyVerticalSpeed;

	[Header("Random Properties")]
	public bool b_forceVoice = false;
	public bool b_shakeCam = false;

	[Header("Audios")]
	public AttackAudioSetup audioS_hit;
	public AttackAudioSetup audioS_miss;
	public AttackAudioSetup audioS_voice;

	/// <summary>
	/// Leaves every field at its initializer: i_energyBallIndex -1, f_timeToRecoveryFromDamage 0.6,
	/// b_authorizeCombo true, lanes -10 to 10, all else zero, false or null.
	/// AttackInfo.GetAttackConfigurations returns such an object when it has no configurations.
	/// </summary>
	public AttackConfigurations(){

	}

	/// <summary>
	/// A null source returns early, which leaves the same defaults as the parameterless
	/// constructor. Each field is copied by hand. A field added to the class must also be added
	/// here, or copies will quietly keep its default.
	/// </summary>
	public  AttackConfigurations(AttackConfigurations config){
		if(config == null){
			return;
		}

		this.str_animation = config.str_animation;
		this.enum_effect = config.enum_effect;
		this.enum_hitSpark = config.enum_hitSpark;

		this.EnergyBall_bullet = config.EnergyBall_bullet;
		this.i_energyBallIndex = config.i_energyBallIndex;

		this.i_defense = config.i_defense;
		this.i_attack = config.i_attack;
		this.b_blinkDamage = config.b_blinkDamage;
		this.b_stunAirDamage = config.b_stunAirDamage;
		this.b_heightDamage = config.b_heightDamage;
		this.f_height = config.f_height;
		this.b_enableCustomLane = config.b_enableCustomLane;
		this.f_lowerLane = config.f_lowerLane;
		this.f_upperLane = config.f_upperLane;
		this.f_damage = config.f_damage;
		this.f_stun = config.f_stun;
		this.f_timeToRecoveryFromDamage = config.f_timeToRecoveryFromDamage;
		this.b_forceStun = config.b_forceStun;
		
		this.b_consumeResourcesInAction = config.b_consumeResourcesInAction;
		this.b_consumeResourcesInHit = config.b_consumeResourcesInHit;
		this.f_life = config.f_life;
		this.f_special = config.f_special;

		this.f_attackDisplacementInX = config.f_attackDisplacementInX;
		this.f_attackMinDisplacementInX = config.f_attackMinDisplacementInX;
		this.f_attackDisplacementDrag = config.f_attackDisplacementDrag;
		
		this.b_authorizeCombo = config.b_authorizeCombo;
		this.f_timeToDisableCombo = config.f_timeToDisableCombo;
		this.f_timeToEnableNextComboAttack = config.f_timeToEnableNextComboAttack;
		
		this.f_enemyHorizontalSpeed = config.f_enemyHorizontalSpeed;
		this.f_enemyHorizontalMinSpeed = config.f_enemyHorizontalMinSpeed;
		this.f_enemyHorizontalDrag = config.f_enemyHorizontalDrag;
		this.f_enemyVerticalSpeed = config.f_enemyVerticalSpeed;
		
		this.b_forceVoice = config.b_forceVoice;
		this.b_shakeCam = config.b_shakeCam;

		this.audioS_hit = config.audioS_hit;
		this.audioS_miss = config.audioS_miss;
		this.audioS_voice = config.audioS_voice;
	}
}
