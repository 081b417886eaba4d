/*
 * Maps the camera's center x between LimitIni and LimitEnd to a value from 0 to 1 for Interpolate
 * on each LateUpdate; past LimitEnd it applies 1 once and stops.
 */
using UnityEngine;

public class Level01SkyTransition : MultSpriteLerp
{
	private void LateUpdate()
	{
		if (_hasFinished)
			return;

		if (_centerCameraPosition.position.x > LimitIni.position.x && _centerCameraPosition.position.x < LimitEnd.position.x)
		{
			Interpolate((_centerCameraPosition.position.x - LimitIni.position.x) / (LimitEnd.position.x - LimitIni.position.x));
		}
		else if (_centerCameraPosition.position.x > LimitEnd.position.x)
		{
			_hasFinished = true;
			Interpolate(1.0f);
		}
	}
}
