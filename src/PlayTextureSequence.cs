/*
 * Animates this object's material by looping through a texture array, setting the same texture as
 * both main and emission map.
 */
using UnityEngine;

public class PlayTextureSequence : MonoBehaviour
{
	public Texture2D[] frames;

	private Renderer myRender;

	public float framesPerSecond = 10f;

	private void Awake()
	{
		myRender = base.GetComponent<Renderer>();
	}

	private void Update()
	{
		// At 10 fps with 4 frames, time 2.35 gives 23, and 23 % 4 shows frame 3.
		int num = (int)(Time.time * framesPerSecond);
		num %= frames.Length;
		myRender.material.mainTexture = frames[num];
		myRender.material.SetTexture("_EmissionMap", frames[num]);
	}
}
