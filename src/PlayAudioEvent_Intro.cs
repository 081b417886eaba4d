/*
 * Plays intro sound effects in step with a sprite animation: Start subscribes to the assigned
 * animator's frame events, and the text on each event frame picks which of three audio sources to
 * play.
 */
using UnityEngine;

public class PlayAudioEvent_Intro : MonoBehaviour
{
	public tk2dSpriteAnimator sprAnim_animatorAudioTrigger;

	public AudioSource AudioEvent1;

	public AudioSource AudioEvent2;

	public AudioSource AudioEvent3;

	private void Start()
	{
		if (sprAnim_animatorAudioTrigger != null)
		{
			sprAnim_animatorAudioTrigger.AnimationEventTriggered += AnimationEventTriggered;
		}
	}

	public void AnimationEventTriggered(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip, int frameId)
	{
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameId);
		if (frame == null)
		{
			return;
		}
		// Both "Assobia" and "Thunder" play the first source, and any other text plays nothing.
		switch (frame.eventInfo)
		{
		case "Assobia":
			AudioEvent1.Play();
			break;
		case "Thunder":
			AudioEvent1.Play();
			break;
		case "ChargeOrb":
			AudioEvent2.Play();
			break;
		case "Risada":
			AudioEvent3.Play();
			break;
		}
	}
}
