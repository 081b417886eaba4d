/*
 * Run drives the inherited Interpolate with elapsed time over TransitionTime, one step per frame,
 * and the last step reaches at least one.
 */
using UnityEngine;
using System.Collections;

public class Level03SkyTransition : MultSpriteLerp
{	
	public float TransitionTime = 3;
	
	IEnumerator Run()
	{
		float time = 0;
		
		while (time < TransitionTime)
		{
			time += Time.deltaTime;
			
			Interpolate(time / TransitionTime);
			
			yield return null;
		}
	}
}
