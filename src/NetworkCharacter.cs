/*
 * Keeps a character's NormalPlayerController in step over Photon. Awake caches the controller, and
 * Start turns on online inputs for a character owned by another client in a connected room.
 * OnPhotonSerializeView writes or reads two values in a fixed order: a visual-state object, then
 * the actions generated since the last send. Update disables the component once there is no room.
 */
using UnityEngine;
using Platform;
using System;

public class NetworkCharacter : Photon.MonoBehaviour
{
	public bool PauseNetworkVO { get; set; }
	
	protected NormalPlayerController controller;
	
	public virtual void Awake()
	{
		controller = GetComponent<NormalPlayerController>();
	}

	public virtual void Start()
	{
		if (!photonView.isMine)
			if (!PhotonNetwork.offlineMode && PhotonNetwork.connected && PhotonNetwork.room != null)
				controller.GetPlayerInput().EnableOnlineInputs(true);
	}
	
	public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// With no controller or while paused, nothing is written or read for this tick.
		if (controller == null || PauseNetworkVO)
			return;
		
		if (stream.isWriting)
		{			
			/* Envia a Visual Object */			
			NormalPlayerVO playerVisualObject = controller.GeneratePlayerVO();
			playerVisualObject.b_moveInput = false;
			if (controller.GetPlayerInput() != null) {
				bool up = controller.GetPlayerInput().UpDown;
				bool down = controller.GetPlayerInput().DownDown;
				bool left = controller.GetPlayerInput().LeftDown;
				bool right = controller.GetPlayerInput().RightDown;
				// b_moveInput stays false when there is no input and becomes true if any of the
				// four directions is held.
				playerVisualObject.b_moveInput = up || down || left || right;
			}
			stream.SendNext(playerVisualObject);
			
			/* Envia as ActionsStructs geradas */
			stream.SendNext(controller.GetGeneratedPlayerActions().ToArray());
			// Clearing right after sending means each generated action goes out once.
			controller.ClearGeneratedPlayerActions();
		}
		else
		{
			/* Recebe a Visual Object */
			NormalPlayerVO playerVisualObject = (NormalPlayerVO)stream.ReceiveNext();
			controller.FillFromPlayerVO(playerVisualObject);
		
			/* Recebe as ActionsStructs geradas */
			ActionStruct[] playerActions = (ActionStruct[])stream.ReceiveNext();
			foreach (ActionStruct actionStruc in playerActions)
				controller.AddActionForExecution(actionStruc);
		}
	}
			
	public virtual void Update()
	{
		if (PhotonNetwork.room == null)
			enabled = false;
	}
	
}
