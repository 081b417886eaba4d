/*
 * Streams CyberBrunoController state over Photon as one CyberBrunoVO per serialize tick, written
 * by the owner and cast and applied by other clients. The controller comes from the same object
 * when unassigned, and Start disables this outside a room.
 */
using UnityEngine;

public class NetworkCyberBruno : Photon.MonoBehaviour {

	public CyberBrunoController controller_cyberBruno;

	// Use this for initialization
	public virtual void Awake () {

		if(controller_cyberBruno == null){
			controller_cyberBruno = GetComponent<CyberBrunoController>();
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
		
		if(controller_cyberBruno == null){
			return;
		}
		
		if (stream.isWriting)
		{
			CyberBrunoVO bossVO = controller_cyberBruno.GetCyberBrunoVO();
			stream.SendNext(bossVO);
			
		}
		else
		{
			CyberBrunoVO cyberBrunoVO = (CyberBrunoVO)stream.ReceiveNext();
			controller_cyberBruno.FillFromCyberBrunoVO(cyberBrunoVO);
		}
	}
}
