/*
 * Plays a named clip on one of four sprite animators, with each public method bound to a fixed
 * array slot from 0 to 3.
 */
using UnityEngine;

public class AnimationChangetk2dAnimator : MonoBehaviour {

	public tk2dSpriteAnimator []tk2dSpriteAnimator ;
	public void ChangeAnimationJuras(string clip){
		this.tk2dSpriteAnimator[0].Play(clip);
	}
	public void ChangeAnimationIzzy(string clip){
		this.tk2dSpriteAnimator[1].Play(clip);
	}
	public void ChangeAnimationBruno(string clip){
		this.tk2dSpriteAnimator[2].Play(clip);
	}
	public void ChangeAnimationEvans(string clip){
		this.tk2dSpriteAnimator[3].Play(clip);
	}
}
