/*
 * Holds one page of gallery items laid out on a grid and moves the selection cursor over it for
 * GalleryGUI. Initialize builds the GalleryGrid from the child items, and the enable and disable
 * calls show or hide the page and its selector. The cursor indexes live on GalleryGUI.Instance, so
 * every container shares one position, and CorrectIdx fits it to this grid on enable. ChangeCurIdx
 * steps through the grid under per-axis wrap rules until it lands on an item, or hands over to a
 * neighboring container. RefreshSelector moves the highlight, sets the name label and, when the
 * overlay is open, loads the new image. Initialize must run before the other calls, because they
 * all use m_galleryGrid.
 */
using UnityEngine;
using GalbeLor.Tools.Localization;

public class GalleryGridContainer : MonoBehaviour
{
    /// <summary>
    /// NONE clamps at the edges and WRAP repeats around. SWITCH_CONTAINER and BREAK leave the index
    /// out of range so ChangeCurIdx can act on it.
    /// </summary>
    private enum WrapType
    {
        NONE,
        WRAP,
        SWITCH_CONTAINER,
        BREAK
    }

    public int m_containerIdx;

    [SerializeField]
    private tk2dTextMesh m_titleLabel;
    [SerializeField]
    private bool m_concatenateWithLocalizateText;

    [SerializeField]
    private int m_columnSizeLimit;
    [SerializeField]
    private bool m_pickDynamicIndexes;
    [SerializeField]
    private WrapType m_wrapX;
    [SerializeField]
    private WrapType m_wrapY;

    GalleryGrid m_galleryGrid;

    /// <summary>
    /// These read and write the shared cursor on GalleryGUI, so moving in one container changes the
    /// value every container sees.
    /// </summary>
    int XIdx
    {
        get
        {
            return GalleryGUI.Instance.m_curXIdx;
        }
        set
        {
            GalleryGUI.Instance.m_curXIdx = value;
        }
    }

    int YIdx
    {
        get
        {
            return GalleryGUI.Instance.m_curYIdx;
        }
        set
        {
            GalleryGUI.Instance.m_curYIdx = value;
        }
    }

    #region Accessed by GalleryGUI

    public void Initialize()
    {
        this.gameObject.SetActive(false);
        m_titleLabel.gameObject.SetActive(false);

        // The true argument includes inactive children, so items under disabled objects still get
        // a place on the grid.
        m_galleryGrid = new GalleryGrid(m_pickDynamicIndexes, m_columnSizeLimit, GetComponentsInChildren<GalleryItem>(true));
    }

    public void OnEnableContainer()
    {
        this.gameObject.SetActive(true);
        m_titleLabel.gameObject.SetActive(true);

        // The shared indexes may come from a container with a different shape, so they are fitted
        // to this grid before use.
        CorrectIdx();

        RefreshSelector(m_galleryGrid[XIdx, YIdx]);
    }

    public void OnDisableContainer()
    {
        this.gameObject.SetActive(false);
        m_titleLabel.gameObject.SetActive(false);

        if (m_galleryGrid[XIdx, YIdx] != null)
        {
            m_galleryGrid[XIdx, YIdx].DeactivateSelector();
        }
    }

    /// <summary>
    /// A null item means the current cursor cell was confirmed. A given item means it was clicked,
    /// so the cursor jumps to it first.
    /// </summary>
    public void OnItemChosen(GalleryItem aItem = null)
    {
        AudioPlayerMenus.Instance.PlaySelectedSfx();

        if (aItem == null)
        {
            aItem = m_galleryGrid[XIdx, YIdx];
        }
        else
        {
            var oldItem = m_galleryGrid[XIdx, YIdx];

            XIdx = aItem.m_columnIdx;
            YIdx = aItem.m_rowIdx;

            if (oldItem != aItem)
            {
                RefreshSelector(oldItem, aItem);
            }
        }

        GalleryGUI.Instance.galleryOverlayGUI.OpenItemStart(aItem);
    }

    public void ChangeCurIdx(int aXGain, int aYGain)
    {
        WrapType wrapX = m_wrapX;
        WrapType wrapY = m_wrapY;
        // While the image is open, horizontal moves stay inside this container and step row by row
        // instead of switching pages.
        if (GalleryGUI.Instance.galleryOverlayGUI.ImageIsOpened && wrapX == WrapType.SWITCH_CONTAINER)
        {
            wrapX = WrapType.BREAK;
        }

        var oldItem = m_galleryGrid[XIdx, YIdx];
        int startXIdx = XIdx, startYIdx = YIdx;
        GalleryItem newItem = null;
        // The loop keeps stepping in the same direction past empty cells until it reaches an item.
        while (newItem == null)
        {
            int oldXIdx = XIdx;
            XIdx += aXGain;
            XIdx = DoWrapLogic(XIdx, m_galleryGrid.m_columnSizeLimit, wrapX);


            int oldYIdx = YIdx;
            YIdx += aYGain;
            YIdx = DoWrapLogic(YIdx, m_galleryGrid.UsedRows, wrapY);

            // Moving past the right edge goes to the start of the next row, and the last row wraps
            // to the first. With 4 columns, X 3 and Y 1, a step of +1 gives X 0 and Y 2. The left
            // edge works in reverse.
            if (wrapX == WrapType.BREAK)
            {
                if (XIdx == m_galleryGrid.m_columnSizeLimit)
                {
                    XIdx = 0;
                    ++YIdx;
                    if (YIdx == m_galleryGrid.UsedRows)
                    {
                        YIdx = 0;
                    }
                }
                else if (XIdx == -1)
                {
                    XIdx = m_galleryGrid.m_columnSizeLimit - 1;
                    --YIdx;
                    if (YIdx == -1)
                    {
                        YIdx = m_galleryGrid.UsedRows - 1;
                    }
                }
            }

            // No movement, such as clamping at an edge under NONE, restores the starting cell.
            // This undoes any empty cells already passed and stops.
            if (oldXIdx == XIdx && oldYIdx == YIdx)
            {
                XIdx = startXIdx;
                YIdx = startYIdx;
                return;
            }

            // Leaving the grid sideways passes control to the neighboring container and hides this
            // one's selector.
            if (wrapX == WrapType.SWITCH_CONTAINER)
            {
                if (XIdx < 0)
                {
                    GalleryGUI.Instance.ChangeContainerIdxAndPosition(-1);
                    oldItem.DeactivateSelector();
                    return;
                }
                else if (XIdx >= m_galleryGrid.m_columnSizeLimit)
                {
                    GalleryGUI.Instance.ChangeContainerIdxAndPosition(1);
                    oldItem.DeactivateSelector();
                    return;
                }
            }

            newItem = m_galleryGrid[XIdx, YIdx];
        }

        if (oldItem != newItem)
        {
            RefreshSelector(oldItem, newItem);
        }
    }
        
    #endregion

    void RefreshSelector(GalleryItem oldItem, GalleryItem newItem)
    {
        if (oldItem != null)
        {
            oldItem.DeactivateSelector();
        }

        newItem.ActivateSelector();

        // The item's name is put into the localized format text through string.Format.
        if (m_concatenateWithLocalizateText == true)
        {
            string concatenateText = LocalizationTool.GetText(LocalizedTextID.IDS_GALLEY_ART_BY);
            GalleryGUI.Instance.ItemNameLabel = string.Format(concatenateText, newItem.m_name);
        }
        else
        {
            GalleryGUI.Instance.ItemNameLabel = newItem.m_name;
        }

        // This keeps the open overlay showing the newly selected item.
        if (GalleryGUI.Instance.galleryOverlayGUI.ImageIsOpened)
        {
            GalleryGUI.Instance.galleryOverlayGUI.LoadImage(newItem);
        }
    }

    void RefreshSelector(GalleryItem newItem)
    {
        RefreshSelector(null, newItem);
    }

    void CorrectIdx()
    {
        // Clamps the cursor into the grid, then slides left to the nearest filled cell. With items
        // only in columns 0–2, X 4 becomes 2.
        XIdx = Mathf.Clamp(XIdx, 0, m_galleryGrid.m_columnSizeLimit - 1);
        YIdx = Mathf.Clamp(YIdx, 0, m_galleryGrid.UsedRows - 1);

        while (XIdx > 0 && m_galleryGrid[XIdx, YIdx] == null)
        {
            XIdx--;
        }

        //If there is no element on current container, default the indexes to 0
        if (m_galleryGrid[XIdx, YIdx] == null)
        {
            XIdx = 0;
            YIdx = 0;
        }
    }

    public void ScrollXIdx(int aGain)
    {
        if (aGain > 0)
        {
            // A large value puts the cursor past the last column, and the clamp in CorrectIdx then
            // brings it back to the last column.
            XIdx = 100000;
        }
        else if (aGain < 0)
        {
            XIdx = 0;
        }
    }

    /// <summary>
    /// Applies one axis's wrap rule. Under NONE with a size of 4, the values 5 and -1 become 3 and
    /// 0. WRAP uses MathUtil.Repeat, and the other types return the value unchanged.
    /// </summary>
    static int DoWrapLogic(int aValue, int aSize, WrapType aWrapType)
    {
        int newValue = aValue;
        switch (aWrapType)
        {
            case WrapType.NONE:
                newValue = Mathf.Clamp(aValue, 0, aSize - 1);
                break;
            case WrapType.WRAP:
                newValue = MathUtil.Repeat(aValue, aSize);
                break;
        }
        return newValue;
    }

}
