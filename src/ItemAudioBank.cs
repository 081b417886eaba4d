/*
 * Holds item sound lists, grouped in the inspector as drops, hits, breaks, throws and wooden
 * boxes, and returns one clip per request. GetAudioClip maps each SFX value to its list and passes
 * that list to the inherited GetRandomClip.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemAudioBank : AudioBank
{
	/// <summary>
	/// NONE has no case in GetAudioClip, so it returns null; each other value has its own list.
	/// </summary>
	public enum SFX
	{
		NONE,

		DROP_KNIFE,
		DROP_BAT,
		DROP_PIPE,
		DROP_BOTTLE,

		HIT_KNIFE,
		HIT_BAT,
		HIT_PIPE,
		HIT_BOTTLE,

		BROKEN_KNIFE,
		BROKEN_BAT,
		BROKEN_PIPE,
		BROKEN_BOTTLE,

		THROWN,

		WOODEN_BOX
	}

	#region HEAD
	[Header("DROPS")]
	public List<AudioClip> list_dropKnife = new List<AudioClip>();
	public List<AudioClip> list_dropBat = new List<AudioClip>();
	public List<AudioClip> list_dropPipe = new List<AudioClip>();
	public List<AudioClip> list_dropBottle = new List<AudioClip>();

	[Header("Hits")]
	public List<AudioClip> list_hitKnife = new List<AudioClip>();
	public List<AudioClip> list_hitBat = new List<AudioClip>();
	public List<AudioClip> list_hitPipe = new List<AudioClip>();
	public List<AudioClip> list_hitBottle = new List<AudioClip>();

	[Header("Broken")]
	public List<AudioClip> list_brokenKnife = new List<AudioClip>();
	public List<AudioClip> list_brokenBat = new List<AudioClip>();
	public List<AudioClip> list_brokenPipe = new List<AudioClip>();
	public List<AudioClip> list_brokenBottle = new List<AudioClip>();

	[Header("Generic")]
	public List<AudioClip> list_thrown = new List<AudioClip>();

	[Header("Broken Box")]
	public List<AudioClip> list_woodenBox = new List<AudioClip>();

	#endregion

	/// <summary>
	/// The switch only chooses the list. Which clip comes back, and what an empty list gives, is up
	/// to GetRandomClip. Knife, bat, pipe and bottle each get a list per event, so a new item kind
	/// needs three enum values, three lists and three cases.
	/// </summary>
	public AudioClip GetAudioClip(SFX type)
	{
		AudioClip clip = null;

		switch (type) {
			case SFX.DROP_KNIFE:
				clip = GetRandomClip(list_dropKnife);
				break;
			
			case SFX.DROP_BAT:
				clip = GetRandomClip(list_dropBat);
				break;
			
			case SFX.DROP_PIPE:
				clip = GetRandomClip(list_dropPipe);
				break;
			
			case SFX.DROP_BOTTLE:
				clip = GetRandomClip(list_dropBottle);
				break;
			
			case SFX.HIT_KNIFE:
				clip = GetRandomClip(list_hitKnife);
				break;
			
			case SFX.HIT_BAT:
				clip = GetRandomClip(list_hitBat);
				break;
			
			case SFX.HIT_PIPE:
				clip = GetRandomClip(list_hitPipe);
				break;
			
			case SFX.HIT_BOTTLE:
				clip = GetRandomClip(list_hitBottle);
				break;
			
			case SFX.BROKEN_KNIFE:
				clip = GetRandomClip(list_brokenKnife);
				break;
			
			case SFX.BROKEN_BAT:
				clip = GetRandomClip(list_brokenBat);
				break;
			
			case SFX.BROKEN_PIPE:
				clip = GetRandomClip(list_brokenPipe);
				break;
			
			case SFX.BROKEN_BOTTLE:
				clip = GetRandomClip(list_brokenBottle);
				break;
			
			case SFX.THROWN:
				clip = GetRandomClip(list_thrown);
				break;
			
			case SFX.WOODEN_BOX:
				clip = GetRandomClip(list_woodenBox);
				break;
		}

		return clip;
	}
}
