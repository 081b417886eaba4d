/*
 * Runs the title screen's menus as a small state machine. Each frame UpdateState sends input to
 * the handler for the current ViewState. That handler moves a wrapping selection and turns a
 * confirm press into SimulateClick on the selected GUIButtonDispatcher. The button callbacks then
 * either act or, if their own item is not the current selection, only move the highlight to it.
 * SwitchState alone swaps the visible pane, picks the first selection and shows a controller hint.
 * Config must run before any update, because it trims the item lists and seeds the static
 * GUIState.CurSelectedItem that SwitchState deactivates first.
 */
using UnityEngine;
using GalbeLor.Tools.Localization;

/// <summary>
/// Main menu GUI. Handles the states for the title screen items: new game, continue, settings, credits and leave. This view controls the Gui for the title and only handles the main menu state.
/// </summary>
public class MainMenuGUI : MonoBehaviour
{
    /// <summary>
    /// Parent title view. This class uses it to switch to the options and controls views and to run
    /// the scene-change coroutines.
    /// </summary>
    public TitleSceneGUI mainGUI;
	
	[Header("Panes")]
	public GameObject mainMenuPane;
	public GameObject campaignMenuPane;
    public GameObject versusMenuPane;
    public GameObject extrasMenuPane;
    public GameObject localGameMenuPane;
	public GameObject onlineGameMenuPane;
	public GameObject difficultyMenuPane;
	public GameObject quitDialogPane;
	public GameObject newGameDialogPane;
	
	[Header("Mini Logo")]
	public GameObject miniLogoPTB;
	public GameObject miniLogoENG;
	
    [Header("Main Menu Items")]
    public System.Collections.Generic.List<GUIButtonDispatcher> mainMenuItems;
	
	[Header("Campaign Menu Items")]
	public System.Collections.Generic.List<GUIButtonDispatcher> campaignMenuItems;
	
	[Header("Versus Menu Items")]
	public System.Collections.Generic.List<GUIButtonDispatcher> versusMenuItems;
	
	[Header("Extras Menu Items")]
	public System.Collections.Generic.List<GUIButtonDispatcher> extrasMenuItems;
	
	[Header("Local Play Items")]
	public System.Collections.Generic.List<GUIButtonDispatcher> localPlayItems;
	/// <summary>
	/// OnLocalPlayBtn rewrites the labels of these two text meshes for the new-game-plus case.
	/// </summary>
	public tk2dTextMesh continueTxt;
	public tk2dTextMesh continueDisabledTxt;
	
	[Header("Online Play Items")]
	public System.Collections.Generic.List<GUIButtonDispatcher> onlinePlayItems;
	
	[Header("Difficulty Items")]
	public System.Collections.Generic.List<GUIButtonDispatcher> difficultyMenuItems;
	
	[Header("Quit Dialog Items")]
	public System.Collections.Generic.List<GUIButtonDispatcher> quitDialogItems;
	
	[Header("New Game Dialog Items")]
	public System.Collections.Generic.List<GUIButtonDispatcher> newGameDialogItems;
	
    [Header("Control Info Layouts")]
    public GameObject xbox360Layout;
    public GameObject xboxOneLayout;
    public GameObject dualShockLayout;
    public GameObject genericLayout;
    public GameObject mobileLayout;

    /// <summary>
    /// One index shared by the extras, local play and online play views and both dialogs.
    /// SwitchState resets it to 0 on every transition.
    /// </summary>
    private int m_curSelectedItem;
    /// <summary>
    /// Main menu selection. It is kept across visits, so returning to the main menu highlights the
    /// entry last used.
    /// </summary>
    private int m_mainMenuSelectedItem;
	/// <summary>
	/// Shared by the campaign and versus lists. SwitchState does not reset it, so the callbacks
	/// that open those panes zero it first.
	/// </summary>
	private int m_playModeSelectedItem;
	
    private ViewState m_curViewState;
    private GameObject m_curPane;
    /// <summary>
    /// Input stored on the last confirm press in the extras, local, online or difficulty menu.
    /// OnContinueGameBtn uses it to choose which controller becomes player 0.
    /// </summary>
    private Platform.IPlatformInput m_lastUsedInput;
	
	/// <summary>
	/// Difficulty selection, kept apart from m_curSelectedItem. The value 1 preselects NORMAL, and
	/// SwitchState sets it back to 1 each time the difficulty menu opens.
	/// </summary>
	private int m_selectedDifficulty = 1;
	
    /// <summary>
    /// One value per pane or dialog. m_curViewState holds the active one, and both UpdateState and
    /// OnBackBtn branch on it.
    /// </summary>
    enum ViewState
    {
        MainMenu,
		CampaignMenu,
		VersusMenu,
		ExtrasMenu,
		LocalPlayMenu,
		OnlinePlayMenu,
		DifficultyMenu,
		QuitDialog,
		NewGameDialog,
    }

    #region MonoBehaviour

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Only the main pane is left visible; every submenu and dialog pane starts hidden.
        mainMenuPane.SetActive(true);
		campaignMenuPane.SetActive(false);
		versusMenuPane.SetActive(false);
		extrasMenuPane.SetActive(false);
        difficultyMenuPane.SetActive(false);
        quitDialogPane.SetActive(false);
        localGameMenuPane.SetActive(false);
		onlineGameMenuPane.SetActive(false);
        newGameDialogPane.SetActive(false);
    }

    /// <summary>
    /// Trims the item lists to match the platform and save data, picks the logo by language, then
    /// opens the main menu. Each removal shifts later indices down, so the callbacks' fixed
    /// positions hold only for entries before the removed one.
    /// </summary>
    public void Config()
    {
        // The object is hidden first and then dropped from the list, so up and down wrap over four
        // entries and the exit entry can no longer be highlighted.
        if (!PlatformEnvironment.SupportsExitFromMenu)
        {
			mainMenuItems[4].gameObject.SetActive(false);
            mainMenuItems.RemoveAt(4);
        }

        // Portuguese shows the PTB mini logo; every other language falls through to the ENG one.
        switch (LocalizationTool.CurrentLanguage)
        {
			case Language.Portuguese:
                miniLogoPTB.SetActive(true);
                miniLogoENG.SetActive(false);
				break;
			default:
                miniLogoPTB.SetActive(false);
                miniLogoENG.SetActive(true);
                break;
        }
		
		// The app owner's save data decides which difficulty and local play entries stay.
		SaveData saveData = PlatformEnvironment.GetAppOwnerSaveData();
		
		// Negative ELITE progress removes the ELITE entry. Three difficulties remain, so pressing
		// down on HARD wraps to IZZY.
		if(saveData.GetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE) < 0)
		{
			difficultyMenuItems[3].gameObject.SetActive(false);
			difficultyMenuItems.RemoveAt(3);
		}

        // Without continue data the continue entry goes, and stage select moves from index 2 to
        // index 1.
        if (!saveData.HasContinueData())
        {
            localPlayItems[1].gameObject.SetActive(false);
            localPlayItems.RemoveAt(1);
        }

        // True only when IZZY and NORMAL progress are both 0 and HARD progress equals
        // GameState.Level.Level1. Any other value on any of the three keeps stage select.
        bool hasNoProgress = saveData.GetStageProgressForDifficulty(GameState.Game_Difficulty.IZZY) == 0
            && saveData.GetStageProgressForDifficulty(GameState.Game_Difficulty.NORMAL) == 0
            && saveData.GetStageProgressForDifficulty(GameState.Game_Difficulty.HARD) == GameState.Level.Level1;

        // Removes the last entry rather than a fixed index, because the continue removal above may
        // have shifted it. With neither continue data nor progress, three entries end as a single
        // new-game entry.
        if (hasNoProgress)
        {
            localPlayItems[localPlayItems.Count - 1].gameObject.SetActive(false);
            localPlayItems.RemoveAt(localPlayItems.Count - 1);
        }
		
		// Quick match is hidden and removed on every run, so online navigation cycles over create
		// and join only.
		onlinePlayItems[2].gameObject.SetActive(false);
        onlinePlayItems.Remove(onlinePlayItems[2]);
		
        // Resets pane visibility; the campaign, versus and extras panes stay as Start left them.
        mainMenuPane.SetActive(true);
		difficultyMenuPane.SetActive(false);
        quitDialogPane.SetActive(false);
        localGameMenuPane.SetActive(false);
		onlineGameMenuPane.SetActive(false);
        newGameDialogPane.SetActive(false);

        // Seeds the shared selection before SwitchState, because SwitchState first turns off the
        // current item's selector and needs an item there. m_curPane likewise gives SwitchState a
        // pane to hide.
        GUIState.CurSelectedItem = mainMenuItems[0];
        m_curPane = mainMenuPane;
        SwitchState(ViewState.MainMenu);
        GUIState.CurSelectedItem.selectorElement.SetActive(true);
    }

    /// <summary>
    /// Switchs the state of the GUI.
    /// </summary>
    /// <param name="aState">State.</param>
    private void SwitchState(ViewState aState)
    {
        // Turns off the old highlight, then picks the new pane and first selection for the state,
        // records the state and swaps panes. The main menu restores m_mainMenuSelectedItem,
        // campaign and versus use m_playModeSelectedItem, the difficulty menu starts at index 1,
        // and the rest start at 0.
        GameObject newPane = null;
        // This must run before CurSelectedItem is replaced; otherwise the old item's highlight
        // would stay on.
        GUIState.CurSelectedItem.selectorElement.SetActive(false);

        switch (aState)
        {
            case ViewState.MainMenu:
                newPane = mainMenuPane;
                GUIState.CurSelectedItem = mainMenuItems[m_mainMenuSelectedItem];

                // Only the main menu clears the hints. The submenus turn one on and never turn the
                // others off, so the hint chosen on entering a submenu stays lit as the player
                // moves deeper.
                xbox360Layout.SetActive(false);
                xboxOneLayout.SetActive(false);
                dualShockLayout.SetActive(false);
                genericLayout.SetActive(false);
                mobileLayout.SetActive(false);

                break;
			case ViewState.CampaignMenu:
                newPane = campaignMenuPane;
                GUIState.CurSelectedItem = campaignMenuItems[m_playModeSelectedItem];

                // Checked in order: mobile first, then PS3, PS4 or PSP2 for the DualShock hint,
                // then XboxOne for its own hint, and anything else gets the generic hint. The same
                // chain repeats for each submenu below.
                if (Application.isMobilePlatform) { mobileLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.PS3 || Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.PSP2) { dualShockLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.XboxOne) { xboxOneLayout.SetActive(true); }
                else { genericLayout.SetActive(true); }

                break;
			case ViewState.VersusMenu:
                newPane = versusMenuPane;
                GUIState.CurSelectedItem = versusMenuItems[m_playModeSelectedItem];

                if (Application.isMobilePlatform) { mobileLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.PS3 || Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.PSP2) { dualShockLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.XboxOne) { xboxOneLayout.SetActive(true); }
                else { genericLayout.SetActive(true); }

                break;
			case ViewState.ExtrasMenu:
                newPane = extrasMenuPane;
                GUIState.CurSelectedItem = extrasMenuItems[0];

                if (Application.isMobilePlatform) { mobileLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.PS3 || Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.PSP2) { dualShockLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.XboxOne) { xboxOneLayout.SetActive(true); }
                else { genericLayout.SetActive(true); }

                break;
            case ViewState.LocalPlayMenu:
                newPane = localGameMenuPane;
                GUIState.CurSelectedItem = localPlayItems[0];

                if (Application.isMobilePlatform) { mobileLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.PS3 || Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.PSP2) { dualShockLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.XboxOne) { xboxOneLayout.SetActive(true); }
                else { genericLayout.SetActive(true); }

                break;
			case ViewState.OnlinePlayMenu:
                newPane = onlineGameMenuPane;
                GUIState.CurSelectedItem = onlinePlayItems[0];

                if (Application.isMobilePlatform) { mobileLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.PS3 || Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.PSP2) { dualShockLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.XboxOne) { xboxOneLayout.SetActive(true); }
                else { genericLayout.SetActive(true); }

                break;
            case ViewState.DifficultyMenu:
                newPane = difficultyMenuPane;
                // Index 1 is preselected; with ELITE kept or removed, that is NORMAL.
                GUIState.CurSelectedItem = difficultyMenuItems[1];
                m_selectedDifficulty = 1;

                if (Application.isMobilePlatform) { mobileLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.PS3 || Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.PSP2) { dualShockLayout.SetActive(true); }
                else if (Application.platform == RuntimePlatform.XboxOne) { xboxOneLayout.SetActive(true); }
                else { genericLayout.SetActive(true); }

                break;

            // Both dialogs leave the hint objects as they were.
            case ViewState.QuitDialog:
                newPane = quitDialogPane;
                GUIState.CurSelectedItem = quitDialogItems[0];
                break;
			
            case ViewState.NewGameDialog:
                newPane = newGameDialogPane;
                GUIState.CurSelectedItem = newGameDialogItems[0];
                break;
        }

        // Every branch ends with m_curSelectedItem at 0. That matches the item picked for the
        // extras, local, online and dialog views, but not the difficulty menu, which tracks
        // m_selectedDifficulty instead.
        m_curViewState = aState;
        m_curSelectedItem = 0;

        GUIState.CurSelectedItem.selectorElement.SetActive(true);
        // Every listed state assigns a pane, so the old pane is hidden and the new one shown.
        // m_curPane then tracks it for the next switch.
        if (newPane != null)
        {
            m_curPane.SetActive(false);
            newPane.SetActive(true);
            m_curPane = newPane;
        }
    }

    /// <summary>
    /// Updates the state.
    /// </summary>
    public void UpdateState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
    {
        // Only the handler for the current view reads the input, so one call drives at most one
        // menu.
        switch (m_curViewState)
        {
            case ViewState.MainMenu:
                UpdateMainMenuState(aMasterInput, aInput);
                break;
			case ViewState.CampaignMenu:
                UpdateCampaignPlayState(aMasterInput, aInput);
                break;
			case ViewState.VersusMenu:
                UpdateVersusPlayState(aMasterInput, aInput);
                break;
			case ViewState.ExtrasMenu:
                UpdateExtrasPlayState(aMasterInput, aInput);
                break;
			case ViewState.LocalPlayMenu:
                UpdateLocalPlayMenuState(aMasterInput, aInput);
				break;
			case ViewState.OnlinePlayMenu:
                UpdateOnlinePlayMenuState(aMasterInput, aInput);
				break;
            case ViewState.DifficultyMenu:
                UpdateDifficultyMenuState(aMasterInput, aInput);
                break;
            case ViewState.NewGameDialog:
				UpdateNewGameDialogState(aMasterInput, aInput);
                break;
            case ViewState.QuitDialog:
                UpdateQuitDialogState(aMasterInput, aInput);
                break;
        }
    }
	
    private void UpdateMainMenuState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
    {
        // While GUIState.IsAllInputBlocked is set, no press is handled. The callbacks set it
        // before a scene change.
        if (GUIState.IsAllInputBlocked) { return; }
		
		// The else-if chain below handles at most one press per call, checked in the order down,
		// up, confirm, back.
		bool selectorMoved = false;
		
        if (aMasterInput.DownPressed(ref aInput))
        {
            // Down wraps forward; with five entries, 4 becomes (4 + 1) % 5 = 0.
            m_mainMenuSelectedItem = (m_mainMenuSelectedItem + 1) % mainMenuItems.Count;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.UpPressed(ref aInput))
        {
            // Up wraps backward; from 0 it jumps to Count - 1, which is 4 with five entries.
            m_mainMenuSelectedItem = m_mainMenuSelectedItem - 1 >= 0 ? m_mainMenuSelectedItem - 1 : mainMenuItems.Count - 1;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.GUIActionPress(ref aInput) || aMasterInput.StartPress(ref aInput))
        {
			// Start also confirms. SimulateClick fires the dispatcher's callback, which finds this
			// item already selected and so acts instead of only moving the highlight.
			mainMenuItems[m_mainMenuSelectedItem].SimulateClick();
        }
        else if (aMasterInput.GUIBackPress(ref aInput))
        {
            // Where menu exit is supported, back moves the highlight to the last entry and calls
            // OnExitBtn. With five entries that is index 4, so OnExitBtn finds its own item
            // selected and opens the quit dialog at once.
            if (PlatformEnvironment.SupportsExitFromMenu)
            {
                m_mainMenuSelectedItem = mainMenuItems.Count - 1;

                GUIState.CurSelectedItem.selectorElement.SetActive(false);
                GUIState.CurSelectedItem = mainMenuItems[m_mainMenuSelectedItem];
                GUIState.CurSelectedItem.selectorElement.SetActive(true);

                OnExitBtn();
            }
        }

        // The highlight moves here only after up or down; confirm and back leave it to the
        // callbacks or to SwitchState.
        if(selectorMoved)
        {
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = mainMenuItems[m_mainMenuSelectedItem];
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void UpdateCampaignPlayState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
    {
        if (GUIState.IsAllInputBlocked) { return; }
		
		bool selectorMoved = false;
		
        if (aMasterInput.DownPressed(ref aInput))
        {
            // Uses the index shared with the versus list. OnCampaignPlayBtn zeroes it on entry,
            // and with two entries, down from 1 wraps to 0.
            m_playModeSelectedItem = (m_playModeSelectedItem + 1) % campaignMenuItems.Count;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.UpPressed(ref aInput))
        {
            m_playModeSelectedItem = m_playModeSelectedItem - 1 >= 0 ? m_playModeSelectedItem - 1 : campaignMenuItems.Count - 1;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.GUIActionPress(ref aInput) || aMasterInput.StartPress(ref aInput))
        {
			campaignMenuItems[m_playModeSelectedItem].SimulateClick();
        }
        else if (aMasterInput.GUIBackPress(ref aInput))
        {
            // OnBackBtn returns from campaign to the main menu.
            OnBackBtn();
        }

        if(selectorMoved)
        {
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = campaignMenuItems[m_playModeSelectedItem];
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void UpdateVersusPlayState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
    {
        if (GUIState.IsAllInputBlocked) { return; }
		
		bool selectorMoved = false;
		
        if (aMasterInput.DownPressed(ref aInput))
        {
            // Same handling as the campaign list but over versusMenuItems. OnVersusPlayBtn zeroes
            // the shared index before this pane opens.
            m_playModeSelectedItem = (m_playModeSelectedItem + 1) % versusMenuItems.Count;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.UpPressed(ref aInput))
        {
            m_playModeSelectedItem = m_playModeSelectedItem - 1 >= 0 ? m_playModeSelectedItem - 1 : versusMenuItems.Count - 1;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.GUIActionPress(ref aInput) || aMasterInput.StartPress(ref aInput))
        {
			versusMenuItems[m_playModeSelectedItem].SimulateClick();
        }
        else if (aMasterInput.GUIBackPress(ref aInput))
        {
            OnBackBtn();
        }

        if(selectorMoved)
        {
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = versusMenuItems[m_playModeSelectedItem];
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void UpdateExtrasPlayState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
    {
        if (GUIState.IsAllInputBlocked) { return; }
		
        Platform.IPlatformInput previousInput = aInput;
		
        bool selectorMoved = false;
		
        if (aMasterInput.DownPressed(ref aInput))
        {
            m_curSelectedItem = (m_curSelectedItem + 1) % extrasMenuItems.Count;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.UpPressed(ref aInput))
        {
            m_curSelectedItem = m_curSelectedItem - 1 >= 0 ? m_curSelectedItem - 1 : extrasMenuItems.Count - 1;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.GUIActionPress(ref aInput) || aMasterInput.StartPress(ref aInput))
        {
            // aInput is passed by ref, so this stores whatever GUIActionPress or StartPress left
            // in it.
            m_lastUsedInput = aInput;
			extrasMenuItems[m_curSelectedItem].SimulateClick();
        }
        else if (aMasterInput.GUIBackPress(ref aInput))
        {
            OnBackBtn();
        }

        if(selectorMoved)
        {
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = extrasMenuItems[m_curSelectedItem];
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void UpdateLocalPlayMenuState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
    {
        if (GUIState.IsAllInputBlocked) { return; }
		
        Platform.IPlatformInput previousInput = aInput;
		
        bool selectorMoved = false;
		
        if (aMasterInput.DownPressed(ref aInput))
        {
            // The local play list may hold one, two or three entries after Config, and the modulo
            // wraps over whatever remains.
            m_curSelectedItem = (m_curSelectedItem + 1) % localPlayItems.Count;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.UpPressed(ref aInput))
        {
            m_curSelectedItem = m_curSelectedItem - 1 >= 0 ? m_curSelectedItem - 1 : localPlayItems.Count - 1;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.GUIActionPress(ref aInput) || aMasterInput.StartPress(ref aInput))
        {
            // Confirming continue here is what makes m_lastUsedInput current when
            // OnContinueGameBtn binds player 0.
            m_lastUsedInput = aInput;
			localPlayItems[m_curSelectedItem].SimulateClick();
        }
        else if (aMasterInput.GUIBackPress(ref aInput))
        {
            // Back returns to campaign or versus, chosen by GameState.currentPlayMode in
            // OnBackBtn.
            OnBackBtn();
        }

        if(selectorMoved)
        {
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = localPlayItems[m_curSelectedItem];
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void UpdateOnlinePlayMenuState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
    {
        if (GUIState.IsAllInputBlocked) { return; }
		
        Platform.IPlatformInput previousInput = aInput;
		
        bool selectorMoved = false;
		
        if (aMasterInput.DownPressed(ref aInput))
        {
            // With quick match removed, two entries remain, so down alternates between 0 and 1.
            m_curSelectedItem = (m_curSelectedItem + 1) % onlinePlayItems.Count;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.UpPressed(ref aInput))
        {
            m_curSelectedItem = m_curSelectedItem - 1 >= 0 ? m_curSelectedItem - 1 : onlinePlayItems.Count - 1;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.GUIActionPress(ref aInput) || aMasterInput.StartPress(ref aInput))
        {
            m_lastUsedInput = aInput;
			onlinePlayItems[m_curSelectedItem].SimulateClick();
        }
        else if (aMasterInput.GUIBackPress(ref aInput))
        {
            OnBackBtn();
        }

        if(selectorMoved)
        {
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = onlinePlayItems[m_curSelectedItem];
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }

    /// <summary>
    /// Updates the state of the difficulty menu.
    /// </summary>
    private void UpdateDifficultyMenuState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
    {
        if (GUIState.IsAllInputBlocked) { return; }
		
		bool selectorMoved = false;
		
		 if (aMasterInput.DownPressed(ref aInput))
        {
            // Uses m_selectedDifficulty, not m_curSelectedItem. With ELITE removed, Count is 3 and
            // down from 2 wraps to 0.
            m_selectedDifficulty = (m_selectedDifficulty + 1) % difficultyMenuItems.Count;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
        else if (aMasterInput.UpPressed(ref aInput))
        {
            m_selectedDifficulty = m_selectedDifficulty - 1 >= 0 ? m_selectedDifficulty - 1 : difficultyMenuItems.Count - 1;
            AudioPlayerMenus.Instance.PlayButtonSfx();
			selectorMoved = true;
        }
		else if (aMasterInput.GUIActionPress(ref aInput) || aMasterInput.StartPress(ref aInput))
        {
            m_lastUsedInput = aInput;
			// The callback for the highlighted difficulty runs through SimulateClick, and its
			// own-item check passes because the highlight was kept in step.
			difficultyMenuItems[m_selectedDifficulty].SimulateClick();
        }
        else if (aMasterInput.GUIBackPress(ref aInput))
        {
            OnBackBtn();
        }

        if(selectorMoved)
        {
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = difficultyMenuItems[m_selectedDifficulty];
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }

    /// <summary>
    /// Updates the state of the quit dialog.
    /// </summary>
    private void UpdateQuitDialogState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
    {
        if (GUIState.IsAllInputBlocked) { return; }

        // Left and right both flip the choice, since (x + 1) % 2 toggles between 0 and 1. The
        // choice starts at 0 because SwitchState reset it.
        if (aMasterInput.LeftPressed(ref aInput) || aMasterInput.RightPressed(ref aInput))
        {
            m_curSelectedItem = (m_curSelectedItem + 1) % 2;
            AudioPlayerMenus.Instance.PlayButtonSfx();
        }
        else if (aMasterInput.GUIActionPress(ref aInput))
        {
            quitDialogItems[m_curSelectedItem].SimulateClick();
        }
        else if (aMasterInput.GUIBackPress(ref aInput))
        {
            // Back cancels directly rather than going through OnBackBtn.
            OnCancelQuitBtn();
        }

        // Both highlights are set from the index on every call, so the selection never needs
        // moving in the branches above.
        quitDialogItems[0].selectorElement.SetActive(m_curSelectedItem == 0);
        quitDialogItems[1].selectorElement.SetActive(m_curSelectedItem == 1);
    }
	
    private void UpdateNewGameDialogState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
    {
        if (GUIState.IsAllInputBlocked) { return; }

        if (aMasterInput.LeftPressed(ref aInput) || aMasterInput.RightPressed(ref aInput))
        {
            // Same two-way toggle as the quit dialog.
            m_curSelectedItem = (m_curSelectedItem + 1) % 2;
            AudioPlayerMenus.Instance.PlayButtonSfx();
        }
        else if (aMasterInput.GUIActionPress(ref aInput))
        {
            newGameDialogItems[m_curSelectedItem].SimulateClick();
        }
        else if (aMasterInput.GUIBackPress(ref aInput))
        {
            // Back goes to the campaign menu through OnCancelNewGameBtn, not to the local play
            // menu that OnBackBtn would pick for this state.
            OnCancelNewGameBtn();
        }

        newGameDialogItems[0].selectorElement.SetActive(m_curSelectedItem == 0);
        newGameDialogItems[1].selectorElement.SetActive(m_curSelectedItem == 1);
    }
    #endregion

    #region Button Callbacks

    /// <summary>
    /// All the input configure the back functionality in this function.
    /// </summary>
    private void OnBackBtn()
    {
        // The select sound plays for every state, and then the parent view is chosen.
        AudioPlayerMenus.Instance.PlaySelectedSfx();

        switch (m_curViewState)
        {
			case ViewState.CampaignMenu:
			case ViewState.VersusMenu:
			case ViewState.ExtrasMenu:
			case ViewState.QuitDialog:
                SwitchState(ViewState.MainMenu);
                break;
			case ViewState.LocalPlayMenu:
			case ViewState.OnlinePlayMenu:
				// The local and online menus return by play mode: a mode equal to 0 goes to
				// campaign, VERSUS goes to versus, and any other value leaves the view unchanged.
				if(GameState.currentPlayMode == 0)
				{
					SwitchState(ViewState.CampaignMenu);
				}
				else if(GameState.currentPlayMode == GameState.Game_Mode.VERSUS)
				{
					SwitchState(ViewState.VersusMenu);
				}
				break;
            // The difficulty menu and the new game dialog both fall back to the local play menu,
            // which opens with its first entry selected.
            case ViewState.DifficultyMenu:
            case ViewState.NewGameDialog:
				SwitchState(ViewState.LocalPlayMenu);
                break;
            
			//back button press on main menu can trigger exit event
			case ViewState.MainMenu:
				// Back on the main menu asks to quit.
				SwitchState(ViewState.QuitDialog);
				break;
			
        }
    }

    private void OnCampaignPlayBtn()
    {
        // The button callbacks share one pattern. When the shared selection already is this
        // button's item, the action runs; otherwise the call only moves the highlight and that
        // menu's index to the item. So the first click on an entry selects it and the second
        // confirms it.
        if(GUIState.CurSelectedItem == mainMenuItems[0])
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
			
			// Zeroed before SwitchState reads it, so the campaign pane opens on its first entry.
			m_playModeSelectedItem = 0;
            SwitchState(ViewState.CampaignMenu);
			
			// Set after the switch; OnBackBtn reads it later to route back from the local and
			// online menus.
			GameState.currentPlayMode = GameState.Game_Mode.CAMPAIGN;
		}
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = mainMenuItems[0];
			m_mainMenuSelectedItem = 0;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void OnVersusPlayBtn()
    {
        if(GUIState.CurSelectedItem == mainMenuItems[1])
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
			
			m_playModeSelectedItem = 0;
            SwitchState(ViewState.VersusMenu);
			
			// Marks VERSUS, so back from the online menu returns to the versus pane.
			GameState.currentPlayMode = GameState.Game_Mode.VERSUS;
		}
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = mainMenuItems[1];
			m_mainMenuSelectedItem = 1;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }

    /// <summary>
    /// Raises the local play button event.
    /// </summary>
    private void OnLocalPlayBtn()
    {
		//this is the first menu item (campaign play mode)
		if (GUIState.CurSelectedItem == campaignMenuItems[0])
		{
            AudioPlayerMenus.Instance.PlaySelectedSfx();

			// SwitchState selects localPlayItems[0] and zeroes m_curSelectedItem. The block below
			// overrides that when the list still holds all three entries, turning off the first
			// highlight before moving it.
			SwitchState(ViewState.LocalPlayMenu);
			// Count > 2 holds only when Config removed neither continue nor stage select, so index
			// 1 is the continue entry.
			if(localPlayItems.Count > 2)
			{
				GUIState.CurSelectedItem.selectorElement.SetActive(false);
				GUIState.CurSelectedItem = localPlayItems[1];
				m_curSelectedItem = 1;
				GUIState.CurSelectedItem.selectorElement.SetActive(true);

	            // When the continue data is new game plus at stage 0, both continue labels become
	            // the localized new game text plus " +", and the enabled label turns yellow.
	            if (PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().IsNewGamePlus)
	            {
					if(PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage == 0)
					{
						continueDisabledTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_MENU_NEW_GAME) + " +";
						continueTxt.text = continueDisabledTxt.text;
						continueTxt.color = Color.yellow;
						// Commit applies the changed text and colour to each text mesh.
						continueDisabledTxt.Commit();
						continueTxt.Commit();
					}
	            }
			}
		}
        else if (GUIState.CurSelectedItem == versusMenuItems[0])
        {
			// Versus local play skips the submenu and goes straight to character select offline,
			// with level select recorded as both the local game mode and the next level.
			GameState.currentLocalGameMode = "LevelSelectScreen";
			SaveScreenController.NextLevel = "LevelSelectScreen";
			
            AudioPlayerMenus.Instance.PlaySelectedSfx();
			GameState.isOnline = false;
			PhotonManager.PlayInOfflineMode();
			
            StartCoroutine(mainGUI.ChangeScene("CharacterSelect"));
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            // The fallback highlights the first entry of whichever of the two lists is on screen.
            GUIState.CurSelectedItem = m_curViewState == ViewState.VersusMenu ? versusMenuItems[0] : campaignMenuItems[0];
			m_playModeSelectedItem = 0;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void OnOnlinePlayBtn()
    {
		// The second entry of either list opens the same online menu; GameState.currentPlayMode
		// decides where back returns.
		if (GUIState.CurSelectedItem == campaignMenuItems[1] || GUIState.CurSelectedItem == versusMenuItems[1])
		{
            AudioPlayerMenus.Instance.PlaySelectedSfx();
			SwitchState(ViewState.OnlinePlayMenu);
		}
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = m_curViewState == ViewState.VersusMenu ? versusMenuItems[1] : campaignMenuItems[1];
			m_playModeSelectedItem = 1;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }

    /// <summary>
    /// Raises the controls button event.
    /// </summary>
    private void OnControlsBtn()
    {
        AudioPlayerMenus.Instance.PlaySelectedSfx();
        // The parent view switches before controlsGUI.Init runs.
        mainGUI.SwitchState(TitleSceneGUI.ViewState.ControlsView);
        mainGUI.controlsGUI.Init();
    }

    /// <summary>
    /// Raises the options button event.
    /// </summary>
    private void OnOptionsBtn()
    {
        if(GUIState.CurSelectedItem == mainMenuItems[2])
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            // Options are shown by the parent TitleSceneGUI rather than by a pane of this class.
            mainGUI.SwitchState(TitleSceneGUI.ViewState.OptionsView);
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = mainMenuItems[2];
			m_mainMenuSelectedItem = 2;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void OnExtrasBtn()
    {
        if(GUIState.CurSelectedItem == mainMenuItems[3])
        {
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			SwitchState(ViewState.ExtrasMenu);
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = mainMenuItems[3];
			m_mainMenuSelectedItem = 3;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void OnArtGalleryBtn()
    {
		if (GUIState.CurSelectedItem == extrasMenuItems[0])
		{
            AudioPlayerMenus.Instance.PlaySelectedSfx();
			// The scene change runs as a coroutine started on this component.
			StartCoroutine(mainGUI.ChangeScene("Gallery"));
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = extrasMenuItems[0];
			m_curSelectedItem = 0;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void OnCreditsBtn()
    {
		if (GUIState.CurSelectedItem == extrasMenuItems[1])
		{
            AudioPlayerMenus.Instance.PlaySelectedSfx();
			StartCoroutine(mainGUI.ChangeScene("Credits"));
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = extrasMenuItems[1];
			m_curSelectedItem = 1;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }

    /// <summary>
    /// Raises the exit button event. Asks the user to confirm quitting the game.
    /// </summary>
    private void OnExitBtn()
    {
        // Index 4 exists only when Config kept the exit entry. Back on the main menu reaches here
        // after moving the highlight to that entry.
        if(GUIState.CurSelectedItem == mainMenuItems[4])
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
			SwitchState(ViewState.QuitDialog);
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = mainMenuItems[4];
			m_mainMenuSelectedItem = 4;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }

    /// <summary>
    /// Raises the confirm quit button event.
    /// </summary>
    private void OnConfirmQuitBtn()
    {
        AudioPlayerMenus.Instance.PlaySelectedSfx();
        // Application.Quit closes the built player; in the Unity editor it does nothing.
        Application.Quit();
    }

    /// <summary>
    /// Raises the cancel quit button event.
    /// </summary>
    private void OnCancelQuitBtn()
    {
        AudioPlayerMenus.Instance.PlaySelectedSfx();
        SwitchState(ViewState.MainMenu);
    }
	
    private void OnConfirmNewGameBtn()
    {
        AudioPlayerMenus.Instance.PlaySelectedSfx();
        SwitchState(ViewState.DifficultyMenu);
    }

    private void OnCancelNewGameBtn()
    {
        AudioPlayerMenus.Instance.PlaySelectedSfx();
		// Cancel goes to the campaign menu, where m_playModeSelectedItem still points at the entry
		// that led here.
		SwitchState(ViewState.CampaignMenu);
    }
	
    private void OnDifficultyEasyBtn()
    {
        if (GUIState.CurSelectedItem == difficultyMenuItems[0])
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            // The difficulty is stored in GameState and also passed to InitNewGame, which writes
            // it into the continue data.
            GameState.currentDifficulty = GameState.Game_Difficulty.IZZY;
            InitNewGame(GameState.Game_Difficulty.IZZY);
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = difficultyMenuItems[0];
			// Keeps m_selectedDifficulty in step with the highlight, so the next up or down moves
			// from this entry.
			m_selectedDifficulty = 0;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }

    private void OnDifficultyNormalBtn()
    {
        if (GUIState.CurSelectedItem == difficultyMenuItems[1])
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GameState.currentDifficulty = GameState.Game_Difficulty.NORMAL;
            InitNewGame(GameState.Game_Difficulty.NORMAL);
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = difficultyMenuItems[1];
			// Same step-keeping as the IZZY branch, at index 1.
			m_selectedDifficulty = 1;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void OnDifficultyHardBtn()
    {
        if (GUIState.CurSelectedItem == difficultyMenuItems[2])
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GameState.currentDifficulty = GameState.Game_Difficulty.HARD;
            InitNewGame(GameState.Game_Difficulty.HARD);
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = difficultyMenuItems[2];
			// Same step-keeping, at index 2.
			m_selectedDifficulty = 2;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void OnDifficultyEliteBtn()
    {
        // Index 3 exists only when Config kept the ELITE entry.
        if (GUIState.CurSelectedItem == difficultyMenuItems[3])
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GameState.currentDifficulty = GameState.Game_Difficulty.ELITE;
			InitNewGame(GameState.Game_Difficulty.ELITE);
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = difficultyMenuItems[3];
			m_selectedDifficulty = 3;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }

    private void OnNewGameBtn()
    {
        if(GUIState.CurSelectedItem == localPlayItems[0])
        {
			// The target level is recorded before the dialog or difficulty menu opens and stays
			// set while the player picks a difficulty.
			GameState.currentLocalGameMode = "Level01";
			SaveScreenController.NextLevel = "Level01";
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            // Existing continue data sends the player through the new game dialog first.
            // Confirming there opens the difficulty menu, and picking a difficulty runs
            // InitNewGame, which rewrites that continue data.
            if (PlatformEnvironment.GetAppOwnerSaveData().HasContinueData())
            {
                SwitchState(ViewState.NewGameDialog);
            }
            else
            {
                SwitchState(ViewState.DifficultyMenu);
            }
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
			GUIState.CurSelectedItem = localPlayItems[0];
			m_curSelectedItem = 0;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }

    /// <summary>
    /// Raises the continue button event.
    /// </summary>
    private void OnContinueGameBtn()
    {
        if (GUIState.CurSelectedItem == localPlayItems[1])
        {
			// Defaults the next level to the transition screen; saved bonus stages override it
			// below.
			SaveScreenController.NextLevel = "LevelTransitionScreen";
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            // Blocks every update handler, so no further menu press is read while the session is
            // built and the scene changes.
            GUIState.IsAllInputBlocked = true;

            // Init Players
            PlayerSlot[] players = new PlayerSlot[4];
            // Creates four player slots, each built with its index and true.
            for (int i = 0; i < players.Length; i++)
            {
                players[i] = new PlayerSlot (i, true);
            }

            SaveData.ContinueData loadedData = PlatformEnvironment.GetAppOwnerSaveData().GetContinueData();

            // Init input
            if (PlatformEnvironment.GetAppOwnerInput() == PlatformEnvironment.GetMasterInput())
            {
                // When the app owner's input is the master input, player 0 comes from the press
                // that confirmed continue. If that press was also the master input, the first
                // connected controller is bound instead.
                if (m_lastUsedInput == PlatformEnvironment.GetMasterInput())
                {
                    PlatformEnvironment.GetConnectedControllerList()[0].AssociateWithPlayer(0);
                }
                else
                {
                    m_lastUsedInput.AssociateWithPlayer(0);
                }
            }
            else
            {
                // Where the owner has a distinct input, that input becomes player 0.
                PlatformEnvironment.GetAppOwnerInput().AssociateWithPlayer(0);
            }

			// Only player 0 is filled from the continue data; the other three slots keep their
			// constructor state.
			players[0].SyncFromContinueData(loadedData);
			
			// Saved bonus stages LevelEX1 and LevelEX2 send the save scene on to Level07 and
			// Level08 and record the bonus stage in GameState.
			if(loadedData.InStage == GameState.Level.LevelEX1)
			{
				SaveScreenController.NextLevel = "Level07";
				GameState.EnteredBonusStage = GameState.Level.LevelEX1;
			}
			else if(loadedData.InStage == GameState.Level.LevelEX2)
			{
				SaveScreenController.NextLevel = "Level08";
				GameState.EnteredBonusStage = GameState.Level.LevelEX2;
			}

            // Create Session
            GameSession newSession = GameSession.Create(players);
            // The session object must survive the scene load to carry the players into the next
            // scene.
            DontDestroyOnLoad(newSession.gameObject);
            GUIState.IsAllInputBlocked = true;

			// Go to SaveGameScene
			GameState.isOnline = false;
            // Difficulty comes from the saved continue data, not from the difficulty menu.
            GameState.currentDifficulty = loadedData.SelectedDifficulty;
            PhotonManager.PlayInOfflineMode(null);
            StartCoroutine(mainGUI.ChangeScene("SaveGameScene"));
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = localPlayItems[1];
			m_curSelectedItem = 1;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
    private void OnStageSelectBtn()
    {
		//hard-code, stage select is the last option
		if (GUIState.CurSelectedItem == localPlayItems[localPlayItems.Count - 1])
		{
			// Same flow as OnNewGameBtn but with level select as the target: existing continue
			// data leads through the new game dialog before the difficulty menu.
			GameState.currentLocalGameMode = "LevelSelectScreen";
			SaveScreenController.NextLevel = "LevelSelectScreen";
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            if (PlatformEnvironment.GetAppOwnerSaveData().HasContinueData())
            {
                SwitchState(ViewState.NewGameDialog);
            }
            else
            {
                SwitchState(ViewState.DifficultyMenu);
            }
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
			GUIState.CurSelectedItem = localPlayItems[localPlayItems.Count - 1];
			// m_curSelectedItem follows the highlight, so navigation continues from the last
			// entry.
			m_curSelectedItem = localPlayItems.Count - 1;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
    }
	
	private void OnCreateRoomBtn()
	{
        if(GUIState.CurSelectedItem == onlinePlayItems[0])
        {
			GameState.currentLocalGameMode = "Level01";
			SaveScreenController.NextLevel = "Level01";
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			// Blocks menu input, marks the game online and switches PhotonManager to online mode
			// before the lobby scene loads.
			GUIState.IsAllInputBlocked = true;
			GameState.isOnline = true;
			PhotonManager.PlayInOnlineMode();
			
			// The lobby reads this static mode to decide what to do; join room and quick match set
			// their own values.
			OnlineScreen.LobbyGUI.m_mode = OnlineScreen.LobbyGUI.Mode.CreateRoom;
			StartCoroutine(mainGUI.ChangeScene("OnlineLobby"));
			
			// Logs the play mode name with the label Online.
			GoogleAnalyticsHelper.LogEvent(GameState.currentPlayMode.ToString(), "Online", 0);
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
			GUIState.CurSelectedItem = onlinePlayItems[0];
			m_curSelectedItem = 0;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
	}
	
	private void OnJoinRoomBtn()
	{
        if(GUIState.CurSelectedItem == onlinePlayItems[1])
        {
			GameState.currentLocalGameMode = "Level01";
			SaveScreenController.NextLevel = "Level01";
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			GUIState.IsAllInputBlocked = true;
			GameState.isOnline = true;
			PhotonManager.PlayInOnlineMode();
			
			// Join room follows the same steps as create room and differs only in this lobby mode.
			OnlineScreen.LobbyGUI.m_mode = OnlineScreen.LobbyGUI.Mode.JoinRoom;
			StartCoroutine(mainGUI.ChangeScene("OnlineLobby"));
			
			GoogleAnalyticsHelper.LogEvent(GameState.currentPlayMode.ToString(), "Online", 0);
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
			GUIState.CurSelectedItem = onlinePlayItems[1];
			m_curSelectedItem = 1;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
	}
	
	private void OnQuickMatchBtn()
	{
        if(GUIState.CurSelectedItem == onlinePlayItems[2])
        {
			GameState.currentLocalGameMode = "Level01";
			SaveScreenController.NextLevel = "Level01";
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			GUIState.IsAllInputBlocked = true;
			GameState.isOnline = true;
			PhotonManager.PlayInOnlineMode();
			
			// Quick match sets its lobby mode and loads the lobby without logging an analytics
			// event.
			OnlineScreen.LobbyGUI.m_mode = OnlineScreen.LobbyGUI.Mode.QuickMatch;
			StartCoroutine(mainGUI.ChangeScene("OnlineLobby"));
        }
        else
        {
            AudioPlayerMenus.Instance.PlaySelectedSfx();
			GUIState.CurSelectedItem.selectorElement.SetActive(false);
			GUIState.CurSelectedItem = onlinePlayItems[2];
			m_curSelectedItem = 2;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
        }
	}

    /// <summary>
    /// Inits a new game.
    /// </summary>
    private void InitNewGame(GameState.Game_Difficulty aDifficulty)
    {
        // Set continue data
        SaveData.ContinueData continueData = PlatformEnvironment.GetAppOwnerSaveData().GetContinueData();
        // Disables the continue data while its fields are reset: the chosen difficulty, stage
        // Level1, and both the super flag and new game plus set to false.
        continueData.DisableData();
        continueData.SetSelectedDifficulty(aDifficulty);
        continueData.SetCurStage(GameState.Level.Level1);
        continueData.SetUsedSuper(false);
        continueData.SetNewGamePlus(false);
		
		GoogleAnalyticsHelper.LogEvent("Dificulty", aDifficulty.ToString(), 0);
		// Two analytics events are logged: the chosen difficulty, then the play mode with the
		// label Local.
		GoogleAnalyticsHelper.LogEvent(GameState.currentPlayMode.ToString(), "Local", 0);
		
		// XP is zeroed for the new game, and then the continue data is fetched again and
		// re-enabled with the fields set above.
		PlatformEnvironment.GetAppOwnerSaveData().AmountXP = 0;
        PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().EnableData();
        // Menu input is blocked before the character select scene starts loading offline.
        GUIState.IsAllInputBlocked = true;
		
		GameState.isOnline = false;
		PhotonManager.PlayInOfflineMode(null);
        StartCoroutine(mainGUI.ChangeScene("CharacterSelect"));
    }

    #endregion
}
