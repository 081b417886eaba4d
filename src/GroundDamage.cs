/*
 * Energy ball that holds a single damage collider. The collider starts switched off, and Blink
 * toggles its object off and back on. Awake gives the collider this ball's owner if it has none.
 */
using UnityEngine;

public class GroundDamage : EnergyBall {

	[Header("Setup")]
	public EnergyBallColliderInfo collider_energyBall;

	// Use this for initialization
	private void Awake () {
		DisableArea();

		if(collider_energyBall != null && collider_energyBall.GetPlayerController() == null) {
			collider_energyBall.SetPlayerController(GetPlayerController());
		}
	}

	public void Blink () {
		if(collider_energyBall != null) {
			collider_energyBall.gameObject.SetActive(false);
			collider_energyBall.gameObject.SetActive(true);
		}
	}

	public void DisableArea() {
		if(collider_energyBall != null) {
			collider_energyBall.gameObject.SetActive(false);
		}
	}
}
