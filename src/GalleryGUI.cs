/*
 * Runs a gallery screen. On Start it collects the grid containers under the main container, sorts
 * them by their own index and initializes each one. It then shows the current container, picks a
 * layout and a button-icon set for the platform, starts the music and fades the screen in. Each
 * frame, Update reads the platform input and, unless input is blocked, sends directions and action
 * or back presses to either the exit popup or the active container. GUIState.IsAllInputBlocked is
 * shared state: Awake sets it, the end of the fade-in clears it, the fade-out sets it again, and
 * the back and exit handlers check it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using XInputDotNetPure;
using Platform;

public class GalleryGUI : MonoBehaviour {
  /// <summary>
  /// Looks up the scene object on first access and caches it in _instance for later calls.
  /// </summary>
  public static GalleryGUI Instance
  { get {
    if (_instance == null)
    {
      _instance = FindObjectOfType<GalleryGUI>();
    }
    return _instance;
  } }

  public GalleryController m_controller;
  public GalleryOverlayGUI galleryOverlayGUI;
  public GameObject exitPopupPanel;
  public GUIButtonDispatcher exitPopupConfirmBtn;
  public GUIButtonDispatcher exitPopupCancelBtn;

  [SerializeField] Transform m_mainContainer;
  [SerializeField] tk2dTextMesh m_itemNameLabel;
  [SerializeField] GUIButtonDispatcher leftButton;
  [SerializeField] GUIButtonDispatcher rightButton;

  [Header("Fade Obj")]
  public tk2dSprite fadeObj;

  [Header("Audios")]
  public AudioClip bgm;

  [Header("Platform Layout")]
  public GameObject mobileLayout;
  public GameObject standardLayout;

  [Header("Button Styles")]
  public GameObject dualShockStyleButtons;
  public GameObject xbox360StyleButtons;
  public GameObject xboxOneStyleButtons;
  public GameObject genericStyleButtons;

  [HideInInspector]
  public int m_curXIdx;
  [HideInInspector]
  public int m_curYIdx;

  private List<GalleryGridContainer> m_containerList = new List<GalleryGridContainer>();
  private int m_containerIdx;
  private Platform.MasterInput m_input;
  private AudioPlayerMenus m_audioPlayer;
  private static GalleryGUI _instance;

  public string ItemNameLabel
  {
    set
    {
      m_itemNameLabel.text = value;
    }
  }

  void Awake()
  {
    fadeObj.gameObject.SetActive(true);
    // Input stays blocked until FadeInScreen finishes, so presses made during the fade are
    // ignored.
    GUIState.IsAllInputBlocked = true;
  }

  void Start()
  {
    m_containerList.AddRange(m_mainContainer.GetComponentsInChildren<GalleryGridContainer>(true));
    // Sorting by m_containerIdx makes each container's list position match its own index, which
    // ChangeContainerIdx and RefreshArrows rely on. Passing true to GetComponentsInChildren also
    // gathers inactive containers.
    m_containerList.Sort(
        delegate(GalleryGridContainer a, GalleryGridContainer b) {
          return a.m_containerIdx.CompareTo(b.m_containerIdx);
        }
    );

    foreach (var container in m_containerList)
    {
      container.Initialize(); 
    }

    // m_containerIdx starts at 0, so the first sorted container is shown; indexing throws if no
    // container was found.
    m_containerList[m_containerIdx].OnEnableContainer();
    RefreshArrows();

    m_input = PlatformEnvironment.GetMasterInput();
    m_input.GenerateCommonKeyInputEvents(true);
    exitPopupPanel.SetActive(false);

    if (Application.isMobilePlatform)
    {
      mobileLayout.SetActive(true);
      standardLayout.SetActive(false);
    }

    // Every icon set is switched off first, so only the one chosen below ends up active.
    dualShockStyleButtons.SetActive(false);
    xbox360StyleButtons.SetActive(false);
    xboxOneStyleButtons.SetActive(false);
    genericStyleButtons.SetActive(false);

    if (Application.platform == RuntimePlatform.PS3 || Application.platform == RuntimePlatform.PSP2 || Application.platform == RuntimePlatform.PS4)
    {
      dualShockStyleButtons.SetActive(true);
    }
    else if (Application.platform == RuntimePlatform.XboxOne)
    {
      xboxOneStyleButtons.SetActive(true);
    }
    else
    {
      genericStyleButtons.SetActive(true);
    }

    m_audioPlayer = AudioPlayerMenus.Instance;
    m_audioPlayer.PlayBGM(bgm, true);

    StartCoroutine(FadeInScreen());
  }

  void Update()
  {
    // This runs every frame, even while input is blocked.
    m_input.UpdatePressingInputs();
    IPlatformInput ipf = null;

    if (!GUIState.IsAllInputBlocked)
    {
      // While the exit popup is open it takes all input, and the grid behind it gets none.
      if (exitPopupPanel.activeSelf)
      {
        if (m_input.RightPressed(ref ipf) || m_input.LeftPressed(ref ipf))
        {
          GUIState.CurSelectedItem.selectorElement.SetActive(false);
          // With only two popup buttons, both left and right simply swap the selection between
          // them.
          GUIState.CurSelectedItem = GUIState.CurSelectedItem == exitPopupCancelBtn ? exitPopupConfirmBtn : exitPopupCancelBtn;
          GUIState.CurSelectedItem.selectorElement.SetActive(true);

          AudioPlayerMenus.Instance.PlayButtonSfx();
        }
        else if (m_input.GUIActionPress(ref ipf))
        {
          GUIState.CurSelectedItem.SimulateClick();
        }
        else if (m_input.GUIBackPress(ref ipf))
        {
          OnBackBtn();
        }
      }
      else if (m_input.RightPressed(ref ipf))
      {
        AudioPlayerMenus.Instance.PlayButtonSfx();
        // ChangeCurIdx takes an (x, y) step, and up is -1 on y.
        m_containerList[m_containerIdx].ChangeCurIdx(1, 0);
      }
      else if (m_input.LeftPressed(ref ipf))
      {
        AudioPlayerMenus.Instance.PlayButtonSfx();
        m_containerList[m_containerIdx].ChangeCurIdx(-1, 0);
      }
      else if (m_input.UpPressed(ref ipf))
      {
        AudioPlayerMenus.Instance.PlayButtonSfx();
        m_containerList[m_containerIdx].ChangeCurIdx(0, -1);
      }
      else if (m_input.DownPressed(ref ipf))
      {
        AudioPlayerMenus.Instance.PlayButtonSfx();
        m_containerList[m_containerIdx].ChangeCurIdx(0, 1);
      }
      else if (m_input.GUIActionPress(ref ipf))
      {
        // While an image is open, the action button closes it through OnBackBtn, just as back
        // does.
        if (galleryOverlayGUI.ImageIsOpened)
        {
          OnBackBtn();
        }
        else
        {
          m_containerList[m_containerIdx].OnItemChosen(null);
        }
      }
      else if (m_input.GUIBackPress(ref ipf))
      {
        OnBackBtn();
      }
    }
  }

  private void ChangeContainerIdx(int aGain)
  {
    var cachedCotainer = m_containerList[m_containerIdx];
    // The clamp keeps the index inside the list. For example, with 3 containers at index 2 and
    // aGain +1, the index stays 2, and that same container is then disabled and enabled again.
    m_containerIdx = Mathf.Clamp(m_containerIdx + aGain, 0, m_containerList.Count - 1);

    var curContainer = m_containerList[m_containerIdx];
    cachedCotainer.OnDisableContainer();
    curContainer.OnEnableContainer();

    RefreshArrows();
  }

  public void ChangeContainerIdxAndPosition(int aGain)
  {
    // Despite its name, this is the target index, computed with the same clamp that
    // ChangeContainerIdx applies. That container is scrolled by -aGain before it is enabled.
    int m_oldContainerIdx = Mathf.Clamp(m_containerIdx + aGain, 0, m_containerList.Count - 1);

    m_containerList[m_oldContainerIdx].ScrollXIdx(-aGain);
    ChangeContainerIdx(aGain);
  }

  private void RefreshArrows()
  {
    // The left arrow is hidden on the first container and the right arrow on the last.
    leftButton.gameObject.SetActive(m_containerIdx > 0);
    rightButton.gameObject.SetActive(m_containerIdx < m_containerList.Count - 1);
  }

  private void OnLeftBtn()
  {
    AudioPlayerMenus.Instance.PlayButtonSfx();
    ChangeContainerIdx(-1);
  }

  private void OnRightBtn()
  {
    AudioPlayerMenus.Instance.PlayButtonSfx();
    ChangeContainerIdx(1);
  }

  /// <summary>
  /// Back closes an open image first. Otherwise it opens the exit popup with Confirm selected, or
  /// closes the popup if it is already open.
  /// </summary>
  void OnBackBtn()
  {
    if (GUIState.IsAllInputBlocked)
    {
      return;
    }

    AudioPlayerMenus.Instance.PlayButtonSfx();

    if (galleryOverlayGUI.ImageIsOpened)
    {
      galleryOverlayGUI.CloseItemStart();
    }
    else
    {
      if (!exitPopupPanel.activeSelf)
      {
        exitPopupPanel.SetActive(true);
        GUIState.CurSelectedItem = exitPopupConfirmBtn;
        GUIState.CurSelectedItem.selectorElement.SetActive(true);
      }
      else
      {
        OnCancelExitBtn();
      }
    }
  }

  void OnCancelExitBtn()
  {
    if (GUIState.IsAllInputBlocked)
    {
      return;
    }

    // This relies on CurSelectedItem being one of the popup buttons, which OnBackBtn set when it
    // opened the popup.
    GUIState.CurSelectedItem.selectorElement.SetActive(false);
    exitPopupPanel.SetActive(false);
    AudioPlayerMenus.Instance.PlaySelectedSfx();
  }

  void OnConfirmExitBtn()
  {
    if (GUIState.IsAllInputBlocked)
    {
      return;
    }

    AudioPlayerMenus.Instance.PlaySelectedSfx();
    StartCoroutine(FadeOutScreen());
  }

  IEnumerator FadeInScreen()
  {
    // The fade-in lasts 0.4 s, and only after it ends is the fade sprite hidden and input
    // unblocked.
    yield return StartCoroutine(GUIState.QuickFadeInScreen(fadeObj, 0.4f));

    fadeObj.gameObject.SetActive(false);
    GUIState.IsAllInputBlocked = false;
  }

  IEnumerator FadeOutScreen()
  {
    // Blocking input first means no further press can start another fade or reopen the popup
    // during the 0.2 s fade-out before the TitleScreen level loads.
    GUIState.IsAllInputBlocked = true;
    fadeObj.gameObject.SetActive(true);
    yield return StartCoroutine(GUIState.QuickFadeOutScreen(fadeObj, 0.2f));
    Application.LoadLevel("TitleScreen");
  }
}
