// Stand-in for 2D Toolkit's tk2dUIScrollableArea: a scroll view along one axis. Value (0..1) places
// contentContainer between its start and ContentLength - VisibleAreaLength; changing Value fires
// OnScroll (SetScrollPercentWithoutEvent does not). Missing parts (content container, background
// item) are made as children in Awake, as a scene would hold them.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes
	{
		XAxis,
		YAxis
	}

	public Axes scrollAxes = Axes.YAxis;

	/// <summary>Parent of the scrolled items.</summary>
	public GameObject contentContainer;

	/// <summary>The item pressed to drag the content.</summary>
	public tk2dUIItem backgroundUIItem;

	[SerializeField]
	private float contentLength;

	[SerializeField]
	private float visibleAreaLength = 1f;

	private float value;

	public event Action<tk2dUIScrollableArea> OnScroll;

	private void Awake()
	{
		if (contentContainer == null)
		{
			contentContainer = new GameObject("Content");
			contentContainer.transform.SetParent(transform, false);
		}
		if (backgroundUIItem == null)
		{
			GameObject bg = new GameObject("Background");
			bg.transform.SetParent(transform, false);
			backgroundUIItem = bg.AddComponent<tk2dUIItem>();
		}
	}

	/// <summary>Length of the whole content along the axis.</summary>
	public float ContentLength
	{
		get { return contentLength; }
		set
		{
			contentLength = value;
			PlaceContent();
		}
	}

	/// <summary>Length of the part that can be seen at once.</summary>
	public float VisibleAreaLength
	{
		get { return visibleAreaLength; }
		set
		{
			visibleAreaLength = value;
			PlaceContent();
		}
	}

	/// <summary>Scroll position 0 (start) .. 1 (end); setting it fires OnScroll when it changes.</summary>
	public float Value
	{
		get { return value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == this.value)
				return;
			this.value = v;
			PlaceContent();
			if (OnScroll != null)
				OnScroll(this);
		}
	}

	public void SetScrollPercentWithoutEvent(float percent)
	{
		value = Mathf.Clamp01(percent);
		PlaceContent();
	}

	private void PlaceContent()
	{
		if (contentContainer == null)
			return;
		float travel = Mathf.Max(0f, contentLength - visibleAreaLength) * value;
		Transform t = contentContainer.transform;
		Vector3 p = t.localPosition;
		t.localPosition = scrollAxes == Axes.YAxis ? new Vector3(p.x, travel, p.z) : new Vector3(-travel, p.y, p.z);
	}
}
