/*
 * Run starts the stage clear event's "Run" coroutine by name and finishes when it does;
 * AnimationEnd only clears a flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EspirroBossFightEndEvent : MonoBehaviour
{
	public StageClearEvent StageClearEvent;
	
	private bool _isPlayngAnimation;
	
	public IEnumerator Run() {	
		yield return StageClearEvent.StartCoroutine("Run");
	}
	
	private void AnimationEnd(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		_isPlayngAnimation = false;
	}
}
