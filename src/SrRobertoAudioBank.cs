/*
 * Boss sound bank returning one clip per BOSS_SFX value: JUMP, LAND and RECEIVE_DAMAGE pass a list
 * to the inherited GetRandomClip, and the rest return their fixed clip as assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class SrRobertoAudioBank : AudioBank
{
	/// <summary>
	/// NONE has no case in GetAudioClip, so it returns null; the two CANSADO values are separate
	/// fixed clips.
	/// </summary>
	public enum BOSS_SFX
	{
		NONE,

		CANSADO_1,
		CANSADO_2,
		GLITCH,
		RECOVERY,

		RECEIVE_DAMAGE,
		JUMP,
		LAND,
		WALK,

		DEATH
	}

	#region HEAD
	[Header("Cansado")]
	public AudioClip		clip_cansado1;
	public AudioClip		clip_cansado2;
	[Header("Glitch")]
	public AudioClip 		clip_glitch;
	public AudioClip		clip_recovery;

	[Header("WALK")]
	public AudioClip 		clip_walk;

	[Header("Jump")]
	public List<AudioClip>	list_jumps = new List<AudioClip>();
	public List<AudioClip>	list_lands = new List<AudioClip>();

	[Header("Receive Damage")]
	public List<AudioClip>	list_receiveDamage = new List<AudioClip>();

	/// <summary>
	/// Shown under the Receive Damage header, but DEATH returns it directly rather than drawing
	/// from a list.
	/// </summary>
	public AudioClip		clip_death;
	
	#endregion
	
	public AudioClip GetAudioClip(BOSS_SFX type)
	{
		AudioClip clip = null;

		switch(type)
		{
		case BOSS_SFX.JUMP:
			clip = GetRandomClip(list_jumps);
			break;
		case BOSS_SFX.LAND:
			clip = GetRandomClip(list_lands);
			break;
		case BOSS_SFX.RECEIVE_DAMAGE:
			clip = GetRandomClip(list_receiveDamage);
			break;
		case BOSS_SFX.CANSADO_1:
			clip = clip_cansado1;
			break;
		case BOSS_SFX.CANSADO_2:
			clip = clip_cansado2;
			break;
		case BOSS_SFX.GLITCH:
			clip = clip_glitch;
			break;
		case BOSS_SFX.RECOVERY:
			clip = clip_recovery;
			break;
		case BOSS_SFX.WALK:
			clip = clip_walk;
			break;
		case BOSS_SFX.DEATH:
			clip = clip_death;
			break;
		}
		return clip;
	}
}
