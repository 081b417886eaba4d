/*
 * Seventeen XInput button names, ordered to match DualShockButton position for position.
 */
using UnityEngine;

namespace Platform
{
	public enum XInputButton
	{
		A,
		B,
		X,
		Y,
		RB,
		LB,
		RT,
		LT,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,
		LS,
		RS,
		Start,
		Back,
		Guide
	}
}
