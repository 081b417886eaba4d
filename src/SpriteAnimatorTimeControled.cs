/*
 * Extends the tk2d sprite animator with a Play overload that takes a frames-per-second override,
 * and plays the default clip at FPS on Start when playAutomatically is set. A positive rate
 * replaces the clip's own fps; zero or less keeps the clip's fps.
 */
using System;
using UnityEngine;

public class SpriteAnimatorTimeControled : tk2dSpriteAnimator
{
	
	/// <summary>
	/// Rate used by Start; zero or less falls back to the default clip's fps.
	/// </summary>
	public float FPS;

	// Use this for initialization
	protected void Start ()
	{
		if (this.playAutomatically)
		{
						this.Play (this.DefaultClip.name, FPS);
						
		}
	}
	
	
/// <summary>
/// Always starts from time 0; if the clip is already playing, only its rate changes and the current
/// frame is kept.
/// </summary>
public void Play(string name, float newFps) {
        tk2dSpriteAnimationClip clip = GetClipByNameVerbose(name);
        float clipStartTime = 0;
        float overrideFps = newFps;
        if (clip != null) {
            float systemFps = (overrideFps > 0.0f) ? overrideFps : clip.fps;
            // if we're asked to play the same clip that is currently playing
            // we only set the new fps and don't reset the animation
            bool alreadyPlaying = (clipStartTime == 0) && IsPlaying(clip);
            if (alreadyPlaying) {
                clipFps = systemFps;
                return;
            }
            state = state | State.Playing;
            currentClip = clip;
            clipFps = systemFps;
            if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single || currentClip.frames == null) {
                WarpClipToLocalTime(currentClip, 0.0f);
                state = state & (~State.Playing);
            }
            else if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomFrame || currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomLoop) {
                // Random modes jump to a random frame; RandomFrame then holds that frame and
                // stops.
                int randFrame = UnityEngine.Random.Range(0, currentClip.frames.Length);                    
                WarpClipToLocalTime(currentClip, randFrame);
                if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomFrame) {
                    previousFrame = -1;
                    state = state & (~State.Playing);
                }
            }
            else {
                float wrappedClipStartTime = clipStartTime * clipFps;
                if (currentClip.wrapMode ==  tk2dSpriteAnimationClip.WrapMode.Once &&
                    wrappedClipStartTime >= (clipFps * (float)currentClip.frames.Length)) {
                    WarpClipToLocalTime(currentClip, currentClip.frames.Length - 1);
                    state = state & (~State.Playing);
                }
                else {
                    WarpClipToLocalTime(currentClip, wrappedClipStartTime);
                    clipTime = wrappedClipStartTime;
                }
            }
        }
        else {
            // A missing clip still fires the completion callback and clears the Playing state.
            Debug.LogError("Calling clip.Play() with a null clip");
            OnAnimationCompleted();
            state = state & (~State.Playing);
        }
    }
	
}
