/*
 * Holds a player's runtime state as public fields: a state code, blitz and combo levels, hit
 * count, points, current life, stun and special, movement flags, and Vector2 speeds, position and
 * ground reference.
 */
using UnityEngine;

public class NormalPlayerVO {

	public int i_playerState = 0;
	public int i_blitzPunchLevel = 0;
	public int i_blitzKickLevel = 0;
	public int i_comboPunchLevel = 0;
	public int i_comboKickLevel= 0;
	public int i_hitCount = 0;
	public int i_points= 0;

	public float f_currentLife= 0;
	public float f_currentStun= 0;
	public float f_currentSpecial= 0;

	public bool b_inRun = false;
	public bool b_inAir = false;
	public bool b_moveInput = false;
	public bool b_right = false;
	public bool b_walkBack = false;
	public bool b_friendlyFire = false;
	public bool b_waitingBox = false;

	public Vector2 v2_walkingSpeed= Vector2.zero;
	public Vector2 v2_runningSpeed= Vector2.zero;
	public Vector2 v2_position= Vector2.zero;
	public Vector2 v2_currentSpeed= Vector2.zero;
	public Vector2 v2_groundReference= Vector2.zero;
	
	public NormalPlayerVO(){
		
	}
	
	/// <summary>
	/// Sets fields back to zero, false or Vector2.zero. i_hitCount and i_points are not touched, so
	/// they keep their values across a Clear.
	/// </summary>
	public void Clear(){
		this.i_playerState = 0;
		this.i_blitzPunchLevel= 0;
		this.i_blitzKickLevel= 0;
		this.i_comboPunchLevel = 0;
		this.i_comboKickLevel = 0;
		
		this.f_currentLife = 0;
		this.f_currentStun = 0;
		this.f_currentSpecial = 0;
		
		this.b_inRun = false;
		this.b_inAir = false;
		this.b_moveInput = false;
		this.b_right = false;
		this.b_walkBack = false;
		this.b_friendlyFire = false;
		this.b_waitingBox = false;

		this.v2_walkingSpeed= Vector2.zero;
		this.v2_runningSpeed= Vector2.zero;
		this.v2_position= Vector2.zero;
		this.v2_currentSpeed= Vector2.zero;
		this.v2_groundReference= Vector2.zero;
	}
}
