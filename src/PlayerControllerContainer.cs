using UnityEngine;

/// <summary>
/// Scene placeholder for a fighter that scripted events (cutscene actions, boss intros, waves)
/// drive. It stands either for a player slot of the GameSession (i_playerSlot 0..3) or for the
/// NormalPlayerController on this object or under it (i_playerSlot -1), which may be spawned
/// later. The events check CanAquire, wait for IsAvailable and then call AquirePlayerController.
/// </summary>
public class PlayerControllerContainer : MonoBehaviour
{
	/// <summary>
	/// Session slot this container stands for; -1 uses the controller on or under this object.
	/// </summary>
	[Header("Source")]
	public int i_playerSlot = -1;

	/// <summary>
	/// Set in the inspector, or filled once the controller is found; scripts poll it for non-null.
	/// </summary>
	public NormalPlayerController playerController = null;

	private GameSession gs_gameSession = null;

	/// <summary>
	/// False only when the container can never give a controller: a slot that is not in game, or,
	/// without a slot, no controller set and none on or under this object, active or not.
	/// </summary>
	public bool CanAquire
	{
		get
		{
			if(playerController != null)
				return true;

			if(i_playerSlot >= 0)
			{
				PlayerSlot slot = GetSlot();
				return slot != null && slot.SlotState == PlayerSlot.PlayableState.InGame;
			}

			return GetComponentInChildren<NormalPlayerController>(true) != null;
		}
	}

	/// <summary>
	/// True once the controller exists and its object is active.
	/// </summary>
	public bool IsAvailable
	{
		get
		{
			NormalPlayerController controller = AquirePlayerController();
			return controller != null && controller.gameObject.activeInHierarchy;
		}
	}

	/// <summary>
	/// Returns the cached controller, searching again while there is none; null until it exists.
	/// A slot's controller is not cached, since the slot can change hands.
	/// </summary>
	public NormalPlayerController AquirePlayerController()
	{
		if(i_playerSlot >= 0)
		{
			PlayerSlot slot = GetSlot();
			if(slot != null && slot.PlayerController != null)
				playerController = slot.PlayerController;
			return playerController;
		}

		if(playerController == null)
			playerController = GetComponentInChildren<NormalPlayerController>(true);

		return playerController;
	}

	void Update()
	{
		// Keeps playerController filled for the scripts that poll the field directly.
		if(playerController == null)
			AquirePlayerController();
	}

	private PlayerSlot GetSlot()
	{
		if(i_playerSlot < 0 || i_playerSlot >= GameState.kMaxPlayerSlots)
			return null;

		if(gs_gameSession == null)
			gs_gameSession = FindObjectOfType<GameSession>();

		if(gs_gameSession == null || gs_gameSession.GetAllPlayers() == null || i_playerSlot >= gs_gameSession.GetAllPlayers().Length)
			return null;

		return gs_gameSession.GetPlayer(i_playerSlot);
	}
}
