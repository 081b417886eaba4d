/*
 * Gives an Animator float parameter a fresh random whole number from 0 to 99 every frame, for as
 * long as the object lives.
 */
using UnityEngine;
using System.Collections;

public class AnimationRandomizator : MonoBehaviour {

	public Animator AnimatorToRandom;
	public string ParameterName;
	private float ParameterFloatToRandom;
	public float PercentageChance;
	public float SpecialAnimationDuration;
	// Use this for initialization
	void Start () {
		StartCoroutine(AnimationPlaying());
	}
	
	IEnumerator AnimationPlaying() {
		while (true) {
			ParameterFloatToRandom=Random.Range(0,100);
			AnimatorToRandom.SetFloat(ParameterName, ParameterFloatToRandom);
			// A value above 100 minus the chance holds that value for SpecialAnimationDuration.
			// For example, a chance of 5 fires on 96 to 99, which is 4 draws in 100.
			if (ParameterFloatToRandom>(100-PercentageChance)){
				yield return new WaitForSeconds(SpecialAnimationDuration);
			}
			yield return null;
		}
	}
}
