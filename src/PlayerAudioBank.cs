/*
 * Player-character sound bank: GetAudioClip turns a PLAYERS_SFX value into either a fixed clip or
 * a list passed to the inherited GetRandomClip.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerAudioBank : AudioBank
{
	/// <summary>
	/// Every value except NONE has a case in GetAudioClip.
	/// </summary>
	public enum PLAYERS_SFX
	{
		NONE,
		JUMP,
		LAND,
		RECEIVE_DAMAGE,
		DANGER,
		DEATH,
		GET_POINTS,
		GET_FOOD,
		ENEMY_DOWN,
		TAUNT,
		WIN,
	}

	#region HEAD
	[Header("Jump")]
	public List<AudioClip> list_jumps = new List<AudioClip>();
	public List<AudioClip> list_lands = new List<AudioClip>();

	[Header("Receive Damage")]
	public List<AudioClip> list_receiveDamage = new List<AudioClip>();

	/// <summary>
	/// Has no header of its own, so the inspector shows it under Receive Damage; headers only
	/// change how the inspector groups fields.
	/// </summary>
	public AudioClip clip_danger;
	[Header("Random")]
	public AudioClip clip_enemyDown;
	public AudioClip clip_taunt;
	public AudioClip clip_win;

	/// <summary>
	/// Death sounds are a list even though they sit under the Random header with the single clips.
	/// </summary>
	public List<AudioClip> list_death = new List<AudioClip>();


	[Header("Itens")]
	public List<AudioClip> list_points = new List<AudioClip>();
	public List<AudioClip> list_food = new List<AudioClip>();

	#endregion

	/// <summary>
	/// Returns null for NONE and every value without a case; DANGER, ENEMY_DOWN, TAUNT and WIN are
	/// fixed clips, the rest draw at random.
	/// </summary>
	public AudioClip GetAudioClip(PLAYERS_SFX type)
	{
		AudioClip clip = null;

		switch(type)
		{
		case PLAYERS_SFX.JUMP:
			clip = GetRandomClip(list_jumps);
			break;
		case PLAYERS_SFX.LAND:
			clip = GetRandomClip(list_lands);
			break;
		case PLAYERS_SFX.RECEIVE_DAMAGE:
			clip = GetRandomClip(list_receiveDamage);
			break;
		case PLAYERS_SFX.DANGER:
			clip = clip_danger;
			break;
		case PLAYERS_SFX.DEATH:
			clip = GetRandomClip(list_death);
			break;
		case PLAYERS_SFX.GET_POINTS:
			clip = GetRandomClip(list_points);
			break;
		case PLAYERS_SFX.GET_FOOD:
			clip = GetRandomClip(list_food);
			break;
		case PLAYERS_SFX.ENEMY_DOWN:
			clip = clip_enemyDown;
			break;
		case PLAYERS_SFX.TAUNT:
			clip = clip_taunt;
			break;
		case PLAYERS_SFX.WIN:
			clip = clip_win;
			break;
		}
		return clip;
	}


}
