using UnityEngine;

public class ArteRotator : MonoBehaviour {
	public Vector3 RotatorSpeed = new Vector3(0,0,0);
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Rotation halts while the game is paused or a special is playing.
		if(StageController.IsGamePaused == false && StageController.SpecialInAction == false){
			transform.Rotate(RotatorSpeed * Time.deltaTime);
		}
	}
}
