// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays the clips of a tk2dSpriteAnimation library on
// the sprite of its game object. Each Update advances the clip time by Time.deltaTime at the clip's
// fps (or the fps given to Play/ClipFps) and maps it to a frame by the clip's wrap mode; when a frame
// becomes current the sprite shows the frame's collection/spriteId, and a frame with triggerEvent
// fires AnimationEventTriggered. A Once clip fires AnimationCompleted after its last frame.
// Clip time (clipTime, previousFrame) is counted in frames; the protected members are the ones
// src's SpriteAnimatorTimeControled builds its own Play on.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>Play state flags: Playing while a clip runs, Paused on top of it.</summary>
	[Flags]
	public enum State
	{
		Init = 0,
		Playing = 1,
		Paused = 2
	}

	[SerializeField]
	private tk2dSpriteAnimation library;

	[SerializeField]
	private int defaultClipId;

	/// <summary>Plays the default clip in Start.</summary>
	public bool playAutomatically;

	/// <summary>Fired when a Once clip has shown its last frame for its full time.</summary>
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	/// <summary>Fired when a frame whose triggerEvent is set becomes current (clip, frame index).</summary>
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	/// <summary>The clip being played (or last played).</summary>
	protected tk2dSpriteAnimationClip currentClip;

	/// <summary>Time into the current clip, in frames (seconds × clipFps).</summary>
	protected float clipTime;

	/// <summary>Frames per second of the current play.</summary>
	protected float clipFps = -1f;

	/// <summary>The last frame step (clip time rounded down, not wrapped) shown; -1 before the first.</summary>
	protected int previousFrame = -1;

	protected State state = State.Init;

	private const float StepTolerance = 0.0001f;

	private int currentFrameIndex = -1;
	private int playVersion;
	private tk2dBaseSprite sprite;
	private HashSet<string> reportedMissing;

	// ---- library and clips ----

	public tk2dSpriteAnimation Library
	{
		get { return library; }
		set { library = value; }
	}

	/// <summary>The library's clip at defaultClipId, or null.</summary>
	public tk2dSpriteAnimationClip DefaultClip
	{
		get { return library != null ? library.GetClipById(defaultClipId) : null; }
	}

	/// <summary>The library's clip of that name, or null (no warning).</summary>
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return library != null ? library.GetClipByName(name) : null;
	}

	/// <summary>As GetClipByName, reporting (once per name) a clip that is not there.</summary>
	public tk2dSpriteAnimationClip GetClipByNameVerbose(string name)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		if (clip == null)
			ReportMissing(name, true);
		return clip;
	}

	public tk2dSpriteAnimationClip GetClipById(int id)
	{
		return library != null ? library.GetClipById(id) : null;
	}

	/// <summary>Index of the clip of that name in the library, or -1.</summary>
	public int GetClipIdByName(string name)
	{
		return library != null ? library.GetClipIdByName(name) : -1;
	}

	// ---- state ----

	/// <summary>The sprite the frames are shown on (a tk2dSprite is added if the object has none, as the animator needs one).</summary>
	public tk2dBaseSprite Sprite
	{
		get
		{
			if (sprite == null)
			{
				sprite = GetComponent<tk2dBaseSprite>();
				if (sprite == null)
					sprite = gameObject.AddComponent<tk2dSprite>();
			}
			return sprite;
		}
	}

	public tk2dSpriteAnimationClip CurrentClip => currentClip;

	/// <summary>Index of the frame shown in the current clip; -1 before any frame has been shown.</summary>
	public int CurrentFrame => currentFrameIndex;

	public bool Playing => (state & State.Playing) != 0;

	public bool Paused
	{
		get { return (state & State.Paused) != 0; }
		set
		{
			if (value)
				state |= State.Paused;
			else
				state &= ~State.Paused;
		}
	}

	public bool IsPlaying(string name)
	{
		return Playing && currentClip != null && currentClip.name == name;
	}

	public bool IsPlaying(tk2dSpriteAnimationClip clip)
	{
		return Playing && clip != null && currentClip == clip;
	}

	/// <summary>Rate of the current play; setting 0 or less goes back to the clip's own fps. Ignored with no clip.</summary>
	public float ClipFps
	{
		get { return clipFps; }
		set
		{
			if (currentClip != null)
				clipFps = value > 0f ? value : currentClip.fps;
		}
	}

	// ---- playing ----

	private void Start()
	{
		if (playAutomatically)
		{
			tk2dSpriteAnimationClip clip = DefaultClip;
			if (clip != null)
				Play(clip);
		}
	}

	/// <summary>Plays the current clip again, or the default clip when none has been played.</summary>
	public void Play()
	{
		tk2dSpriteAnimationClip clip = currentClip ?? DefaultClip;
		if (clip != null)
			Play(clip);
	}

	/// <summary>Plays the clip of that name; an unknown name is reported once and changes nothing.</summary>
	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		if (clip == null)
		{
			ReportMissing(name, false);
			return;
		}
		Play(clip, 0f, -1f);
	}

	public void Play(int id)
	{
		Play(GetClipById(id), 0f, -1f);
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		Play(clip, 0f, -1f);
	}

	/// <summary>
	/// Plays the clip from clipStartTime seconds at overrideFps (the clip's fps when 0 or less).
	/// The clip that is already playing, asked from time 0, is not restarted: only its fps is set.
	/// </summary>
	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		if (clip == null)
		{
			ReportMissing("(null clip)", false);
			return;
		}
		float fps = overrideFps > 0f ? overrideFps : clip.fps;
		if (clipStartTime == 0f && IsPlaying(clip))
		{
			clipFps = fps;
			return;
		}
		StartClip(clip, clipStartTime * fps, fps);
	}

	/// <summary>Plays the current (or default) clip from that frame.</summary>
	public void PlayFromFrame(int frame)
	{
		tk2dSpriteAnimationClip clip = currentClip ?? DefaultClip;
		if (clip != null)
			PlayFromFrame(clip, frame);
	}

	public void PlayFromFrame(string name, int frame)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		if (clip == null)
		{
			ReportMissing(name, false);
			return;
		}
		PlayFromFrame(clip, frame);
	}

	/// <summary>Plays the clip from that frame, restarting it if it is the one playing.</summary>
	public void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame)
	{
		if (clip == null)
		{
			ReportMissing("(null clip)", false);
			return;
		}
		StartClip(clip, Mathf.Max(0, frame), clip.fps);
	}

	private void StartClip(tk2dSpriteAnimationClip clip, float startFrames, float fps)
	{
		playVersion++;
		state |= State.Playing;
		currentClip = clip;
		clipFps = fps;
		int count = clip.frames == null ? 0 : clip.frames.Length;
		if (count == 0)
		{
			// Nothing to show: the clip is current but does not run.
			clipTime = 0f;
			previousFrame = -1;
			currentFrameIndex = -1;
			state &= ~State.Playing;
			return;
		}
		switch (clip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.Single:
				WarpClipToLocalTime(clip, 0f);
				state &= ~State.Playing;
				break;
			case tk2dSpriteAnimationClip.WrapMode.RandomFrame:
				WarpClipToLocalTime(clip, UnityEngine.Random.Range(0, count));
				state &= ~State.Playing;
				break;
			case tk2dSpriteAnimationClip.WrapMode.RandomLoop:
				WarpClipToLocalTime(clip, UnityEngine.Random.Range(0, count));
				break;
			case tk2dSpriteAnimationClip.WrapMode.Once:
				if (startFrames >= count)
				{
					WarpClipToLocalTime(clip, count - 1);
					state &= ~State.Playing;
				}
				else
					WarpClipToLocalTime(clip, startFrames);
				break;
			default:
				WarpClipToLocalTime(clip, startFrames);
				break;
		}
	}

	/// <summary>Stops advancing; the current frame stays shown.</summary>
	public void Stop()
	{
		playVersion++;
		state &= ~State.Playing;
	}

	public void Pause()
	{
		Paused = true;
	}

	public void Resume()
	{
		Paused = false;
	}

	/// <summary>Shows that frame of the current (or default) clip without firing its event; play state unchanged.</summary>
	public void SetFrame(int currFrame)
	{
		SetFrame(currFrame, false);
	}

	public void SetFrame(int currFrame, bool triggerEvent)
	{
		if (currentClip == null)
			currentClip = DefaultClip;
		if (currentClip == null || currentClip.frames == null || currentClip.frames.Length == 0)
			return;
		playVersion++;
		if (clipFps <= 0f)
			clipFps = currentClip.fps;
		int step = Mathf.Max(0, currFrame);
		clipTime = step;
		previousFrame = step;
		ShowFrame(currentClip, FrameIndexForStep(currentClip, step), triggerEvent);
	}

	/// <summary>
	/// Makes the clip current at that local time (in frames) and shows the frame it falls on,
	/// firing that frame's event. The play state is not changed.
	/// </summary>
	protected void WarpClipToLocalTime(tk2dSpriteAnimationClip clip, float time)
	{
		if (clip == null)
			return;
		playVersion++;
		currentClip = clip;
		if (clipFps <= 0f)
			clipFps = clip.fps;
		clipTime = time;
		int step = (int)Math.Floor(time + StepTolerance);
		previousFrame = step;
		if (clip.frames == null || clip.frames.Length == 0)
		{
			currentFrameIndex = -1;
			return;
		}
		ShowFrame(clip, FrameIndexForStep(clip, step), true);
	}

	/// <summary>Fires AnimationCompleted for the current clip.</summary>
	protected void OnAnimationCompleted()
	{
		Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> completed = AnimationCompleted;
		if (completed != null)
			completed(this, currentClip);
	}

	// ---- advancing ----

	// Protected so that the engine's look-up by name finds it on subclasses too.
	protected virtual void Update()
	{
		if (!Playing || Paused || currentClip == null)
			return;
		UpdateAnimation(Time.deltaTime);
	}

	/// <summary>
	/// Advances the playing clip by deltaTime seconds: every frame step passed shows its frame (and
	/// fires its event); a Once clip past its end stops on the last frame and fires AnimationCompleted.
	/// </summary>
	public virtual void UpdateAnimation(float deltaTime)
	{
		tk2dSpriteAnimationClip clip = currentClip;
		if (clip == null || !Playing || Paused)
			return;
		int count = clip.frames == null ? 0 : clip.frames.Length;
		if (count == 0)
			return;

		clipTime += deltaTime * clipFps;
		// A small tolerance so that float sums like 6 × (10/60) land on frame 1, not just below it.
		int step = (int)Math.Floor(clipTime + StepTolerance);
		if (step <= previousFrame)
			return;

		int version = playVersion;
		bool once = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once;
		int last = once ? Math.Min(step, count - 1) : step;
		int first = previousFrame + 1;
		// After a long pause in updates, only the last full round of steps is shown.
		if (!once && last - first >= count)
			first = last - count + 1;

		for (int s = first; s <= last; s++)
		{
			previousFrame = s;
			int index = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomLoop
				? UnityEngine.Random.Range(0, count)
				: FrameIndexForStep(clip, s);
			ShowFrame(clip, index, true);
			if (version != playVersion || !Playing)
				return; // an event handler played, stopped or moved the animation
		}
		previousFrame = step;

		if (once && step >= count)
		{
			clipTime = count - 1;
			previousFrame = count - 1;
			state &= ~State.Playing;
			OnAnimationCompleted();
		}
	}

	/// <summary>The clip's frame for a frame step (clip time rounded down) by its wrap mode.</summary>
	protected static int FrameIndexForStep(tk2dSpriteAnimationClip clip, int step)
	{
		int count = clip.frames.Length;
		if (step < 0)
			step = 0;
		switch (clip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.Once:
				return Math.Min(step, count - 1);
			case tk2dSpriteAnimationClip.WrapMode.LoopSection:
			{
				int loopStart = Mathf.Clamp(clip.loopStart, 0, count - 1);
				if (step < loopStart)
					return step;
				return loopStart + (step - loopStart) % (count - loopStart);
			}
			case tk2dSpriteAnimationClip.WrapMode.PingPong:
			{
				if (count <= 1)
					return 0;
				int period = 2 * count - 2;
				int m = step % period;
				return m < count ? m : period - m;
			}
			default:
				return step % count;
		}
	}

	private void ShowFrame(tk2dSpriteAnimationClip clip, int index, bool fireEvent)
	{
		currentFrameIndex = index;
		tk2dSpriteAnimationFrame frame = clip.GetFrame(index);
		if (frame == null)
			return;
		tk2dBaseSprite target = Sprite;
		if (target != null)
		{
			if (frame.spriteCollection != null)
				target.SetSprite(frame.spriteCollection, frame.spriteId);
			else
				target.spriteId = frame.spriteId;
		}
		if (fireEvent && frame.triggerEvent)
		{
			Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> triggered = AnimationEventTriggered;
			if (triggered != null)
				triggered(this, clip, index);
		}
	}

	private void ReportMissing(string clipName, bool asError)
	{
		if (reportedMissing == null)
			reportedMissing = new HashSet<string>();
		if (!reportedMissing.Add(clipName ?? ""))
			return;
		string message = "tk2dSpriteAnimator: no clip '" + clipName + "' in " + (library != null ? "library " + library.name : "(no library)") + " on " + name;
		if (asError)
			Debug.LogError(message);
		else
			Debug.LogWarning(message);
	}
}
