using UnityEngine;

/// <summary>
/// Its ground reference follows its own position, so the height is always zero and the shadow stays
/// at full size.
/// </summary>
public class SimpleDynamicObject : DynamicObject 
{
	void Start () 
	{
		SetGroundReference(transform.position);
	}
	
	// Update is called once per frame
	void Update () 
	{
		SetGroundReference(transform.position);
	}
}
