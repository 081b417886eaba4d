/*
 * Collects Wall components into a list and uses them to push a point out of every enabled, active
 * wall while keeping it inside a given area, also reporting the last wall the point was found
 * inside.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionMap : MonoBehaviour {
	
	public List<Wall> list_walls = new List<Wall>();
	
	
	void Start()
	{
		// Registers each Wall present at start; a Wall not yet registered also tries to register
		// itself from its own Update.
		AABBObjectBehaviour[] array = FindObjectsOfType<AABBObjectBehaviour>();
		if(array != null)
		{
			foreach (var item in array) {
				if(item is Wall)
				{
					Wall aux = (Wall)item;
					if(aux != null)
					{
						RegisterArea(aux);
					}
				}
			}
		}
	}
	
	public void RemoveArea(AABBObjectBehaviour obj)
	{
		if(obj == null)
			return;
		if(obj is Wall )
		{
			Wall aux = (Wall)obj;
			if(list_walls != null)
			if(list_walls.Contains(aux))
				list_walls.Remove(aux);
		}
	}
	
	public void RegisterArea(AABBObjectBehaviour obj)
	{
		if(!obj)
			return;
		if(obj is Wall)
		{
			Wall aux = (Wall)obj;
			if(list_walls != null)
			{
				// Add does not check Contains, so a wall registered twice is listed twice.
				list_walls.Add(aux);
				aux.Register();
			}
		}
	}
	
	public CollisionStruct GetValidPoint(Vector2 point, AABBObject validArea)
	{
		CollisionStruct output = new CollisionStruct();
		output.v2_point = point;
		
		if(validArea != null)
		{
			if(!validArea.CheckPointInsideObject(output.v2_point))
				output.v2_point = validArea.GetPointInsideObject(output.v2_point);
			 
			if(list_walls == null)
				list_walls = new List<Wall>();
			// Unity's null comparison also matches destroyed walls, so this prunes walls destroyed
			// since registration.
			list_walls.RemoveAll(wall=> wall == null);
				
			foreach (var wall in list_walls) {
				if(wall == null)
					continue;

				if(!wall.enabled)
					continue;

				if(!wall.gameObject.activeSelf)
					continue;

				// A later wall overwrites an earlier one, so the recorded wall is the last in list
				// order that contains the point.
				if(wall.GetAABB().CheckPointInsideObject(output.v2_point))
					output.wall_lastWall = wall;

				// Each wall receives the point already moved by earlier walls, so the result
				// depends on list order.
				output.v2_point = wall.GetAABB().EjectPointWithValidArea(output.v2_point,validArea,true);
			}
		}
		return output;
	}
}
