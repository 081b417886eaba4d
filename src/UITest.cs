/*
 * Shows the stage's remaining time as text every frame, flashes the bora image while isBoraOn is
 * true, and logs a line when the static OnTimeUp event fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITest : MonoBehaviour {

	public static UITest instance;
	public Text timeLeft;
	public Image bora;

	StageController stageController = null;

	void Awake () {
		instance = this;
	}

	void Start () {
		StageController.OnTimeUp += new System.Action(OnTimeUp);

		stageController = FindObjectOfType(typeof(StageController)) as StageController;
	}

	// Update is called once per frame
	void Update () {
		timeLeft.text = stageController.GetTimeLeft().ToString();

		if(stageController.isBoraOn){
			// PingPong of time times 4 over 1 repeats every 0.5 s, so the image is on for about
			// 0.25 s of each cycle.
			if(Mathf.PingPong (Time.time * 4.0f, 1.0f) >= 0.5f) {
				bora.enabled = true;
			}else{
				bora.enabled = false;
			}
		}else{
			bora.enabled = false;
		}
	}

	void OnTimeUp() {
		Debug.Log("time is up");
	}
}
