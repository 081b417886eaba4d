/*
 * Mirrors a big boss over Photon: Awake falls back to the BigBossController on the same object,
 * and Start disables this outside a room. On each serialize tick the owner streams the
 * controller's BigBossVO, which other clients cast and apply.
 */
using UnityEngine;

public class NetworkBigBoss : Photon.MonoBehaviour {

	public BigBossController controller_bigBoss;

	// Use this for initialization
	public virtual void Awake () {

		if(controller_bigBoss == null){
			controller_bigBoss = GetComponent<BigBossController>();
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
		
		if(controller_bigBoss == null){
			return;
		}
		
		if (stream.isWriting)
		{
			BigBossVO bigBossVO = controller_bigBoss.GetBigBossVO();
			stream.SendNext(bigBossVO);
			
		}
		else
		{
			BigBossVO bigBossVO = (BigBossVO)stream.ReceiveNext();
			controller_bigBoss.FillFromBigBossVO(bigBossVO);
		}
	}
}
