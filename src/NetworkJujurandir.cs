/*
 * Carries JujurandirController state across the network by writing one JujurandirVO per Photon
 * serialize tick on the owner and casting and applying it on other clients. Awake fills a missing
 * controller from the same object, and Start disables this when no room exists.
 */
using UnityEngine;

public class NetworkJujurandir : Photon.MonoBehaviour {

	public JujurandirController controller_jujurandir;

	// Use this for initialization
	public virtual void Awake () {

		if(controller_jujurandir == null){
			controller_jujurandir = GetComponent<JujurandirController>();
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
		
		if(controller_jujurandir == null){
			return;
		}
		
		if (stream.isWriting)
		{
			JujurandirVO jujurandirVO = controller_jujurandir.GetJujurandirVO();
			stream.SendNext(jujurandirVO);
			
		}
		else
		{
			JujurandirVO jujurandirVO = (JujurandirVO)stream.ReceiveNext();
			controller_jujurandir.FillFromJujurandirVO(jujurandirVO);
		}
	}
}
