/*
 * Runs the in-game interface of a versus match. Awake prepares the session, gives every HUD
 * reference point a HUD, and spawns the local fighters. Slots driven by a NetworkDummyInput are
 * held back until their controllers turn up in networked player properties. Each frame Update
 * switches on the single m_curViewState field: online it goes from HUD setup through network sync
 * to the main loop, offline straight to the main loop, and from there into the pause, options,
 * exit-confirm, input-lost or game-over handling. The popups share GUIState.CurSelectedItem as the
 * highlighted button and m_pausedPlayerInput as the input that drives them. Fighter events trigger
 * full-screen special animations, area hits and camera shake, which toggle the stage timer and
 * block all GUI input while they play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Platform;
using GalbeLor.Tools.Localization;
using System;

/// <summary>
/// Awake runs before Start, so the HUDs and local fighters exist before Start hooks the bosses and
/// collects the shakeable objects.
/// </summary>
public class InGameGUI_Versus : MonoBehaviour 
{
	/// <summary>
	/// Many methods check this for null, but the InitHUD and game-over steps of Update, MakeFlash,
	/// OnFlashFinish and the full-screen special handlers call it directly, so those paths need it
	/// assigned.
	/// </summary>
	public StageController controller;
	/// <summary>
	/// Checked for null when ducking or restoring music, but FadeExit and OnSkipGameOverBtn call it
	/// directly.
	/// </summary>
	public AudioPlayer audioPlayer;

	[Header("Panes")]
	public GameObject mainPanel;
	public GameObject pausePopupPanel;
	public GameObject exitConfirmPopupPanel;
	public GameObject inputLostPanel;
	public GameObject optionsPanel;

	[Header("Pause Dialog")]
	public GUIButtonDispatcher pausePopupResumeBtn;
	public GUIButtonDispatcher pausePopupOptionsBtn;
	public GUIButtonDispatcher pausePopupExitBtn;
	public tk2dTextMesh pauseTitleTxt;
	public tk2dTextMesh pauseTitle_shadowTxt;

	[Header("Input Lost Dialog")]
	public GUIButtonDispatcher inputLostPopupDropBtn;
	public tk2dTextMesh inputLostTitleTxt;
	public tk2dTextMesh inputLostTitle_shadowTxt;

	/// <summary>
	/// Countdown in seconds, set to 1.5 when the input-lost popup opens; the popup accepts a
	/// confirm press only once this value has gone below zero.
	/// </summary>
	private float m_inputLostTimeToTurnOn;

	[Header("Exit Confirm Dialog")]
	public GUIButtonDispatcher exitPopupConfirmBtn;
	public GUIButtonDispatcher exitPopupCancelBtn;
	public tk2dSprite exitFadeObj;
	
	[Header("Options Dialog")]
	public GUIMenuItem optionsItemVolumeBGM;
	public GUIMenuItem optionsItemVolumeSFX;
	public tk2dTextMesh volumeBGMOption;
	public tk2dTextMesh volumeSFXOption;
	public GUIButtonDispatcher optionsBackBtn;
	/// <summary>
	/// Options navigation tracks its own highlighted row here rather than in
	/// GUIState.CurSelectedItem, cycling through the BGM row, the SFX row and the back button's
	/// GUIMenuItem.
	/// </summary>
	private GUIMenuItem curOptionsItem;

	[Header("HUD")]
	public GameObject playerHUDPrefab;
	/// <summary>
	/// Its length sets how many HUDs are created and how many slots the game-over check counts;
	/// playerHitCounterArr and playerHitCountTxtArr are indexed by the same slot numbers, so they
	/// need at least as many entries.
	/// </summary>
	public Transform[] playerHUDReferencePointArr;
	public GameObject[] playerHitCounterArr;
	public tk2dTextMesh[] playerHitCountTxtArr;
	public tk2dTextMesh stageTimerTxt;
	
	[Header("Super Power Full Screen")]
	public tk2dSpriteAnimator fullScreenSpecialsAnimator;
	public tk2dSprite fullScreenSpecialsSprite;
	/// <summary>
	/// Hidden while a full-screen special or flash plays and shown again by the completion
	/// callbacks.
	/// </summary>
	public List<GameObject> foregroundObjsList = new List<GameObject>();
	
	[Header("Misc")]
	public tk2dTextMesh animatedLoadingTxt;
	public GUIInputHelper inputHelper;
	public AudioSource btnMoveSfx;
	public AudioSource btnSelectSfx;

	/// <summary>
	/// Activated only once no HUD is left waiting in m_missingHUDInit.
	/// </summary>
	public VisibleInFrustum firstLevelEvent;
	/// <summary>
	/// Turned on by AnimateGameOver when the match ends.
	/// </summary>
	public VisibleInFrustum finishEvent;

	/// <summary>
	/// Slots whose fighter is created by a remote client; their HUD can only be bound after
	/// InGamePlayerPropertiesChanged finds the matching controller by photon view id, and the
	/// online InitHUD step does not advance until this list is empty.
	/// </summary>
	public List<PlayerSlot> m_missingHUDInit = new List<PlayerSlot>();
	/// <summary>
	/// Photon view id per slot, four entries, written when a HUD is bound to its fighter; the
	/// disconnect handler also uses its length as the upper bound for slot numbers.
	/// </summary>
	private int[] m_playersNetworkID = new int[4];

	public NetworkEventManager m_networkEventManager;

	/// <summary>
	/// Invoked at the very end of OnFlashFinish, after players and enemies are unpaused.
	/// </summary>
	public System.Action FLASH_FINISH;

	private GameVersusSession m_gameSession;
	
	private MasterInput m_masterInput;
	/// <summary>
	/// Filled by reference through MasterInput.StartPress while in Main; the pause, options and
	/// exit popups read their action, back and start presses from this input.
	/// </summary>
	private IPlatformInput m_pausedPlayerInput;

	private ViewState m_curViewState;

	/// <summary>
	/// One HUD per reference point, indexed by slot number.
	/// </summary>
	private PlayerHUD[] m_playerHUDArr;
	private float m_playerStateTxtBlinkTime;
	/// <summary>
	/// Timer value shown in the previous frame; comparing it with the new value lets the tick sound
	/// play once per second that drops within the last five.
	/// </summary>
	private int m_stageTimerLastValue;
	private int m_timeLeft;
	/// <summary>
	/// Flipped every 0.8 seconds by the Main step.
	/// </summary>
	private bool blinkVisible = false;

	/// <summary>
	/// Set when a full-screen special clip starts; AnimatePlayerFullScreenSpecial polls it, and the
	/// completion callbacks clear it.
	/// </summary>
	private bool isPlayingFullScreenSpecialAnimation;

	// //
	// SHAKE EFFECT
	// //
	
	private GameObject[] m_shakeableObjectsList;
	/// <summary>
	/// Duration in seconds and vertical amplitude in local units of one camera shake.
	/// </summary>
	private float f_shakeTime = 0.6f;
	private float f_shakeOffSet = 1f;

	/// <summary>
	/// Attack of the full-screen special that is playing; the HitAll methods use it in place of
	/// their attack argument when called with special set, and it is cleared when the special ends.
	/// </summary>
	private AttackInfo m_currentSpecial;
	private bool m_inShakeCam;

	/// <summary>
	/// Queue of slots whose controller disconnected; the input-lost popup always names the first
	/// entry, and both the drop button and a reconnect remove entries from it.
	/// </summary>
	private List<PlayerSlot> m_lostInputPlayer;

	/// <summary>
	/// Fighter that started the current full-screen special, the target of the "Akuma_Eye" frame
	/// event.
	/// </summary>
	private PlayerController controllerMakeSpecial;

	public bool IsGameOver
	{
		get{ return m_curViewState == ViewState.GameOver; }
	}

	public ViewState GetCurrentGameState
	{
		get{ return m_curViewState; }
	}

	/// <summary>
	/// Online flow runs InitHUD, SyncPlayers, WaitingRPC, then Main; offline, InitHUD moves to Main
	/// on its first frame.
	/// </summary>
	public enum ViewState
	{
		InitHUD,
		SyncPlayers,
		WaitingRPC,
		Main,
		PausePopup,
		PlayerFullScreenSpecial,
		ExitConfirmPopup,
		InputLostPopup,
		OptionsPopup,
		GameOver,
	}

	private void Awake()
	{
		// Platforms without a touch GUI hide the operating system cursor.
		if (!PlatformEnvironment.SupportsTouchGUI) 
		{
			Cursor.visible = false;
		}

		StartCoroutine(GUIState.AnimateLoadingText(animatedLoadingTxt));
		GameState.currentPlayMode = GameState.Game_Mode.VERSUS;

		// A session carried over from earlier scenes is reused; when none is found, a default
		// versus session is created, and either one is initialised before any slot is read.
		m_gameSession = FindObjectOfType<GameVersusSession>();

		if (m_gameSession == null)
		{
			m_gameSession = GameVersusSession.CreateDefaultVersus();
		}
		m_gameSession.InitGameSession();

		if (GameState.isOnline) 
		{
			// Only the online path looks this manager up; the SyncPlayers and WaitingRPC states
			// that use it are reached only online.
			m_networkEventManager = FindObjectOfType<NetworkEventManager> ();
		}
		
		m_masterInput = PlatformEnvironment.GetMasterInput ();
		m_curViewState = ViewState.InitHUD;

		m_playerHUDArr = new PlayerHUD[playerHUDReferencePointArr.Length];
		m_lostInputPlayer = new List<PlayerSlot>(4);

		inputLostPanel.SetActive(false);

		// Stored volumes lie in 0..1 and are shown as whole percentages, e.g. 0.7 becomes "70%".
		SaveData.Preferences _pref = PlatformEnvironment.GetAppOwnerSaveData ().GetPreferences ();
		
		btnMoveSfx.volume = _pref.VolumeSFX;
		btnSelectSfx.volume = _pref.VolumeSFX;

		volumeBGMOption.text = Mathf.RoundToInt(100 * _pref.VolumeBGM) + "%";
		volumeBGMOption.Commit ();
		
		volumeSFXOption.text = Mathf.RoundToInt(100 * _pref.VolumeSFX) + "%";
		volumeSFXOption.Commit ();

		// Bank lookup used to make sure each fighter's audio bank is loaded before the fighter is
		// spawned.
		MasterAudioBank bank = FindObjectOfType<MasterAudioBank>();
		
		for (int i = 0; i < playerHUDReferencePointArr.Length; ++i) 
		{
			// Every reference point gets a HUD, parented to that point; HUDs of slots that are not
			// in game are disabled just below.
			m_playerHUDArr[i] = ((GameObject)Instantiate(playerHUDPrefab, playerHUDReferencePointArr[i].position, Quaternion.identity)).GetComponent<PlayerHUD>();
			m_playerHUDArr[i].transform.parent = playerHUDReferencePointArr[i];

			if (m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
			{
				if (controller != null) 
				{
					// A for loop shares one variable across iterations, so the callback captures
					// this copy to keep the slot of the current pass instead of the final value of
					// i.
					int curIdx = i;
					AudioBank.BANK_ID id = bank.FindIDForCharacter(m_gameSession.GetPlayer(curIdx).ChosenCharacter);
					
					AudioBank audio = bank.GetAudioBank(id);
					// A bank not loaded yet is read from Resources under "AudioBanks/" plus the
					// bank's name and added to the bank list, so later slots with the same
					// character find it loaded.
					if (audio == null)
					{
						audio = Resources.Load<AudioBank>("AudioBanks/" + bank.BankNameFor(id));
						bank.list_audioBanks.Add(audio);
					}

					// Slots driven by a network dummy are not spawned here; they are queued for
					// late HUD binding, and continue also skips hiding their hit counter, which
					// happens when they are bound.
					if (m_gameSession.GetPlayer(curIdx).AssignedInput is NetworkDummyInput)
					{
						m_missingHUDInit.Add(m_gameSession.GetPlayer(curIdx));

						continue;
					}

					// When the fighter exists, the callback binds its HUD, subscribes this GUI to
					// its hit, special, area-hit and shake events, locks its input, and applies
					// the saved upgrades for the chosen character.
					controller.InstantiatePlayer(m_gameSession.GetPlayer(curIdx).ChosenCharacter, m_gameSession.GetPlayer(curIdx), m_gameSession.GetPlayer(curIdx).ChosenCharacter.resourcePathVersus, (playerController) => 
					{
						m_gameSession.GetPlayer(curIdx).CreateVisibleSprite(playerController);
						
						m_playerHUDArr[curIdx].SetTarget(m_gameSession.GetPlayer(curIdx));

						if (m_playerHUDArr[curIdx].playerController != null)
						{
							m_playerHUDArr[curIdx].playerController.RECEIVE_HIT += m_playerHUDArr[curIdx].OnPlayerHit;
							m_playerHUDArr[curIdx].playerController.StartSpecialAction += OnPlayerFullScreenSpecialStart;
							m_playerHUDArr[curIdx].playerController.EndSpecialAction += OnPlayerFullScreenSpecialEnd;
							m_playerHUDArr[curIdx].playerController.HIT_ALL_BOSSES += HitAllBosses;
							m_playerHUDArr[curIdx].playerController.HIT_ALL_ENEMIES += HitAllEnemies;
							m_playerHUDArr[curIdx].playerController.HIT_ALL_PLAYERS += HitAllPlayers;
							m_playerHUDArr[curIdx].playerController.SHAKE_CAM += OnShakeObjects;
							// Fighter input starts locked; online, DelayedResume unlocks the
							// fighter whose input paused the game.
							m_playerHUDArr[curIdx].playerController.GetPlayerInput().InputLocked(true);

							if (GameState.isOnline)
							{
								// The view id is kept so property updates from the network can be
								// matched to this slot.
								m_playersNetworkID[curIdx] = m_playerHUDArr[curIdx].playerController.GetPhotonView().viewID;
							}
							m_playerHUDArr[curIdx].playerController.SetControllerNumber(curIdx);
						}

						SaveData.CharacterUpgrades _upgrade = m_gameSession.GetPlayer(curIdx).PlayerSaveData.GetCharacterUpgrades(m_gameSession.GetPlayer(curIdx).ChosenCharacter.characterID);

						// Combo index 0 takes the kick level and index 1 the punch level.
						playerController.ComboLevelUp(0, _upgrade.ComboKick);
						playerController.ComboLevelUp(1, _upgrade.ComboPunch);
						playerController.BlitzPunchLevelUp(_upgrade.BlitzPunch);
						playerController.BlitzKickLevelUp(_upgrade.BlitzKick);

						// Friendly fire is on, so fighters on the same stage can damage one
						// another.
						playerController.SetFriendlyFireOn(true);
					});
				}
			}
			else
			{
				// Slots not in game are dropped from the session and their HUD hidden.
				m_gameSession.GetPlayer(i).DropFromGame();
				m_playerHUDArr[i].gameObject.SetActive(false);
			}

			playerHitCounterArr[i].SetActive(false);
		}
		
		// The GUI rides on the main camera, 10 units in front of it, so it stays on screen as the
		// camera moves.
		transform.parent = Camera.main.transform;
		transform.localPosition = new Vector3(0, 0, 10);

		// The touch joystick is moved onto the camera too, keeping its own depth.
		if (TouchJoystickInput.Instance != null)
		{
			TouchJoystickInput.Instance.transform.parent = Camera.main.transform;
			TouchJoystickInput.Instance.transform.localPosition = new Vector3(0, 0, TouchJoystickInput.Instance.transform.localPosition.z);
			TouchJoystickInput.SetVisible(true);
		}
		
		if (controller != null) 
		{
			// Plain assignment of the static handler, so it replaces whatever time-up handler was
			// set before.
			StageController.OnTimeUp = OnTimeOver;

			controller.SHAKE_CAM += OnShakeObjects;
			// The stage timer starts paused and reset; the InitHUD step repeats this on every
			// frame until it leaves that state.
			controller.ToggleTimerPause(true);
			controller.ResetTime();

			m_stageTimerLastValue = controller.GetTimeLeft();
		}

		var pManager = Camera.main.GetComponent<PhotonManager>();

		// Static event subscription, removed again in OnDestroy.
		PhotonManager.OnPlayerDisconnectEvent += OnPhotonPlayerDisconnectedCallback;

		if (firstLevelEvent != null) 
		{
			// With a first-level event present, it starts active only when no HUD is pending, and
			// the loading text is hidden at once.
			firstLevelEvent.gameObject.SetActive(m_missingHUDInit.Count == 0);

			animatedLoadingTxt.transform.parent.gameObject.SetActive(false);
		}

		// These three platform registrations are undone in OnDestroy.
		PlatformEnvironment.RegisterControllerConnectionEvent(OnInputReconnectEvent);
		PlatformEnvironment.RegisterControllerDisconnectionEvent(OnInputDisconnectedEvent);
		PlatformEnvironment.RegisterAppConstrainedEvent(OnAppConstrainedEvent);
	}

	private void Start()
	{
		// All popups and the full-screen animator start hidden.
		pausePopupPanel.SetActive(false);
		exitConfirmPopupPanel.SetActive(false);
		fullScreenSpecialsAnimator.gameObject.SetActive(false);
		optionsPanel.SetActive(false);

		// Shakeable objects are collected once; objects tagged later are not shaken, and entries
		// destroyed later are skipped in AnimateShake.
		m_shakeableObjectsList = GameObject.FindGameObjectsWithTag("Shakeable");

		// Bosses get the same area-hit handlers as players, so their area attacks reach the other
		// fighter lists too.
		if (controller != null && controller.GetBossesList() != null) 
		{
			foreach(PlayerController _controller in controller.GetBossesList()) 
			{
				_controller.HIT_ALL_BOSSES += HitAllBosses;
				_controller.HIT_ALL_ENEMIES += HitAllEnemies;
				_controller.HIT_ALL_PLAYERS += HitAllPlayers;
			}
		}
	}
	
	private void Update()
	{
		// Pressed-input state is refreshed before any state below reads it.
		m_masterInput.UpdatePressingInputs();

		switch (m_curViewState) 
		{
			// //
			// INIT HUD
			// Essa etapa inicializa os HUDs dos players e sincroniza estados iniciais dos players e HUDs
			// //
			case ViewState.InitHUD:
			{
				// Offline there is nothing to sync, so the next frame already runs Main.
				if (!GameState.isOnline) 
				{
					m_curViewState = ViewState.Main;
				}
				else
				{
					// Each cached player's properties are replayed through the binder; while any
					// HUD is still pending the state stays InitHUD and tries again next frame.
					List<PhotonPlayer> k = new List<PhotonPlayer>(m_networkEventManager.CachePlayerProperties.Keys);
					foreach(PhotonPlayer _player in k)
					{
						InGamePlayerPropertiesChanged(_player, m_networkEventManager.CachePlayerProperties[_player]);
					}

					if (m_missingHUDInit.Count == 0)
					{
						m_curViewState = ViewState.SyncPlayers;
					}
				}
				
				// While in InitHUD the timer is held paused at full time and the label shows that
				// value.
				controller.ToggleTimerPause(true);
				controller.ResetTime();
				
				m_stageTimerLastValue = controller.GetTimeLeft();
				
				stageTimerTxt.text = m_stageTimerLastValue.ToString();
				stageTimerTxt.Commit();
				
				break;
			}

			case ViewState.SyncPlayers:
			{
				// SyncPlayers lasts one frame: it starts the sync coroutine and moves on to wait
				// for it.
				StartCoroutine(m_networkEventManager.StartSyncState());
				m_curViewState = ViewState.WaitingRPC;
			
				break;
			}

			case ViewState.WaitingRPC:
			{
				// Polled every frame until the manager reports the sync as done.
				if (m_networkEventManager.IsSyncDone)
				{
					// The first-level event starts unless a cheat overrides it or HUDs are still
					// pending.
					if (!EnableCheats.OverrideFirstEvent && firstLevelEvent != null)
					{
						firstLevelEvent.gameObject.SetActive(m_missingHUDInit.Count == 0);
					}

					animatedLoadingTxt.transform.parent.gameObject.SetActive(false);
					m_networkEventManager.ResetSyncGameplay();
					m_networkEventManager.CurrentOnlineGameState = NetworkEventManager.OnlineGameState.InGameplay;

					m_curViewState = ViewState.Main;
				}
				break;
			}

			case ViewState.Main: 
			{
				// A constrained app, such as one sent to the background, pauses the match unless
				// an action list is running.
				if (GUIState.IsAppConstrained && !ActionListManager.Instance.IsActionRunning)
				{
					OnAppConstrainedEvent(true);
				}

				if (!GUIState.IsAllInputBlocked) 
				{
					// A start press pauses only offline, only when it comes from an input with a
					// player id, and only if that slot is still in game.
					if (m_masterInput.StartPress(ref m_pausedPlayerInput))
					{
						if (!GameState.isOnline)
						{
							if (m_pausedPlayerInput.PlayerID != -1)
							{
								if (m_gameSession.GetPlayer(m_pausedPlayerInput.PlayerID).SlotState == PlayerSlot.PlayableState.InGame)
								{
									// Exclusive input makes the popup's direction presses come
									// only from the player who paused.
									inputHelper.SetExclusiveInput(m_pausedPlayerInput);
									OnPauseBtn(m_gameSession.GetPlayer(m_pausedPlayerInput.PlayerID));
								}
							}
						}
					}
				}
				
				if (controller != null)
				{
					m_timeLeft = controller.GetTimeLeft();
					
					// The tick plays only when the shown second drops within the last five, e.g. 6
					// to 5 and 5 to 4 each play once, while the frames that stay on 5 do not.
					Color _timerColor = m_timeLeft <= 5 ? new Color(230, 0, 0) : Color.white;
					
					if (m_stageTimerLastValue > m_timeLeft && (m_timeLeft <= 5))
					{
						btnMoveSfx.Play();
					}

					stageTimerTxt.color = _timerColor;
					stageTimerTxt.text = m_timeLeft.ToString();
					stageTimerTxt.Commit();
					
					m_stageTimerLastValue = m_timeLeft;
				}
				
				// Blink time builds up, and once it passes 0.8 seconds the flag flips and the time
				// resets to zero, dropping the excess.
				m_playerStateTxtBlinkTime += Time.deltaTime;
				
				if (m_playerStateTxtBlinkTime > 0.8f) // tempo de blink
				{
					blinkVisible = !blinkVisible;
					m_playerStateTxtBlinkTime = 0.0f;
				}

				// A combo counter shows only when a fighter's hit count exceeds 1; counters of
				// slots not in game keep their last state.
				for (int i = 0; i < playerHitCounterArr.Length; ++i)
				{
					if (m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
					{
						if (m_gameSession.GetPlayer(i).PlayerController != null && m_gameSession.GetPlayer(i).PlayerController.GetHitCount() > 1)
						{
							playerHitCounterArr[i].SetActive(true);

							playerHitCountTxtArr[i].text = m_gameSession.GetPlayer(i).PlayerController.GetHitCount().ToString();
							playerHitCountTxtArr[i].Commit();
						}
						else
						{
							playerHitCounterArr[i].SetActive(false);
						}
					}
				}
				
				// //
				// VERIFICAÇÃO DE FIM DE JOGO
				// - Se resta apenas um player em jogo
				// //
				
				int _totalDeath = 0;
				// Despite its name, the count is of slots still in game; exactly one left ends the
				// match, e.g. four players with three dropped gives 1, while a count of 0 does not
				// trigger game over here.
				for (int i = 0; i < playerHUDReferencePointArr.Length; ++i)
				{
					if (m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
					{
						++_totalDeath;
					}
				}

				if (_totalDeath == 1) // EXIT
				{
					m_curViewState = ViewState.GameOver;
					controller.ToggleTimerPause(true);
					StartCoroutine(AnimateGameOver());
				}

				break;
			}

			case ViewState.PausePopup:
			{
				UpdatePausePopup();
				break;
			}

			case ViewState.ExitConfirmPopup:
			{
				UpdateExitConfirmPopup();
				break;
			}
			
			case ViewState.GameOver:
			{
				UpdateGameOverScreen();
				break;
			}

			case ViewState.InputLostPopup:
			{
				UpdateInputLostDialog();
				break;
			}

			case ViewState.OptionsPopup: 
			{
				UpdateOptionsPopup();
				break;
			}
		}
	}
	
	/// <summary>
	/// Action presses and back or start come from the pausing input, while direction presses come
	/// through the input helper; down cycles Resume, Options, Exit and back to Resume, and up goes
	/// the other way.
	/// </summary>
	private void UpdatePausePopup()
	{
		if (GUIState.IsAllInputBlocked)
		{
			return;
		}

		if (m_pausedPlayerInput.GUIActionPress)
		{
			GUIState.CurSelectedItem.SimulateClick();
		}
		else if (m_pausedPlayerInput.GUIBackPress || m_pausedPlayerInput.StartPress)
		{
			OnResumeBtn();
		}
		else if (inputHelper.DownPressed || inputHelper.DownRepeat)
		{
			// The old selector is hidden before the selection moves and the new one shown after; a
			// selection outside the three buttons stays where it is.
			GUIState.CurSelectedItem.selectorElement.SetActive(false);
			
			if (GUIState.CurSelectedItem == pausePopupResumeBtn) 
			{
				GUIState.CurSelectedItem = pausePopupOptionsBtn;
			}
			else if (GUIState.CurSelectedItem == pausePopupOptionsBtn)
			{
				GUIState.CurSelectedItem = pausePopupExitBtn;
			} 
			else if (GUIState.CurSelectedItem == pausePopupExitBtn) 
			{
				GUIState.CurSelectedItem = pausePopupResumeBtn;
			}
			
			GUIState.CurSelectedItem.selectorElement.SetActive(true);
			btnMoveSfx.Play();
		}
		else if (inputHelper.UpPressed || inputHelper.UpRepeat)
		{
			GUIState.CurSelectedItem.selectorElement.SetActive(false);
			
			if (GUIState.CurSelectedItem == pausePopupResumeBtn) 
			{
				GUIState.CurSelectedItem = pausePopupExitBtn;
			}
			else if (GUIState.CurSelectedItem == pausePopupOptionsBtn)
			{
				GUIState.CurSelectedItem = pausePopupResumeBtn;
			} 
			else if (GUIState.CurSelectedItem == pausePopupExitBtn) 
			{
				GUIState.CurSelectedItem = pausePopupOptionsBtn;
			}
			
			GUIState.CurSelectedItem.selectorElement.SetActive(true);
			btnMoveSfx.Play();
		}
	}

	/// <summary>
	/// Up and down cycle the BGM row, the SFX row and the back button; left and right change the
	/// volume of the highlighted row by one step per press, with no repeat, and do nothing on the
	/// back button.
	/// </summary>
	private void UpdateOptionsPopup()
	{
		if (GUIState.IsAllInputBlocked)
		{
			return;
		}
		
		if (m_pausedPlayerInput.GUIActionPress)
		{
			// Rows without an action button ignore the action press.
			if (curOptionsItem.actionButton != null)
			{
				curOptionsItem.actionButton.SimulateClick();
			}
		}
		else if (m_pausedPlayerInput.GUIBackPress)
		{
			OnOptionsBackBtn();
		}
		else if (inputHelper.DownPressed || inputHelper.DownRepeat)
		{
			curOptionsItem.selectorElement.SetActive(false);

			if (curOptionsItem == optionsItemVolumeBGM) 
			{
				curOptionsItem = optionsItemVolumeSFX;
			}
			else if (curOptionsItem == optionsItemVolumeSFX) 
			{
				curOptionsItem = optionsBackBtn.GetComponent<GUIMenuItem>();
			} 
			else if (curOptionsItem == optionsBackBtn.GetComponent<GUIMenuItem>()) 
			{
				curOptionsItem = optionsItemVolumeBGM;
			}

			curOptionsItem.selectorElement.SetActive(true);
			btnMoveSfx.Play();
		}
		else if (inputHelper.UpPressed || inputHelper.UpRepeat)
		{
			curOptionsItem.selectorElement.SetActive(false);

			if (curOptionsItem == optionsItemVolumeBGM) 
			{
				curOptionsItem = optionsBackBtn.GetComponent<GUIMenuItem>();
			}
			else if (curOptionsItem == optionsItemVolumeSFX) 
			{
				curOptionsItem = optionsItemVolumeBGM;
			} 
			else if (curOptionsItem == optionsBackBtn.GetComponent<GUIMenuItem>()) 
			{
				curOptionsItem = optionsItemVolumeSFX;
			}
			
			curOptionsItem.selectorElement.SetActive(true);
			btnMoveSfx.Play();
		}
		else if (inputHelper.LeftPressed)
		{
			if (curOptionsItem == optionsItemVolumeBGM)
			{
				OnVolumeBGMDec();
			} 
			else if (curOptionsItem == optionsItemVolumeSFX)
			{
				OnVolumeSFXDec();
			}
		}
		else if (inputHelper.RightPressed)
		{
			if (curOptionsItem == optionsItemVolumeBGM)
			{
				OnVolumeBGMInc();
			} 
			else if (curOptionsItem == optionsItemVolumeSFX)
			{
				OnVolumeSFXInc();
			}
		}
	}
	
	/// <summary>
	/// Any left or right press or repeat swaps the highlight between confirm and cancel, since
	/// there are only two buttons.
	/// </summary>
	private void UpdateExitConfirmPopup()
	{
		if (GUIState.IsAllInputBlocked)
		{
			return;
		}

		if (m_pausedPlayerInput.GUIActionPress)
		{
			GUIState.CurSelectedItem.SimulateClick();
		}
		else if (m_pausedPlayerInput.GUIBackPress)
		{
			OnCancelExitBtn();
		}
		else if (inputHelper.LeftPressed || inputHelper.LeftRepeat || inputHelper.RightPressed || inputHelper.RightRepeat)
		{
			GUIState.CurSelectedItem.selectorElement.SetActive(false);
			
			GUIState.CurSelectedItem = (GUIState.CurSelectedItem == exitPopupConfirmBtn) ? exitPopupCancelBtn : exitPopupConfirmBtn;
			
			GUIState.CurSelectedItem.selectorElement.SetActive(true);
			btnMoveSfx.Play();
		}
	}
	
	private void UpdateGameOverScreen()
	{
	}

	/// <summary>
	/// Any input's action press clicks the selected button, here the drop button, but only after
	/// the countdown set when the popup opened has gone below zero.
	/// </summary>
	private void UpdateInputLostDialog()
	{
		if (GUIState.IsAllInputBlocked)
		{
			return;
		}

		IPlatformInput _killer = null;
		if (m_inputLostTimeToTurnOn < 0 && m_masterInput.GUIActionPress(ref _killer))
		{
			GUIState.CurSelectedItem.SimulateClick();
		}

		if (m_inputLostTimeToTurnOn > 0)
		{
			m_inputLostTimeToTurnOn -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Volume moves in steps of 0.1, clamped to 0..1, e.g. 0.05 becomes -0.05, clamps to 0 and
	/// shows "0%"; the new BGM level becomes the player's maximum, and the music is then set to 0.3
	/// of it while the popup is open.
	/// </summary>
	private void OnVolumeBGMDec() 
	{
		SaveData.Preferences _pref = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();

		_pref.VolumeBGM -= 0.1f;
		if (_pref.VolumeBGM < 0.0f) 
		{
			_pref.VolumeBGM = 0.0f;
		}
		
		volumeBGMOption.text = Mathf.RoundToInt(100 * _pref.VolumeBGM) + "%";
		volumeBGMOption.Commit();
		
		if (audioPlayer != null) 
		{
			audioPlayer.maxVolume = _pref.VolumeBGM;
			audioPlayer.ChangeVolumeBGM(0.3f);
		}
		
		btnMoveSfx.Play();
	}
	
	private void OnVolumeBGMInc()
	{
		SaveData.Preferences _pref = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
		
		_pref.VolumeBGM += 0.1f;
		if (_pref.VolumeBGM > 1.0f) 
		{
			_pref.VolumeBGM = 1.0f;
		}
		
		volumeBGMOption.text = Mathf.RoundToInt(100 * _pref.VolumeBGM) + "%";
		volumeBGMOption.Commit();
		
		if (audioPlayer != null) 
		{
			audioPlayer.maxVolume = _pref.VolumeBGM;
			audioPlayer.ChangeVolumeBGM(0.3f);
		}
		
		btnMoveSfx.Play();
	}
	
	/// <summary>
	/// SFX steps work like the BGM ones but apply the level straight to the two button sound
	/// sources, so the step sound that follows plays at the new volume.
	/// </summary>
	private void OnVolumeSFXDec() 
	{
		SaveData.Preferences _pref = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();

		_pref.VolumeSFX -= 0.1f;		
		if (_pref.VolumeSFX < 0.0f) 
		{
			_pref.VolumeSFX = 0.0f;
		}
		
		volumeSFXOption.text = Mathf.RoundToInt(100 * _pref.VolumeSFX) + "%";
		volumeSFXOption.Commit();
		
		btnMoveSfx.volume = _pref.VolumeSFX;
		btnSelectSfx.volume = _pref.VolumeSFX;

		btnMoveSfx.Play();
	}
	
	private void OnVolumeSFXInc()
	{
		SaveData.Preferences _pref = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
		
		_pref.VolumeSFX += 0.1f;		
		if (_pref.VolumeSFX > 1.0f) 
		{
			_pref.VolumeSFX = 1.0f;
		}
		
		volumeSFXOption.text = Mathf.RoundToInt(100 * _pref.VolumeSFX) + "%";
		volumeSFXOption.Commit();

		btnMoveSfx.volume = _pref.VolumeSFX;
		btnSelectSfx.volume = _pref.VolumeSFX;

		btnMoveSfx.Play();
	}
	
	/// <summary>
	/// Overload for a UI button; it names slot 0 as the pausing player and leaves
	/// m_pausedPlayerInput unchanged.
	/// </summary>
	public void OnPauseBtn()
	{
		OnPauseBtn(m_gameSession.GetPlayer(0));
	}

	/// <summary>
	/// Pauses the stage, lowers the music to 0.3 of its level and highlights Resume before
	/// switching to the PausePopup state.
	/// </summary>
	public void OnPauseBtn(PlayerSlot aPlayer)
	{
		pausePopupPanel.SetActive(true);
		if (controller != null) 
		{
			controller.TogglePause(true);
		}

		if (audioPlayer != null)
		{
			audioPlayer.ChangeVolumeBGM(0.3f);
		}
		
		GUIState.CurSelectedItem = pausePopupResumeBtn;
		GUIState.CurSelectedItem.selectorElement.SetActive(true);
		btnMoveSfx.Play();

		m_curViewState = ViewState.PausePopup;

		// With one local player the title is the mobile text; otherwise the one-based slot number
		// is placed into the localized title, e.g. SlotIdx 1 shows player 2.
		if (PlatformEnvironment.MaxLocalPlayers == 1)
		{
			pauseTitleTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_PAUSE_POPUP_TITLE_MOBILE);
			pauseTitle_shadowTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_PAUSE_POPUP_TITLE_MOBILE);
		}
		else
		{
			pauseTitleTxt.text = string.Format(LocalizationTool.GetText(LocalizedTextID.IDS_PAUSE_POPUP_TITLE), aPlayer.SlotIdx + 1);
			pauseTitle_shadowTxt.text = string.Format(LocalizationTool.GetText(LocalizedTextID.IDS_PAUSE_POPUP_TITLE), aPlayer.SlotIdx + 1);
		}
	
		pauseTitleTxt.Commit();
		pauseTitle_shadowTxt.Commit();

		// The joystick is hidden, unparented from the camera and marked DontDestroyOnLoad, so it
		// survives a scene load if the player exits from the pause menu.
		if (TouchJoystickInput.Instance != null)
		{
			TouchJoystickInput.SetVisible(false);
			TouchJoystickInput.Instance.transform.parent = null;
			DontDestroyOnLoad(TouchJoystickInput.Instance.gameObject);
		}
	}
	
	/// <summary>
	/// Resuming is deferred one frame through DelayedResume, and the state stays PausePopup until
	/// then.
	/// </summary>
	public void OnResumeBtn()
	{
		StartCoroutine(DelayedResume());
	}

	private IEnumerator DelayedResume()
	{
		yield return null;
		
		// Online the stage was never paused here, so resuming instead unlocks and clears the head
		// icon of the fighter whose input matches the pausing input, searching the four slots.
		if (GameState.isOnline) 
		{
			exitConfirmPopupPanel.SetActive(false);
			for (int i = 0; i < 4; ++i) 
			{
				if (m_gameSession.GetPlayer(i).AssignedInput == m_pausedPlayerInput) 
				{
					m_gameSession.GetPlayer(i).PlayerController.ShowHeadIcon(NormalPlayerController.PLAYER_HEAD_ICON.NONE, false);
					m_gameSession.GetPlayer(i).PlayerController.GetPlayerInput().InputLocked(false);
					break;
				}
			}
		}
		
		pausePopupPanel.SetActive(false);
		
		if (controller != null) 
		{
			controller.TogglePause(false);
		}
		
		if (audioPlayer != null)
		{
			audioPlayer.ChangeVolumeBGM(1.0f);
		}
		
		btnSelectSfx.Play();
		// Hides the selector of whatever button is highlighted at this moment.
		GUIState.CurSelectedItem.selectorElement.SetActive(false);
		
		m_curViewState = ViewState.Main;

		// The joystick goes back onto the camera, undoing the detach done in OnPauseBtn.
		if (TouchJoystickInput.Instance != null)
		{
			TouchJoystickInput.Instance.transform.parent = Camera.main.transform;
			TouchJoystickInput.Instance.transform.localPosition = new Vector3(0, 0, TouchJoystickInput.Instance.transform.localPosition.z);
			TouchJoystickInput.SetVisible(true);
		}
	}
	
	/// <summary>
	/// The pause panel gives way to options with the BGM row highlighted; GUIState.CurSelectedItem
	/// is left on the pause menu's Options button.
	/// </summary>
	public void OnOptionsBtn()
	{
		SaveData.Preferences _pref = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();

		pausePopupPanel.SetActive(false);
		optionsPanel.SetActive(true);

		optionsItemVolumeBGM.selectorElement.SetActive(true);
		curOptionsItem = optionsItemVolumeBGM;

		btnSelectSfx.Play();

		m_curViewState = ViewState.OptionsPopup;
	}

	/// <summary>
	/// Back returns to the pause menu with Options highlighted and clears all three option
	/// selectors, so the next visit starts with only the BGM row marked.
	/// </summary>
	public void OnOptionsBackBtn()
	{
		optionsPanel.SetActive(false);
		pausePopupPanel.SetActive(true);
		
		GUIState.CurSelectedItem = pausePopupOptionsBtn;
		GUIState.CurSelectedItem.selectorElement.SetActive(true);
		
		btnSelectSfx.Play();
		
		optionsItemVolumeBGM.selectorElement.SetActive(false);
		optionsItemVolumeSFX.selectorElement.SetActive(false);
		
		optionsBackBtn.selectorElement.SetActive(false);
		
		m_curViewState = ViewState.PausePopup;
	}

	/// <summary>
	/// Hides the pause selector and highlights Confirm in the exit dialog.
	/// </summary>
	public void OnExitBtn()
	{
		pausePopupPanel.SetActive(false);
		exitConfirmPopupPanel.SetActive(true);
		
		GUIState.CurSelectedItem.selectorElement.SetActive(false);
		GUIState.CurSelectedItem = exitPopupConfirmBtn;
		GUIState.CurSelectedItem.selectorElement.SetActive(true);
		
		btnSelectSfx.Play();
		
		m_curViewState = ViewState.ExitConfirmPopup;
	}

	/// <summary>
	/// Cancelling returns to the pause menu with Resume highlighted, not Exit.
	/// </summary>
	public void OnCancelExitBtn()
	{
		exitConfirmPopupPanel.SetActive(false);
		pausePopupPanel.SetActive(true);
		btnSelectSfx.Play();
		
		GUIState.CurSelectedItem.selectorElement.SetActive(false);
		GUIState.CurSelectedItem = pausePopupResumeBtn;
		GUIState.CurSelectedItem.selectorElement.SetActive(true);
		
		m_curViewState = ViewState.PausePopup;
	}
	
	/// <summary>
	/// Blocks all GUI input, and this method never clears the block. From the exit dialog it fades
	/// out first; from any other state, such as skipping game over, it loads at once. Online the
	/// title screen loads; offline character select loads with the level select screen recorded as
	/// the following scene.
	/// </summary>
	public void OnConfirmExitBtn()
	{
		GUIState.IsAllInputBlocked = true;

		if (m_curViewState == ViewState.ExitConfirmPopup)
		{
			btnSelectSfx.Play();
			StartCoroutine(FadeExit());
		}
		else
		{
			if (GameState.isOnline)
			{
				PhotonNetwork.LoadLevel("TitleScreen");
			}
			else
			{
				GameState.currentLocalGameMode = "LevelSelectScreen";
				SaveScreenController.NextLevel = "LevelSelectScreen";
				PhotonNetwork.LoadLevel("CharacterSelect");
			}
		}
	}
	
	/// <summary>
	/// Music stops over 0.4 seconds while the screen fades over 0.5 seconds, and the scene loads
	/// only after the fade coroutine finishes.
	/// </summary>
	private IEnumerator FadeExit()
	{
		exitFadeObj.gameObject.SetActive(true);
		audioPlayer.StopBGM(0.4f);
		
		yield return StartCoroutine(GUIState.QuickFadeOutScreen(exitFadeObj, 0.5f));

		if (GameState.isOnline) 
		{
			PhotonNetwork.LoadLevel("TitleScreen");
		}
		else
		{
			GameState.currentLocalGameMode = "LevelSelectScreen";
			SaveScreenController.NextLevel = "LevelSelectScreen";
			PhotonNetwork.LoadLevel("CharacterSelect");
		}
	}

	/// <summary>
	/// Skipping is allowed only in game over, outside a screen transition, and once the music has
	/// stopped playing.
	/// </summary>
	public void OnSkipGameOverBtn()
	{
		if (m_curViewState == ViewState.GameOver && !GUIState.IsTransitioning)
		{
			if (!audioPlayer.IsPlayingBGM)
			{
				OnConfirmExitBtn();
			}
		}
	}

	/// <summary>
	/// Drops the first queued slot; when the queue is empty the game resumes and the popup hides,
	/// otherwise the title moves to the next slot, e.g. a queue of slots 1 and 2 shows player 3
	/// after the first drop.
	/// </summary>
	public void OnDropPlayerBtn()
	{
		if (m_curViewState == ViewState.InputLostPopup)
		{
			m_lostInputPlayer[0].DropFromGame();
			m_lostInputPlayer.RemoveAt(0);

			if (m_lostInputPlayer.Count == 0)
			{
				OnResumeBtn();

				inputLostPanel.SetActive(false);
			}
			else
			{
				inputLostTitleTxt.text = string.Format(LocalizationTool.GetText(LocalizedTextID.IDS_IN_GAME_LOST_INPUT), m_lostInputPlayer[0].SlotIdx + 1);
				inputLostTitle_shadowTxt.text = inputLostTitleTxt.text;
				
				inputLostTitleTxt.Commit();
				inputLostTitle_shadowTxt.Commit();
			}
		}
	}

	/// <summary>
	/// A slot's super button reaches the touch joystick only if that joystick belongs to that slot
	/// and the slot is in game; other slots' buttons do nothing.
	/// </summary>
	private void OnSuperBtn(int aSlotIdx)
	{
		if (TouchJoystickInput.Instance != null && TouchJoystickInput.Instance.PlayerID == aSlotIdx && m_gameSession.GetPlayer(aSlotIdx).SlotState == PlayerSlot.PlayableState.InGame)
		{
			TouchJoystickInput.Instance.OnBtnSpecialPressed();
		}
	}

	private void OnSuperBtnRelease(int aSlotIdx)
	{
		if (TouchJoystickInput.Instance != null && TouchJoystickInput.Instance.PlayerID == aSlotIdx && m_gameSession.GetPlayer(aSlotIdx).SlotState == PlayerSlot.PlayableState.InGame)
		{
			TouchJoystickInput.Instance.OnBtnSpecialReleased();
		}
	}
	
	/// <summary>
	/// Parameterless wrappers for UI buttons, mapping players 1 to 4 onto slots 0 to 3.
	/// </summary>
	public void OnP1SuperBtn() 
	{
		OnSuperBtn(0);
	}
	
	public void OnP2SuperBtn()
	{
		OnSuperBtn(1);
	}
	
	public void OnP3SuperBtn()
	{
		OnSuperBtn(2);
	}
	
	public void OnP4SuperBtn()
	{
		OnSuperBtn(3);
	}
	
	public void OnP1SuperBtnRelease() 
	{
		OnSuperBtnRelease(0);
	}
	
	public void OnP2SuperBtnRelease()
	{
		OnSuperBtnRelease(1);
	}
	
	public void OnP3SuperBtnRelease()
	{
		OnSuperBtnRelease(2);
	}
	
	public void OnP4SuperBtnRelease()
	{
		OnSuperBtnRelease(3);
	}

	/// <summary>
	/// Called through StageController.OnTimeUp; unlike the last-player path in Main, it does not
	/// pause the timer itself.
	/// </summary>
	private void OnTimeOver()
	{
		m_curViewState = ViewState.GameOver;
		StartCoroutine(AnimateGameOver());
	}

	private void OnShakeObjects()
	{
		if (m_inShakeCam)
		{
			StopCoroutine(AnimateShake());
		}
		// The flag is set before the shake coroutine starts and cleared by AnimateShake when it
		// ends.
		m_inShakeCam = true;

		StartCoroutine(AnimateShake());
	}

	/// <summary>
	/// Blocks GUI input and flips the timer pause; since ToggleTimerPause flips without an
	/// argument, each start needs exactly one matching end.
	/// </summary>
	private void OnPlayerFullScreenSpecialStart(PlayerController aPlayerController, string aAnimationName, AttackInfo specialAttack)
	{
		GUIState.IsAllInputBlocked = true;
		controller.ToggleTimerPause();
		
		if (TouchJoystickInput.Instance != null)
		{
			TouchJoystickInput.Instance.OnBtnSpecialReleased();
		}

		// If the animator cannot play the clip, the fighter's special ends at once; otherwise the
		// frame handlers are hooked and a coroutine waits for the clip to finish.
		if (AuthorizeAnimation.AuthorizePlayAnimation(fullScreenSpecialsAnimator, aAnimationName, false))
		{
            fullScreenSpecialsAnimator.gameObject.SetActive(true);
			fullScreenSpecialsAnimator.AnimationCompleted += OnFullScreenSpriteAnimationCompleted;
			fullScreenSpecialsAnimator.AnimationEventTriggered += OnFullScreenSpriteAnimationTriggered;
			fullScreenSpecialsAnimator.PlayFromFrame(aAnimationName, 0);
            isPlayingFullScreenSpecialAnimation = true;
			
			StageController.SpecialInAction = true;

			m_currentSpecial = specialAttack;
			controllerMakeSpecial = aPlayerController;

			StartCoroutine(AnimatePlayerFullScreenSpecial(aPlayerController));
        }
		else
		{
			aPlayerController.SpecialEnd();
		}

		// The music pauses over 0.2 seconds whether or not the clip plays.
		if (audioPlayer != null)
		{
			audioPlayer.PauseBGM(true, 0.2f);
		}
	}

	/// <summary>
	/// Undoes the start: unblocks input, flips the timer back, resets the animator to the "Void"
	/// clip and hides it, and clears the stored special, so later HitAll calls with special set
	/// return without hitting.
	/// </summary>
	private void OnPlayerFullScreenSpecialEnd(PlayerController aPlayerController)
	{
		GUIState.IsAllInputBlocked = false;
		controller.ToggleTimerPause();

		fullScreenSpecialsAnimator.PlayFromFrame("Void", 0);
		fullScreenSpecialsAnimator.gameObject.SetActive(false);

		m_currentSpecial = null;

		if (audioPlayer != null)
		{
			audioPlayer.PauseBGM(false, 1.0f);
		}
	}

	/// <summary>
	/// Waits one frame, then hides the HUD panel and the foreground and polls until the clip
	/// completes. It then unhooks the frame handlers, clears SpecialInAction, ends the fighter's
	/// special and shows the panel again; the foreground is restored by the completion callback.
	/// </summary>
	private IEnumerator AnimatePlayerFullScreenSpecial(PlayerController aPlayerController)
	{
		yield return null;
		
		mainPanel.SetActive(false);

		for (int i = 0; i < foregroundObjsList.Count; ++i)
		{
			foregroundObjsList[i].gameObject.SetActive(false);
		}

		while (isPlayingFullScreenSpecialAnimation)
		{
			yield return null;
		}

		fullScreenSpecialsAnimator.AnimationCompleted -= OnFullScreenSpriteAnimationCompleted;
		fullScreenSpecialsAnimator.AnimationEventTriggered -= OnFullScreenSpriteAnimationTriggered;

		StageController.SpecialInAction = false;
		aPlayerController.SpecialEnd();
		mainPanel.SetActive(true);
	}

	/// <summary>
	/// Only turns on the finish event; the coroutine ends in the same frame.
	/// </summary>
	private IEnumerator AnimateGameOver()
	{
		finishEvent.gameObject.SetActive(true);
		
		yield break;
	}

	private void OnFullScreenSpriteAnimationCompleted(tk2dSpriteAnimator aAnimator, tk2dSpriteAnimationClip aClip)
	{
		isPlayingFullScreenSpecialAnimation = false;

		for (int i = 0; i < foregroundObjsList.Count; ++i)
		{
			foregroundObjsList[i].gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Dispatches on the eventInfo string of the frame that fired. Effects on other fighters set
	/// IgnoreSpecialPauseForEffect so those fighters animate while the special holds the action.
	/// </summary>
	private void OnFullScreenSpriteAnimationTriggered(tk2dSpriteAnimator aAnimator, tk2dSpriteAnimationClip aClip, int aTrigger)
	{
		tk2dSpriteAnimationFrame _frame = aClip.GetFrame(aTrigger);
		
		// Shock and burn hits apply only to enemies that are NormalPlayerController and do not
		// ignore elemental damage.
		if (_frame.eventInfo == "Enemies_Shock_Idle")
		{
			List<PlayerController> _enemyList = controller.GetEnemyList();
			
			foreach (PlayerController _enemyController in _enemyList)
			{
				if (_enemyController != null && _enemyController is NormalPlayerController)
				{
					NormalPlayerController _controller = (NormalPlayerController)_enemyController;
					
					if (!_controller.info_damage.b_ignoreElementalDamage && _controller.GetPlayerAnimation() != null)
					{
						_controller.GetPlayerAnimation().IgnoreSpecialPauseForEffect = true;
						_controller.GetPlayerAnimation().PlayAnimation("Shock_Hit", false, true);
					}
				}
			}
		}
		else if (_frame.eventInfo == "Enemy_Burn_Idle")
		{
			List<PlayerController> _enemyList = controller.GetEnemyList();
			
			foreach (PlayerController _enemyController in _enemyList)
			{
				if (_enemyController != null && _enemyController is NormalPlayerController)
				{
					NormalPlayerController _controller = (NormalPlayerController)_enemyController;
					
					if (!_controller.info_damage.b_ignoreElementalDamage && _controller.GetPlayerAnimation() != null)
					{
						_controller.GetPlayerAnimation().IgnoreSpecialPauseForEffect = true;
						_controller.GetPlayerAnimation().PlayAnimation("Burn_Hit", false, true);
					}
				}
			}
		}
		else if (_frame.eventInfo == "Akuma_Effect")
		{
			// This effect reaches every enemy and every boss that has an animation component.
			List<PlayerController> _enemyList = controller.GetEnemyList();
			
			foreach (PlayerController _controller in _enemyList)
			{
				if (_controller != null && _controller.GetPlayerAnimation() != null)
				{
					_controller.GetPlayerAnimation().IgnoreSpecialPauseForEffect = true;
					_controller.GetPlayerAnimation().AkumaEffect();
				}
			}
			
			_enemyList = controller.GetBossesList();
			foreach (PlayerController _controller in _enemyList)
			{
				if (_controller != null && _controller.GetPlayerAnimation() != null)
				{
					_controller.GetPlayerAnimation().IgnoreSpecialPauseForEffect = true;
					_controller.GetPlayerAnimation().AkumaEffect();
				}
			}
		}
		else if (_frame.eventInfo == "Akuma_Eye")
		{
			if (controllerMakeSpecial != null && controllerMakeSpecial.GetPlayerAnimation() != null)
			{
				controllerMakeSpecial.GetPlayerAnimation().IgnoreSpecialPauseForEffect = true;
				controllerMakeSpecial.GetPlayerAnimation().AkumaEye();
			}
		}
		else if (_frame.eventInfo == "CreateEnergyBall")
		{
			// Needs a running special and the full-screen sprite; without either, no bullet
			// spawns.
			if (m_currentSpecial == null || fullScreenSpecialsSprite == null)
			{
				return;
			}
			
			// Only custom colliders named "P_BULLET" on the sprite's current frame spawn a bullet;
			// other collider names are ignored.
			foreach (tk2dSpriteColliderDefinition _def in fullScreenSpecialsSprite.CurrentSprite.customColliders)
			{
				switch (_def.name)
				{
					// //
					// Spawn de tiro partindo da Boca
					// //
				case "P_BULLET":
					
					if (m_currentSpecial.GetAttackConfigurations().EnergyBall_bullet != null) 
					{
						EnergyBall _bullet = Instantiate(m_currentSpecial.GetAttackConfigurations().EnergyBall_bullet);
						// The bullet is placed at this GUI's position plus the collider origin and
						// enabled without an owner.
						Vector3 _pos = (transform.position + _def.origin);

						_bullet.transform.position = _pos;
						_bullet.Setup(null, null, false);
						_bullet.EnableEnergyBall(false);
					}
					break;
				}
			}
		}
		else if (_frame.eventInfo == "Shake")
		{
			OnShakeObjects ();
		}
		else if (_frame.eventInfo == "GameBoyOn")
		{
			if (controller != null && controller.cameraController_camera != null)
			{
				controller.cameraController_camera.EnableGameBoyEffect (true);
			}
		}
		else if (_frame.eventInfo == "GameBoyOff")
		{
			if (controller != null && controller.cameraController_camera != null)
			{
				controller.cameraController_camera.EnableGameBoyEffect (false);
			}
		}
	}

	/// <summary>
	/// The parameter hides the controller field, so inside this method controller is the fighter
	/// being hooked; a null fighter is ignored.
	/// </summary>
	public void RegisterSpecial(PlayerController controller)
	{
		if(controller == null)
			return;

		controller.StartSpecialAction += OnPlayerFullScreenSpecialStart;
		controller.EndSpecialAction += OnPlayerFullScreenSpecialEnd;
	}

	/// <summary>
	/// With special set, the attack argument is replaced by the running special, and the method
	/// returns without hitting if that attack, its configuration, the stage controller or the enemy
	/// list is null. Every target gets a zero direction, e.g. damage 30 against an owned A and a
	/// remote B gives A 30 and B 0, and the configuration reads 30 again afterwards.
	/// </summary>
	public void HitAllEnemies (PlayerController attacker, AttackInfo attack, bool special)
	{
		Vector2 _direction = Vector2.zero;

		AttackInfo _attackInfo = attack;
		
		if (special)
		{
			_attackInfo = m_currentSpecial;
		}
		
		if (_attackInfo == null)
		{
			return;
		}
		
		if (_attackInfo.GetAttackConfigurations() == null)
		{
			return;
		}
		
		if (controller == null)
		{
			return;
		}
		
		if (controller.GetEnemyList() == null)
		{
			return;
		}
		
		// The damage value is shared by every target, so it is saved once here and written back
		// before each target that this client owns. Other targets get zero, so a remote-owned
		// fighter takes the hit reaction but no damage from this client. The saved value is put
		// back after the loop ends.
		float _backupDamage = _attackInfo.GetAttackConfigurations().f_damage;

		foreach (PlayerController _controller in controller.GetEnemyList())
		{
			if (_controller != null)
			{
				if (_controller.GetPlayerIsOwner())
				{
					_attackInfo.GetAttackConfigurations().f_damage = _backupDamage;
				}
				else
				{
					_attackInfo.GetAttackConfigurations().f_damage = 0.0f;
				}
				
				_controller.ReceiveHit(null, null, attacker, _attackInfo, _direction, true, false);
			}
		}
		_attackInfo.GetAttackConfigurations().f_damage = _backupDamage;
	}

	/// <summary>
	/// Same rules as HitAllEnemies over the stage's player list; no entry is skipped for being the
	/// attacker.
	/// </summary>
	public void HitAllPlayers(PlayerController attacker, AttackInfo attack, bool special)
	{
		Vector2 _direction = Vector2.zero;

		AttackInfo _attackInfo = attack;

		if (special)
		{
			_attackInfo = m_currentSpecial;
		}
		
		if (_attackInfo == null)
		{
			return;
		}
		
		if (_attackInfo.GetAttackConfigurations() == null)
		{
			return;
		}
		
		if (controller == null)
		{
			return;
		}
		
		if (controller.GetPlayers() == null)
		{
			return;
		}

		float _backupDamage = _attackInfo.GetAttackConfigurations().f_damage;

		foreach (PlayerController _controller in controller.GetPlayers())
		{
			if (_controller != null)
			{
				if (_controller.GetPlayerIsOwner())
				{
					_attackInfo.GetAttackConfigurations().f_damage = _backupDamage;
				}
				else
				{
					_attackInfo.GetAttackConfigurations().f_damage = 0.0f;
				}
				
				_controller.ReceiveHit(null, null, attacker, _attackInfo, _direction, true, false);
			}
		}
		_attackInfo.GetAttackConfigurations().f_damage = _backupDamage;
	}

	/// <summary>
	/// Same rules as HitAllEnemies over the boss list, and bosses whose object is inactive are
	/// skipped.
	/// </summary>
	public void HitAllBosses(PlayerController attacker, AttackInfo attack, bool special)
	{
		Vector2 _direction = Vector2.zero;

		AttackInfo _attackInfo = attack;
		
		if (special)
		{
			_attackInfo = m_currentSpecial;
		}
		
		if (_attackInfo == null)
		{
			return;
		}
		
		if (_attackInfo.GetAttackConfigurations() == null)
		{
			return;
		}
		
		if (controller == null)
		{
			return;
		}
		
		if (controller.GetBossesList() == null)
		{
			return;
		}
		
		float _backupDamage = _attackInfo.GetAttackConfigurations().f_damage;

		foreach (PlayerController _controller in controller.GetBossesList())
		{
			if (_controller != null)
			{
				if (!_controller.gameObject.activeInHierarchy || !_controller.gameObject.activeSelf)
				{
					continue;
				}
				
				if (_controller.GetPlayerIsOwner())
				{
					_attackInfo.GetAttackConfigurations().f_damage = _backupDamage;
				}
				else
				{
					_attackInfo.GetAttackConfigurations().f_damage = 0.0f;
				}
				
				_controller.ReceiveHit(null, null, attacker, _attackInfo, _direction, true, false);
			}
		}
		_attackInfo.GetAttackConfigurations().f_damage = _backupDamage;
	}

	/// <summary>
	/// Defaults to the full flash.
	/// </summary>
	public void MakeFlash(){
		MakeFlash (true);
	}

	/// <summary>
	/// Freezes the in-game fighters and all enemies by stopping their update processors, pausing
	/// their animations and forcing their sprites visible. Bosses are not frozen here. Every
	/// in-game slot must have a PlayerController.
	/// </summary>
	public void MakeFlash(bool full)
	{
		GUIState.IsAllInputBlocked = true;
		// Flips the timer pause; OnFlashFinish flips it back, so the two calls must stay paired.
		controller.ToggleTimerPause();

		// //
		// PAUSA OS PLAYERS
		// //
		
		for (int i = 0; i < 4; ++i) 
		{
			if (m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame) 
			{
				m_gameSession.GetPlayer(i).PlayerController.StopUpdateProcessor(true);
				m_gameSession.GetPlayer(i).PlayerController.GetPlayerAnimation().PauseAnimation(true);
				m_gameSession.GetPlayer(i).PlayerController.GetPlayerAnimation().ForceSpriteAnimationExibition();
			}
		}
		
		// //
		// PAUSA OS ENEMIES
		// //
		
		foreach (PlayerController _controller in controller.GetEnemyList())
		{
			if (_controller != null)
			{
				_controller.StopUpdateProcessor(true);
				_controller.GetPlayerAnimation().PauseAnimation(true);
				_controller.GetPlayerAnimation().ForceSpriteAnimationExibition();
			}
		}

		if (audioPlayer != null)
		{
			audioPlayer.PauseBGM(true, 0.2f);
		}
		
		for (int i = 0; i < foregroundObjsList.Count; ++i) 
		{
			foregroundObjsList[i].gameObject.SetActive(false);
		}
		
		// Plays "FullFlash" when full is set and "Flash" otherwise.
		string _playAnimation = full ? "FullFlash" : "Flash";

		if (AuthorizeAnimation.AuthorizePlayAnimation(fullScreenSpecialsAnimator, _playAnimation, false))
		{
			fullScreenSpecialsAnimator.gameObject.SetActive(true);
			fullScreenSpecialsAnimator.AnimationCompleted += OnFlashFinish;
			fullScreenSpecialsAnimator.PlayFromFrame(_playAnimation, 0);
			
			StageController.SpecialInAction = true;
		}
		else
		{
			// If the clip cannot play, the finish handler runs at once, so everything frozen above
			// is released in the same frame.
			OnFlashFinish(null, null);
		}
	}
	
	/// <summary>
	/// Reverses MakeFlash and also unhooks itself; when called straight from MakeFlash with null
	/// arguments, removing a handler that was never added has no effect.
	/// </summary>
	private void OnFlashFinish(tk2dSpriteAnimator aAnimator, tk2dSpriteAnimationClip aClip)
	{
		isPlayingFullScreenSpecialAnimation = false;
		
		for (int i = 0; i < foregroundObjsList.Count; ++i)
		{
			foregroundObjsList[i].gameObject.SetActive(true);
		}

		fullScreenSpecialsAnimator.AnimationCompleted -= OnFlashFinish;

		StageController.SpecialInAction = false;
		mainPanel.SetActive(true);

		GUIState.IsAllInputBlocked = false;
		controller.ToggleTimerPause();

		fullScreenSpecialsAnimator.PlayFromFrame("Void", 0);
		fullScreenSpecialsAnimator.gameObject.SetActive(false);
		
		if (audioPlayer != null)
		{
			audioPlayer.PauseBGM(false, 1.0f);
		}
		
		// //
		// DESPAUSA OS PLAYERS
		// //
		
		for (int i = 0; i < 4; ++i) 
		{
			if (m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame) 
			{
				m_gameSession.GetPlayer(i).PlayerController.StopUpdateProcessor(false);
				m_gameSession.GetPlayer(i).PlayerController.GetPlayerAnimation().PauseAnimation(false);
			}
		}
		
		// //
		// DESPAUSA OS ENEMIES
		// //
		
		foreach (PlayerController _controller in controller.GetEnemyList())
		{
			if (_controller != null)
			{
				_controller.StopUpdateProcessor(false);
				_controller.GetPlayerAnimation().PauseAnimation(false);
			}
		}
		
		if (FLASH_FINISH != null)
		{
			FLASH_FINISH ();
		}
	}

	/// <summary>
	/// The offset is t = sin(r × 30) × r, where r is the remaining time over 0.6 and 30 comes from
	/// 0.6 × 50. With 0.3 s left, r is 0.5 and t = sin(15) × 0.5 ≈ 0.325, so y rises by about
	/// 0.325.
	/// </summary>
	private IEnumerator AnimateShake()
	{
		float kShakeOffset = f_shakeOffSet;
		// The end time is fixed at the start, so frames spent waiting below still count toward the
		// 0.6 seconds as Time.time measures them.
		float endTime = Time.time + f_shakeTime;
		
		Vector3[] iniPos = new Vector3[m_shakeableObjectsList.Length];
		for (int i = 0; i < iniPos.Length; ++i)
		{
			if (m_shakeableObjectsList[i] == null)
			{
				continue;
			}
			
			iniPos[i] = m_shakeableObjectsList[i].transform.localPosition;
		}
		
		bool rumbleOn = false;
		while (Time.time < endTime)
		{
			float t = Mathf.Abs(Time.time - endTime) / f_shakeTime;
			t *= f_shakeTime * 50.0f;
			t = Mathf.Sin(t);
			
			t *= Mathf.Abs(Time.time - endTime) / f_shakeTime;
			
			for (int i = 0; i < m_shakeableObjectsList.Length; ++i)
			{
				if (m_shakeableObjectsList[i] == null)
				{
					continue;
				}
				
				Vector3 pos = iniPos[i];
				// Lerp clamps t to 0..1, so negative sine values leave an object at its start
				// height and the shake only moves objects upward.
				pos.y = Mathf.Lerp(pos.y, pos.y + kShakeOffset, t);
				
				m_shakeableObjectsList[i].transform.localPosition = pos;
			}
			
			for (int i = 0; i < 4; ++i)
			{
				PlayerSlot _player = m_gameSession.GetPlayer(i);

				if (_player.SlotState == PlayerSlot.PlayableState.InGame)
				{
					rumbleOn = true;
					// In-game slots rumble on every shaking frame.
					_player.AssignedInput.SetRumble(0.2f, 0.0f);
				}
			}

			// While the game is paused or a special is playing, rumble is stopped and the shake
			// holds its current positions.
			while (StageController.IsGamePaused || StageController.SpecialInAction)
			{
				if (rumbleOn)
				{
					for (int i = 0; i < 4; ++i)
					{
						PlayerSlot _player = m_gameSession.GetPlayer(i);
						
						if (_player.SlotState == PlayerSlot.PlayableState.InGame)
						{
							_player.AssignedInput.SetRumble(0.0f, 0.0f);
						}
					}

					rumbleOn = false;
				}

				yield return null;
			}

			yield return null;
		}
		
		// Start positions are restored, and rumble is stopped for every slot that has an input,
		// not only in-game ones.
		for (int i = 0; i < m_shakeableObjectsList.Length; ++i)
		{
			if (m_shakeableObjectsList[i] == null)
			{
				continue;
			}
			
			m_shakeableObjectsList[i].transform.localPosition = iniPos[i];
		}

		for (int i = 0; i < 4; ++i)
		{
			PlayerSlot _player = m_gameSession.GetPlayer(i);
			
			if (_player.AssignedInput != null)
			{
				_player.AssignedInput.SetRumble(0.0f, 0.0f);
			}
		}
      
		m_inShakeCam = false;
	}

	/// <summary>
	/// Binds pending network HUDs. Each pending slot looks for the key "Slot_New_" plus its slot
	/// index, holding a photon view id, and the NormalPlayerController with that id. For example,
	/// slot 2 pending with "Slot_New_2" set to 1001 and a controller with view id 1001 gets bound
	/// and removed from the pending list.
	/// </summary>
	public void InGamePlayerPropertiesChanged(PhotonPlayer photonPlayer, ExitGames.Client.Photon.Hashtable aHT)
	{
		if (m_missingHUDInit.Count == 0)
		{
			for (int i = 0; i < 4; ++i) 
			{
				string _pKey = "Slot_New_" + i;

				if (aHT.ContainsKey(_pKey))
				{
					if (aHT[_pKey] is int && (int)aHT[_pKey] != m_playersNetworkID[i])
					{
					}
				}
			}
		}

		// Works over a copy, so bound slots can be removed from m_missingHUDInit inside the loop.
		PlayerSlot[] _missings = m_missingHUDInit.ToArray();
		NormalPlayerController[] controllerArr = FindObjectsOfType<NormalPlayerController>();
		
		for (int i = 0; i < _missings.Length; ++i)
		{
			string _pKey = "Slot_New_" + _missings[i].SlotIdx;
			Debug.Log("Searching for key " + _pKey);

			if (aHT.ContainsKey(_pKey))
			{
				Debug.Log("key " + _pKey + " found");
				object _pClassObj;
				aHT.TryGetValue(_pKey, out _pClassObj);

				if (_pClassObj is int)
				{
					int _pValue = (int)_pClassObj;
					
					NormalPlayerController _controller = null;
					
					for (int j = 0; j < controllerArr.Length; ++j) 
					{
						if (controllerArr[j].GetPhotonView().viewID == _pValue)
						{
							_controller = controllerArr[j];
						}
					}
					// If no controller has that view id yet, the slot stays pending and a later
					// call tries again.
					if (_controller == null)
					{
						continue;
					}
					
					// Mirrors the binding done in Awake's spawn callback, but without locking
					// input or applying upgrades, and it hides the slot's hit counter, which Awake
					// skipped.
					_missings[i].CreateVisibleSprite(_controller);
					m_playerHUDArr[_missings[i].SlotIdx].gameObject.SetActive(true);
					m_playerHUDArr[_missings[i].SlotIdx].SetTarget(m_gameSession.GetPlayer(_missings[i].SlotIdx));

					if (m_playerHUDArr[_missings[i].SlotIdx].playerController != null)
					{
						m_playerHUDArr[_missings[i].SlotIdx].playerController.RECEIVE_HIT += m_playerHUDArr[_missings[i].SlotIdx].OnPlayerHit;
						m_playerHUDArr[_missings[i].SlotIdx].playerController.StartSpecialAction += OnPlayerFullScreenSpecialStart;
						m_playerHUDArr[_missings[i].SlotIdx].playerController.EndSpecialAction += OnPlayerFullScreenSpecialEnd;
						m_playerHUDArr[_missings[i].SlotIdx].playerController.HIT_ALL_BOSSES += HitAllBosses;
						m_playerHUDArr[_missings[i].SlotIdx].playerController.HIT_ALL_ENEMIES += HitAllEnemies;
						m_playerHUDArr[_missings[i].SlotIdx].playerController.HIT_ALL_PLAYERS += HitAllPlayers;
						m_playerHUDArr[_missings[i].SlotIdx].playerController.SHAKE_CAM += OnShakeObjects;
						
						m_playersNetworkID[_missings[i].SlotIdx] = m_playerHUDArr[_missings[i].SlotIdx].playerController.GetPhotonView().viewID;

						m_playerHUDArr[_missings[i].SlotIdx].playerController.SetControllerNumber(_missings[i].SlotIdx);
						playerHitCounterArr[_missings[i].SlotIdx].SetActive(false);
					}

					m_missingHUDInit.Remove(_missings[i]);
					Debug.Log("HUD for network player at slot " + _missings[i].SlotIdx + " active now.");
				}
				else
				{
					// A value that is not an int is logged through as string, which gives null for
					// values of other types.
					Debug.Log("error parsing " + (_pClassObj as string));
				}
			}
			else
			{
				Debug.Log("no key " + _pKey + " found");
			}
		}
	}
	
	/// <summary>
	/// The leaving player's "MySlots" property is a semicolon list of slot numbers, e.g. "1;3"
	/// drops slots 1 and 3; entries that do not parse or fall outside 0..3 are skipped, and a
	/// missing or empty value does nothing.
	/// </summary>
	private void OnPhotonPlayerDisconnectedCallback(PhotonPlayer aPlayer, ExitGames.Client.Photon.Hashtable aHT) 
	{
		object _pKeyObj;
		aHT.TryGetValue("MySlots", out _pKeyObj);
		
		string _pSlots = _pKeyObj as string;
		if (string.IsNullOrEmpty(_pSlots))
		{
			return;
		}

		string[] _pKey = _pSlots.Split(new char[]{';'});
		for (int i = 0; i < _pKey.Length; ++i) 
		{
			int _pValue;
			if (!int.TryParse(_pKey[i], out _pValue) || _pValue < 0 || _pValue >= m_playersNetworkID.Length)
			{
				continue;
			}

			m_gameSession.GetPlayer(_pValue).DropFromGame();
		}
	}

	/// <summary>
	/// Inputs with no player id and network dummies are ignored. The slot is always queued, but if
	/// the popup is already open its title keeps naming the first queued slot.
	/// </summary>
	private void OnInputDisconnectedEvent(IPlatformInput aInput)
	{
		if (aInput.PlayerID < 0 || aInput is NetworkDummyInput)
		{
			return;
		}
		
		// Player number shown to the user is one-based, e.g. PlayerID 0 shows player 1.
		int _pNumber = aInput.PlayerID + 1;
		m_lostInputPlayer.Add(m_gameSession.GetPlayer(aInput.PlayerID));

		if (m_curViewState == ViewState.InputLostPopup)
		{
			return;
		}

		if (m_curViewState == ViewState.PausePopup)
		{
			// An open pause menu is closed through the normal resume path before the popup takes
			// over.
			OnResumeBtn();
		}

		// Presses are ignored for the first 1.5 seconds of the popup.
		m_inputLostTimeToTurnOn = 1.5f;

		inputLostTitleTxt.text = string.Format(LocalizationTool.GetText(LocalizedTextID.IDS_IN_GAME_LOST_INPUT), _pNumber);
		inputLostTitle_shadowTxt.text = inputLostTitleTxt.text;

		inputLostTitleTxt.Commit();
		inputLostTitle_shadowTxt.Commit();

		GUIState.CurSelectedItem = inputLostPopupDropBtn;
		GUIState.CurSelectedItem.selectorElement.SetActive(true);
		
		inputLostPanel.SetActive(true);

		m_curViewState = ViewState.InputLostPopup;
		
		// Only offline is the stage paused; online it keeps running while the popup is shown.
		if (controller != null && !GameState.isOnline)
		{
			controller.TogglePause(true);
		}
		
		if (audioPlayer != null)
		{
			audioPlayer.ChangeVolumeBGM(0.3f);
		}
	}

	/// <summary>
	/// Reconnects matter only while the popup is open; removing a slot that is not queued changes
	/// nothing, and an empty queue resumes the game.
	/// </summary>
	private void OnInputReconnectEvent(IPlatformInput aInput)
	{
		if (aInput.PlayerID < 0 || aInput is NetworkDummyInput)
		{
			return;
		}
		
		if (m_curViewState == ViewState.InputLostPopup)
		{
			m_lostInputPlayer.Remove(m_gameSession.GetPlayer(aInput.PlayerID));

			if (m_lostInputPlayer.Count == 0)
			{
				OnResumeBtn();
				inputLostPanel.SetActive(false);
			}
			else
			{
				inputLostTitleTxt.text = string.Format(LocalizationTool.GetText(LocalizedTextID.IDS_IN_GAME_LOST_INPUT), m_lostInputPlayer[0].SlotIdx + 1);
				inputLostTitle_shadowTxt.text = inputLostTitleTxt.text;
				
				inputLostTitleTxt.Commit();
				inputLostTitle_shadowTxt.Commit();
			}
		}
	}

	/// <summary>
	/// Only a restriction that begins during offline main play with no action running causes a
	/// pause, on behalf of the first in-game local slot, whose input is stored so the pause menu
	/// has an input to read; lifting the restriction does nothing here.
	/// </summary>
	private void OnAppConstrainedEvent(bool aIsRestricted)
	{
		if (aIsRestricted && m_curViewState == ViewState.Main && !ActionListManager.Instance.IsActionRunning && !GameState.isOnline)
		{
			for (int i = 0; i < 4; ++i)
			{
				if (m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame && !(m_gameSession.GetPlayer(i).AssignedInput is NetworkDummyInput))
				{
					m_pausedPlayerInput = m_gameSession.GetPlayer(i).AssignedInput;
					OnPauseBtn(m_gameSession.GetPlayer(i));

					break;
				}
			}
		}
	}

	/// <summary>
	/// Removes the static Photon subscription and the three platform registrations made in Awake.
	/// </summary>
	private void OnDestroy()
	{
		PhotonManager.OnPlayerDisconnectEvent -= OnPhotonPlayerDisconnectedCallback;

		PlatformEnvironment.UnregisterControllerConnectionEvent(OnInputReconnectEvent);
		PlatformEnvironment.UnregisterControllerDisconnectionEvent(OnInputDisconnectedEvent);
		PlatformEnvironment.UnregisterAppConstrainedEvent(OnAppConstrainedEvent);
	}
}
