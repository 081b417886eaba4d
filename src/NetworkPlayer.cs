/*
 * Networked player character that ties a Photon view to a PlayerSlot's death event. On death, the
 * object is destroyed locally when there is no room, and through Photon only by its owner. The
 * master client also removes views whose owner is inactive.
 */
using UnityEngine;

public class NetworkPlayer : NetworkCharacter
{
	private PlayerSlot slot;

	private bool registered;

	public PlayerSlot Slot
	{
		get
		{
			return slot;
		}
		set
		{
			// Unsubscribes from the old slot first so a reassigned slot never calls OnDeath twice.
			if (registered && slot != null)
			{
				slot.actionDead -= OnDeath;
				registered = false;
			}
			slot = value;
			if (slot != null)
			{
				slot.actionDead += OnDeath;
				registered = true;
			}
		}
	}

	public override void Start()
	{
		base.Start();
		if (PhotonNetwork.room == null)
		{
			base.enabled = false;
		}
		// Characters not owned locally are switched to making actions.
		if (!controller.GetPlayerIsOwner())
		{
			controller.EnableMakeActions(true);
		}
	}

	private void OnDeath(PlayerSlot slot, Vector2 position, bool isDead)
	{
		// Handles only actual deaths on a live view and slot.
		if (!isDead || photonView == null || slot == null)
		{
			return;
		}
		if (PhotonNetwork.room == null)
		{
			Object.Destroy(base.gameObject);
		}
		else if (photonView.isMine)
		{
			PhotonNetwork.Destroy(photonView);
		}
	}

	public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		base.OnPhotonSerializeView(stream, info);
	}

	public override void Update()
	{
		base.Update();
		// The master cleans up characters whose owning player is inactive.
		if (!photonView.isOwnerActive && PhotonNetwork.isMasterClient)
		{
			PhotonNetwork.Destroy(photonView);
		}
	}

	private void OnDestroy()
	{
		if (registered && slot != null)
		{
			slot.actionDead -= OnDeath;
			registered = false;
		}
	}
}
