/*
 * Each LateUpdate, sets this object's x to 200 left of target's x and its y to target's y, per
 * flags.
 */
using UnityEngine;

public class FollowPosition : MonoBehaviour {
	public Transform target;
	public bool followX;
	public bool followY;

	void LateUpdate () {
		Vector3 endPos = transform.position;

		if (followX) endPos.x = target.position.x - 200;
		if(followY) endPos.y = target.position.y;
		

		transform.position = endPos;
	}
}
