/*
 * Arranges non-empty GalleryItems in row-major order with a fixed column count. Dynamic mode
 * orders them by world position and writes each item's row and column. Manual mode keeps the
 * indices already on the items and sorts by them. Flat and (column, row) lookups both read the
 * same sorted list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GalleryGrid
{
    /// <summary>
    /// aColumnLimit must be above zero, since UsedRows divides by it.
    /// </summary>
    public GalleryGrid(bool aPickDynamicIndexes, int aColumnLimit, IEnumerable<GalleryItem> aGalleryEnumerable)
    {
        m_columnSizeLimit = aColumnLimit;
        aGalleryEnumerable = RemoveEmptyItems(aGalleryEnumerable);

        if (aPickDynamicIndexes)
            DynamicallyInitializeGallery(aGalleryEnumerable);
        else
            ManuallyInitializeGallery(aGalleryEnumerable);
    }

    public int m_columnSizeLimit
    {
        get;
        private set;
    }

    public GalleryItem this[int i]
    {
        get
        {
            return m_itemList[i];
        }
    }

    public GalleryItem this[int x, int y]
    {
        get
        {
            // With 4 columns, [1,2] reads offset 9. x should stay below m_columnSizeLimit, or the
            // offset lands in a later row; offsets past the end give null.
            int offset = y * m_columnSizeLimit + x;

            if (offset >= m_itemList.Count)
                return null;

            return m_itemList[offset];
        }
    }

    public int UsedRows
    {
        get
        {
            if (m_itemList.Count != 0)
                return ((m_itemList.Count - 1) / m_columnSizeLimit) + 1;

            return 0;
        }
    }

    private void DynamicallyInitializeGallery(IEnumerable<GalleryItem> aGalleryEnumerable)
    {
        m_itemList.AddRange(aGalleryEnumerable);

        m_itemList.Sort((a, b) =>
        {
            // Items less than one unit apart vertically count as the same row and are ordered by
            // x; otherwise the item with the higher y comes first.
            return ((Mathf.Abs(a.transform.position.y - b.transform.position.y)) < 1.0f) ? a.transform.position.x.CompareTo(b.transform.position.x) : -a.transform.position.y.CompareTo(b.transform.position.y);
        });

        for (int i = 0; i < UsedRows; ++i)
        {
            for (int j = 0; j < m_columnSizeLimit; ++j)
            {
                // Indices come from list position, so a visual row shorter than the column count
                // pulls later items up into it.
                GalleryItem item = this[j, i];

                if (item != null)
                {
                    item.m_columnIdx = j;
                    item.m_rowIdx    = i;
                }
            }
        }
    }

    private void ManuallyInitializeGallery(IEnumerable<GalleryItem> aGalleryEnumerable)
    {
        m_itemList.AddRange(aGalleryEnumerable);

        foreach (GalleryItem item in m_itemList)
        {
            // An out-of-range column is only logged, and the item stays in the list. Lookups by
            // [x,y] match the items' own indices only when there are no gaps.
            if (item.m_columnIdx >= m_columnSizeLimit)
                Debug.LogErrorFormat("Error! GalleryItem named {0} has m_columnIdx {1} when the m_columnSizeLimit is {2}", item.m_name, item.m_columnIdx, m_columnSizeLimit);
        }

        m_itemList.Sort((a, b) =>
        {
            return (a.m_rowIdx == b.m_rowIdx) ? a.m_columnIdx.CompareTo(b.m_columnIdx) : a.m_rowIdx.CompareTo(b.m_rowIdx);
        });
    }

    private List<GalleryItem> RemoveEmptyItems(IEnumerable<GalleryItem> aGalleryEnumerable)
    {
        List<GalleryItem> itemList = new List<GalleryItem>();

        foreach (GalleryItem item in aGalleryEnumerable)
        {
            if (!item.IsEmpty)
                itemList.Add(item);
        }

        return itemList;
    }

    private List<GalleryItem> m_itemList = new List<GalleryItem>();
}
