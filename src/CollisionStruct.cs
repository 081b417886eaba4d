using UnityEngine;

/// <summary>
/// Result of CollisionMap.GetValidPoint: the point after it was clamped into the walkable area and
/// pushed out of the walls, and the last wall, in list order, that held it (null when none did).
/// </summary>
public struct CollisionStruct
{
	public Vector2 v2_point;
	public Wall wall_lastWall;
}
