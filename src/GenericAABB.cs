/*
 * Copies its BoxCollider into its AABB every frame and draws that collider as a colored cube in
 * the editor.
 */
using UnityEngine;

public class GenericAABB : AABBObjectBehaviour
{
	public BoxCollider collider_area;
	public Color color_area;
	void Start () 
	{
		GetAABB().SetArea(collider_area);
	}
	void Update () 
	{
		GetAABB().SetArea(collider_area);
	}
	
	void OnDrawGizmos()
	{
		if(collider_area == null)
			return;
		Gizmos.color = color_area;
		Gizmos.DrawCube(collider_area.transform.position + collider_area.center, collider_area.size);
	}
}
