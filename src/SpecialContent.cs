/*
 * Holds two lists of special attacks and an audio bank used to fetch an attack's voice clip.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialContent : MonoBehaviour {

	public AudioBank audioBank_specials;

    [Header("Special List")]

    public List<AttackInfo> list_specialLevel1 = new List<AttackInfo>();

	public List<AttackInfo> list_specialLevel2 = new List<AttackInfo>();

	public AudioClip GetAudioClip(AttackInfo attack)
	{
		AudioClip ret = null;
		AttackAudioSetup setup = null;
		
		// Returns null when the attack, its configuration, its voice setup or the bank is missing.
		if(attack != null && attack.GetAttackConfigurations() != null)
			setup = attack.GetAttackConfigurations().audioS_voice;
		
		if(audioBank_specials != null && setup != null)
		{
			ret = audioBank_specials.GetAudioClip(setup);
		}
		return ret;
	}

	public AttackInfo GetSpecialLevel1FromID(int id)
	{
		// An out-of-range index, negative or past the end, yields null instead of throwing.
		if(id >= list_specialLevel1.Count || id < 0)
			return null;
		return list_specialLevel1[id];
	}

	public AttackInfo GetSpecialLevel2FromID(int id)
	{
		if(id >= list_specialLevel2.Count || id<0)
			return null;
		return list_specialLevel2[id];
	}
}
