using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of every sound bank (players, items, bosses). MasterAudioBank finds a bank by its
/// enum_bankId; the subclasses map their own SFX enums to clip lists and draw from them with
/// GetRandomClip. The attack sounds named by an AttackAudioSetup live here, so any bank can play
/// them.
/// </summary>
public class AudioBank : MonoBehaviour
{
	/// <summary>
	/// NONE is the unset value: a character whose enum_bankId is NONE plays no bank sound.
	/// </summary>
	public enum BANK_ID
	{
		NONE = 0,

		JURANDIR,
		IZZY,
		BRUNO,
		EVANDRO,
		SADIV66,
		HANNA,
		BEBBA,
		RENATA,
		DRI,
		DANIEL,
		MIGUEL,

		ITEM
	}

	/// <summary>
	/// Groups of attack sounds an AttackAudioSetup can point at; sent over the network as int, so
	/// the order must not change.
	/// </summary>
	public enum ATTACK_SFX
	{
		NONE = 0,

		HIT,
		MISS,
		VOICE
	}

	[Header("Bank")]
	public BANK_ID enum_bankId = BANK_ID.NONE;

	[Header("Attack Sounds")]
	public List<AudioClip> list_attackHit = new List<AudioClip>();
	public List<AudioClip> list_attackMiss = new List<AudioClip>();
	public List<AudioClip> list_attackVoice = new List<AudioClip>();

	/// <summary>
	/// Null for a null setup, for NONE and for an empty group. An index inside the group picks that
	/// clip; any other index picks one at random.
	/// </summary>
	public AudioClip GetAudioClip(AttackAudioSetup setup)
	{
		if(setup == null)
			return null;

		List<AudioClip> list = GetAttackList(setup.enum_type);
		if(list == null || list.Count == 0)
			return null;

		if(setup.i_sfxIndex >= 0 && setup.i_sfxIndex < list.Count)
			return list[setup.i_sfxIndex];

		return GetRandomClip(list);
	}

	/// <summary>
	/// Null for a null or empty list; null entries in the list can be returned as they are.
	/// </summary>
	public AudioClip GetRandomClip(List<AudioClip> list)
	{
		if(list == null || list.Count == 0)
			return null;

		return list[Random.Range(0, list.Count)];
	}

	protected List<AudioClip> GetAttackList(ATTACK_SFX type)
	{
		switch(type)
		{
		case ATTACK_SFX.HIT:
			return list_attackHit;
		case ATTACK_SFX.MISS:
			return list_attackMiss;
		case ATTACK_SFX.VOICE:
			return list_attackVoice;
		}
		return null;
	}
}
