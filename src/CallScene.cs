/*
 * Loads sceneToCall through PhotonNetwork once time seconds have passed after Start.
 */
using UnityEngine;

public class CallScene : MonoBehaviour {

	public string sceneToCall;
	public float time;


	// Use this for initialization
	void Start () {
		Invoke("CallTheScene",time);
	
	}
	
	void CallTheScene(){
		PhotonNetwork.LoadLevel(sceneToCall);
	}

}
