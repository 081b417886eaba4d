using UnityEngine;

/// <summary>
/// Base for scene objects that carry an axis aligned box (walls and generic areas); the
/// CollisionMap finds them by this type and the box itself is kept in an AABBObject.
/// </summary>
public class AABBObjectBehaviour : MonoBehaviour
{
	[SerializeField]
	protected AABBObject aabb_object = new AABBObject();

	/// <summary>
	/// Never null: a box lost by serialization is created again, empty, on first use.
	/// </summary>
	public AABBObject GetAABB()
	{
		if(aabb_object == null)
		{
			aabb_object = new AABBObject();
		}
		return aabb_object;
	}
}
