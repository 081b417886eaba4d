/*
 * Stores the boss's sound clips and returns the one that matches a BOSS_SFX value. Most values map
 * to a single fixed clip. RECEIVE_DAMAGE and CLIMB instead pass a list to the inherited
 * GetRandomClip.
 */
using UnityEngine;
using System.Collections.Generic;

public class JujurandirAudioBank : AudioBank
{
	/// <summary>
	/// NONE has no case in GetAudioClip, so it returns null.
	/// </summary>
	public enum BOSS_SFX
	{
		NONE,

		CHEST_BEATING_VOICE,
		CHEST_BEATING_NO_VOICE,
		FISH_DAMAGE,
		EXHAUSTED,

		RECEIVE_DAMAGE,
		DEATH,

		THROWN_FISH,
		NUCLEAR_JUMP,
		EXHAUSTED_JUMP,
		RECOVERY,

		PUNCH,
		GET_FISH,
		CLIMB,
		STUN
	}

	#region HEAD
	[Header("Attacks")]
	public AudioClip		clip_punch;
	public AudioClip		clip_getFish;
	public AudioClip		clip_thrownFish;
	public AudioClip		clip_nuclearJump;

	public AudioClip		clip_death;

	public AudioClip		clip_fishDamage;
	public AudioClip		clip_recovery;

	public AudioClip		clip_exhausted;
	public AudioClip		clip_exhaustedJump;

	public AudioClip		clip_stun;

	public AudioClip		clip_beatingVoice;
	public AudioClip		clip_beatingNoVoice;


	/// <summary>
	/// This list and list_climb are the only entries that go through GetRandomClip; every other
	/// clip is returned as assigned.
	/// </summary>
	[Header("Receive Damage")]
	public List<AudioClip>	list_receiveDamage = new List<AudioClip>();



	[Header("Random")]
	public List<AudioClip>	list_climb = new List<AudioClip>();
	#endregion

	/// <summary>
	/// A fixed clip left unassigned in the inspector comes back null, the same result as NONE.
	/// </summary>
	public AudioClip GetAudioClip(BOSS_SFX type)
	{
		AudioClip clip = null;

		switch (type) {
			case BOSS_SFX.CHEST_BEATING_VOICE:
				clip = clip_beatingVoice;
				break;
			case BOSS_SFX.CHEST_BEATING_NO_VOICE:
				clip = clip_beatingNoVoice;
				break;
			case BOSS_SFX.FISH_DAMAGE:
				clip = clip_fishDamage;
				break;
			case BOSS_SFX.EXHAUSTED:
				clip = clip_exhausted;
				break;

			case BOSS_SFX.RECEIVE_DAMAGE:
				clip = GetRandomClip(list_receiveDamage);
				break;
			case BOSS_SFX.DEATH:
				clip = clip_death;
				break;
			
			case BOSS_SFX.THROWN_FISH:
				clip = clip_thrownFish;
				break;
			case BOSS_SFX.NUCLEAR_JUMP:
				clip = clip_nuclearJump;
				break;
			case BOSS_SFX.EXHAUSTED_JUMP:
				clip = clip_exhaustedJump;
				break;
			case BOSS_SFX.RECOVERY:
				clip = clip_recovery;
				break;
			
			case BOSS_SFX.PUNCH:
				clip = clip_punch;
				break;
			
			case BOSS_SFX.GET_FISH:
				clip = clip_getFish;
				break;
			
			case BOSS_SFX.CLIMB:
				clip = GetRandomClip(list_climb);
				break;

			case BOSS_SFX.STUN:
				clip = clip_stun;
				break;
		}

		return clip;
	}
}
