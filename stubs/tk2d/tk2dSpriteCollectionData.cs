// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: the list of sprite definitions that sprites
// and animation frames refer to by index, with look-up by name. Filled by a scene or a test.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int Count => spriteDefinitions == null ? 0 : spriteDefinitions.Length;

	/// <summary>Index of the first definition with that name, or -1.</summary>
	public int GetSpriteIdByName(string name)
	{
		return GetSpriteIdByName(name, -1);
	}

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		if (spriteDefinitions == null || name == null)
			return defaultValue;
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
				return i;
		return defaultValue;
	}

	public tk2dSpriteDefinition GetSpriteDefinition(string name)
	{
		int id = GetSpriteIdByName(name);
		return id < 0 ? null : spriteDefinitions[id];
	}

	public bool IsValidSpriteId(int id)
	{
		return spriteDefinitions != null && id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null;
	}
}
