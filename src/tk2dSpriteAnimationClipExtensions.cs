/*
 * Gives sprite clips a cached reversed copy. The first Reverse call copies the clip, reverses the
 * new clip's frames and stores the pair both ways in one static table, so reversing the copy
 * returns the original clip.
 */
using System;
using System.Collections.Generic;

public static class tk2dSpriteAnimationClipExtensions
{
	private static Dictionary<tk2dSpriteAnimationClip, tk2dSpriteAnimationClip> reverseTable = new Dictionary<tk2dSpriteAnimationClip, tk2dSpriteAnimationClip>();

	public static tk2dSpriteAnimationClip Reverse(this tk2dSpriteAnimationClip clip)
	{
		tk2dSpriteAnimationClip value = null;
		if (!reverseTable.TryGetValue(clip, out value))
		{
			value = new tk2dSpriteAnimationClip();
			value.CopyFrom(clip);
			Array.Reverse(value.frames);
			reverseTable.Add(clip, value);
			reverseTable.Add(value, clip);
		}
		return value;
	}
}
