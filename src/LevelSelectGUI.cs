/*
 * Runs the level-select screen both offline and in online play over Photon. Start unlocks stages
 * from the save or from room properties, dims locked main stages, picks the layout and button
 * style, starts the music and fades in. In Update, the offline player or the online master client
 * moves the selection through each stage's redirect lists and triggers start, back or shop.
 * Online, these actions first pass through SyncAction, which waits on NetworkEventManager. The
 * master streams its selection and action flags in OnPhotonSerializeView. Other clients store them
 * and replay them in Update. A coroutine blinks the selector against the stage label.
 */
using UnityEngine;
using System.Collections;

public class LevelSelectGUI : Photon.MonoBehaviour, IPunObservable {

	public LevelSelectController 	controller;

    /// <summary>
    /// availableStageList, selectedStageList and stageLabelList are all indexed by the same stage
    /// index, so they must share one order.
    /// </summary>
    public LevelDetail[] availableStageList;
    public GameObject[] selectedStageList;
    public tk2dTextMesh[] stageLabelList;

    public GameObject[] lockedStage7Icons;
    public GameObject[] lockedStage8Icons;

    [Header("Audios")]
	public AudioClip bgm;

    [Header("Fade Obj")]
    public tk2dSprite fadeObj;

    [Header("Platform Layout")]
    public GameObject mobileLayout;
    public GameObject standardLayout;

    [Header("Button Styles")]
    public GameObject dualShockStyleButtons;
    public GameObject xbox360StyleButtons;
    public GameObject xboxOneStyleButtons;
    public GameObject genericStyleButtons;

    [Header("Shop Buttons")]
    public GameObject shopLabel;
    public GameObject dualShockStyleShopBtn;
    public GameObject xbox360StyleShopBtn;
    public GameObject xboxOneStyleShopBtn;
    public GameObject genericStyleShopBtn;

    bool m_selectorEnabled;
    GameObject m_selector;
    float m_remainingBlinkTime;

    /// <summary>
    /// Index of the highlighted stage. On non-master clients it only follows
    /// m_receivedCurSelectedIdx.
    /// </summary>
    public int       m_curSelectedIdx;
    /// <summary>
    /// Values read from the master's stream. They are written only on non-master clients, and only
    /// while no SyncAction is running.
    /// </summary>
    int     m_receivedCurSelectedIdx;
    bool    m_receivedActionStart;
    bool    m_receivedActionBack;
    bool    m_receivedActionShop;
    /// <summary>
    /// Set when SyncAction begins. While it is set, further SyncAction calls exit at once and
    /// non-master clients stop reading the stream.
    /// </summary>
    bool    syncProcessing;

    Platform.IPlatformInput m_input;
    GameSession             m_gameSession;
    AudioPlayerMenus        m_audioPlayer;
    NetworkEventManager     m_networkEventManager;

    /// <summary>
    /// The subscription lives only while the component is enabled. A master switch during that time
    /// sends the player back to the title screen.
    /// </summary>
    void OnEnable() {
        PhotonManager.OnMasterClientSwitchedEvent += OnMasterClientSwitched;
    }

    void OnDisable() {
        PhotonManager.OnMasterClientSwitchedEvent -= OnMasterClientSwitched;
    }

    void Awake () {
        // The fade object starts visible and input blocked; FadeInScreen undoes both.
        fadeObj.gameObject.SetActive (true);
        GUIState.IsAllInputBlocked = true;
    }

	void Start () {
        m_curSelectedIdx = 0;
        m_receivedCurSelectedIdx = 0;
        // m_selector must be set before RefreshHUD, because RefreshHUD deactivates the previous
        // selector first.
        m_selector = selectedStageList [m_curSelectedIdx];
		m_selectorEnabled = true;
		RefreshHUD ();

        // An online client with no player 0 input falls back to the app owner's input.
        m_input = PlatformEnvironment.GetPlayerInput (0);
        if (m_input == null && GameState.isOnline) {
            m_input = PlatformEnvironment.GetAppOwnerInput ();
        }

        m_gameSession = FindObjectOfType<GameSession> ();

        m_networkEventManager = FindObjectOfType<NetworkEventManager> ();
        if (GameState.isOnline && m_networkEventManager != null) {
            m_networkEventManager.CurrentOnlineGameState = NetworkEventManager.OnlineGameState.LevelSelectScreen;
        }
		
		StartCoroutine (BlinkSelector ());

		SaveData saveData = PlatformEnvironment.GetAppOwnerSaveData ();
		if (saveData != null) {
            GameState.Level maxStageUnlocked = GameState.Level.None;
            if (GameState.isOnline) {
                // The boxed room property is unboxed to int before the cast to Level, because a
                // boxed value unboxes only to its exact type.
                maxStageUnlocked = (GameState.Level) (int) (PhotonNetwork.room.customProperties ["LastLevelUnlock"]);
            } else {
                maxStageUnlocked = saveData.GetStageProgressForDifficulty (GameState.currentDifficulty);
            }

            // Enum values double as list indices. With maxStageUnlocked at Level3, stages Level1
            // to Level3 are marked unlocked. Later ones keep their serialized flag and get their
            // sprites drawn at 30% alpha.
            for (GameState.Level i=GameState.Level.Level1 ; i<=GameState.Level.Level6 ; ++i) {
                if (i <= maxStageUnlocked) {
                    availableStageList [(int) i].isUnlocked = true;
                } else {
                    for (int j=0 ; j<availableStageList [(int) i].levelSprites.Length ; ++j) {
                        availableStageList [(int) i].levelSprites [j].color = new Color (1, 1, 1, 0.3f);
                    }
                }
            }
		}

        if (GameState.isOnline) {
            // Bonus stages 6 and 7 exist only in campaign mode. Online, a room property value of 1
            // unlocks each one.
            availableStageList [6].isUnlocked = GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN && (int) PhotonNetwork.room.customProperties ["LevelEX1Unlocked"] == 1;
            availableStageList [7].isUnlocked = GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN && (int) PhotonNetwork.room.customProperties ["LevelEX2Unlocked"] == 1;
        } else {
            // Offline, this line is reached even when saveData was null; the bonus stages then stay locked.
            availableStageList [6].isUnlocked = GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN && saveData != null && saveData.IsLevelEX1Unlocked ();
            availableStageList [7].isUnlocked = GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN && saveData != null && saveData.IsLevelEX2Unlocked ();
        }

        // Unlocked bonus stages lose their lock icons; locked ones keep the icons as placed in the
        // scene.
        if (availableStageList [6].isUnlocked) {
            for (int i=0 ; i<lockedStage7Icons.Length ; ++i) {
                lockedStage7Icons [i].SetActive (false);
            }
        }

        if (availableStageList [7].isUnlocked) {
            for (int i=0 ; i<lockedStage8Icons.Length ; ++i) {
                lockedStage8Icons [i].SetActive (false);
            }
        }

        // Only mobile changes the layout; other platforms keep the scene's active layout.
        if (Application.isMobilePlatform) {
            mobileLayout.SetActive (true);
            standardLayout.SetActive (false);
        }

        // All button styles are switched off first, so exactly one style is active after the
        // platform check below.
        dualShockStyleButtons.SetActive (false);
        xbox360StyleButtons.SetActive (false);
        xboxOneStyleButtons.SetActive (false);
        genericStyleButtons.SetActive (false);

        // The shop label and every shop button style are shown only in campaign mode.
        shopLabel.SetActive (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN);
        xbox360StyleShopBtn.SetActive (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN);
        xboxOneStyleShopBtn.SetActive (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN);
        dualShockStyleShopBtn.SetActive (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN);
        genericStyleShopBtn.SetActive (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN);
        
        if (Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.PS3 || Application.platform == RuntimePlatform.PSP2) {
            dualShockStyleButtons.SetActive (true);
        } else if (Application.platform == RuntimePlatform.XboxOne) {
            xboxOneStyleButtons.SetActive (true);
        } else {
            genericStyleButtons.SetActive (true);
        }

        m_audioPlayer = AudioPlayerMenus.Instance;
		m_audioPlayer.PlayBGM (bgm, true);

        StartCoroutine (FadeInScreen ());
	}

	/// <summary>
	/// Input is ignored while blocked. The offline player or online master acts directly. Other
	/// online clients replay what the master streamed. Each branch handles at most one action per
	/// frame.
	/// </summary>
	void Update () {
        if (GUIState.IsAllInputBlocked) { 
            return; 
        } else if (!GameState.isOnline || (GameState.isOnline && PhotonNetwork.isMasterClient)) {
            // The checks run in a fixed order: right, left, up, down, action, back, shop. The
            // first match wins.
            if (m_input.RightPressed) {
                ChooseRedirection (availableStageList [m_curSelectedIdx].rightRedirect);
            } else if (m_input.LeftPressed) {
                ChooseRedirection (availableStageList [m_curSelectedIdx].leftRedirect);
            } else if (m_input.UpPressed) {
                ChooseRedirection (availableStageList [m_curSelectedIdx].upRedirect);
            } else if (m_input.DownPressed) {
                ChooseRedirection (availableStageList [m_curSelectedIdx].downRedirect);
            } else if (m_input.GUIActionPress || m_input.StartPress) {
                // The flag is set before acting so the master's stream carries the start action to
                // the other clients.
                m_receivedActionStart = true;
                if (!GameState.isOnline) {
                    OnLevelSelected ();
                } else {
                    StartCoroutine (SyncAction (true, false, false));
                }
            } else if (m_input.GUIBackPress) {
                m_receivedActionBack = true;
                if (!GameState.isOnline) {
                    OnBackBtn ();
                } else {
                    StartCoroutine (SyncAction (false, true, false));
                }
            } else if (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN) {
                // In campaign mode, the raw Y button or the kick input opens the shop.
                if (m_input.GetRawButtonPressed (Platform.XInputButton.Y) || m_input.KickPressed) {
                    m_receivedActionShop = true;
                    if (!GameState.isOnline) {
                        OnShopBtn ();
                    } else {
                        StartCoroutine (SyncAction (false, false, true));
                    }
                }
            }
        } else if (GameState.isOnline && !PhotonNetwork.isMasterClient) {
            // A pending selection change is applied before any action flag. Each action flag is
            // cleared once its SyncAction has started.
            if (m_receivedCurSelectedIdx != m_curSelectedIdx) {
                OnStageBtn (m_receivedCurSelectedIdx);
            } else if (m_receivedActionStart) {
                StartCoroutine (SyncAction (true, false, false));
                m_receivedActionStart = false;
            } else if (m_receivedActionBack) {
                StartCoroutine (SyncAction (false, true, false));
                m_receivedActionBack = false;
            } else if (m_receivedActionShop) {
                StartCoroutine (SyncAction (false, false, true));
                m_receivedActionShop = false;
            }
        }
	}

	/// <summary>
	/// The stage buttons do nothing on online non-master clients, whose selection comes only from
	/// the master.
	/// </summary>
	void OnStage1Btn () {
        if (GameState.isOnline && !PhotonNetwork.isMasterClient) return;
		OnStageBtn (0);
	}

    void OnStage2Btn () {
        if (GameState.isOnline && !PhotonNetwork.isMasterClient) return;
		OnStageBtn (1);
	}

    void OnStage3Btn () {
        if (GameState.isOnline && !PhotonNetwork.isMasterClient) return;
		OnStageBtn (2);
	}

    void OnStage4Btn () {
        if (GameState.isOnline && !PhotonNetwork.isMasterClient) return;
		OnStageBtn (3);
	}

    void OnStage5Btn () {
        if (GameState.isOnline && !PhotonNetwork.isMasterClient) return;
		OnStageBtn (4);
	}

    void OnStage6Btn () {
        if (GameState.isOnline && !PhotonNetwork.isMasterClient) return;
		OnStageBtn (5);
	}

    void OnBonusStage1Btn () {
        if (GameState.isOnline && !PhotonNetwork.isMasterClient) return;
        OnStageBtn (6);
    }

    void OnBonusStage2Btn () {
        if (GameState.isOnline && !PhotonNetwork.isMasterClient) return;
        OnStageBtn (7);
    }

	/// <summary>
	/// Input is refused while blocked or when the input is a network dummy. The index must be in
	/// range and unlocked. Picking the already selected stage confirms it. Any other stage hides
	/// the old label, moves the selection, shows the selector, resets the blink timer and plays a
	/// click.
	/// </summary>
	void OnStageBtn (int aStageIdx) {
        if (GUIState.IsAllInputBlocked || (m_input is Platform.NetworkDummyInput)) { 
            return; 
        } else if (aStageIdx < availableStageList.Length && availableStageList [aStageIdx].isUnlocked) {
            if (m_curSelectedIdx == aStageIdx) {
                OnLevelSelected ();
            } else {
                stageLabelList [m_curSelectedIdx].gameObject.SetActive (false);
                m_curSelectedIdx = aStageIdx;
				m_selectorEnabled = true;
				RefreshHUD ();
                m_audioPlayer.PlayButtonSfx();
            } 
        }
	}

    /// <summary>
    /// The first unlocked entry in the list wins, so list order sets priority. For a list of a
    /// locked stage 7 then stage 3, the selection moves to stage 3. If none is unlocked, the
    /// selection stays put.
    /// </summary>
    void ChooseRedirection (LevelDetail[] aList) {
        for (int i=0 ; i<aList.Length ; ++i) {
            if (aList [i].isUnlocked) {
                OnStageBtn (aList [i].idx);
                break;
            }
        }
    }

    /// <summary>
    /// In Versus mode the scene name gets a "Versus_" prefix, so "X" becomes "Versus_X". Offline,
    /// continue data records the stage, sets used-super for every stage but the first, clears
    /// new-game-plus, and is enabled only for main stages 0 to 5. The chosen scene is stored in
    /// SaveScreenController.NextLevel before loading SaveGameScene.
    /// </summary>
    void OnLevelSelected () {
        if (availableStageList [m_curSelectedIdx].isUnlocked) {
            m_audioPlayer.PlaySelectedSfx ();
            GUIState.IsAllInputBlocked = true;

            SaveScreenController.NextLevel = GameState.currentPlayMode == GameState.Game_Mode.VERSUS ? "Versus_" + availableStageList [m_curSelectedIdx].sceneToLoad : availableStageList [m_curSelectedIdx].sceneToLoad;

            if (!GameState.isOnline) {
                PlatformEnvironment.GetAppOwnerSaveData ().GetContinueData ().SetCurStage ((GameState.Level) m_curSelectedIdx);
                PlatformEnvironment.GetAppOwnerSaveData ().GetContinueData ().SetUsedSuper (m_curSelectedIdx != 0);
                PlatformEnvironment.GetAppOwnerSaveData ().GetContinueData ().SetNewGamePlus (false);
                if (m_curSelectedIdx <= 5) {
                    PlatformEnvironment.GetAppOwnerSaveData ().GetContinueData ().EnableData ();
                }
            }

            if (GameState.isOnline && PhotonNetwork.isMasterClient) {
                // Only the online master writes the chosen level to the event manager.
                m_networkEventManager.CurrentLevel = (GameState.Level) m_curSelectedIdx;
            }
            
            StartCoroutine (ChangeToScene("SaveGameScene"));
        }
    }

    /// <summary>
    /// Also reached from SyncAction and on a master switch. In every case it obeys the same blocked
    /// and dummy-input checks.
    /// </summary>
    void OnBackBtn () {
        if (GUIState.IsAllInputBlocked || (m_input is Platform.NetworkDummyInput)) { return; }
        StartCoroutine (ChangeToScene("TitleScreen"));
    }

    void OnShopBtn () {
        if (GUIState.IsAllInputBlocked || (m_input is Platform.NetworkDummyInput)) { return; }
        if (GameState.isOnline) {
            m_networkEventManager.CurrentOnlineGameState = NetworkEventManager.OnlineGameState.ComboShopScene;
        }
        // The level-select screen is stored in SaveScreenController.NextLevel before the shop
        // scene loads.
        SaveScreenController.NextLevel = "LevelSelectScreen";
        StartCoroutine (ChangeToScene ("ComboShopScene"));
    }

	/// <summary>
	/// The selector and the stage label alternate: the selector shows when m_selectorEnabled is
	/// true, the label when it is false. Each refresh restarts the 0.5 s blink timer.
	/// </summary>
	void RefreshHUD () {
        m_selector.SetActive (false);
        m_selector = selectedStageList [m_curSelectedIdx];
		m_selector.SetActive (m_selectorEnabled);
        stageLabelList [m_curSelectedIdx].gameObject.SetActive (!m_selectorEnabled);
		m_remainingBlinkTime = 0.5f;
	}

	/// <summary>
	/// The timer counts down by frame time. Once it drops below zero the selector toggles, and
	/// RefreshHUD resets the timer to 0.5. The selector therefore flips roughly every half second,
	/// and moving the selection restarts that cycle.
	/// </summary>
	IEnumerator BlinkSelector () {
		while (true) {
			if (m_remainingBlinkTime < 0) {
				m_selectorEnabled = !m_selectorEnabled;
				RefreshHUD ();
			}

			yield return null;
			m_remainingBlinkTime -= Time.deltaTime;
		}
	}

    /// <summary>
    /// Input is released only after the 0.4 s fade-in has finished.
    /// </summary>
    IEnumerator FadeInScreen () {
        yield return StartCoroutine (GUIState.QuickFadeInScreen (fadeObj, 0.4f));
        fadeObj.gameObject.SetActive (false);
        GUIState.IsAllInputBlocked = false;
    }

    /// <summary>
    /// Input is blocked before the fade-out begins so no action can start during the 0.2 s fade.
    /// </summary>
    IEnumerator FadeOutScreen () {
        GUIState.IsAllInputBlocked = true;
        fadeObj.gameObject.SetActive (true);
        yield return StartCoroutine (GUIState.QuickFadeOutScreen (fadeObj, 0.2f));
    }

    /// <summary>
    /// The scene loads only once the fade-out has completed.
    /// </summary>
    IEnumerator ChangeToScene(string aScene) {
        yield return StartCoroutine (FadeOutScreen());
        controller.LoadLevel (aScene);
    }

    /// <summary>
    /// The event manager's sync starts, then this waits one frame. It waits for IsSyncDone, resets
    /// the sync, and waits for IsSyncReleased. Only then does it perform one action, with start
    /// taking priority over back and back over shop.
    /// </summary>
    IEnumerator SyncAction(bool startPress, bool backPress, bool shopPress) {
        if (syncProcessing) { yield break; }
        syncProcessing = true;

        StartCoroutine (m_networkEventManager.StartSyncState());
        yield return null;

        while (!m_networkEventManager.IsSyncDone) {
            yield return null;
        }

        m_networkEventManager.ResetSyncGameplay ();
        while (!m_networkEventManager.IsSyncReleased) {
            yield return null;
        }

        if (startPress) {
            OnLevelSelected ();
        } else if (backPress) {
            OnBackBtn ();
        } else if (shopPress) {
            OnShopBtn ();
        }
    }

    /// <summary>
    /// The master writes the index and three action flags in a fixed order. Receivers must read
    /// them in that same order and with the same types. Non-master clients skip reading while a
    /// sync is in progress.
    /// </summary>
    public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
        if (PhotonNetwork.isMasterClient) {
            stream.SendNext (m_curSelectedIdx);
            stream.SendNext (m_receivedActionStart);
            stream.SendNext (m_receivedActionBack);
            stream.SendNext (m_receivedActionShop);
        } else if (!syncProcessing) {
            m_receivedCurSelectedIdx = (int) stream.ReceiveNext ();
            m_receivedActionStart = (bool) stream.ReceiveNext ();
            m_receivedActionBack = (bool) stream.ReceiveNext ();
            m_receivedActionShop = (bool) stream.ReceiveNext ();
        }
    }

    /// <summary>
    /// Any change of master client during level select leads back to the title screen, subject to
    /// OnBackBtn's input checks.
    /// </summary>
    void OnMasterClientSwitched (PhotonPlayer newMasterClient) {
        OnBackBtn ();
    }
}
