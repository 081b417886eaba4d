/*
 * Waits ten seconds, then waits until the scene audio stops, then two more seconds, and then loads
 * the "Splashes" level through PhotonNetwork.
 */
using UnityEngine;
using System.Collections;

public class AnimationControlQuarto3D : MonoBehaviour {

	public Platform.IPlatformInput Controle;
	public AudioSource sceneAudio;

	void Awake() {
		Controle = PlatformEnvironment.GetConnectedControllerList()[0];
	}

	void Start () {
		StartCoroutine(WaitFinish());
	}
	
	// Update is called once per frame
	void Update () {
	}
	IEnumerator WaitFinish(){
		yield return new WaitForSeconds(10.0f);
		// Polls once per frame, and only after the first wait has passed.
		while(sceneAudio.isPlaying){
			yield return null;
		}
		yield return new WaitForSeconds(2.0f);
		PhotonNetwork.LoadLevel("Splashes");
	}
}
