using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Axis-aligned box held as two corners; the other two corners are derived on demand. Nothing
/// checks that lowerLeft is below and left of upperRight.
/// </summary>
[System.Serializable]
public class AABBObject
{
	
	/// <summary>
	/// Distance an ejected point is pushed past the chosen side, so the next inside test with
	/// inclusive bounds no longer counts it as inside.
	/// </summary>
	private const float C_f_collisionMargin = 0.1f;
	
	public BoxCollider collider_area;
	
	// These points are a representation of the Axis Aligned Bounding Box (AABB) of an object.
	
	private Vector2 v2_lowerLeftPoint,v2_upperRightPoint; 
	
	/// <summary>
	/// Corners from before the latest SetArea call; both SetArea overloads copy the current corners
	/// here before overwriting them.
	/// </summary>
	private Vector2 v2_lastLowerLeftPoint,v2_lastUpperRightPoint; 

	public enum IGNORE_SIDE
	{
		NONE,
		UP,
		DOWN,
		LEFT,
		RIGHT
	}
	
	public AABBObject ()
	{
	}
	public AABBObject (BoxCollider area)
	{
		SetArea (area);
	}
	public AABBObject(Vector2 lowerLeft, Vector2 upperRight)
	{
		SetArea (lowerLeft,upperRight);
	}

	/// <summary>
	/// Bounds are inclusive, so a point lying exactly on an edge counts as inside.
	/// </summary>
	public bool CheckPointInsideObject(Vector2 point)
	{
		if(point.x >= v2_lowerLeftPoint.x
		   && point.x <= v2_upperRightPoint.x
		   && point.y >= v2_lowerLeftPoint.y
		   && point.y <= v2_upperRightPoint.y)
			return true;
		return false;
	}
	
	//*****CheckAABBObjectInsideObject
	
	// Description: This function checks if the object has any point inside an AABB object
	// Args:
		// - obj (AABBObject): The object that might be inside the current object
	// Return: True if the object is inside the boundaries of the current object
	
	//*********************************************************************
	public bool CheckAABBObjectInsideObject(AABBObject obj)
	{
		// Only corners are tested, so two boxes that cross like a plus sign, with no corner inside
		// the other, return false.
		if(CheckPointInsideObject(obj.GetLowerLeftPoint ()) 		 ||
		   CheckPointInsideObject(obj.GetUpperRightPoint ()) 		 ||
		   CheckPointInsideObject(obj.GetLowerRightPoint ()) 		 ||
		   CheckPointInsideObject(obj.GetUpperLeftPoint ())
		   )
				return true;
		return false;		
	}
	
	//*****GetPointInsideObject
	
	// Description: This function returns the closest point inside the object boundaries,
	//  from the given point given.
	// Args:
		// - point (Vector2): Point that might be outside the object.
	// Return: The point corrected if the given point was outside the object boundaries, 
	// or the point the same if this one was inside the object boundaries.
	
	//*********************************************************************
	public Vector2 GetPointInsideObject(Vector2 point)
	{
		// Each axis is clamped on its own. Example: box (0,0)-(10,5) and point (12,-3) give
		// (10,0).
		Vector2 point_corrected = point;
		
		
		if(point.x < GetLowerLeftPoint ().x)
			point_corrected.x = GetLowerLeftPoint ().x;
		else if(point.x > GetUpperRightPoint ().x)
			point_corrected.x = GetUpperRightPoint ().x;
		
		
		if(point.y < GetLowerLeftPoint ().y)
			point_corrected.y = GetLowerLeftPoint ().y;
		else if(point.y > GetUpperRightPoint ().y)
			point_corrected.y = GetUpperRightPoint ().y;
		return point_corrected;
	}
	
	//*****GetPointOutSideObject
	
	// Description: This function gives a corrected point in terms of views as inverted "Ls"
	// originated from the lastPoint. This means that either the X or the Y axis will be the same
	// between the returned point and the original point to avoid weird collision movements in walls.
	// Args:
		// - lastPoint (Vector2): The last point recorded when the object was outside the object boundaries.
		// - currentPoint (Vector2): The current point in the frame.
	// Return: Vector2 point corrected in terms of views as inverted "Ls"
	
	public Vector2 GetPointOutSideObject(Vector2 lastPoint, Vector2 currentPoint)
	{
		// Tries the two L-shaped paths: A keeps last x and takes current y, B takes current x and
		// keeps last y. Despite their names, the flags are true when the candidate is outside the
		// box.
		Vector2 point_corrected = lastPoint;
		Vector2 point_A = new Vector2(lastPoint.x,currentPoint.y);
		Vector2 point_B = new Vector2(currentPoint.x,lastPoint.y);
		
		bool b_A_isInsideObject,b_B_isInsideObject;
		
		b_A_isInsideObject = !CheckPointInsideObject (point_A);
		b_B_isInsideObject = !CheckPointInsideObject (point_B);
		
		// When both candidates are outside, the one that moved less from lastPoint wins, and A
		// wins ties. When neither is outside, lastPoint is returned.
		if(b_A_isInsideObject && b_B_isInsideObject)
		{
				float d1 = Vector2.Distance(lastPoint,point_A);
				float d2 = Vector2.Distance(lastPoint,point_B);
				point_corrected = point_A;
				
				if(d2 < d1)
					point_corrected = point_B;
		}
		else if(b_A_isInsideObject)
			point_corrected = point_A;
		else if(b_B_isInsideObject)
			point_corrected = point_B;
		return point_corrected;
	}
	
	//*****EjectPoint
	
	// Description: This function corrects an inner point from the object to the lowest
	// boundary from the object.
	// Args:
		// - point (Vector2): Point inside the object.
	// Return: The point moved just outside the closest side that is not ignored.
	public Vector2 EjectPoint(Vector2 point, List<IGNORE_SIDE> ignoreSides)
	{
		Vector2 point_corrected = point;
		
		// If the point is not inside the object, the correction will apply none.
		if(!CheckPointInsideObject (point))
			return point_corrected;

		// This algorithm guesses the closest side from the object to the point, to eject it from inside.
		// The distance from the sides might be compared and after selected. 
			
		float d1 = Vector2.Distance(point,new Vector2(point.x,GetUpperRightPoint ().y));
		// d1..d4 are the distances to the top, bottom, right and left sides. Example: box
		// (0,0)-(10,4) and point (3,1) give 3, 1, 7 and 3, so the point leaves through the bottom
		// to (3,-0.1).
		float d2 = Vector2.Distance(point,new Vector2(point.x,GetLowerLeftPoint ().y));
		float d3 = Vector2.Distance(point,new Vector2(GetUpperRightPoint ().x,point.y));
		float d4 = Vector2.Distance(point,new Vector2(GetLowerLeftPoint ().x,point.y));
		

		// Setting an ignored side to infinity takes it out of the minimum. A null list ignores no
		// side.
		if(ignoreSides != null)
		{
			foreach (var ignore in ignoreSides) {
				switch(ignore)
				{
				case IGNORE_SIDE.UP:
					d1 = Mathf.Infinity;
					break;
					
				case IGNORE_SIDE.DOWN:
					d2 = Mathf.Infinity;
					break;
					
				case IGNORE_SIDE.LEFT:
					d4 = Mathf.Infinity;
					break;

				case IGNORE_SIDE.RIGHT:
					d3 = Mathf.Infinity;
					break;
				}
			}
		}



		float minDistance = Mathf.Min(Mathf.Min(Mathf.Min(d1,d2),d3),d4);		

		// When two sides are equally close, the first match in the order top, bottom, right, left
		// wins. If all four sides are ignored, the left side is used.
		if(minDistance == d1)
			point_corrected = new Vector2(point.x,GetUpperRightPoint ().y + C_f_collisionMargin);
		
		else if(minDistance == d2)
			point_corrected = new Vector2(point.x,GetLowerLeftPoint ().y - C_f_collisionMargin);
		
		else if(minDistance == d3)
			point_corrected = new Vector2(GetUpperRightPoint ().x + C_f_collisionMargin, point.y);
		
		else
			point_corrected = new Vector2(GetLowerLeftPoint ().x - C_f_collisionMargin, point.y);


		return point_corrected;
	}

	/// <summary>
	/// Ejects a point from this box while trying to keep it inside validArea. recursive is true for
	/// the first call and false when the call comes back with the roles swapped.
	/// </summary>
	public Vector2 EjectPointWithValidArea(Vector2 point, AABBObject validArea, bool recursive)
	{
		Vector2 point_corrected = point;

		// If the point is not inside the object, the correction will apply none.
		if(!CheckPointInsideObject (point))
			return point_corrected;

		// validArea has a corner inside this box, so the overlap rectangle is built from those
		// corners and the point is ejected from it.
		if(CheckAABBObjectInsideObject(validArea))
		{
			Vector2 adjustedLowerLeft = GetLowerLeftPoint();
			Vector2 adjustedUpperRight = GetUpperRightPoint();

			List<IGNORE_SIDE> ignoreSides = new List<IGNORE_SIDE>();
			
			bool b_corrected1 = false;
			bool b_corrected2 = false;
			bool b_corrected3 = false;
			bool b_corrected4 = false;
			
			
			// Each validArea corner that lies inside this box replaces the matching corners of the
			// overlap rectangle.
			if(CheckPointInsideObject(validArea.GetLowerLeftPoint()))
			{
				adjustedLowerLeft = validArea.GetLowerLeftPoint();
				b_corrected1 = true;
			}
			
			if(CheckPointInsideObject(validArea.GetLowerRightPoint()))
			{
				adjustedLowerLeft.y = validArea.GetLowerRightPoint().y;
				adjustedUpperRight.x = validArea.GetUpperRightPoint().x;
				b_corrected2 = true;
			}
			
			
			if(CheckPointInsideObject(validArea.GetUpperRightPoint()))
			{
				adjustedUpperRight = validArea.GetUpperRightPoint();
				b_corrected4 = true;
			}
			
			
			if(CheckPointInsideObject(validArea.GetUpperLeftPoint()))
			{
				adjustedUpperRight.y = validArea.GetUpperLeftPoint().y;
				adjustedLowerLeft.x = validArea.GetUpperLeftPoint().x;
				b_corrected3 = true;
			}


							
			// With recursive set, a side touched by any inner corner is ignored. If all four
			// corners are inside, the point stays where it is.
			if(recursive)
			{
				if(b_corrected1 || b_corrected2)
				{
					ignoreSides.Add(IGNORE_SIDE.DOWN);
				}
				
				if(b_corrected3 || b_corrected4)
				{
					ignoreSides.Add(IGNORE_SIDE.UP);
				}
				
				if(b_corrected1 || b_corrected3)
				{
					ignoreSides.Add(IGNORE_SIDE.LEFT);
				}
				
				if(b_corrected2 || b_corrected4)
				{
					ignoreSides.Add(IGNORE_SIDE.RIGHT);
				}
				
				// if all corners are inside, no correction needed
				if(b_corrected1 && b_corrected2 && b_corrected3 && b_corrected4)
				{
					point_corrected = point;
					return point_corrected;
				}
			}
			else
			{
				// On the swapped call, a side is ignored only when both corners on the opposite
				// edge are inside. When all four are inside, no side is ignored.
				if(b_corrected1 && b_corrected2)
				{
					ignoreSides.Add(IGNORE_SIDE.UP);
				}
				
				if(b_corrected3 && b_corrected4)
				{
					ignoreSides.Add(IGNORE_SIDE.DOWN);
				}
				
				if(b_corrected1 && b_corrected3)
				{
					ignoreSides.Add(IGNORE_SIDE.RIGHT);
				}
				
				if(b_corrected2 && b_corrected4)
				{
					ignoreSides.Add(IGNORE_SIDE.LEFT);
				}
				
				// if all corners are inside, no correction needed
				if(b_corrected1 && b_corrected2 && b_corrected3 && b_corrected4)
				{
					ignoreSides.Clear();
				}

			}
			
			// The point is clamped into the overlap first, because EjectPoint leaves points
			// outside a box unchanged.
			AABBObject intersection = new AABBObject(adjustedLowerLeft,adjustedUpperRight);
			point_corrected = intersection.EjectPoint(intersection.GetPointInsideObject(point), ignoreSides);
		}
		else if(recursive)
		{
			// This box lies within validArea's corners, so the roles are swapped for a single call
			// without recursion.
			if(validArea.CheckAABBObjectInsideObject(this))
			{
				point_corrected = validArea.EjectPointWithValidArea(point,this,false);
			}
			else
			{
				// Sides that cross validArea's edges are ignored. A null list means no ejection
				// happens.
				List<IGNORE_SIDE> ignoreSides = GetPenetrationWithOutsidePoints(validArea);
				if(ignoreSides != null)
				{
					point_corrected = EjectPoint(GetPointInsideObject(point), ignoreSides);
				}
			}
		}

		return point_corrected;
	}

	/// <summary>
	/// Starts by assuming every wall is crossed; each flag is cleared only when every strict
	/// comparison in its chain holds. Returns null when validArea is null or when no flag is still
	/// set.
	/// </summary>
	public List<IGNORE_SIDE> GetPenetrationWithOutsidePoints(AABBObject validArea)
	{
		List<IGNORE_SIDE> penetratedSides = null;
		if(validArea == null)
			return penetratedSides;

		bool b_penetratedLeftWall = true;
		bool b_penetratedRightWall = true;
		bool b_penetratedTopWall = true;
		bool b_penetratedDownWall = true;

		if(GetUpperLeftPoint().x > validArea.GetUpperLeftPoint().x)
		  if(GetUpperLeftPoint().x < validArea.GetUpperRightPoint().x)
			if(GetUpperLeftPoint().y > validArea.GetUpperLeftPoint().y)
				if(GetLowerLeftPoint().x > validArea.GetLowerLeftPoint().x)
					if(GetLowerLeftPoint().x < validArea.GetLowerRightPoint().x)
						if(GetLowerLeftPoint().y < validArea.GetLowerLeftPoint().y)
							b_penetratedLeftWall = false;


		if(GetUpperRightPoint().x < validArea.GetUpperRightPoint().x)
		   if(GetUpperRightPoint().x > validArea.GetUpperLeftPoint().x)
			   if(GetUpperRightPoint().y > validArea.GetUpperRightPoint().y)
				 if(GetLowerRightPoint().x < validArea.GetLowerRightPoint().x)
					if(GetLowerRightPoint().x > validArea.GetLowerLeftPoint().x)
						if(GetLowerRightPoint().y < validArea.GetLowerRightPoint().y)
							b_penetratedRightWall = false;


		if(GetUpperLeftPoint().y < validArea.GetUpperLeftPoint().y)
		   if(GetUpperLeftPoint().y > validArea.GetLowerLeftPoint().y)
			   if(GetUpperLeftPoint().x < validArea.GetUpperLeftPoint().x)
					if(GetUpperRightPoint().y < validArea.GetUpperRightPoint().y)
						if(GetUpperRightPoint().y > validArea.GetLowerRightPoint().y)
							if(GetUpperRightPoint().x > validArea.GetUpperRightPoint().x)
								b_penetratedTopWall = false;


		if(GetLowerLeftPoint().y > validArea.GetLowerLeftPoint().y)
		   if(GetLowerLeftPoint().y < validArea.GetUpperLeftPoint().y)
			   if(GetLowerLeftPoint().x < validArea.GetLowerLeftPoint().x)
					if(GetLowerRightPoint().y > validArea.GetLowerRightPoint().y)
						if(GetLowerRightPoint().y < validArea.GetUpperRightPoint().y)
							if(GetLowerRightPoint().x > validArea.GetLowerRightPoint().x)
								b_penetratedDownWall = false;
		if(b_penetratedLeftWall || b_penetratedRightWall || b_penetratedTopWall || b_penetratedDownWall)
		{
			penetratedSides = new List<IGNORE_SIDE>();
			if(b_penetratedLeftWall)
				penetratedSides.Add(IGNORE_SIDE.LEFT);

			if(b_penetratedRightWall)
				penetratedSides.Add(IGNORE_SIDE.RIGHT);

			if(b_penetratedTopWall)
				penetratedSides.Add(IGNORE_SIDE.UP);

			if(b_penetratedDownWall)
				penetratedSides.Add(IGNORE_SIDE.DOWN);
		}
		return penetratedSides;
	}
	
	/// <summary>
	/// Shifts the current corners into the last corners first, so each call overwrites the previous
	/// history.
	/// </summary>
	public void SetArea(Vector2 lowerLeft, Vector2 upperRight)
	{
		v2_lastLowerLeftPoint = v2_lowerLeftPoint; 
		v2_lastUpperRightPoint = v2_upperRightPoint;
		v2_lowerLeftPoint = lowerLeft;
		v2_upperRightPoint = upperRight;
	}
	
	/// <summary>
	/// A null collider is ignored and the box stays the same. Only the world position plus the
	/// center is used, so rotation and scale are not applied.
	/// </summary>
	public void SetArea(BoxCollider area)
	{
		if(area == null)
			return;
		collider_area = area;
		Vector3 center = collider_area.transform.position + collider_area.center;
		v2_lastLowerLeftPoint = v2_lowerLeftPoint;
		v2_lastUpperRightPoint =v2_upperRightPoint;
		// Example: center (5,2) and size (4,2) give corners (3,1) and (7,3).
		v2_lowerLeftPoint = new Vector2(center.x-collider_area.size.x/2.0f,center.y-collider_area.size.y/2.0f);
		v2_upperRightPoint = new Vector2(center.x+collider_area.size.x/2.0f,center.y+collider_area.size.y/2.0f);
	}
	
	
	/// <summary>
	/// Can only shrink the box toward the limits; it never grows it, and it does not update the
	/// last corners.
	/// </summary>
	public void LimitArea(Vector2 lowerLeftLimit,Vector2 upperRightLimit)
	{
		if(GetLowerLeftPoint ().x < lowerLeftLimit.x)
			v2_lowerLeftPoint.x = lowerLeftLimit.x;
		if(GetLowerLeftPoint ().y < lowerLeftLimit.y)
			v2_lowerLeftPoint.y = lowerLeftLimit.y;
		if(GetUpperRightPoint ().x > upperRightLimit.x)
			v2_upperRightPoint.x = upperRightLimit.x;
		if(GetUpperRightPoint ().y > upperRightLimit.y)
			v2_upperRightPoint.y = upperRightLimit.y;
	}
	
	public Vector2 GetLowerLeftPoint()
	{
		return v2_lowerLeftPoint;
	}
	
	public Vector2 GetUpperLeftPoint()
	{
		return new Vector2(v2_lowerLeftPoint.x,v2_upperRightPoint.y);
	}
	
	public Vector2 GetLowerRightPoint()
	{
		return new Vector2(v2_upperRightPoint.x,v2_lowerLeftPoint.y);
	}
	
	public Vector2 GetUpperRightPoint()
	{
		return v2_upperRightPoint;
	}
	
	public Vector2 GetCenter()
	{
		Vector2 point = Vector2.zero;
		point.x = GetLowerLeftPoint ().x + (GetUpperRightPoint ().x - GetLowerLeftPoint ().x)/ 2.0f;
		point.y = GetLowerLeftPoint ().y + (GetUpperRightPoint ().y - GetLowerLeftPoint ().y)/ 2.0f;
		return point;
	}
	
	public Vector2 GetLastLowerLeftPoint()
	{
		return v2_lastLowerLeftPoint;
	}

	public Vector2 GetLastUpperRightPoint()
	{
		return v2_lastUpperRightPoint;
	}

}
