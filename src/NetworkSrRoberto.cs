/*
 * Synchronises an SrRobertoController over Photon: the owner serializes a SrRobertoVO snapshot
 * every tick, and receivers cast it and feed it back through FillFromSrRobertoVO. Awake falls back
 * to the controller on this object, and Start disables this outside a room.
 */
using UnityEngine;

public class NetworkSrRoberto : Photon.MonoBehaviour {

	public SrRobertoController controller_srRoberto;

	// Use this for initialization
	public virtual void Awake () {

		if(controller_srRoberto == null){
			controller_srRoberto = GetComponent<SrRobertoController>();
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
		
		if(controller_srRoberto == null){
			return;
		}
		
		if (stream.isWriting)
		{

			SrRobertoVO srRobertoVO = controller_srRoberto.GetSrRobertoVO();
			stream.SendNext(srRobertoVO);
			
		}
		else
		{
			SrRobertoVO srRobertoVO = (SrRobertoVO)stream.ReceiveNext();
			controller_srRoberto.FillFromSrRobertoVO(srRobertoVO);
		}
	}
}
