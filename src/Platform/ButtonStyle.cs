/*
 * DualShock button names, and the three button styles an input can report.
 */
using UnityEngine;
using GalbeLor.Tools.Localization;

namespace Platform
{
	/// <summary>
	/// Ordinals line up position for position with XInputButton, so Cross matches A and PSButton
	/// matches Guide.
	/// </summary>
	public enum DualShockButton
	{
		Cross,
		Circle,
		Square,
		Triangle,
		R1,
		L1,
		R2,
		L2,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,
		L3,
		R3,
		Start,
		Select,
		PSButton
	}

	public enum ButtonStyle
	{
		Generic,
		DualShock,
		XInput
	}
}
