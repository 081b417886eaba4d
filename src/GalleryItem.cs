/*
 * Represents one selectable gallery cell: its display name, grid row and column (starting at -1),
 * and the Resources path of its full image. It looks up and caches its GUIButtonDispatcher and its
 * parent GalleryGridContainer on first use. The selector is shown and hidden through the
 * dispatcher's selectorElement. A chosen item is forwarded to the parent container.
 */
using UnityEngine;
using GalbeLor.Tools.Localization;

public class GalleryItem : MonoBehaviour 
{
    public string m_name;
    public int m_rowIdx = -1;
    public int m_columnIdx = -1;
    public string m_textureToLoadResourcesPath = "LoadingImages/";

    //MENU STUFF
    private GUIButtonDispatcher _guiMenuItem;
    public GUIButtonDispatcher GUIMenuItem
    {
        get
        {
            if (_guiMenuItem == null)
            {
                _guiMenuItem = GetComponent<GUIButtonDispatcher>();
            }
            return _guiMenuItem;
        }
    }

    private GalleryGridContainer _galleryGridContainer;
    private GalleryGridContainer GalleryGridContainer
    {
        get
        {
            if (_galleryGridContainer == null)
            {
                _galleryGridContainer = GetComponentInParent<GalleryGridContainer>();
            }
            return _galleryGridContainer;
        }
    }

    public bool IsEmpty
    {
        get
        {
            // Either an empty name or an empty path counts as empty, and an empty cell cannot be
            // opened.
            return (m_name == string.Empty || m_textureToLoadResourcesPath == string.Empty);
        }
    }

    #region Accessed by Logic
    public bool IsSelectorActive
    {
        get
        {
            return GUIMenuItem.selectorElement.activeSelf;
        }
    }

    public void ActivateSelector()
    {
        GUIMenuItem.selectorElement.SetActive(true);
    }

    public void DeactivateSelector()
    {
        GUIMenuItem.selectorElement.SetActive(false);
    }
    #endregion

    void OnItemChosen()
    {
        // The choice is ignored while GUIState blocks all input, such as during the overlay
        // animation, and for empty cells.
        if (!GUIState.IsAllInputBlocked && !IsEmpty)
        {
            GalleryGridContainer.OnItemChosen(this);
        }
    }


}
