/*
 * Spins an empty loop every Update for a step count chosen by fps, or taken from steps when fps is
 * OTHER.
 */
using UnityEngine;

public class FrameEater : MonoBehaviour {
	public enum FPS { FPS_10, FPS_20, FPS_30, OTHER }
	public FPS fps;
	public int steps = 9000000;

	void Update () {
		int stepsToComputeRatio = 0;
		switch(fps) {
			case FPS.FPS_10:
				stepsToComputeRatio = 6000000;
				break;

			case FPS.FPS_20:
				stepsToComputeRatio = 3000000;
				break;

			case FPS.FPS_30:
				stepsToComputeRatio = 2000000;
				break;

			case FPS.OTHER:
				stepsToComputeRatio = steps;
				break;
		}

		for(int i=0; i<stepsToComputeRatio; i++) {

		}
	}
}
