/*
 * Keeps the ground reference at a stored height y until OnGround is called, then follows the
 * object's current y, refreshing the shadow each update.
 */
using UnityEngine;

public class JujurandirObject : DynamicLevelObject {

	public float y;
	public Shadow shadow;

	bool onGround;


	protected override void MovimentationProcessor(){
		base.MovimentationProcessor ();
		SetGroundReference (new Vector3(transform.position.x, onGround ? transform.position.y : y, transform.position.z));
		if(shadow != null){
			shadow.UpdateShadow();
		}
	}

	public void OnGround(){
		onGround = true;
	}

	public void FixY(){
		y = transform.position.y;
		onGround = false;
	}

	public void FixY(int newY){
		y = newY;
		onGround = false;
	}

}
