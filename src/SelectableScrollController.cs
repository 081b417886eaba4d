/*
 * Adds a movable selection highlight on top of ScrollController. The selected item's list index
 * and its row on screen are tracked separately, and their difference is the first visible item,
 * which RefreshIndex turns into a scroll position while placing the highlight on the screen row.
 * Stepping, taps on the background and drag scrolling all update these two indices. A tap on the
 * row already highlighted broadcasts OnScrollClick to that item instead of moving the highlight.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectableScrollController : ScrollController
{
	[SerializeField]
	[Header("Selectable Scroll Controller")]
	protected tk2dBaseSprite selectionSprite;

	[SerializeField]
	protected Vector3 selectionSpriteBonus;

	[SerializeField]
	protected bool m_snap;

	/// <summary>
	/// Row of the highlight within the visible window, from 0 to m_screenLineMax - 1.
	/// </summary>
	protected int m_screenIndex;

	protected int m_screenLineMax;

	protected float m_scrollValueBeforeClick;

	private bool m_scrolled;

	private bool _active;

	[HideInInspector]
	public int m_index { get; protected set; }

	public bool Active
	{
		get
		{
			return _active;
		}
		set
		{
			_active = value;
			SelectorActive = value;
		}
	}

	protected bool SelectorActive
	{
		get
		{
			return selectionSprite.gameObject.activeSelf;
		}
		set
		{
			selectionSprite.gameObject.SetActive(value);
		}
	}

	protected float ScrollLinePercentage01
	{
		get
		{
			// This is the scroll fraction moved by one line: with content 200, visible 100 and
			// line distance -20 it is 20 / 100 = 0.2, and content that fits gives 0.
			float num = Tk2dUIScrollableArea.ContentLength - Tk2dUIScrollableArea.VisibleAreaLength;
			return (num > 0f) ? Mathf.Abs(m_lineDistance / num) : 0f;
		}
	}

	/// <summary>
	/// Returns null whenever the highlight is hidden, even though m_index still holds a value.
	/// </summary>
	public Transform SelectedItem => SelectorActive ? m_itemList[m_index] : null;

	protected override void Start()
	{
		base.Start();
		SelectorActive = Active;
		// Presses and releases on the area background are used to tell taps apart from drags.
		Tk2dUIScrollableArea.backgroundUIItem.OnDown += OnBtnDown;
		Tk2dUIScrollableArea.backgroundUIItem.OnUp += OnBtnUp;
		Tk2dUIScrollableArea.OnScroll += OnScroll;
	}

	public override void AddItem(Transform aItem)
	{
		base.AddItem(aItem);
		RefreshScreenLineMax();
		RefreshIndex();
	}

	public override List<Transform> DetachAllItems()
	{
		List<Transform> result = base.DetachAllItems();
		RefreshScreenLineMax();
		// Both indices are clamped to the last valid value after the list shrinks, which is 0 for
		// an empty list.
		m_screenIndex = Mathf.Min(m_screenIndex, Mathf.Max(0, m_screenLineMax - 1));
		m_index = Mathf.Min(m_index, Mathf.Max(0, LineCount - 1));
		RefreshIndex();
		return result;
	}

	public void setIndexAsFirst()
	{
		m_index = 0;
		m_screenIndex = 0;
		RefreshIndex();
	}

	public void setIndexAsLast()
	{
		m_index = LineCount - 1;
		m_screenIndex = m_screenLineMax - 1;
		RefreshIndex();
	}

	public void setIndexOnScreenAsFirst()
	{
		m_screenIndex = 0;
		RefreshIndex();
	}

	public void setIndexOnScreenAsLast()
	{
		m_screenIndex = m_screenLineMax - 1;
		RefreshIndex();
	}

	public bool PreviousIndex()
	{
		// When the highlight is hidden, the first call only reveals it on the top visible row and
		// returns false without moving.
		if (!SelectorActive)
		{
			SelectorActive = true;
			m_index -= m_screenIndex;
			setIndexOnScreenAsFirst();
			return false;
		}
		if (m_index == 0)
		{
			return false;
		}
		m_index--;
		// The screen row moves only until it reaches the top, and past that the list scrolls
		// instead through RefreshIndex.
		if (m_screenIndex != 0)
		{
			m_screenIndex--;
		}
		RefreshIndex();
		return true;
	}

	public bool NextIndex()
	{
		if (!SelectorActive)
		{
			SelectorActive = true;
			m_index -= m_screenIndex;
			setIndexOnScreenAsFirst();
			return false;
		}
		if (m_index == LineCount - 1)
		{
			return false;
		}
		m_index++;
		// The screen row stops at the bottom of the window, and past that the list scrolls
		// instead.
		if (m_screenIndex != m_screenLineMax - 1)
		{
			m_screenIndex++;
		}
		RefreshIndex();
		return true;
	}

	private void RefreshIndex()
	{
		selectionSprite.transform.localPosition = selectionSpriteBonus + (float)m_screenIndex * m_lineDistance * Vector3.up;
		// With m_index 7 on screen row 2, item 5 is at the top, so the scroll is 5 × 0.2 = 1.0
		// with the numbers above.
		int num = m_index - m_screenIndex;
		Tk2dUIScrollableArea.SetScrollPercentWithoutEvent(ScrollLinePercentage01 * (float)num);
	}

	private void RefreshScreenLineMax()
	{
		// Whole lines that fit in the visible area, capped at the item count: 100 / 20 gives 5, or
		// 3 if only three items exist.
		int a = Mathf.FloorToInt(Mathf.Abs(Tk2dUIScrollableArea.VisibleAreaLength / m_lineDistance));
		m_screenLineMax = Mathf.Min(a, LineCount);
	}

	private void OnBtnDown()
	{
		// Stored so OnScroll can tell whether this press turned into a drag.
		m_scrollValueBeforeClick = Tk2dUIScrollableArea.Value;
		m_scrolled = false;
	}

	public void OnScroll(tk2dUIScrollableArea aScroll)
	{
		if (!Active)
		{
			RefreshIndex();
			return;
		}
		float scrollLinePercentage = ScrollLinePercentage01;
		// The scroll value is turned back into the top visible line, for example 0.6 / 0.2 = 3,
		// and the highlight keeps its screen row.
		int num = (scrollLinePercentage > 0f) ? Mathf.RoundToInt(Tk2dUIScrollableArea.Value / scrollLinePercentage) : 0;
		int num2 = num + m_screenIndex;
		if (!Mathf.Approximately(Tk2dUIScrollableArea.Value, m_scrollValueBeforeClick))
		{
			m_scrolled = true;
		}
		if (m_snap)
		{
			RefreshIndex();
		}
		// If scrolling changed the selected item, the highlight is hidden until a step or a tap
		// brings it back.
		if (m_index != num2)
		{
			SelectorActive = false;
		}
		m_index = num2;
	}

	private void OnBtnUp()
	{
		if (!Active)
		{
			return;
		}
		if (!m_scrolled)
		{
			Vector3 vector = CalculateClickLocalPos(Tk2dUIScrollableArea.backgroundUIItem);
			float v = vector.y;
			// The tapped row is the click's local height divided by the line distance, rounded
			// down, and rows past the item count are ignored.
			int num = Mathf.FloorToInt(Mathf.Abs(v / m_lineDistance));
			bool flag = num >= LineCount;
			if (!flag)
			{
				OnScrollValidClick(num);
			}
		}
	}

	private void OnScrollValidClick(int aIndexClicked)
	{
		if (GUIState.IsAllInputBlocked)
		{
			return;
		}
		bool flag = true;
		// A tap on the highlighted row activates that item and skips the button sound, while any
		// other tap moves the highlight there.
		if (SelectorActive)
		{
			if (m_screenIndex == aIndexClicked)
			{
				SelectedItem.BroadcastMessage("OnScrollClick", null, SendMessageOptions.DontRequireReceiver);
				flag = false;
			}
		}
		else
		{
			SelectorActive = true;
		}
		// The top visible item stays put: m_index shifts by the same amount as the screen row.
		m_index = m_index + aIndexClicked - m_screenIndex;
		m_screenIndex = aIndexClicked;
		RefreshIndex();
		if (flag)
		{
			AudioPlayerMenus.Instance.PlayButtonSfx();
		}
	}

	private static Vector3 CalculateClickLocalPos(tk2dUIItem aUIItem)
	{
		Camera uICameraForControl = tk2dUIManager.Instance.GetUICameraForControl(aUIItem.gameObject);
		Vector3 position = aUIItem.Touch.position;
		// Depth is set to the item's distance from the camera so that ScreenToWorldPoint lands on
		// the item's plane before the point is converted to its local space.
		position.z = aUIItem.transform.position.z - uICameraForControl.transform.position.z;
		Vector3 position2 = uICameraForControl.ScreenToWorldPoint(position);
		position2.z = aUIItem.transform.position.z;
		return aUIItem.transform.InverseTransformPoint(position2);
	}
}
