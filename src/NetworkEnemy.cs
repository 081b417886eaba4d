/*
 * Extends character sync for enemies. Besides the base data, the owner sends the AI action and its
 * target's view ID, and non-owners apply them. Each frame the master client hands ownership of an
 * enemy to the owner of its current target, or takes it over when the owner is inactive.
 */
using UnityEngine;
using Platform;

public class NetworkEnemy : NetworkCharacter
{
	private Enemy enemy;
	
	private int targetViewID;
	
	private StageController stageController;
	
	public override void Awake()
	{
		base.Awake();
		enemy = GetComponent<Enemy>();
	}
		
	public override void Start()
	{
		// Offline or without a room the component disables itself, but base.Start and the rest of
		// Start still run.
		if (PhotonNetwork.offlineMode || PhotonNetwork.room == null)
			enabled = false;
		
		base.Start();
		stageController = GetStageController();
				
		if(!controller.GetPlayerIsOwner())
			controller.EnableMakeActions(true);
	}
	
	public override void Update()
	{		
		base.Update();
		
		if(controller == null) return;
			//Quando roda OfflineMode o VO esta nulo, o isMine sempre retorna true
		if (!controller.GetPlayerIsOwner())
		{
			// On non-owners online inputs and action replay are on, the change-target timer is
			// reset every frame, and the target comes from the received view ID.
			controller.GetPlayerInput().EnableOnlineInputs(true);
			controller.EnableMakeActions(true);
			enemy.ResetChangeTargetTime();
			
			PlayerController pc = GetStageController().GetControllerByViewID(targetViewID);
			if (pc != null && pc is NormalPlayerController)
				enemy.SetTarget((NormalPlayerController)pc);
		}
		else
		{
			controller.GetPlayerInput().EnableOnlineInputs(false);
			controller.EnableMakeActions(false);
			
			if (enemy.GetCurrentTarget() != null)
				targetViewID = enemy.GetCurrentTarget().GetPhotonView().viewID;
		}
		
		if (PhotonNetwork.isMasterClient)
		{
			PhotonPlayer currentOwnerPlayer = photonView.owner;
			PhotonPlayer newOwnerPlayer = null;
			if (enemy.GetCurrentTarget() != null && photonView.isOwnerActive)
			{
				newOwnerPlayer = enemy.GetCurrentTarget().GetPhotonView().owner;
				// Ownership moves only to a different player and only while the enemy has neither
				// started nor finished dying.
				if (newOwnerPlayer != currentOwnerPlayer && !controller.DeadActionFinishCalled && !controller.DeadActionStartCalled)
				{
					photonView.TransferOwnership(newOwnerPlayer);
				}
			}
		}
		
		// When the owner is no longer active, the master requests ownership and skips the rest of
		// this frame.
		if (!photonView.isOwnerActive && PhotonNetwork.isMasterClient)
		{
			photonView.RequestOwnership();
			return;
		}
	}
	
	public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		base.OnPhotonSerializeView(stream, info);		
		if (PauseNetworkVO)
			return;
		
		if (stream.isWriting)
		{		
			// Written after the base data, so reads below must come in the same order: action
			// first, then target view ID, with -1 when there is no target.
			stream.SendNext((int)enemy.GetCurrentAction());
			if (enemy.playerController_target != null)
				stream.SendNext(targetViewID);
			else
				stream.SendNext(-1);
		}
		else
		{
			int enemyCurrentAction = (int)stream.ReceiveNext();
			targetViewID = (int)stream.ReceiveNext();
			
			enemy.SetCurrentAction((Enemy.IA_ACTION)enemyCurrentAction);
		}
	}
	
	void RequestOwnership()
	{
		photonView.RequestOwnership();
	}
	
	void SetOwnership(PhotonPlayer newOwner)
	{
		photonView.TransferOwnership(newOwner);
	}
	
	private StageController GetStageController ()
	{
		if(stageController == null)
			stageController = FindObjectOfType<StageController> ();
		return stageController;
	}
	
	public void OnOwnershipRequest(object[] viewAndPlayer)
	{
	}
}
