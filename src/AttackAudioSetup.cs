using System;

/// <summary>
/// Which sound an attack plays: a group of the character's AudioBank and an index in it. It is
/// sent over the network as two ints (NetworkRegisterCustomTypes), so both stay plain values.
/// </summary>
[Serializable]
public class AttackAudioSetup
{
	/// <summary>
	/// NONE plays nothing.
	/// </summary>
	public AudioBank.ATTACK_SFX enum_type = AudioBank.ATTACK_SFX.NONE;

	/// <summary>
	/// Index in the group's list; a negative index (or one past the end) picks a random clip.
	/// </summary>
	public int i_sfxIndex = -1;
}
