/*
 * Drives the options screen of the title scene from controller input: a cursor moves over the rows
 * in optionsItems, and left or right on the first six rows changes background and effects volume,
 * language, cutscene dialogs, friendly fire and online server region. Config loads the app owner's
 * preferences into m_savePrefs and writes every value label. UpdateState, called by its owner with
 * the current input, routes each press to one handler. That handler edits m_savePrefs, applies the
 * change at once (audio volume, localization, GameState) and rewrites its label. Going back resets
 * the cursor, returns to the main menu view and commits the app owner's save data.
 */
using UnityEngine;
using System.Collections.Generic;
using GalbeLor.Tools.Localization;

public class OptionsGUI : MonoBehaviour
{    
    /// <summary>
    /// Owner view; OnOptionsBackBtn switches it back to the main menu state.
    /// </summary>
    public TitleSceneGUI mainGUI;
    /// <summary>
    /// Registered localized labels, refreshed after a language change or after preferences are
    /// loaded.
    /// </summary>
    public RefreshLocalizedStrings allLocalizedStrings;

    [Header("Options Items")]
    public List<GUIMenuItem> optionsItems;

    [Header("Control Info Layouts")]
    public GameObject xbox360Layout;
    public GameObject xboxOneLayout;
    public GameObject dualShockLayout;
    public GameObject genericLayout;
    public GameObject mobileLayout;

    // Elements affected
    [Header("Affected Elements")]
    public tk2dTextMesh volumeBGMOption;
    public tk2dTextMesh volumeSFXOption;
    public tk2dTextMesh languageOption;
    public tk2dTextMesh cutsceneOption;
	public tk2dTextMesh friendlyFireOption;
	public tk2dTextMesh serverOnlineOption;

    /// <summary>
    /// Index into optionsItems of the highlighted row; every move turns off the old row's selector
    /// before changing this and turns on the new one, so only this row shows the cursor.
    /// </summary>
    private int m_curItem = 0;
    /// <summary>
    /// Preferences of the app owner's save data; the handlers read and change it, so Config or
    /// ApplyLoadedSavePrefs must have filled it before UpdateState runs.
    /// </summary>
    private SaveData.Preferences m_savePrefs;
    

	/// <summary>
	/// Shows the cursor on row 0, which matches m_curItem because OnOptionsBackBtn resets it to 0,
	/// then writes each label from the stored preferences.
	/// </summary>
	public void Config()
	{
	    optionsItems[0].selectorElement.SetActive(true);

        m_savePrefs = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();

        // Language
        switch (m_savePrefs.LanguageID)
        {
            case Language.Portuguese:
                languageOption.text = "PORTUGUÊS";
                break;
            default:
                languageOption.text = "ENGLISH";
                break;
        }
        languageOption.Commit();

        // Cutscene
        cutsceneOption.text = LocalizationTool.GetText(m_savePrefs.CutsceneDialogsEnabled ? LocalizedTextID.IDS_COMMON_ENABLED : LocalizedTextID.IDS_COMMON_DISABLED);
        cutsceneOption.Commit();

        // Friendly Fire option
        friendlyFireOption.text = LocalizationTool.GetText(m_savePrefs.FriendlyFireEnabled ? LocalizedTextID.IDS_COMMON_ENABLED : LocalizedTextID.IDS_COMMON_DISABLED);
        friendlyFireOption.Commit();

        // Volumes are stored as 0..1 and shown as a whole percent, e.g. 0.7 shows 70%.
        volumeBGMOption.text = Mathf.RoundToInt(100.0f * m_savePrefs.VolumeBGM) + "%";
		volumeBGMOption.Commit();
		
		volumeSFXOption.text = Mathf.RoundToInt(100.0f * m_savePrefs.VolumeSFX) + "%";
		volumeSFXOption.Commit();

        // Online server region option
        SetOnlineRegionServerLabel();
    }
	
	/// <summary>
	/// Handles at most one action per call, checked in this order: down, up, back, left, right,
	/// confirm; nothing happens while GUIState blocks all input.
	/// </summary>
	public void UpdateState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
	{
        if (GUIState.IsAllInputBlocked)
        {
            return;
        }        

        //switch to another menu option (down or up)
        if (aMasterInput.DownPressed( ref aInput))
        {
            optionsItems[m_curItem].selectorElement.SetActive(false);
            // Wraps past the end: with 7 items, row 6 goes to row 0.
            m_curItem = (m_curItem + 1) % optionsItems.Count;
            AudioPlayerMenus.Instance.PlayButtonSfx();
            optionsItems[m_curItem].selectorElement.SetActive(true);
        }
        else if (aMasterInput.UpPressed( ref aInput))
        {
            optionsItems[m_curItem].selectorElement.SetActive(false);
            // Wraps before the start: from row 0 with 7 items it goes to row 6.
            m_curItem = (m_curItem - 1 >= 0) ? m_curItem - 1 : optionsItems.Count - 1;
            AudioPlayerMenus.Instance.PlayButtonSfx();
            optionsItems[m_curItem].selectorElement.SetActive(true);
        }
        else if (aMasterInput.GUIBackPress( ref aInput))
        {
            OnOptionsBackBtn();
        }
        //change values (dec or inc)
        else if (aMasterInput.LeftPressed( ref aInput))
        {
            // Left and right both flip the two on/off rows; rows without a case, such as the
            // button row, ignore the press.
            switch (m_curItem)
            {
                case 0:     //volume bgm
                    OnVolumeBGMDec();
                    break;

                case 1:     //volume sfx
                    OnVolumeSFXDec();
                    break;

                case 2:     //language
                    OnPrevLanguage();
                    break;

                case 3:     // cutscene
                    OnChangeCutsceneOption();
                    break;

                case 4:     // Friendly fire
                    OnChangeFriendlyFireOption();
                    break;

                case 5:     // Online server region
                    OnOnlineServerSelectPrevBtn();
                    break;
            }
        }
        else if (aMasterInput.RightPressed( ref aInput))
        {
            switch (m_curItem)
            {
                case 0:     //volume bgm
                    OnVolumeBGMInc();
                    break;

                case 1:     //volume sfx
                    OnVolumeSFXInc();
                    break;

                case 2:     //language
                    OnNextLanguage();
                    break;

                case 3:     // cutscene
                    OnChangeCutsceneOption();
                    break;

                case 4:     // Friendly fire
                    OnChangeFriendlyFireOption();
                    break;

                case 5:     // Online server region
                    OnOnlineServerSelectNextBtn();
                    break;
            }
        }
        // simuleted pressing a tk2dUIItem
        else if (aMasterInput.GUIActionPress( ref aInput))
        {
            // Only row 6 responds to confirm, by firing its tk2dUIItem as if clicked.
            if (m_curItem == 6)
            {
                optionsItems[m_curItem].actionButton.SimulateClick();
            }
        }
	}
    
    /// <summary>
    /// Fetches the preferences again and pushes volumes and language to the audio player and
    /// localization, then refreshes the registered labels; the value labels on this screen are
    /// written by Config instead.
    /// </summary>
    public void ApplyLoadedSavePrefs()
    {
        m_savePrefs = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
        // atualiza audio
        AudioPlayerMenus.Instance.BGMVolume = m_savePrefs.VolumeBGM;
        AudioPlayerMenus.Instance.SFXVolume = m_savePrefs.VolumeSFX;
        // atualiza strings na tela
        LocalizationTool.InitWithLanguage(m_savePrefs.LanguageID);
        allLocalizedStrings.ForceRefresh();
    }

    /// <summary>
    /// Resets the cursor to row 0 before leaving so that the next Config, which lights row 0, stays
    /// in step.
    /// </summary>
    private void OnOptionsBackBtn()
    {
        AudioPlayerMenus.Instance.PlaySelectedSfx();

        optionsItems[m_curItem].selectorElement.SetActive(false);
        m_curItem = 0;
        optionsItems[m_curItem].selectorElement.SetActive(true);

        mainGUI.SwitchState(TitleSceneGUI.ViewState.MainMenuView);

        // Save data is committed only here, on leaving the screen; the handlers apply their
        // changes live before that.
        PlatformEnvironment.CommitSaveData(PlatformEnvironment.GetAppOwnerInput(), true);
    }

    /// <summary>
    /// Steps down by 0.1 and clamps at 0; the new value goes to the label and to the audio player
    /// at once. Float steps can drift slightly, e.g. 0.70000005, which the rounded percent hides.
    /// </summary>
    private void OnVolumeBGMDec()
    {
        m_savePrefs.VolumeBGM -= 0.1f;
        if (m_savePrefs.VolumeBGM < 0.0f)
        {
            m_savePrefs.VolumeBGM = 0.0f;
        }
        volumeBGMOption.text = Mathf.RoundToInt(100.0f * m_savePrefs.VolumeBGM) + "%";
        volumeBGMOption.Commit();

        AudioPlayerMenus.Instance.BGMVolume = m_savePrefs.VolumeBGM;
        AudioPlayerMenus.Instance.PlayButtonSfx();
    }
    
    /// <summary>
    /// Steps up by 0.1 and clamps at 1: from 0.95 the sum 1.05 becomes 1.0 and shows 100%.
    /// </summary>
    private void OnVolumeBGMInc()
    {
        m_savePrefs.VolumeBGM += 0.1f;
        if (m_savePrefs.VolumeBGM > 1.0f)
        {
            m_savePrefs.VolumeBGM = 1.0f;
        }
        volumeBGMOption.text = Mathf.RoundToInt(100.0f * m_savePrefs.VolumeBGM) + "%";
        volumeBGMOption.Commit();

        AudioPlayerMenus.Instance.BGMVolume = m_savePrefs.VolumeBGM;
        AudioPlayerMenus.Instance.PlayButtonSfx();

    }

    /// <summary>
    /// Same as OnVolumeBGMDec, for the effects volume.
    /// </summary>
    private void OnVolumeSFXDec()
    {
        m_savePrefs.VolumeSFX -= 0.1f;
        if (m_savePrefs.VolumeSFX < 0.0f)
        {
            m_savePrefs.VolumeSFX = 0.0f;
        }
        volumeSFXOption.text = Mathf.RoundToInt(100.0f * m_savePrefs.VolumeSFX) + "%";
        volumeSFXOption.Commit();

        AudioPlayerMenus.Instance.SFXVolume = m_savePrefs.VolumeSFX;
        AudioPlayerMenus.Instance.PlayButtonSfx();
    }

    /// <summary>
    /// Same as OnVolumeBGMInc, for the effects volume.
    /// </summary>
    private void OnVolumeSFXInc()
    {
        m_savePrefs.VolumeSFX += 0.1f;
        if (m_savePrefs.VolumeSFX > 1.0f)
        {
            m_savePrefs.VolumeSFX = 1.0f;
        }
        volumeSFXOption.text = Mathf.RoundToInt(100.0f * m_savePrefs.VolumeSFX) + "%";
        volumeSFXOption.Commit();

        AudioPlayerMenus.Instance.SFXVolume = m_savePrefs.VolumeSFX;
        AudioPlayerMenus.Instance.PlayButtonSfx();
    }

    private void OnChangeCutsceneOption()
    {
        AudioPlayerMenus.Instance.PlayButtonSfx();

        m_savePrefs.CutsceneDialogsEnabled = !m_savePrefs.CutsceneDialogsEnabled;
       	// Also copies the flag into GameState; the friendly fire handler below only changes the
       	// preferences.
       	GameState.currentCutsceneDialogsEnabled = m_savePrefs.CutsceneDialogsEnabled;

        cutsceneOption.text = LocalizationTool.GetText(m_savePrefs.CutsceneDialogsEnabled ? LocalizedTextID.IDS_COMMON_ENABLED : LocalizedTextID.IDS_COMMON_DISABLED);
        cutsceneOption.Commit();
    }

    private void OnChangeFriendlyFireOption()
    {
        AudioPlayerMenus.Instance.PlayButtonSfx();

        m_savePrefs.FriendlyFireEnabled = !m_savePrefs.FriendlyFireEnabled;

        friendlyFireOption.text = LocalizationTool.GetText(m_savePrefs.FriendlyFireEnabled ? LocalizedTextID.IDS_COMMON_ENABLED : LocalizedTextID.IDS_COMMON_DISABLED);
        friendlyFireOption.Commit();
    }

    /// <summary>
    /// Steps back through the region codes between eu and cae, wrapping from eu to cae. If the step
    /// lands on none, it recurses to step again, so none is never kept. The sound and label update
    /// run only for the final value.
    /// </summary>
    private void OnOnlineServerSelectPrevBtn()
    {
        if (m_savePrefs.OnlineServerRegion > CloudRegionCode.eu)
            m_savePrefs.OnlineServerRegion--;
        else
            m_savePrefs.OnlineServerRegion = CloudRegionCode.cae;

        // Pula o none caso seja selecionado
        if (m_savePrefs.OnlineServerRegion == CloudRegionCode.none)
        {
            OnOnlineServerSelectPrevBtn();
            return;
        }

        AudioPlayerMenus.Instance.PlayButtonSfx();
        SetOnlineRegionServerLabel();
    }

    /// <summary>
    /// Mirror of the previous handler: steps forward up to cae and wraps from cae to eu, skipping
    /// none the same way.
    /// </summary>
    private void OnOnlineServerSelectNextBtn()
    {
        if (m_savePrefs.OnlineServerRegion < CloudRegionCode.cae)
            m_savePrefs.OnlineServerRegion ++;
        else
            m_savePrefs.OnlineServerRegion = CloudRegionCode.eu;

        // Pula o none caso seja selecionado
        if (m_savePrefs.OnlineServerRegion == CloudRegionCode.none)
        {
            OnOnlineServerSelectNextBtn();
            return;
        }

        AudioPlayerMenus.Instance.PlayButtonSfx();
        SetOnlineRegionServerLabel();
    }

    /// <summary>
    /// Only English and Portuguese are handled, so next and previous both swap between them; any
    /// other id leaves the label and id as they are but still re-initializes localization with it.
    /// </summary>
    private void OnNextLanguage()
    {
        AudioPlayerMenus.Instance.PlayButtonSfx();

        switch (m_savePrefs.LanguageID)
        {
            case Language.Portuguese:
                m_savePrefs.LanguageID = Language.English;
                languageOption.text = "ENGLISH";
                break;
            case Language.English:
                m_savePrefs.LanguageID = Language.Portuguese;
                languageOption.text = "PORTUGUÊS";
                break;
            }
        languageOption.Commit();

        // Localization must switch before ForceRefreshLocalization so the rebuilt labels use the
        // new language.
        LocalizationTool.InitWithLanguage(m_savePrefs.LanguageID);

        ForceRefreshLocalization();
    }

    /// <summary>
    /// Same swap as OnNextLanguage.
    /// </summary>
    private void OnPrevLanguage()
    {
        AudioPlayerMenus.Instance.PlayButtonSfx();

        switch (m_savePrefs.LanguageID)
        {
            case Language.Portuguese:
                m_savePrefs.LanguageID = Language.English;
                languageOption.text = "ENGLISH";
                break;
            case Language.English:
                m_savePrefs.LanguageID = Language.Portuguese;
                languageOption.text = "PORTUGUÊS";
                break;
        }
        languageOption.Commit();

        LocalizationTool.InitWithLanguage(m_savePrefs.LanguageID);

        ForceRefreshLocalization();
    }


    /// <summary>
    /// Region codes without a case, such as none, keep the previous text; Commit still runs.
    /// </summary>
    private void SetOnlineRegionServerLabel()
    {
        switch (m_savePrefs.OnlineServerRegion)
        {
            case CloudRegionCode.asia:
                serverOnlineOption.text = LocalizationTool.GetText(LocalizedTextID.IDS_ONLINE_SERVER_REGION_ASIA);
                break;
            case CloudRegionCode.au:
                serverOnlineOption.text = LocalizationTool.GetText(LocalizedTextID.IDS_ONLINE_SERVER_REGION_AU);
                break;
            case CloudRegionCode.cae:
                serverOnlineOption.text = LocalizationTool.GetText(LocalizedTextID.IDS_ONLINE_SERVER_REGION_CAE);
                break;
            case CloudRegionCode.eu:
                serverOnlineOption.text = LocalizationTool.GetText(LocalizedTextID.IDS_ONLINE_SERVER_REGION_EU);
                break;
            case CloudRegionCode.jp:
                serverOnlineOption.text = LocalizationTool.GetText(LocalizedTextID.IDS_ONLINE_SERVER_REGION_JP);
                break;
            case CloudRegionCode.sa:
                serverOnlineOption.text = LocalizationTool.GetText(LocalizedTextID.IDS_ONLINE_SERVER_REGION_SA);
                break;
            case CloudRegionCode.us:
                serverOnlineOption.text = LocalizationTool.GetText(LocalizedTextID.IDS_ONLINE_SERVER_REGION_US);
                break;
            case CloudRegionCode.usw:
                serverOnlineOption.text = LocalizationTool.GetText(LocalizedTextID.IDS_ONLINE_SERVER_REGION_USW);
                break;
        }

        serverOnlineOption.Commit();
    }

    /// <summary>
    /// After the registered labels refresh, rebuilds the on/off and region labels, whose text
    /// depends on preference values as well as on the language.
    /// </summary>
    private void ForceRefreshLocalization()
    {
        allLocalizedStrings.ForceRefresh();
        cutsceneOption.text = LocalizationTool.GetText(m_savePrefs.CutsceneDialogsEnabled ? LocalizedTextID.IDS_COMMON_ENABLED : LocalizedTextID.IDS_COMMON_DISABLED);
        cutsceneOption.Commit();
        friendlyFireOption.text = LocalizationTool.GetText(m_savePrefs.FriendlyFireEnabled ? LocalizedTextID.IDS_COMMON_ENABLED : LocalizedTextID.IDS_COMMON_DISABLED);
        friendlyFireOption.Commit();
        SetOnlineRegionServerLabel();
    }
}
