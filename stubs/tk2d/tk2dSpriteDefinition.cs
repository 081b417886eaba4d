// Stand-in for 2D Toolkit's sprite data: tk2dSpriteDefinition (one sprite of a collection: its name,
// material index and the custom colliders drawn on it) and tk2dSpriteColliderDefinition (one named
// collider box/circle: origin, size, angle). Plain data filled by a scene or a test.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteColliderDefinition
{
	public enum Type
	{
		Box,
		Circle
	}

	public Type type = Type.Box;
	public string name = "";
	public Vector3 origin = Vector3.zero;
	public float angle;
	/// <summary>Full extents of a box (x, y, depth).</summary>
	public Vector3 size = Vector3.zero;
	public float radius;

	public tk2dSpriteColliderDefinition()
	{
	}

	public tk2dSpriteColliderDefinition(string name, Vector3 origin, Vector3 size, float angle = 0f)
	{
		this.name = name;
		this.origin = origin;
		this.size = size;
		this.angle = angle;
	}

	/// <summary>The box's size; for a circle, the diameter in x and y.</summary>
	public Vector3 Size
	{
		get
		{
			if (type == Type.Circle)
				return new Vector3(radius * 2f, radius * 2f, size.z);
			return size;
		}
	}
}

[Serializable]
public class tk2dSpriteDefinition
{
	public string name = "";
	public int materialId;
	public tk2dSpriteColliderDefinition[] customColliders = new tk2dSpriteColliderDefinition[0];

	public tk2dSpriteDefinition()
	{
	}

	public tk2dSpriteDefinition(string name)
	{
		this.name = name;
	}
}
