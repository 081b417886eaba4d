/*
 * Keeps a vertical list of item transforms inside a tk2d scrollable area. Each added item is
 * parented to the content container and placed one line past the previous one, and the content
 * length is resized to match. Items can be detached in bulk and handed back, or destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(tk2dUIScrollableArea))]
public class ScrollController : MonoBehaviour
{
	[Header("Scroll Controller")]
	public Vector3 m_contextBonus;

	public float m_lineDistance;

	private tk2dUIScrollableArea _tk2dUIScrollableArea;

	protected List<Transform> m_itemList = new List<Transform>();

	protected tk2dUIScrollableArea Tk2dUIScrollableArea
	{
		get
		{
			if (_tk2dUIScrollableArea == null)
			{
				_tk2dUIScrollableArea = GetComponent<tk2dUIScrollableArea>();
			}
			return _tk2dUIScrollableArea;
		}
	}

	public int LineCount => m_itemList.Count;

	public bool IsEmpty => LineCount == 0;

	protected virtual void Start()
	{
	}

	public virtual void AddItem(Transform aItem)
	{
		aItem.SetParent(Tk2dUIScrollableArea.contentContainer.transform);
		m_itemList.Add(aItem);
		int num = LineCount - 1;
		// Item n, counting from zero, sits n line distances up from the offset, so with a distance
		// of -20 the third item sits 40 units below it.
		aItem.localPosition = (float)num * m_lineDistance * Vector3.up + m_contextBonus;
		RefreshSize();
	}

	public virtual List<Transform> DetachAllItems()
	{
		List<Transform> itemList = m_itemList;
		// The old list is swapped out before unparenting, so the returned list no longer belongs
		// to the controller.
		m_itemList = new List<Transform>();
		foreach (Transform item in itemList)
		{
			item.parent = null;
		}
		return itemList;
	}

	public virtual void Clear()
	{
		foreach (Transform item in DetachAllItems())
		{
			global::UnityEngine.Object.Destroy(item.gameObject);
		}
	}

	private void RefreshSize()
	{
		float contentLength = Mathf.Abs(LineCount * m_lineDistance);
		Tk2dUIScrollableArea.ContentLength = contentLength;
	}
}
