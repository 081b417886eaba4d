/*
 * Replicates an EspirroController through Photon serialization: the owner sends one EspirroVO per
 * tick, and receivers cast it back and apply it. Start disables this without a room, and with no
 * controller found each tick does nothing.
 */
using UnityEngine;

public class NetworkEspirro : Photon.MonoBehaviour {

	public EspirroController controller_espirro;

	// Use this for initialization
	public virtual void Awake () {

		if(controller_espirro == null){
			controller_espirro = GetComponent<EspirroController>();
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
		
		if(controller_espirro == null){
			return;
		}
		
		if (stream.isWriting)
		{
			EspirroVO espirroVO = controller_espirro.GetEspirroVO();
			stream.SendNext(espirroVO);
			
		}
		else
		{
			EspirroVO espirroVO = (EspirroVO)stream.ReceiveNext();
			controller_espirro.FillFromEspirroVO(espirroVO);
		}
	}
}
