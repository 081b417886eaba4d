// Stand-in for 2D Toolkit's camera parts: tk2dCamera (a pixel-perfect 2D camera with a zoom factor;
// here state only) and tk2dCameraAnchor (keeps an object at a point of the camera's screen; here
// nothing).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	[SerializeField]
	private float zoomFactor = 1f;

	/// <summary>Zoom: 2 shows half the area at twice the size.</summary>
	public float ZoomFactor
	{
		get { return zoomFactor; }
		set { zoomFactor = value; }
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
}
