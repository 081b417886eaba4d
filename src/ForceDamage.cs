/*
 * Setting b_attack makes the next Update clear it and deliver attackInfo_attack once to
 * controller_receiver via ReceiveHit.
 */
using UnityEngine;

public class ForceDamage : MonoBehaviour {

	public AttackInfo attackInfo_attack;
	public PlayerController controller_attacker;
	public PlayerController controller_receiver;

	public bool b_attack;

	void Update () {
		if(!b_attack)
			return;
		b_attack = false;
		if(controller_receiver != null)
			controller_receiver.ReceiveHit(null, null, controller_attacker, attackInfo_attack, Vector3.zero, true, false);
	}
}
