/*
 * Syncs a boss over Photon: the BossController is found on the same object if unassigned, and the
 * component is disabled outside a room. The owner streams a BossVO snapshot that other clients
 * cast back and apply.
 */
using UnityEngine;

public class NetworkBoss : Photon.MonoBehaviour {

	public BossController controller_boss;

	// Use this for initialization
	public virtual void Awake () {

		if(controller_boss == null){
			controller_boss = GetComponent<BossController>();
		}

	}
	
	// Use this for initialization
	public virtual void Start () {
		if(PhotonNetwork.room == null){
			enabled = false;
		}
	}
	
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{

		if(controller_boss == null){
			return;
		}

		if (stream.isWriting)
		{
			BossVO bossVO = controller_boss.GetBossVO();
			stream.SendNext(bossVO);

		}
		else
		{
			BossVO bossVO = (BossVO)stream.ReceiveNext();
			controller_boss.FillFromBossVO(bossVO);
		}
	}
}
