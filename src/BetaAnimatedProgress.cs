/*
 * Cycles a text mesh through one to four dots, 0.3 seconds per step, repeating endlessly from
 * Start.
 */
using UnityEngine;
using System.Collections;

public class BetaAnimatedProgress : MonoBehaviour {
	public tk2dTextMesh txt;

	void Start ()
	{
		StartCoroutine(Animate());	
	}

	IEnumerator Animate()
	{
		// Skips one frame before the first dot appears.
		yield return null;
		
		while(true)
		{	
				
			txt.text = ".";
			// Commit pushes each text change to the mesh.
			txt.Commit();
			yield return new WaitForSeconds(0.3f);
			txt.text = ". .";
			txt.Commit();
			yield return new WaitForSeconds(0.3f);
			txt.text = ". . .";
			txt.Commit();
			yield return new WaitForSeconds(0.3f);
			txt.text = ". . . .";
			txt.Commit();
			yield return new WaitForSeconds(0.3f);
		}
	}
}
