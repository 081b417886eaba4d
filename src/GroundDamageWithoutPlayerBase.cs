using UnityEngine;

/// <summary>
/// Damage area not tied to a player. Awake links each listed collider back to this component so
/// their trigger code can read the attack and ground point. Update calls Blink every frame,
/// switching the collider container off and on.
/// </summary>
public class GroundDamageWithoutPlayerBase : MonoBehaviour {

	public GameObject go_colliderContents;
	public Transform trans_groundRef;
	public AttackInfo attackInfo_damage;

	[Header("Setup")]
	public System.Collections.Generic.List<GroundDamageWithoutPlayerBaseColliderInfo> list_colliders = new System.Collections.Generic.List<GroundDamageWithoutPlayerBaseColliderInfo>();

	// Use this for initialization
	private void Awake () {
		if(list_colliders != null) {
			foreach(GroundDamageWithoutPlayerBaseColliderInfo collider in list_colliders) {
				if(collider == null) {
					continue;
				}
				collider.groundDamage_base = this;
			}			
		}

	}

	public void Blink () {
		if(go_colliderContents != null) {
			go_colliderContents.SetActive(false);		
			go_colliderContents.SetActive(true);		
		}
	}

	public void Update() {
		Blink();
	}
}
