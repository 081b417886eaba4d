/*
 * Holds the boss's mutable runtime state: state and action indices, hit counters, running timers,
 * direction and air flags, and positions. It is kept apart from the serialized tuning classes, and
 * Reset returns every field to zero, false or Vector2.zero.
 */
using UnityEngine;

public class BossVO{
  public int i_playerState;
  public int i_currentAction;
  public int i_currentActionsToChange;
  public int i_currentLifeLaneToCallEnemies;
  public int i_currentHitsToBlock;

  public float f_currentLife;
  public float f_currentTimeToAuthorizePunch;
  public float f_currentTimeToAuthorizePunchInArea;
  public float f_currentTimeToAuthorizeAirCounterAttack;
  public float f_currentTimeToAuthorizeAreaAttack;
  public float f_currentTimeToAuthorizeAxeAttack;
  public float f_currentTimeToCancelBlock;
  public float f_currentTimeToRecoveryFromDamage;
  public float f_nextLaneForCallEnemies;

  public bool b_walkBack;
  public bool b_right;
  public bool b_inAir;
  public bool b_moveInput;

  public Vector2 v2_position;
  public Vector2 v2_currentSpeed;
  public Vector2 v2_groundReference;

  /// <summary>
  /// A new instance starts with the C# defaults, which are the same values Reset assigns, so a
  /// fresh object and a reset one hold identical state.
  /// </summary>
  public BossVO(){}

  public void Reset(){
    this.i_playerState = 0;
    this.i_currentAction = 0;
    this.i_currentActionsToChange = 0;
    this.i_currentLifeLaneToCallEnemies = 0;
    this.i_currentHitsToBlock = 0;

    // Life is zeroed along with everything else, so any starting life has to be assigned after
    // Reset.
    this.f_currentLife = 0f;
    this.f_currentTimeToAuthorizePunch = 0f;
    this.f_currentTimeToAuthorizePunchInArea = 0f;
    this.f_currentTimeToAuthorizeAirCounterAttack = 0f;
    this.f_currentTimeToAuthorizeAreaAttack = 0f;
    this.f_currentTimeToAuthorizeAxeAttack = 0f;
    this.f_currentTimeToCancelBlock = 0f;
    this.f_currentTimeToRecoveryFromDamage = 0f;
    // The next lane for calling enemies is also cleared to 0f, so a reset object holds no lane
    // value until one is assigned again.
    this.f_nextLaneForCallEnemies = 0f;

    this.b_walkBack = false;
    this.b_right = false;
    this.b_inAir = false;
    this.b_moveInput = false;

    this.v2_position = Vector2.zero;
    this.v2_currentSpeed = Vector2.zero;
    this.v2_groundReference = Vector2.zero;
	}
}
