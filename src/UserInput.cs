/// <summary>
/// Game-action input offers nine actions, the four directions plus punch, kick, jump, special and
/// super special, each with Pressed, Down and Release queries, and a ResetAll.
/// </summary>
public interface UserInput
{
	bool RightPressed { get; }
	bool RightDown { get; }
	bool RightRelease { get; }

	bool LeftPressed { get; }
	bool LeftDown { get; }
	bool LeftRelease { get; }

	bool UpPressed { get; }
	bool UpDown { get; }
	bool UpRelease { get; }

	bool DownPressed { get; }
	/// <summary>
	/// The Down direction's held-state query, named on the same Pressed, Down and Release pattern.
	/// </summary>
	bool DownDown { get; }
	bool DownRelease { get; }

	bool PunchPressed { get; }
	bool PunchDown { get; }
	bool PunchRelease { get; }

	bool KickPressed { get; }
	bool KickDown { get; }
	bool KickRelease { get; }

	bool JumpPressed { get; }
	bool JumpDown { get; }
	bool JumpRelease { get; }

	bool SpecialPressed { get; }
	bool SpecialDown { get; }
	bool SpecialRelease { get; }

	bool SuperSpecialPressed { get; }
	bool SuperSpecialDown { get; }
	bool SuperSpecialRelease { get; }

	void ResetAll();
}
