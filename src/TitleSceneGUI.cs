/*
 * Drives the title scene as a state machine of views. Awake blocks input behind a black fade,
 * Start sets up texts, coroutines, music and the title pane, and FadeInScreen then releases input.
 * Each Update refreshes pressed inputs and forwards to the current view's handler. SwitchState
 * either swaps the visible pane or starts a coroutine. The usual path runs from TitleView to
 * SignInModalView (CheckSignIn), sometimes through CheckingSaveDataView (TitleSceneController and
 * TitleSceneCheckSaveDataGUI), to MainMenuView, with GUIState.IsAllInputBlocked shared among them
 * to gate input at each step.
 */
using UnityEngine;
using System.Collections;

public class TitleSceneGUI : MonoBehaviour {
	public enum ViewState
	{
		TitleView,
		SignInModalView,
		RequiresSignInDialogView,
		CheckingSaveDataView,
		MainMenuView,
		OptionsView,
		ControlsView,
		SaveDataCorruptedDialogView
	}
	
	[Header("Controllers")]
	public TitleSceneController controller;
	
	[Header("GUI Managers")]
	public MainMenuGUI mainMenuManager;
	public TitleSceneCheckSaveDataGUI saveDataManager;
	public OptionsGUI optionsManager;
	
	public tk2dTextMesh versionInfoTxt;
	
	public tk2dSpriteAnimator titleLogoAnimSprite;
	public tk2dSprite screenFade;
	
	public AudioClip bgm;
	
	[Header("Panels")]
	public GameObject titlePane;
	public GameObject requiresSignedInPopup;
	public GameObject mainMenuPane;
	public GameObject optionsPane;
	public GameObject controlsPane;
	
	[Header("Title Pane - Elements")]
	public tk2dTextMesh pressStartTxt; 
	
	[Header("Requires SignedIn Popup - Elements")]
	public tk2dUIItem requiresSignedInPopup_dismissBtn;
	
	public ControlsGUI controlsGUI;

	private int m_curSelectedItem;
	private AudioPlayerMenus m_audioPlayer;
	private bool m_inputsBlocked;

	/// <summary>
	/// Holds the input that last pressed Start or the GUI action; it is written through the ref
	/// calls and becomes the owner candidate in CheckSignIn.
	/// </summary>
	private Platform.IPlatformInput m_input;
	private Platform.MasterInput m_masterInput;
	
	private ViewState m_curViewState;
	private GameObject m_curPane;
	
	/// <summary>
	/// Seconds of idle time left on the title view before Reset loads the Splashes scene.
	/// </summary>
	private float m_timeToReset = 0;
	private bool  m_isWaitingLoadSaveData = false;
	
	// Start
	private void Awake()
	{
		// Input stays blocked until FadeInScreen finishes.
		GUIState.IsAllInputBlocked = true;
		
		screenFade.color = new Color(0,0,0,1);
		
	}

	private void Start () 
	{
		// Touch support is checked before the console checks; any other platform gets the generic
		// Start prompt.
		if(PlatformEnvironment.SupportsTouchGUI)
		{
			pressStartTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_TITLE_TOUCH_TO_START);
		}
		else if(Application.platform == RuntimePlatform.XboxOne)
		{
			pressStartTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_HUD_PRESS_MENU);
		}
		else if(Application.platform == RuntimePlatform.PS4)
		{
			pressStartTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_HUD_PRESS_OPTIONS);
		}
		else
		{
			pressStartTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_HUD_PRESS_START);
		}
		
		pressStartTxt.Commit();
		StartCoroutine(BlinkPressStart());
		StartCoroutine(AnimateTitleLogo());
		
		versionInfoTxt.text = string.Format(GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_TITLE_VER_INFO), BuildVersion.releaseVersion);

		m_inputsBlocked = false;
		
		m_input = null;
		m_masterInput = PlatformEnvironment.GetMasterInput();
		m_masterInput.GenerateCommonKeyInputEvents(true);
		
		GUIState.IsTransitioning = false;
		GameState.isOnline = false;
		GameState.currentPlayMode = GameState.Game_Mode.CAMPAIGN;
		GameState.EnteredBonusStage = GameState.Level.None;

		for(int i = 0; i < PlatformEnvironment.GetConnectedControllerList().Count; i++)
			PlatformEnvironment.GetConnectedControllerList()[i].AssociateWithPlayer(-1);

		m_curViewState = ViewState.TitleView;
		m_curPane = titlePane;
		
		titlePane.SetActive(true);
		requiresSignedInPopup.SetActive(false);
		mainMenuPane.SetActive(false);
		controlsPane.SetActive(false);
		optionsPane.SetActive(false);
		
		// The idle timeout is one full play of the music plus 3 seconds; a 60-second clip gives 63
		// seconds before Reset.
		m_timeToReset = this.bgm.length + 3.0f;
		
		m_audioPlayer = AudioPlayerMenus.Instance;
		m_audioPlayer.PlayBGM(bgm, true);
		
		StartCoroutine(FadeInScreen());
	}

	// Update
	private void Update () 
	{
		// Pressed inputs are refreshed once per frame, before any view reads them.
		m_masterInput.UpdatePressingInputs();
		
		switch (m_curViewState) 
		{
			case ViewState.TitleView:
				UpdateTitleScreenState();		
				break;
			case ViewState.SignInModalView:
				// wait
				break;
			case ViewState.RequiresSignInDialogView:
				// A GUI action press is turned into a click on the popup's dismiss button.
				if(!GUIState.IsAllInputBlocked && m_masterInput.GUIActionPress(ref m_input))
				{
					requiresSignedInPopup_dismissBtn.SimulateClick();
				}
				break;
			case ViewState.CheckingSaveDataView:
				saveDataManager.UpdateState(m_masterInput, m_input);
				break;
			case ViewState.MainMenuView:
				mainMenuManager.UpdateState(m_masterInput, m_input);
				break;
			case ViewState.OptionsView:
				optionsManager.UpdateState(m_masterInput, m_input);
				break;
			case ViewState.ControlsView:
				controlsGUI.UpdateState();
				break;
		}
	}

	// == OTHER METHODS ==
	
	public void SwitchState (ViewState aState)
	{
		
		Debug.Log("switch state: " + m_curViewState + " -> " + aState);
		
		// Switching to the current state does nothing. SignInModalView and CheckingSaveDataView
		// set no pane, so the previous pane stays visible while their coroutine runs. States with
		// no case here, such as SaveDataCorruptedDialogView, only update m_curViewState.
		if (m_curViewState != aState)
		{
			GameObject nextPane = null;
			
			switch (aState)
			{
			case ViewState.TitleView:
				// Returning to the title view restarts the idle timer.
				m_timeToReset = this.bgm.length + 3.0f;
				
				nextPane = titlePane;
				break;
			case ViewState.SignInModalView:
				StartCoroutine(CheckSignIn());
				break;
			case ViewState.RequiresSignInDialogView:
				nextPane = requiresSignedInPopup;
				break;
			case ViewState.CheckingSaveDataView:		
				StartCoroutine(controller.LoadData(saveDataManager));
				break;
			case ViewState.MainMenuView:
				switch(GalbeLor.Tools.Localization.LocalizationTool.CurrentLanguage)
				{
					case GalbeLor.Tools.Localization.Language.Portuguese:
						mainMenuManager.miniLogoPTB.SetActive(true);
						mainMenuManager.miniLogoENG.SetActive(false);
						break;
						
					default:
						mainMenuManager.miniLogoPTB.SetActive(false);
						mainMenuManager.miniLogoENG.SetActive(true);
						break;
				}
				
				nextPane = mainMenuPane;
				break;
			case ViewState.OptionsView:
				nextPane = optionsPane;
				break;

			case ViewState.ControlsView:
				nextPane = controlsPane;
				break;
			}
			
			if (nextPane != null)
			{
				m_curPane.SetActive(false);
				nextPane.SetActive(true);
				m_curPane = nextPane;
			}
			
			m_curViewState = aState;
		}
	}

	#region Update internal methods
	
	private void UpdateTitleScreenState()
	{
		// Title input is read only while unblocked, and the idle countdown also pauses while input
		// is blocked.
		if(!GUIState.IsAllInputBlocked)
		{
			// Start is checked before the GUI action, so one frame handles at most one of them. In
			// single-user mode a press counts only when it came from the app owner's input, or
			// when the app owner input is the master input.
			if(m_masterInput.StartPress(ref m_input))
			{ 
				if(PlatformEnvironment.UserManagementMode == PlatformEnvironment.UserMode.SingleUser)
				{
					if(m_input == PlatformEnvironment.GetAppOwnerInput() ||
					   PlatformEnvironment.GetAppOwnerInput() == m_masterInput)
					{					
						SwitchState(ViewState.SignInModalView);
					}
				}
				else
				{
					SwitchState(ViewState.SignInModalView);
				}
			}
			else if(m_masterInput.GUIActionPress(ref m_input))
			{
				if(PlatformEnvironment.UserManagementMode == PlatformEnvironment.UserMode.SingleUser)
				{
					if(m_input == PlatformEnvironment.GetAppOwnerInput() ||
					   PlatformEnvironment.GetAppOwnerInput() == m_masterInput)
					{					
						SwitchState(ViewState.SignInModalView);
					}
				}
				else
				{
					SwitchState(ViewState.SignInModalView);
				}
			}
			
			// When the timer runs out, Reset blocks all input right away, so this branch is not
			// entered again on later frames.
			m_timeToReset -= Time.deltaTime;
			if(m_timeToReset < 0.0f)
			{
				m_inputsBlocked = true;
				StartCoroutine(Reset());
			}
		}
	}
	
	/// <summary>
	/// When a touch joystick instance exists, it becomes the pressing input and skips the
	/// single-user owner check. Otherwise the same owner rule as in UpdateTitleScreenState is
	/// applied to m_input.
	/// </summary>
	private void OnTouchScreen()
	{
		if(PlatformEnvironment.SupportsTouchGUI)
		{
			if(Platform.TouchJoystickInput.Instance != null)
			{
				m_input = Platform.TouchJoystickInput.Instance;
			
				SwitchState(ViewState.SignInModalView);
			}
			else 
			{
				if(PlatformEnvironment.UserManagementMode == PlatformEnvironment.UserMode.SingleUser)
				{
					if(m_input == PlatformEnvironment.GetAppOwnerInput() ||
					   PlatformEnvironment.GetAppOwnerInput() == m_masterInput)
					{
						SwitchState(ViewState.SignInModalView);
					}
				}
				else
				{
					SwitchState(ViewState.SignInModalView);
				}
			}
		}
	}
	
	private void OnDismissRequiresSignInDialog()
	{
		SwitchState(ViewState.TitleView);
		m_audioPlayer.PlayButtonSfx();
	}

	
	private void OnControlsBackBtn()
	{
		m_audioPlayer.PlaySelectedSfx();
		SwitchState(ViewState.OptionsView);
	}
	#endregion
	
	#region Coroutines
	
	/// <summary>
	/// Blocks input, plays the select sound and waits for it to end, plus 0.3 seconds, before
	/// deciding where to go.
	/// </summary>
	private IEnumerator CheckSignIn()
	{
		GUIState.IsAllInputBlocked = true;
		
		m_audioPlayer.PlaySelectedSfx();
		
		while (m_audioPlayer.IsSFXPlaying) 
		{
			yield return null;
		}
		
		yield return new WaitForSeconds(0.3f);
		
		if(PlatformEnvironment.RequiresSignedIn)
		{
			Platform.IPlatformInput ownerInput = PlatformEnvironment.GetAppOwnerInput();
			// An existing app owner skips the save check: the menus are set up, profiles are read,
			// and the owner is tied to player 0 unless it is the master input itself.
			if(ownerInput != null)
			{
				Debug.Log("Onwer Input used: " + ownerInput.DisplayName);
				
				mainMenuManager.Config();
				optionsManager.Config();
				
				for(int i = 0; i < PlatformEnvironment.GetConnectedControllerList().Count; i++)
				{
					PlatformEnvironment.GetAppOwnerSaveData().GetFromJoystickProfile(PlatformEnvironment.GetConnectedControllerList()[i]);
				}
				
				if(ownerInput != m_masterInput)
				{
					ownerInput.AssociateWithPlayer(0);
				}
				
				SwitchState(ViewState.MainMenuView);
				
				GUIState.IsAllInputBlocked = false;
			}
			else
			{
				// Without an owner, an input that already has a signed-in user is promoted and
				// moves on to the save check with input still blocked. The save dialog or
				// OperationDone unblocks it later.
				if(PlatformEnvironment.InputHasAnyUserConnected(m_input))
				{
					Debug.Log("Input promoted as Onwer : " + m_input.DisplayName);

					PlatformEnvironment.PromoteAsAppOwner(m_input);
					
					m_input.AssociateWithPlayer(0);
					
					SwitchState(ViewState.CheckingSaveDataView);
					
					GUIState.IsAllInputBlocked = true;
				}
				else 
				{
					// Otherwise the platform is asked to sign a user in. A failed sign-in shows
					// the requires-sign-in popup with input released so it can be dismissed, and a
					// success follows the promotion path above.
					PlatformEnvironment.RequestUserSigninForInput(m_input,
						(Platform.IPlatformInput aInput, int aResult) =>
						{
							Debug.Log("event received");
							if(!PlatformEnvironment.InputHasAnyUserConnected(aInput))
							{
								SwitchState(ViewState.RequiresSignInDialogView);
								GUIState.IsAllInputBlocked = false;
							}
							else
							{
								PlatformEnvironment.PromoteAsAppOwner(aInput);
								Debug.Log("SignedIn and Input promoted as Onwer : " + aInput.DisplayName);
								
								aInput.AssociateWithPlayer(0);
								
								SwitchState(ViewState.CheckingSaveDataView);
								
								GUIState.IsAllInputBlocked = true;
							}
						});
				}
			}
		}
		else
		{
			// When sign-in is not required, the save check is skipped entirely.
			mainMenuManager.Config();
			optionsManager.Config();
			
			for(int i = 0; i < PlatformEnvironment.GetConnectedControllerList().Count; i++)
			{
				PlatformEnvironment.GetAppOwnerSaveData().GetFromJoystickProfile(PlatformEnvironment.GetConnectedControllerList()[i]);
			}
			
			Debug.Log("MainMenu directly");
			
			SwitchState(ViewState.MainMenuView);
			GUIState.IsAllInputBlocked = false;
		}
	}

	private IEnumerator BlinkPressStart()
	{
		bool visible = true;
		while (true)
		{		
			// Toggles once per second and stays hidden whenever input is blocked, so the prompt
			// disappears during sign-in and fades.
			pressStartTxt.gameObject.SetActive(visible && !GUIState.IsAllInputBlocked);
			visible = !visible;
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	private IEnumerator AnimateTitleLogo()
	{
		string animName = "TitleLogo";
		while (true)
		{
			// The language is read on every cycle, so a change takes effect on the next play; each
			// play is followed by a 2-second pause.
			switch (GalbeLor.Tools.Localization.LocalizationTool.CurrentLanguage)
			{
				case GalbeLor.Tools.Localization.Language.Portuguese:
					animName = "TitleLogo_BR";
					break;
				default:
					animName = "TitleLogo";
					break;
			}
			titleLogoAnimSprite.Play(animName);
			
			while (titleLogoAnimSprite.IsPlaying(animName))
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(2f);
		}
	}
	
	private IEnumerator Reset()
	{
		GUIState.IsAllInputBlocked = true;
		// Each frame lowers the music volume and raises the fade alpha by 0.01. The loop ends when
		// either limit is reached; from alpha 0 that takes about 100 frames.
		while (m_audioPlayer.BGMVolume > 0f && screenFade.color.a < 1f)
		{
			m_audioPlayer.BGMVolume -= 0.01f;
			screenFade.color = new Color(0, 0, 0, screenFade.color.a + 0.01f);
			yield return null;
		}
		
		m_audioPlayer.StopBGM();
		PhotonNetwork.LoadLevel("Splashes");
	}

	
	private IEnumerator FadeInScreen()
	{
		// Input is released only after the 0.4-second fade-in completes, which is what first
		// enables the title view.
		yield return StartCoroutine(GUIState.QuickFadeInScreen(screenFade, 0.4f));

		GUIState.IsAllInputBlocked = false;
	}
	
	/// <summary>
	/// Blocks input and lets any sound effect finish before the 0.2-second fade-out and scene load.
	/// </summary>
	public IEnumerator ChangeScene(string scene)
	{
		GUIState.IsAllInputBlocked = true;
		
		while (m_audioPlayer.IsSFXPlaying) 
		{
			yield return null;
		}
		
		yield return StartCoroutine(GUIState.QuickFadeOutScreen(screenFade, 0.2f));

		PhotonNetwork.LoadLevel(scene);
	}
	#endregion
}
