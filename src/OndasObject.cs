/*
 * Replays the sea and sand wave animations together every waveTime seconds, timing them with frame
 * time inside each movement update.
 */
using UnityEngine;

public class OndasObject : DynamicLevelObject {
	public float waveTime;
	public tk2dSpriteAnimator SeaWave;
	public tk2dSpriteAnimator SandWave;

	private float timePassed;

	override protected void OnStart()
	{
		base.OnStart();
	}

	protected override void MovimentationProcessor()
    {
		base.MovimentationProcessor();
		timePassed += Time.deltaTime;
		if (timePassed >= waveTime)
		{
			SeaWave.Play();
			SandWave.Play();
			timePassed = 0;
		}
    }
}
