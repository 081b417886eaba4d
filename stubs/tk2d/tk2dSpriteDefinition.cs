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

	public float Radius => type == Type.Circle ? radius : 0f;
}

[Serializable]
public class tk2dSpriteDefinition
{
	public string name = "";
	public int materialId;
	public tk2dSpriteColliderDefinition[] customColliders = new tk2dSpriteColliderDefinition[0];
	/// <summary>Size of the sprite's quad in local units (used for bounds).</summary>
	public Vector3 untrimmedBoundsSize = Vector3.zero;
	public Vector3 boundsCenter = Vector3.zero;

	public tk2dSpriteDefinition()
	{
	}

	public tk2dSpriteDefinition(string name)
	{
		this.name = name;
	}

	public bool Valid => !string.IsNullOrEmpty(name);

	/// <summary>The first custom collider with the given name, or null.</summary>
	public tk2dSpriteColliderDefinition GetCustomCollider(string colliderName)
	{
		if (customColliders == null)
			return null;
		foreach (tk2dSpriteColliderDefinition c in customColliders)
			if (c != null && c.name == colliderName)
				return c;
		return null;
	}
}
