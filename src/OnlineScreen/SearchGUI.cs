/*
 * Runs the room search screen. Initialize gathers the setting containers under the pane, drops the
 * non-versus ones in versus mode and initializes them. It then builds the navigable options, with
 * the search and back buttons last, and writes any previously saved filter values into the
 * containers. Each frame LobbyGUI calls UpdateState, which turns controller presses into cursor
 * moves, value changes, text focus or button clicks. Confirming packs every setting into a new
 * filter Data, or passes null when all are at their defaults, and hands it to LobbyGUI.
 */
using UnityEngine;
using Platform;
using System.Collections.Generic;
namespace OnlineScreen
{
public class SearchGUI : MonoBehaviour
{
    [SerializeField] Transform m_pane;
    [SerializeField]
    [Header("Titles")]
    Transform m_nonVersusTitle;
    [SerializeField] Transform m_versusTitle;

    [SerializeField]
    [Header("Buttons")]
    GUIButtonDispatcher m_searchBtn;

    [SerializeField]
    GUIButtonDispatcher m_backBtn;

    /// <summary>
    /// m_optionsList and m_cursorList are parallel lists: entry i in each belongs to the same
    /// option, with the setting containers first, then the search button, then the back button.
    /// m_idx indexes both lists.
    /// </summary>
    List<ISettingContainer> m_containerList = new List<ISettingContainer>();
    List<MonoBehaviour> m_optionsList = new List<MonoBehaviour>();
    List<tk2dBaseSprite> m_cursorList = new List<tk2dBaseSprite>();
    int m_idx = 0;

    [Header("Platform Layout")]
    public GameObject mobileLayout;
    public GameObject standardLayout;

    [Header("Button Styles")]
    public GameObject dualShockStyleButtons;
    public GameObject xbox360StyleButtons;
    public GameObject xboxOneStyleButtons;
    public GameObject genericStyleButtons;

    /// <summary>
    /// True while any text container has input focus; UpdateState then ignores all navigation, so
    /// typing does not move the cursor.
    /// </summary>
    private bool IsOnTextInput
    {
        get
        {
            foreach (ISettingContainer settingContainer in m_containerList)
            {
                if (settingContainer is SettingTextContainer)
                {
                    SettingTextContainer settingTextContainer = settingContainer as SettingTextContainer;
                    if (settingTextContainer != null && settingTextContainer.IsFocus)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
    //----------------------------------------------------------
    // サーチモードが、platformEnvによって初期化された時によっばれる。
    //----------------------------------------------------------
    public void Initialize()
    {
        // The true argument includes inactive children, so containers under disabled objects are
        // gathered too.
        m_containerList.AddRange(m_pane.GetComponentsInChildren<ISettingContainer>(true));
        if(LobbyGUI.Instance.m_controller.IsVersus)LobbyGUI.RemoveNonVersusSettings(m_containerList);
        // This must run before the restore below, because the switch and text containers create
        // their default Setting here and the restore writes into that object.
        LobbyGUI.InitializeSettingContainerList(m_containerList);

        foreach (ISettingContainer container in m_containerList) 
        {
            m_optionsList.Add(container.MonoBehaviour);
            m_cursorList.Add(container.Selector);
        }
        m_optionsList.Add(m_searchBtn);
        m_cursorList.Add(m_searchBtn.selectorElement.GetComponent<tk2dBaseSprite>());
        m_optionsList.Add(m_backBtn);
        m_cursorList.Add(m_backBtn.selectorElement.GetComponent<tk2dBaseSprite>());

        // The first container's selector is lit to match m_idx 0; this needs at least one
        // container to remain after the versus filter.
        if (!Application.isMobilePlatform)
        {
            m_containerList[m_idx].SelectorActive = true;
        }

        // 前に選んだ検索条件があったら表示
        Data filterData = LobbyGUI.Instance.filterData;
        if (filterData != null)
        {
            var settingDic = filterData.SettingDictionary;
            // Saved values are matched to containers by key and copied into each container's own
            // setting object, which is kept rather than replaced.
            foreach (ISettingContainer container in m_containerList) 
            {
                string key = container.Key;
                if (settingDic.ContainsKey(key))
                {
                    if (settingDic[key] is Setting<int>)
                    {
                        Setting<int> cSetting = container.ISetting as Setting<int>;
                        Setting<int> saveSetting = settingDic[key] as Setting<int>;
                        cSetting.val = saveSetting.val;
                    }
                    else if (settingDic[key] is Setting<string>)
                    {
                        Setting<string> cSetting = container.ISetting as Setting<string>;
                        Setting<string> saveSetting = settingDic[key] as Setting<string>;
                        cSetting.val = saveSetting.val;
                    }
                }
            }
        }

        m_nonVersusTitle.gameObject.SetActive(!LobbyGUI.Instance.m_controller.IsVersus);
        m_versusTitle.gameObject.SetActive(LobbyGUI.Instance.m_controller.IsVersus);

        // モバイルなら、モバイルのレイアウトに変更する
        if(Application.isMobilePlatform)
        {
            mobileLayout.SetActive(true);
            standardLayout.SetActive(false);
        }

        // ボタンのスタイルを決める
        dualShockStyleButtons.SetActive(false);
        xbox360StyleButtons.SetActive(false);
        xboxOneStyleButtons.SetActive(false);
        genericStyleButtons.SetActive(false);

        if (Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.PS3 || Application.platform == RuntimePlatform.PSP2)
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
    }
    //----------------------------------------------------------
    // サーチモードが、開かれた時によっばれる。
    //----------------------------------------------------------
    public void OnActivate()
    {
        // On non-mobile platforms, opening the screen again moves the cursor back to the first
        // container.
        if (!Application.isMobilePlatform)
        {
            SetSelection(m_containerList[0].MonoBehaviour);
        }
    }
    //----------------------------------------------------------
    // LobbyGUIのUpdateの中で呼ばれる。
    //----------------------------------------------------------
    public void UpdateState()
    {
        // Pressing state is refreshed before any check; nothing is acted on while input is
        // blocked, a popup is open or a text field has focus.
        LobbyGUI.Instance.m_input.UpdatePressingInputs();

        IPlatformInput input = null;
        if(!GUIState.IsAllInputBlocked && !LobbyGUI.Instance.IsOnPopup && !IsOnTextInput)
        {
            // The checks form a single else-if chain, so at most one action runs per frame, and Up
            // takes priority over Down, Left, Right, action and back.
            if(LobbyGUI.Instance.m_input.UpPressed(ref input))
            {
                AudioPlayerMenus.Instance.PlayButtonSfx();
                ChangeIdx(-1);
            }
            else if (LobbyGUI.Instance.m_input.DownPressed(ref input))
            {
                AudioPlayerMenus.Instance.PlayButtonSfx();
                ChangeIdx(+1);
            }
            else if(LobbyGUI.Instance.m_input.LeftPressed(ref input))
            {
                // The bottom row has only two buttons, so Left and Right both swap between search
                // and back. On a switch container they step its value, and on a text container
                // they do nothing.
                if (m_optionsList[m_idx] == m_backBtn)
                {
                    AudioPlayerMenus.Instance.PlayButtonSfx();
                    SetSelection(m_searchBtn);
                }
                else if (m_optionsList[m_idx] == m_searchBtn)
                {
                    AudioPlayerMenus.Instance.PlayButtonSfx();
                    SetSelection(m_backBtn);
                }
                else
                {
                    var switchContainer = m_optionsList[m_idx] as SettingSwitchContainer;
                    if (switchContainer != null)
                    {
                        switchContainer.OnLeftPressed();
                    }
                }
            }
            else if (LobbyGUI.Instance.m_input.RightPressed(ref input))
            {
                if (m_optionsList[m_idx] == m_backBtn)
                {
                    AudioPlayerMenus.Instance.PlayButtonSfx();
                    SetSelection(m_searchBtn);
                }
                else if (m_optionsList[m_idx] == m_searchBtn)
                {
                    AudioPlayerMenus.Instance.PlayButtonSfx();
                    SetSelection(m_backBtn);
                }
                else
                {
                    var switchContainer = m_optionsList[m_idx] as SettingSwitchContainer;
                    if (switchContainer != null)
                    {
                        switchContainer.OnRightPressed();
                    }
                }
            }
            else if (LobbyGUI.Instance.m_input.GUIActionPress(ref input))
            {
                // The action press clicks the selected button or focuses a selected text
                // container; on a switch container it does nothing.
                if (m_optionsList[m_idx] == m_searchBtn)
                {
                    m_searchBtn.SimulateClick();
                }
                else if (m_optionsList[m_idx] == m_backBtn)
                {
                    m_backBtn.SimulateClick();
                }
                else
                {
                    var textContainer = m_optionsList[m_idx] as SettingTextContainer;
                    if (textContainer != null)
                    {
                        textContainer.SetFocus(true /*touched*/);
                    }
                }
            }
            else if(LobbyGUI.Instance.m_input.GUIBackPress(ref input))
            {
                OnSearchBackBtn();
            }
        }
    }

    //----------------------------------------------------------
    void ChangeIdx(int aGain)
    {
        // Passes m_idx + aGain and the option count to MathUtil.Repeat, then selects the option at
        // the index it returns.
        int repeatedIdx = MathUtil.Repeat(m_idx + aGain, m_optionsList.Count);
        SetSelection(m_optionsList[repeatedIdx]);
    }

    /// <summary>
    /// aOption must be in m_optionsList, because its index is used directly. Cursors are swapped
    /// only when the index changes, so selecting the current option again leaves its cursor lit.
    /// </summary>
    void SetSelection(MonoBehaviour aOption)
    {
        var idx = m_optionsList.IndexOf(aOption);
        if (m_idx != idx)
        {
            m_cursorList[m_idx].gameObject.SetActive(false);
            m_cursorList[idx].gameObject.SetActive(true);
        }

        m_idx = idx;
    }

    /// <summary>
    /// Only the selectorElement of the search or back button is toggled here; any other option
    /// leaves everything as it is.
    /// </summary>
    void SetSelectorActive(bool aValue, MonoBehaviour aNewSelectedValue)
    {
        GameObject setSelector = null;

        if (m_searchBtn == aNewSelectedValue)
        {
            setSelector = m_searchBtn.selectorElement;
        }
        else if (m_backBtn == aNewSelectedValue)
        {
            setSelector = m_backBtn.selectorElement;
        }

        if (setSelector != null)
        {
            setSelector.SetActive(aValue);
        }
    }

    /// <summary>
    /// This function is called when confirm button on the GUI is touch.
    /// </summary>
    void OnSearchConfirmBtn()
    {
        if (GUIState.IsAllInputBlocked) return;
            
        AudioPlayerMenus.Instance.PlaySelectedSfx();

        // settingEmpty becomes true as soon as any int setting is non-zero or any string setting
        // is non-empty. If every int is 0 and every string is empty, the filter passed on is null;
        // otherwise the new Data gets every setting, changed or not.
        bool settingEmpty = false;
        List<ISetting> settingList = new List<ISetting>();
        foreach (ISettingContainer container in m_containerList) 
        {
            ISetting setting = container.ISetting;
            settingList.Add(setting);

            if (setting is Setting<int>)
            {
                int val = (setting as Setting<int>).val;
                if (val != 0)
                {
                    settingEmpty = true;
                }
            }
            else if (setting is Setting<string>)
            {
                string val = (setting as Setting<string>).val;
                if (!string.IsNullOrEmpty(val))
                {
                    settingEmpty = true;
                }
            }
        }

        Data filterData = settingEmpty ? new Data(settingList) : null;

        // ちゃんと情報をいれてから検索をする。
        LobbyGUI.Instance.EnterInListWithNewSearchFilter(filterData);
    }

    /// <summary>
    /// This function is called when back button on the GUI is touch.
    /// </summary>
    void OnSearchBackBtn()
    {
        // Ignored while input is blocked; otherwise the view returns to the room list.
        if (GUIState.IsAllInputBlocked) return;

        AudioPlayerMenus.Instance.PlaySelectedSfx();
        LobbyGUI.Instance.SwitchState(LobbyGUI.ViewState.RoomListView);
    }
}
}
