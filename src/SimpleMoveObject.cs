/*
 * Each time the object is enabled it jumps to the start transform's position, then every frame
 * moves toward the target at Speed units per second and stops exactly on arrival.
 */
using UnityEngine;

public class SimpleMoveObject : MonoBehaviour
{
	public Transform StartLocation;

	public Transform TargetLocation;

	public float Speed;

	private void OnEnable()
	{
		base.transform.position = new Vector3(StartLocation.transform.position.x, StartLocation.transform.position.y, StartLocation.transform.position.z);
	}

	private void Update()
	{
		float maxDistanceDelta = Speed * Time.deltaTime;
		base.transform.position = Vector3.MoveTowards(base.transform.position, TargetLocation.position, maxDistanceDelta);
	}
}
