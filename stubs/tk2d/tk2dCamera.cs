// Stand-in for 2D Toolkit's camera parts: tk2dCamera (a pixel-perfect 2D camera with a zoom factor
// and native resolution; here state only) and tk2dCameraAnchor (keeps an object at a point of the
// camera's screen; here state only: anchor point, pixel offset, camera).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	[SerializeField]
	private float zoomFactor = 1f;

	public int nativeResolutionWidth = 960;
	public int nativeResolutionHeight = 640;

	/// <summary>Zoom: 2 shows half the area at twice the size.</summary>
	public float ZoomFactor
	{
		get { return zoomFactor; }
		set { zoomFactor = value; }
	}

	public Camera ScreenCamera => GetComponent<Camera>();

	/// <summary>Visible area in world units around the camera's position, at the current zoom.</summary>
	public Rect ScreenExtents
	{
		get
		{
			float z = zoomFactor > 0f ? zoomFactor : 1f;
			float w = nativeResolutionWidth / z;
			float h = nativeResolutionHeight / z;
			Vector3 p = transform.position;
			return new Rect(p.x - w / 2f, p.y - h / 2f, w, h);
		}
	}

	public Rect NativeScreenExtents => new Rect(0f, 0f, nativeResolutionWidth, nativeResolutionHeight);
}

public enum tk2dCameraAnchorPoint
{
	UpperLeft, UpperCenter, UpperRight,
	MiddleLeft, MiddleCenter, MiddleRight,
	LowerLeft, LowerCenter, LowerRight
}

public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField]
	private tk2dCameraAnchorPoint anchor = tk2dCameraAnchorPoint.UpperLeft;

	[SerializeField]
	private Vector2 offset = Vector2.zero;

	[SerializeField]
	private Camera anchorCamera;

	public bool AnchorToNativeBounds;

	public tk2dCameraAnchorPoint AnchorPoint
	{
		get { return anchor; }
		set { anchor = value; }
	}

	public Vector2 AnchorOffsetPixels
	{
		get { return offset; }
		set { offset = value; }
	}

	public Camera AnchorCamera
	{
		get { return anchorCamera; }
		set { anchorCamera = value; }
	}
}
