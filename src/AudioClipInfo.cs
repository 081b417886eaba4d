using UnityEngine;

/// <summary>
/// One sound of a collection, tagged with the moment it is played for. TruckSoundFXVibration looks
/// clips up by category and plays them at its own volume times this volume.
/// </summary>
[System.Serializable]
public class AudioClipInfo
{
	public enum Category
	{
		Start,
		Engine,
		Backfire,
		Cow,
		Horn,
		Break,
		Hit
	}

	public Category category;
	public AudioClip clip;

	[Range(0f, 1f)]
	public float volume = 1f;
}
