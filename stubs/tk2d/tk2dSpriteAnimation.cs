// Stand-in for 2D Toolkit's animation data: tk2dSpriteAnimation (a library of clips, looked up by
// name or index), tk2dSpriteAnimationClip (name, fps, frames, wrap mode, loop start) and
// tk2dSpriteAnimationFrame (the sprite a frame shows and the event it may trigger). Plain data
// filled by a scene or a test.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;

	/// <summary>When true, the animator fires AnimationEventTriggered as this frame becomes current.</summary>
	public bool triggerEvent;
	public string eventInfo = "";
	public int eventInt;
	public float eventFloat;

	public tk2dSpriteAnimationFrame()
	{
	}

	public tk2dSpriteAnimationFrame(tk2dSpriteCollectionData spriteCollection, int spriteId)
	{
		this.spriteCollection = spriteCollection;
		this.spriteId = spriteId;
	}

	public void CopyFrom(tk2dSpriteAnimationFrame source)
	{
		spriteCollection = source.spriteCollection;
		spriteId = source.spriteId;
		triggerEvent = source.triggerEvent;
		eventInfo = source.eventInfo;
		eventInt = source.eventInt;
		eventFloat = source.eventFloat;
	}
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		/// <summary>Frames 0..n-1 over and over.</summary>
		Loop,
		/// <summary>Frames 0..n-1 once, then loopStart..n-1 over and over.</summary>
		LoopSection,
		/// <summary>Frames 0..n-1, then stops on the last and completes.</summary>
		Once,
		/// <summary>0..n-1..1 over and over.</summary>
		PingPong,
		/// <summary>Shows one random frame and stops.</summary>
		RandomFrame,
		/// <summary>A random frame at every frame step.</summary>
		RandomLoop,
		/// <summary>Shows the first frame and stops.</summary>
		Single
	}

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public int loopStart;
	public WrapMode wrapMode = WrapMode.Loop;

	public tk2dSpriteAnimationClip()
	{
	}

	public tk2dSpriteAnimationClip(string name, float fps, WrapMode wrapMode, params tk2dSpriteAnimationFrame[] frames)
	{
		this.name = name;
		this.fps = fps;
		this.wrapMode = wrapMode;
		this.frames = frames ?? new tk2dSpriteAnimationFrame[0];
	}

	/// <summary>A copy with its own frame array and frame objects.</summary>
	public void CopyFrom(tk2dSpriteAnimationClip source)
	{
		name = source.name;
		fps = source.fps;
		loopStart = source.loopStart;
		wrapMode = source.wrapMode;
		if (source.frames == null)
		{
			frames = null;
			return;
		}
		frames = new tk2dSpriteAnimationFrame[source.frames.Length];
		for (int i = 0; i < frames.Length; i++)
		{
			if (source.frames[i] == null)
				continue;
			frames[i] = new tk2dSpriteAnimationFrame();
			frames[i].CopyFrom(source.frames[i]);
		}
	}

	public void Clear()
	{
		name = "";
		frames = new tk2dSpriteAnimationFrame[0];
		fps = 30f;
		loopStart = 0;
		wrapMode = WrapMode.Loop;
	}

	/// <summary>The frame at that index, or null outside the clip.</summary>
	public tk2dSpriteAnimationFrame GetFrame(int frame)
	{
		if (frames == null || frame < 0 || frame >= frames.Length)
			return null;
		return frames[frame];
	}

	/// <summary>A clip with no name and no frames (a blank slot of a library).</summary>
	public bool Empty => string.IsNullOrEmpty(name) || frames == null || frames.Length == 0;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	/// <summary>The first clip of that name, or null.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		int id = GetClipIdByName(name);
		return id < 0 ? null : clips[id];
	}

	public tk2dSpriteAnimationClip GetClipById(int id)
	{
		if (clips == null || id < 0 || id >= clips.Length)
			return null;
		return clips[id];
	}

	/// <summary>Index of the first clip of that name, or -1.</summary>
	public int GetClipIdByName(string name)
	{
		if (clips == null || name == null)
			return -1;
		for (int i = 0; i < clips.Length; i++)
			if (clips[i] != null && clips[i].name == name)
				return i;
		return -1;
	}
}
