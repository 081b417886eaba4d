using UnityEngine;


/// <summary>
/// Guarantees an AudioSource on the same object.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioVolumeGlobalSettingUpdate : MonoBehaviour
{
	AudioSource _audiosource;
	// Use this for initialization
	void Start ()
	{
	}
}
