/*
 * Mutable runtime state of the Espirro boss: state, action and spot indices, the stun hit count,
 * life, countdown timers, behaviour flags, and the position, speed and ground-reference vectors.
 */
using UnityEngine;

public class EspirroVO
{
	public int i_playerState;
	public int i_currentAction;
	public int i_currentSpot;

	/// <summary>
	/// Counts hits toward the stun threshold; nothing here bounds it, and Reset brings it back to
	/// zero.
	/// </summary>
	public int i_currentHitsToStun;

	public float f_currentLife;
	public float f_currentTimeToRecoveryFromStun;
	public float f_currentTimeToRecoveryFromDamage;
	public float f_currentTimeToChangeSide;
	public float f_currentTimeBetweenFireAttacks;
	public float f_currentTimeToAuthorizeThrowEvandrinho;
	public float f_currentTimeToSearchEvandrinho;
	public float f_currentTimeToAling;
	public float f_currentTimeToSendNewStartEvandrinhoSearch;

	public bool b_withEvandrinho;
	public bool b_callTigersRun;
	public bool b_firstGhost;
	public bool b_secondGhost;
	public bool b_walkBack;
	public bool b_right;
	public bool b_inAir;
	public bool b_moveInput;

	public Vector2 v2_position;
	public Vector2 v2_currentSpeed;
	public Vector2 v2_groundReference;

	/// <summary>
	/// Returns every field to zero, false or Vector2.zero, including f_currentLife, so any starting
	/// life has to be assigned after calling Reset.
	/// </summary>
	public void Reset()
	{
		i_playerState = 0;
		i_currentAction = 0;
		i_currentSpot = 0;

		i_currentHitsToStun = 0;

		f_currentLife = 0;
		f_currentTimeToRecoveryFromStun = 0;
		f_currentTimeToRecoveryFromDamage = 0;
		f_currentTimeToChangeSide = 0;
		f_currentTimeBetweenFireAttacks = 0;
		f_currentTimeToAuthorizeThrowEvandrinho = 0;
		f_currentTimeToSearchEvandrinho = 0;
		f_currentTimeToAling = 0;
		f_currentTimeToSendNewStartEvandrinhoSearch = 0;

		b_withEvandrinho = false;
		b_firstGhost = false;
		b_secondGhost = false;
		b_callTigersRun = false;
		b_walkBack = false;
		b_right = false;
		b_inAir = false;
		b_moveInput = false;

		v2_position = Vector2.zero;
		v2_currentSpeed = Vector2.zero;
		v2_groundReference = Vector2.zero;
	}
}
