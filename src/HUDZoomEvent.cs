/*
 * Run swaps the main camera for ZoomCam. ZoomCam starts at the stage's middle-center anchor with
 * the main camera's zoom and z. Run lerps its position toward ZoomPos and its zoom toward
 * ZoomAmount over ZoomInDuration, holds for TimeOnZoom, lerps back over ZoomOutDuration, then
 * reactivates the main camera. SwitchCameras depends on _main, which only Run assigns, so it must
 * run after that assignment.
 */
using System.Collections;
using UnityEngine;

public class HUDZoomEvent : MonoBehaviour
{
	[Header("References")]
	public Transform ZoomPos;

	[Header("Times")]
	public float ZoomInDuration;

	public float ZoomOutDuration;

	public float TimeOnZoom;

	public float ZoomAmount;

	public tk2dCamera ZoomCam;

	private Vector3 _initialPos;

	private GameObject _main;

	private IEnumerator Run()
	{
		PlayerSlot player = Object.FindObjectOfType<GameSession>().GetPlayer(0);
		// The whole sequence is skipped when the session has no player in slot 0.
		if (!(player != null))
		{
			yield break;
		}
		CameraController camController = Camera.main.GetComponent<CameraController>();
		StageReferences stageReferences = Camera.main.GetComponent<StageReferences>();
		_main = Camera.main.gameObject;
		Camera mainCam = Camera.main;
		float mainCamZoom = Camera.main.GetComponent<tk2dCamera>().ZoomFactor;
		_initialPos = stageReferences.anchor_middleCenter.transform.position;
		ZoomCam.ZoomFactor = mainCamZoom;
		// The main camera's z is kept so ZoomCam sits at the same depth and the swap doesn't shift
		// the view.
		_initialPos.z = mainCam.transform.position.z;
		ZoomCam.transform.position = _initialPos;
		// ZoomCam is placed and zoomed one frame before the switch, so its first rendered frame
		// already matches the main camera.
		yield return null;
		SwitchCameras(false);
		float time2 = 0f;
		float t = 0f;
		Vector3 endPos = new Vector3(ZoomPos.position.x, ZoomPos.position.y, _initialPos.z);
		while (time2 < ZoomInDuration)
		{
			time2 += Time.deltaTime;
			// For example, with ZoomInDuration 2 and time2 1, t is 0.5, so the camera is halfway
			// to ZoomPos. On the last frame t can pass 1, and both Lerp calls clamp it. A duration
			// of 0 skips the loop entirely.
			t = time2 / ZoomInDuration;
			ZoomCam.transform.position = Vector3.Lerp(_initialPos, endPos, t);
			ZoomCam.ZoomFactor = Mathf.Lerp(mainCamZoom, ZoomAmount, t);
			yield return null;
		}
		yield return new WaitForSeconds(TimeOnZoom);
		time2 = 0f;
		while (time2 < ZoomOutDuration)
		{
			time2 += Time.deltaTime;
			t = time2 / ZoomOutDuration;
			ZoomCam.transform.position = Vector3.Lerp(endPos, _initialPos, t);
			ZoomCam.ZoomFactor = Mathf.Lerp(ZoomAmount, mainCamZoom, t);
			yield return null;
		}
		yield return null;
		SwitchCameras(true);
	}

	/// <summary>
	/// true shows the main camera and hides ZoomCam, and false does the opposite, so exactly one of
	/// them is active.
	/// </summary>
	private void SwitchCameras(bool activateMain)
	{
		ZoomCam.gameObject.SetActive(!activateMain);
		_main.GetComponent<Camera>().enabled = activateMain;
	}
}
