/*
 * Keeps a wall's AABB matching its BoxCollider each frame and makes sure the wall is listed in a
 * CollisionMap, which uses it to push points out.
 */
using UnityEngine;

public class Wall : AABBObjectBehaviour
{
	public BoxCollider collider_area;
	
	private CollisionMap map_myMap;
	
	void Start () 
	{
		GetAABB().SetArea(collider_area);
	}
	
	private bool b_register;
	// Update is called once per frame
	void Update () 
	{
		GetAABB().SetArea(collider_area);
		// Searches the scene each frame until a CollisionMap calls Register; with no map present,
		// the search repeats every frame.
		if(!b_register)
		{
			CollisionMap map = FindObjectOfType<CollisionMap>();
			if(map != null)
			{
				map.RegisterArea(this);
			}
		}
	}
	
	public void Register()
	{
		b_register = true;
	}
	
	void OnDrawGizmos()
	{
		if(!this.enabled)
			return;
		Gizmos.color = new Color(1,1,0,0.4f);
		if(GetAABB() == null)
		{
			Vector3 center = new Vector3(GetAABB().GetLowerLeftPoint().x + (GetAABB().GetUpperRightPoint().x-GetAABB().GetLastLowerLeftPoint().x)/2.0f,
			                 GetAABB().GetLowerLeftPoint().y + (GetAABB().GetUpperRightPoint().y-GetAABB().GetLowerLeftPoint().y)/2.0f,
					0);
			Vector3 size = new Vector3(GetAABB().GetUpperRightPoint().x-GetAABB().GetLastLowerLeftPoint().x,
			                 GetAABB().GetUpperRightPoint().y-GetAABB().GetLowerLeftPoint().y,
						1);
			Gizmos.DrawCube(center,size);
		}
		else
		{
			if(collider_area)
			Gizmos.DrawCube(collider_area.transform.position + collider_area.center, collider_area.size);
		}
	}
	
	/// <summary>
	/// A disabled wall stays in the CollisionMap list but is skipped by GetValidPoint.
	/// </summary>
	public void Disable() {
		enabled = false;
	}

}
