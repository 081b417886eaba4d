/// <summary>
/// Holds the simulated button state that the AI writes each frame: for each of nine buttons there
/// is a Down (held) flag, a Pressed flag and a Release flag. Setting Pressed to true also marks the
/// button as held, and setting Release to true clears it, so a handler can press a button with one
/// assignment; setting either to false leaves Down unchanged. ResetAll clears all 27 flags, and
/// AliceIA calls it at the start of each owned Update, so every flag lasts only until the next
/// reset.
/// </summary>
public class IAUserInput : UserInput
{
	bool b_rightDown = false;
	bool b_rightPressed = false;
	bool b_rightRelease = false;

	bool b_leftDown = false;
	bool b_leftPressed = false;
	bool b_leftRelease = false;

	bool b_upDown = false;
	bool b_upPressed = false;
	bool b_upRelease = false;

	bool b_downDown = false;
	bool b_downPressed = false;
	bool b_downRelease = false;

	bool b_punchDown = false;
	bool b_punchPressed = false;
	bool b_punchRelease = false;

	bool b_kickDown = false;
	bool b_kickPressed = false;
	bool b_kickRelease = false;

	bool b_jumpDown = false;
	bool b_jumpPressed = false;
	bool b_jumpRelease = false;

	bool b_specialDown = false;
	bool b_specialPressed = false;
	bool b_specialRelease = false;

	bool b_superSpecialDown = false;
	bool b_superSpecialPressed = false;
	bool b_superSpecialRelease = false;

	#region Properties

	/// <summary>
	/// Plain held state with no side effects; each of the other buttons below repeats this Down,
	/// Pressed and Release pattern.
	/// </summary>
	public bool RightDown
	{
		get { return b_rightDown; }
		set { b_rightDown = value; }
	}
	/// <summary>
	/// Only a true value touches RightDown; a false value clears just the press flag.
	/// </summary>
	public bool RightPressed
	{
		get { return b_rightPressed; }
		set
		{
			b_rightPressed = value;
			if (value) RightDown = true;
		}
	}
	/// <summary>
	/// A true release ends the hold, but a false release does not restore it.
	/// </summary>
	public bool RightRelease
	{
		get { return b_rightRelease; }
		set
		{
			b_rightRelease = value;
			if (value) RightDown = false;
		}
	}

	public bool LeftDown
	{
		get { return b_leftDown; }
		set { b_leftDown = value; }
	}
	public bool LeftPressed
	{
		get { return b_leftPressed; }
		set
		{
			b_leftPressed = value;
			if (value) LeftDown = true;
		}
	}
	public bool LeftRelease
	{
		get { return b_leftRelease; }
		set
		{
			b_leftRelease = value;
			if (value) LeftDown = false;
		}
	}

	public bool UpDown
	{
		get { return b_upDown; }
		set { b_upDown = value; }
	}
	public bool UpPressed
	{
		get { return b_upPressed; }
		set
		{
			b_upPressed = value;
			if (value) UpDown = true;
		}
	}
	public bool UpRelease
	{
		get { return b_upRelease; }
		set
		{
			b_upRelease = value;
			if (value) UpDown = false;
		}
	}

	public bool DownDown
	{
		get { return b_downDown; }
		set { b_downDown = value; }
	}
	public bool DownPressed
	{
		get { return b_downPressed; }
		set
		{
			b_downPressed = value;
			if (value) DownDown = true;
		}
	}
	public bool DownRelease
	{
		get { return b_downRelease; }
		set
		{
			b_downRelease = value;
			if (value) DownDown = false;
		}
	}

	public bool PunchDown
	{
		get { return b_punchDown; }
		set { b_punchDown = value; }
	}
	public bool PunchPressed
	{
		get { return b_punchPressed; }
		set
		{
			b_punchPressed = value;
			if (value) PunchDown = true;
		}
	}
	public bool PunchRelease
	{
		get { return b_punchRelease; }
		set
		{
			b_punchRelease = value;
			if (value) PunchDown = false;
		}
	}

	public bool KickDown
	{
		get { return b_kickDown; }
		set { b_kickDown = value; }
	}
	public bool KickPressed
	{
		get { return b_kickPressed; }
		set
		{
			b_kickPressed = value;
			if (value) KickDown = true;
		}
	}
	public bool KickRelease
	{
		get { return b_kickRelease; }
		set
		{
			b_kickRelease = value;
			if (value) KickDown = false;
		}
	}

	public bool JumpDown
	{
		get { return b_jumpDown; }
		set { b_jumpDown = value; }
	}
	public bool JumpPressed
	{
		get { return b_jumpPressed; }
		set
		{
			b_jumpPressed = value;
			if (value) JumpDown = true;
		}
	}
	public bool JumpRelease
	{
		get { return b_jumpRelease; }
		set
		{
			b_jumpRelease = value;
			if (value) JumpDown = false;
		}
	}

	public bool SpecialDown
	{
		get { return b_specialDown; }
		set { b_specialDown = value; }
	}
	public bool SpecialPressed
	{
		get { return b_specialPressed; }
		set
		{
			b_specialPressed = value;
			if (value) SpecialDown = true;
		}
	}
	public bool SpecialRelease
	{
		get { return b_specialRelease; }
		set
		{
			b_specialRelease = value;
			if (value) SpecialDown = false;
		}
	}

	/// <summary>
	/// The last button, following the same pattern as the ones above.
	/// </summary>
	public bool SuperSpecialDown
	{
		get { return b_superSpecialDown; }
		set { b_superSpecialDown = value; }
	}
	public bool SuperSpecialPressed
	{
		get { return b_superSpecialPressed; }
		set
		{
			b_superSpecialPressed = value;
			if (value) SuperSpecialDown = true;
		}
	}
	public bool SuperSpecialRelease
	{
		get { return b_superSpecialRelease; }
		set
		{
			b_superSpecialRelease = value;
			if (value) SuperSpecialDown = false;
		}
	}
	#endregion

	/// <summary>
	/// Each Pressed and Release flag is set to false here, which leaves Down alone, so clearing
	/// Down explicitly is what releases every held button; the order within each group does not
	/// change the result.
	/// </summary>
	public void ResetAll()
	{
		RightDown = false;
		RightPressed = false;
		RightRelease = false;

		LeftDown = false;
		LeftPressed = false;
		LeftRelease = false;

		UpDown = false;
		UpPressed = false;
		UpRelease = false;

		DownDown = false;
		DownPressed = false;
		DownRelease = false;

		PunchDown = false;
		PunchPressed = false;
		PunchRelease = false;

		KickDown = false;
		KickPressed = false;
		KickRelease = false;

		JumpDown = false;
		JumpPressed = false;
		JumpRelease = false;

		SpecialDown = false;
		SpecialPressed = false;
		SpecialRelease = false;

		SuperSpecialDown = false;
		SuperSpecialPressed = false;
		SuperSpecialRelease = false;
	}
}
