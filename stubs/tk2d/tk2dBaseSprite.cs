// Stand-in for 2D Toolkit's sprite components: tk2dBaseSprite (a sprite from a sprite collection:
// collection + spriteId, color, scale, sorting order, current definition) and its
// kinds tk2dSprite, tk2dSlicedSprite, tk2dTiledSprite (dimensions) and tk2dClippedSprite (ClipRect).
// Nothing is drawn: the state is kept for the game and for the sprite animator.
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField]
	protected tk2dSpriteCollectionData collection;

	[SerializeField]
	protected int _spriteId;

	[SerializeField]
	protected Color _color = Color.white;

	[SerializeField]
	protected Vector3 _scale = new Vector3(1f, 1f, 1f);

	[SerializeField]
	protected int renderLayer;

	private tk2dSpriteDefinition blankDefinition;
	private HashSet<string> reportedMissing;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public int SortingOrder
	{
		get { return renderLayer; }
		set { renderLayer = value; }
	}

	/// <summary>
	/// The definition of the current sprite. Without a collection (no art) or with an id outside
	/// it, a blank definition with no colliders.
	/// </summary>
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collection != null && collection.IsValidSpriteId(_spriteId))
				return collection.spriteDefinitions[_spriteId];
			if (blankDefinition == null)
				blankDefinition = new tk2dSpriteDefinition();
			return blankDefinition;
		}
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		return CurrentSprite;
	}

	/// <summary>Selects the sprite of that name in the current collection; an unknown name is reported once and changes nothing.</summary>
	public bool SetSprite(string spriteName)
	{
		return SetSprite(collection, spriteName);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		_spriteId = newSpriteId;
	}

	private bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		int id = newCollection == null ? -1 : newCollection.GetSpriteIdByName(spriteName);
		if (id < 0)
		{
			if (reportedMissing == null)
				reportedMissing = new HashSet<string>();
			if (reportedMissing.Add(spriteName ?? ""))
				Debug.LogWarning("tk2dBaseSprite.SetSprite: sprite '" + spriteName + "' not found in " + (newCollection == null ? "(no collection)" : newCollection.name) + " on " + name);
			return false;
		}
		SetSprite(newCollection, id);
		return true;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField]
	private Vector2 _dimensions = new Vector2(50f, 50f);

	/// <summary>Size of the sliced sprite in pixels.</summary>
	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	[SerializeField]
	private Vector2 _dimensions = new Vector2(50f, 50f);

	/// <summary>Size of the tiled area in pixels.</summary>
	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField]
	private Vector2 _clipBottomLeft = new Vector2(0f, 0f);

	[SerializeField]
	private Vector2 _clipTopRight = new Vector2(1f, 1f);

	/// <summary>Visible part of the sprite in 0..1 units (x, y, width, height).</summary>
	public Rect ClipRect
	{
		get { return new Rect(_clipBottomLeft.x, _clipBottomLeft.y, _clipTopRight.x - _clipBottomLeft.x, _clipTopRight.y - _clipBottomLeft.y); }
		set
		{
			_clipBottomLeft = new Vector2(value.x, value.y);
			_clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
		}
	}
}
