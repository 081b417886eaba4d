// Stand-in for 2D Toolkit's tk2dUIManager: the scene's UI input manager. Here it only holds the UI
// camera and the multi-touch switch; there is no touch input to dispatch.
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
	private static tk2dUIManager instance;

	/// <summary>Camera the UI is seen through (Camera.main when not set).</summary>
	public Camera uiCamera;

	[SerializeField]
	private bool useMultiTouch;

	/// <summary>The scene's manager (found on first use), or null when there is none.</summary>
	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null)
				instance = Object.FindObjectOfType<tk2dUIManager>();
			return instance;
		}
	}

	public bool UseMultiTouch
	{
		get { return useMultiTouch; }
		set { useMultiTouch = value; }
	}

	private void Awake()
	{
		if (instance == null)
			instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public Camera GetUICameraForControl(GameObject go)
	{
		return uiCamera != null ? uiCamera : Camera.main;
	}
}
