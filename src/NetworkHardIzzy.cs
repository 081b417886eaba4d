/*
 * Keeps a HardIzzyController in step across clients: on each Photon serialize tick the owner
 * writes its HardIzzyVO, and others read, cast and apply it. The controller is looked up on the
 * same object when unassigned, and Start disables this outside a room.
 */
using UnityEngine;

public class NetworkHardIzzy : Photon.MonoBehaviour {

	public HardIzzyController controller_hardIzzy;

	// Use this for initialization
	public virtual void Awake () {

		if(controller_hardIzzy == null){
			controller_hardIzzy = GetComponent<HardIzzyController>();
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
		
		if(controller_hardIzzy == null){
			return;
		}
		
		if (stream.isWriting)
		{
			HardIzzyVO hardIzzyVO = controller_hardIzzy.GetHardIzzyVO();
			stream.SendNext(hardIzzyVO);
			
		}
		else
		{
			HardIzzyVO hardIzzyVO = (HardIzzyVO)stream.ReceiveNext();
			controller_hardIzzy.FillFromHardIzzyVO(hardIzzyVO);
		}
	}
}
