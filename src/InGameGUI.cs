/*
 * Runs the in-stage interface. It drives per-slot player and enemy HUDs, the stage timer, drop-in
 * joining, the pause, options, exit and lost-controller dialogs, the game-over sequence, and the
 * full-screen effects of specials, flashes and screen shake. Awake picks the bonus level online.
 * Init then finds or creates the GameSession, builds one HUD per reference point, spawns local
 * players through the StageController and hooks their hit, special, shake and item events, and
 * StartGame hides popups and collects shakeable objects. Update is a state machine on
 * m_curViewState: online it stays in InitHUD until InGamePlayerPropertiesChanged has bound every
 * remote slot's HUD, then syncs before reaching Main, while offline it goes straight to Main. The
 * pause, options and exit popups share the static GUIState selection and input-block flags, and
 * they read confirm and back presses from m_pausedPlayerInput, the input that opened them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Platform;
using GalbeLor.Tools.Localization;

public class InGameGUI : MonoBehaviour
{
    /// <summary>
    /// Hidden when a full-screen special or a flash starts, and enabled again by
    /// OnFullScreenSpriteAnimationCompleted and OnFlashFinish. Elements are used without null
    /// checks, so every entry must stay assigned.
    /// </summary>
    public List<GameObject> foregroundObjsList = new List<GameObject>();

    /// <summary>
    /// Source of player spawning, the stage timer, pausing and the enemy, boss and player lists.
    /// Init, StartGame and the timer part of Update skip their work when it is null. The game-over
    /// branch of Update, OnTimeOver, OnChangeFriendlyFireOption, the special start and end handlers
    /// and MakeFlash use it directly, so scenes that reach those paths must assign it.
    /// </summary>
    public StageController controller;
    /// <summary>
    /// The pause, options and special handlers check this for null. AnimateGameOver, FadeExit,
    /// UpdateGameOverScreen and OnSkipGameOverBtn use it directly, and their exit gates wait for
    /// its IsPlayingBGM to turn false.
    /// </summary>
    public AudioPlayer audioPlayer;

    /// <summary>
    /// Slots found in Init whose input is a NetworkDummyInput. Their character is spawned by
    /// another client, so HUD binding waits until InGamePlayerPropertiesChanged finds the matching
    /// photon view and removes the slot from this list. Online, Update stays in InitHUD until the
    /// list is empty, and the first level event is enabled only when it is empty.
    /// </summary>
    public List<PlayerSlot> m_missingHUDInit = new List<PlayerSlot>();

    #region Variables
    /// <summary>
    /// Update switches on this value. The online start runs InitHUD, then SyncPlayers for one
    /// frame, then WaitingRPC, then Main. Offline, InitHUD moves to Main on the first frame. Popup
    /// states are entered by the On*Btn handlers and the input and app-constraint events.
    /// </summary>
    public enum ViewState { InitHUD, SyncPlayers, WaitingRPC, Main, PausePopup, PlayerFullScreenSpecial, ExitConfirmPopup, InputLostPopup, OptionsPopup, GameOver}
    private ViewState m_curViewState;
    /// <summary>
    /// The setter changes only the value and does none of the panel, selector or pause work that
    /// the button handlers do alongside their state changes.
    /// </summary>
    public ViewState CurrentGameState
    {
        get{ return m_curViewState; }
        set{ m_curViewState = value; }
    }

    [Header("Panes")]
    public GameObject mainPanel;
    public GameObject pausePopupPanel;
    public GameObject exitConfirmPopupPanel;
    public GameObject gameOverPanel;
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
    /// Countdown set to 1.5 seconds when the lost-input dialog opens. UpdateInputLostDialog accepts
    /// an action press only once this has dropped below zero, so a button already held when the
    /// controller vanished cannot trigger Drop at once.
    /// </summary>
    private float m_inputLostTimeToTurnOn = 0.0f;

    [Header("Exit Confirm Dialog")]
    public GUIButtonDispatcher exitPopupConfirmBtn;
    public GUIButtonDispatcher exitPopupCancelBtn;
    public tk2dSprite exitFadeObj;

    [Header("Options Dialog")]
    public GUIMenuItem optionsItemVolumeBGM;
    public GUIMenuItem optionsItemVolumeSFX;
    public GUIMenuItem optionsFriendlyFire;
    public tk2dTextMesh volumeBGMOption;
    public tk2dTextMesh volumeSFXOption;
    public tk2dTextMesh friendlyFireOption;
    public GUIButtonDispatcher optionsBackBtn;

    /// <summary>
    /// Highlighted row of the options popup. OnOptionsBtn sets it to the BGM row, and
    /// UpdateOptionsPopup dereferences it, so the OptionsPopup state must only be entered through
    /// OnOptionsBtn.
    /// </summary>
    private GUIMenuItem curOptionsItem;

    [Header("Game Over Panel")]
    public GameObject gameOverCurtainFull;
    public tk2dSlicedSprite gameOverCurtainBG;
    public tk2dSpriteAnimator gameOverLeftSpotlight;
    public tk2dSpriteAnimator gameOverRightSpotlight;
    public tk2dSprite gameOver_GameW;
    public tk2dSprite gameOver_OverW;
    public tk2dSpriteAnimator gameOverAnimTxt;
    public AudioClip gameOverClip;

    [Header("HUD")]
    public GameObject playerHUDPrefab;
    public GameObject enemyHUDPrefab;
    public GameObject bossHUDReference;

    /// <summary>
    /// Slot-indexed arrays. Init walks playerHUDReferencePointArr and uses the same index for
    /// playerHUDStateTxtArr, playerHitCounterArr, playerSelectArr and GetPlayer(i), so each must be
    /// at least as long as this array.
    /// </summary>
    public Transform[] playerHUDReferencePointArr;
    public tk2dTextMesh[] playerHUDStateTxtArr;

    public GameObject[] playerHitCounterArr;
    public tk2dTextMesh[] playerHitCountTxtArr;

    /// <summary>
    /// One enemy HUD per entry. The enemy HUD at index i listens to the hit events of the player in
    /// slot i, and the length of this array also bounds the alive check in Update.
    /// </summary>
    public Transform[] playerEnemyHUDReferencePointArr;

    public InGameCharSelectSlot[] playerSelectArr;

    public tk2dTextMesh stageTimerTxt;
    /// <summary>
    /// Chosen in Init from the current language between the _br and _en objects and toggled only by
    /// the StageController bora callbacks. The left variant may be null.
    /// </summary>
    private GameObject boraSign;
    private GameObject boraSignLeft;
    public GameObject goSign_br;
    public GameObject goSign_en;
    public GameObject goSignLeft_br;
    public GameObject goSignLeft_en;

    [Header("Super Power Full Screen")]
    public tk2dSpriteAnimator fullScreenSpecialsAnimator;
    public tk2dSprite fullScreenSpecialsSprite;

    [Header("Misc")]
    public tk2dTextMesh animatedLoadingTxt;
    public GUIInputHelper inputHelper;
    public AudioSource btnMoveSfx;
    public AudioSource btnSelectSfx;
    public VisibleInFrustum firstLevelEvent;

    /// <summary>
    /// Optional listener called last in OnFlashFinish, after players, enemies, music and the timer
    /// have been restored.
    /// </summary>
    public Action FLASH_FINISH;

    private GameSession m_gameSession;
    private MasterInput m_masterInput;

    /// <summary>
    /// Index is the slot index. Entries are created for every slot and deactivated for slots not in
    /// game, so later code can always index them.
    /// </summary>
    private PlayerHUD[] m_playerHUDArr;
    private EnemyHUD[] m_enemyHUDArr;

    /// <summary>
    /// Accumulates deltaTime in Main. Once it passes 0.8 seconds it is reset to zero, blinkVisible
    /// flips and the slot state texts are refreshed, so the Continue counter text also updates at
    /// that rate.
    /// </summary>
    private float m_playerStateTxtBlinkTime = 0.0f;
    /// <summary>
    /// Timer value from the previous Main frame. A drop from this to 5 or less plays the warning
    /// beep. Init seeds it so the first frame does not count as a drop.
    /// </summary>
    private int m_stageTimerLastValue;
    private bool blinkVisible;
    /// <summary>
    /// Set when a special's full-screen animation starts and cleared by the completion handler.
    /// AnimatePlayerFullScreenSpecial polls it to know when to restore the HUD.
    /// </summary>
    private bool isPlayingFullScreenSpecialAnimation;

    /// <summary>
    /// Photon view ID of each slot's character, written only when online.
    /// </summary>
    private int[] m_playersNetworkID = new int[4];
    /// <summary>
    /// Filled once in StartGame from the "Shakeable" tag. m_shakeObjectsIniPosY is allocated with
    /// the same length so the two arrays stay parallel by index.
    /// </summary>
    private GameObject[] m_shakeableObjectsList;
    private AttackInfo m_currentSpecial;
    /// <summary>
    /// True while AnimateShake runs. OnShakeObjects uses it to stop the running shake and restore
    /// positions before starting a new one.
    /// </summary>
    private bool m_inShakeCam = false;
    private Coroutine m_shakeCoroutine;
    private float[] m_shakeObjectsIniPosY;
    /// <summary>
    /// Shake length in seconds and peak upward offset in local units, used by AnimateShake.
    /// </summary>
    private float f_shakeTime = 0.6f;
    private float f_shakeOffSet = 1.0f;
    private NetworkEventManager m_networkEventManager; 

    /// <summary>
    /// Filled by reference by MasterInput.StartPress, or set by OnAppConstrainedEvent. The pause,
    /// options and exit popups read confirm, back and Start only from this input. Online,
    /// DelayedResume uses it to find the slot to unlock.
    /// </summary>
    private IPlatformInput m_pausedPlayerInput;
    /// <summary>
    /// Queue of slots whose controller disconnected. The dialog title shows the first entry, and
    /// Drop removes entries from index 0.
    /// </summary>
    private List<PlayerSlot> m_lostInputPlayer;
    #endregion

    /// <summary>
    /// True from the frame Update finds no slot alive. AnimateGameOver is still running at that
    /// point and sets the state again when it ends.
    /// </summary>
    public bool IsGameOver
    {
        get { return (m_curViewState == ViewState.GameOver); }
    }


    /// <summary>
    /// Subscribes while enabled and unsubscribes in OnDisable, so the static StageController event
    /// never calls into a disabled or destroyed component.
    /// </summary>
    void OnEnable()
    {
        StageController.OnTimeUp += OnTimeOver;
    }
    void OnDisable()
    {
        StageController.OnTimeUp -= OnTimeOver;
    }

    /// <summary>
    /// Awake runs Init and then StartGame. Online it must first find the NetworkEventManager,
    /// because Init writes its CurrentOnlineGameState.
    /// </summary>
    void Awake()
    {
        if (GameState.isOnline)
        {
            m_networkEventManager = FindObjectOfType<NetworkEventManager>();
            if (PhotonNetwork.isMasterClient)
            {
                // The "NextLevel" room property holds the level as an int, the form GetItem
                // writes, so it is unboxed to int before the cast to the enum.
                ExitGames.Client.Photon.Hashtable tempHash = PhotonNetwork.room.customProperties;
                GameState.Level tempLevel = GameState.Level.None;
                if (tempHash.ContainsKey("NextLevel"))
                {
                    tempLevel = (GameState.Level)(int)tempHash["NextLevel"];
                }

                // Only the two bonus levels are forwarded. Any other value, or a missing key
                // (which gives None), leaves the manager's CurrentLevel unchanged.
                if (tempLevel == GameState.Level.LevelEX1 || tempLevel == GameState.Level.LevelEX2)
                {
                    m_networkEventManager.CurrentLevel = tempLevel;
                }
            }
        }

        m_curViewState = ViewState.InitHUD;

        // The loading text keeps animating until its parent is hidden, offline at the end of Init
        // when the first level event applies, and online once the sync finishes in WaitingRPC.
        StartCoroutine(GUIState.AnimateLoadingText(animatedLoadingTxt));

        Init();
        StartGame();
    }

    private PlayerController controllerMakeSpecial;
    CameraTargetController m_cameraTargetController;

    /// <summary>
    /// Builds the HUD for all slots. In-game slots with local input are spawned through the
    /// controller, and HUD binding and event hookup happen in the spawn callback. Remote slots are
    /// queued in m_missingHUDInit, and the other slots get a join, selection or game-over text.
    /// Afterwards the GUI and touch joystick are parented to the camera, the language-specific sign
    /// is chosen, and the stage and platform events are registered.
    /// </summary>
    public void Init()
    {
        m_gameSession = FindObjectOfType<GameSession>();

        // A default session is created when none exists in the scene, so the GetPlayer calls below
        // always have a session.
        if(m_gameSession == null)
        {
            m_gameSession = GameSession.CreateDefault();
        }

        // Online, this relies on Awake having found m_networkEventManager before Init runs.
        m_gameSession.InitGameSession();
        if (GameState.isOnline)
        {
            m_networkEventManager.CurrentOnlineGameState = NetworkEventManager.OnlineGameState.StartingGameplay;
        }

        // Kept for AddNewPlayerInGame, which hands it the updated slot list so the camera follows
        // players who join later.
        m_cameraTargetController = FindObjectOfType<CameraTargetController>();

        m_masterInput = PlatformEnvironment.GetMasterInput();

        // Both HUD arrays take their size from the reference points, so the scene sets the number
        // of HUDs.
        m_playerHUDArr = new PlayerHUD[playerHUDReferencePointArr.Length];
        m_enemyHUDArr = new EnemyHUD[playerEnemyHUDReferencePointArr.Length];

        // Capacity of four matches the four-slot loops used elsewhere in this class.
        m_lostInputPlayer = new List<PlayerSlot>(4);

        gameOverPanel.SetActive(false);
        inputLostPanel.SetActive(false);

        SaveData.Preferences preferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
        btnMoveSfx.volume = preferences.VolumeSFX;
        btnSelectSfx.volume = preferences.VolumeSFX;
        // Preferences store volume as a 0 to 1 fraction, shown as a whole percentage. For example,
        // 0.7 becomes "70%".
        volumeBGMOption.text = Mathf.RoundToInt(100.0f * preferences.VolumeBGM) + "%";
        volumeBGMOption.Commit();
        volumeSFXOption.text = Mathf.RoundToInt(100.0f * preferences.VolumeSFX) + "%";
        volumeSFXOption.Commit();

        friendlyFireOption.text = preferences.FriendlyFireEnabled ? LocalizationTool.GetText(LocalizedTextID.IDS_OPTIONS_ENABLED) : LocalizationTool.GetText(LocalizedTextID.IDS_OPTIONS_DISABLED);
        friendlyFireOption.Commit();

        // Only used inside the controller != null branch below, to make sure each spawned
        // character's audio bank is loaded.
        MasterAudioBank bankMaster = FindObjectOfType(typeof(MasterAudioBank)) as MasterAudioBank;     

        // Enemy HUDs are spawned at their reference points, parented there so they move with the
        // camera-attached GUI, and hidden until a hit event shows them.
        for(int i = 0; i < playerEnemyHUDReferencePointArr.Length; i++)
        {
            m_enemyHUDArr[i] = (Instantiate(enemyHUDPrefab, playerEnemyHUDReferencePointArr[i].position, Quaternion.identity) as GameObject).GetComponent<EnemyHUD>();
            m_enemyHUDArr[i].transform.parent = playerEnemyHUDReferencePointArr[i];
            m_enemyHUDArr[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < playerHUDReferencePointArr.Length; i++)
        {
            m_playerHUDArr[i] = (Instantiate(playerHUDPrefab, playerHUDReferencePointArr[i].position, Quaternion.identity) as GameObject).GetComponent<PlayerHUD>();
            m_playerHUDArr[i].transform.parent = playerHUDReferencePointArr[i];
            
            // Only slots already in game get a character now. Slots waiting to join or still
            // choosing one are handled in Update.
            if(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
            {
                playerHUDStateTxtArr[i].gameObject.SetActive(false);

                //	When on Offline this will Complete the instantiation on start
                //	When on Online the instantiation of the player is delayed

                if (controller != null)
                {
                    // The lambda below may run after this loop has moved on. It captures this
                    // per-iteration copy, because the loop variable i is one variable shared by
                    // all iterations.
                    int curIdx = i;
                    //Added To Make Sure Audio Bank is Instiated When on Game
                    AudioBank.BANK_ID eBankID = bankMaster.FindIDForCharacter(m_gameSession.GetPlayer(curIdx).ChosenCharacter);
                    AudioBank tCurBAnk = bankMaster.GetAudioBank(eBankID);

                    // A bank that is not loaded yet is loaded from Resources under "AudioBanks/"
                    // and added to the master list, so later lookups by ID find it.
                    if (tCurBAnk == null)
                    {
                        tCurBAnk = Resources.Load<AudioBank>("AudioBanks/" + bankMaster.BankNameFor(eBankID));
                        bankMaster.list_audioBanks.Add(tCurBAnk);
                    }

                    // Remote players are spawned by their own client. The continue also skips the
                    // hit-counter and selector reset at the end of the loop, which
                    // InGamePlayerPropertiesChanged does itself once the character is found.
                    if (m_gameSession.GetPlayer(curIdx).AssignedInput is NetworkDummyInput)
                    {
                        m_missingHUDInit.Add(m_gameSession.GetPlayer(curIdx));
                        continue;
                    }

                    controller.InstantiatePlayer
                    (
                        m_gameSession.GetPlayer(curIdx).ChosenCharacter,
                        m_gameSession.GetPlayer(curIdx),
                        m_gameSession.GetPlayer(curIdx).ChosenCharacter.resourcePath,
                        (playerController) =>
                        {
                            m_gameSession.GetPlayer(curIdx).CreateVisibleSprite(playerController);
                            m_playerHUDArr[curIdx].SetTarget(m_gameSession.GetPlayer(curIdx));
                            // HUD events are wired only when SetTarget produced a controller. The
                            // upgrade and friendly-fire setup after this block uses the callback's
                            // own playerController argument.
                            if (m_playerHUDArr[curIdx].playerController != null)
                            {
                                m_playerHUDArr[curIdx].playerController.CONFIRM_HIT += m_enemyHUDArr[curIdx].OnEnemyHit;
                                m_playerHUDArr[curIdx].playerController.RECEIVE_HIT += m_enemyHUDArr[curIdx].OnPlayerHit;
                                m_playerHUDArr[curIdx].playerController.RECEIVE_HIT += m_playerHUDArr[curIdx].OnPlayerHit;
                                m_playerHUDArr[curIdx].playerController.StartSpecialAction += OnPlayerFullScreenSpecialStart;
                                m_playerHUDArr[curIdx].playerController.EndSpecialAction += OnPlayerFullScreenSpecialEnd;
                                m_playerHUDArr[curIdx].playerController.HIT_ALL_BOSSES += HitAllBosses;
                                m_playerHUDArr[curIdx].playerController.HIT_ALL_ENEMIES += HitAllEnemies;
                                m_playerHUDArr[curIdx].playerController.HIT_ALL_PLAYERS += HitAllPlayers;
                                m_playerHUDArr[curIdx].playerController.SHAKE_CAM += OnShakeObjects;
                                m_playerHUDArr[curIdx].playerController.GET_ITEM += GetItem;
                                // Locally spawned players start with locked input. Nothing in Init
                                // unlocks it.
                                m_playerHUDArr[curIdx].playerController.GetPlayerInput().InputLocked(true);

                            if (GameState.isOnline)
                            {
                                m_playersNetworkID[curIdx] = m_playerHUDArr[curIdx].playerController.GetPhotonView().viewID;
                                // Records which Photon player owns this slot, for the network
                                // manager's sync.
                                m_networkEventManager.SlotReserved[curIdx] = PhotonNetwork.player.ID;
                            }
                            m_playerHUDArr[curIdx].playerController.SetControllerNumber(curIdx);
                        }
                        // Upgrades come from this slot's save data for the chosen character. Combo
                        // index 0 is levelled by ComboKick and index 1 by ComboPunch.
                        SaveData.CharacterUpgrades chosenCharUpgrades = m_gameSession.GetPlayer(curIdx).PlayerSaveData.GetCharacterUpgrades(m_gameSession.GetPlayer(curIdx).ChosenCharacter.characterID);
                        playerController.ComboLevelUp(0, chosenCharUpgrades.ComboKick);
                        playerController.ComboLevelUp(1, chosenCharUpgrades.ComboPunch);
                        playerController.BlitzPunchLevelUp(chosenCharUpgrades.BlitzPunch);
                        playerController.BlitzKickLevelUp(chosenCharUpgrades.BlitzKick);
                        // Online, friendly fire follows the room's "FriendlyFire" property so all
                        // clients agree. Offline, it follows the local owner's preferences.
                        if (GameState.isOnline)
                        {
                            playerController.SetFriendlyFireOn((bool)PhotonNetwork.room.customProperties["FriendlyFire"]);
                        }
                        else
                        {
                            SaveData.Preferences playerPreferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
                            playerController.SetFriendlyFireOn(playerPreferences.FriendlyFireEnabled);
                        }
                    }
                        );
                }
            }
            else
            {
                // The HUD is hidden for every slot not in game, and the state text below explains
                // why.
                m_playerHUDArr[i].gameObject.SetActive(false);

                // The join prompt text depends on the runtime platform. It is committed here, and
                // Update's blink timer shows and hides it.
                if(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.WaitForJoin)
                {
                    if (Application.platform == RuntimePlatform.XboxOne)
                    {
                        playerHUDStateTxtArr[i].text = LocalizationTool.GetText(LocalizedTextID.IDS_HUD_PRESS_MENU);
                    }
                    else if (Application.platform == RuntimePlatform.PS4)
                    {
                        playerHUDStateTxtArr[i].text = LocalizationTool.GetText(LocalizedTextID.IDS_HUD_PRESS_OPTIONS);
                    }
                    else
                    {
                        playerHUDStateTxtArr[i].text = LocalizationTool.GetText(LocalizedTextID.IDS_HUD_PRESS_START);
                    }
                    playerHUDStateTxtArr[i].Commit();
                }
                else if(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.SelectingCharacter)
                {
                    // A slot still choosing a character gets its selector initialised, and the
                    // state text is hidden because the selector takes its place.
                    playerSelectArr[i].Init(m_gameSession, i);
                    playerHUDStateTxtArr[i].gameObject.SetActive(false);
                }
                else
                {
                    // Any other slot state shows the game-over text.
                    playerHUDStateTxtArr[i].text = LocalizationTool.GetText(LocalizedTextID.IDS_HUD_GAME_OVER);
                    playerHUDStateTxtArr[i].Commit();
                }
            }

            // Hit counters start hidden, and Update shows them once a combo exceeds one hit.
            playerHitCounterArr[i].SetActive(false);
            // The selector is visible only for slots in the SelectingCharacter state.
            playerSelectArr[i].gameObject.SetActive(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.SelectingCharacter);
        }

        // The GUI follows the main camera at a fixed local depth of 10, so HUD reference points
        // stay on screen as the camera moves.
        transform.parent = Camera.main.transform;
        transform.localPosition = new Vector3(0,0,10);

        // The touch joystick is also attached to the camera, keeping its own depth. Pause and game
        // over detach it, and DelayedResume attaches it again.
        if(TouchJoystickInput.Instance != null)
        {
            TouchJoystickInput.Instance.transform.parent = Camera.main.transform;
            TouchJoystickInput.Instance.transform.localPosition = new Vector3(0, 0, TouchJoystickInput.Instance.transform.localPosition.z);
            TouchJoystickInput.SetVisible(true);
        }

        // Portuguese uses the _br signs and every other language uses the _en ones.
        if (LocalizationTool.CurrentLanguage == Language.Portuguese)
        {
            boraSign = goSign_br;
            boraSignLeft = goSignLeft_br;
        }
        else
        {
            boraSign = goSign_en;
            boraSignLeft = goSignLeft_en;
        }
        // Ensure just one is active
        goSign_br.SetActive(false);
        // Both language variants start hidden. The left signs are optional, and the
        // UnityEngine.Object bool checks skip missing ones.
        goSign_en.SetActive(false);
        if (goSignLeft_br)
        {
            goSignLeft_br.SetActive(false);
        }
        if (goSignLeft_en)
        {
            goSignLeft_en.SetActive(false);
        }
        if (controller != null)
        {
            // Plain assignment replaces any handler already on these static delegates, so only the
            // most recently initialised GUI receives bora events.
            StageController.OnBoraOff = OnBoraDisable;
            StageController.OnBoraOn = OnBoraEnable;
            controller.SHAKE_CAM += OnShakeObjects;
            // Seeding with the current time means the first Main frame sees no drop and plays no
            // beep.
            m_stageTimerLastValue = controller.GetTimeLeft();
        }

        PhotonManager photonMan = Camera.main.GetComponent<PhotonManager>();
        // Offline, the first level event runs only when no remote HUD is pending, and the loading
        // text is hidden here. Online, both steps wait for the WaitingRPC state in Update.
        if(!EnableCheats.OverrideFirstEvent && firstLevelEvent != null && !GameState.isOnline)
        {
            firstLevelEvent.gameObject.SetActive(m_missingHUDInit.Count == 0);
            animatedLoadingTxt.transform.parent.gameObject.SetActive(false);
        }

        // Matched by the three unregister calls in OnDestroy.
        PlatformEnvironment.RegisterControllerConnectionEvent(OnInputReconnectEvent);
        PlatformEnvironment.RegisterControllerDisconnectionEvent(OnInputDisconnectedEvent);
        PlatformEnvironment.RegisterAppConstrainedEvent(OnAppConstrainedEvent);
    }

    /// <summary>
    /// Runs once after Init. It closes every popup and the special animator, records the shakeable
    /// objects, starts the bonus-stage achievement timer on the two bonus levels, and hooks boss
    /// area attacks.
    /// </summary>
    public void StartGame()
    {
        pausePopupPanel.SetActive(false);
        exitConfirmPopupPanel.SetActive(false);
        fullScreenSpecialsAnimator.gameObject.SetActive(false);
        optionsPanel.SetActive(false);

        // FindGameObjectsWithTag returns only active objects present now. Objects tagged or
        // activated later never shake.
        m_shakeableObjectsList = GameObject.FindGameObjectsWithTag("Shakeable");

        m_shakeObjectsIniPosY = new float[m_shakeableObjectsList.Length];

        // "Level07" unlocks EnteredBonusStage2 and "Level08" unlocks EnteredBonusStage1. Other
        // level names start no coroutine.
        if(TempLoadAsync.LevelName == "Level07")
        {
            StartCoroutine(UnlockEnteredBonusStage(GameAchievement.EnteredBonusStage2));
        }
        else if(TempLoadAsync.LevelName == "Level08")
        {
            StartCoroutine(UnlockEnteredBonusStage(GameAchievement.EnteredBonusStage1));
        }

        // Bosses only route their area attacks here. Their HUD and hit events are not wired.
        if (controller != null && controller.GetBossesList() != null)
        {
            List<PlayerController> tempEnemyList = controller.GetBossesList();
            foreach (PlayerController playerController in tempEnemyList)
            {
                playerController.HIT_ALL_BOSSES += HitAllBosses;
                playerController.HIT_ALL_ENEMIES += HitAllEnemies;
                playerController.HIT_ALL_PLAYERS += HitAllPlayers;
            }
        }
    }

    private IEnumerator UnlockEnteredBonusStage(GameAchievement aAchievement)
    {
        // Slot states are read after the eight-second wait, so a player who joins during that wait
        // also gets the achievement.
        yield return new WaitForSeconds(8.0f);

        for(int i = 0; i < 4; i++)
        {
            if(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
            {
                PlatformEnvironment.UnlockAchievement(aAchievement, m_gameSession.GetPlayer(i).AssignedInput);
            }
        }
    }

    void Update()
    {
        // Pressed-input state is refreshed before any state reads presses, so every branch below
        // sees this frame's input.
        m_masterInput.UpdatePressingInputs();

        switch(m_curViewState)
        {
            case ViewState.InitHUD:
            {
                //On Local Start
                if (!GameState.isOnline)
                {
                    // Offline players were spawned synchronously in Init, so no sync step is
                    // needed.
                    m_curViewState = ViewState.Main;
                }
                else
                {
                    //Manual Call for the instantiation call (InGamePlayerPropertiesChanged) for the first time, after Init() AND Awake(), if I use the photon room propertie becomes dificult to manage.
                    //Since only send one time and can happen that missing HUDS is not full.
                    List<PhotonPlayer> playerListTemp = new List<PhotonPlayer>(m_networkEventManager.CachePlayerProperties.Keys);

                    // Runs every frame while in InitHUD, over a snapshot of the cached keys.
                    // Remote characters that had not spawned on an earlier frame get another
                    // chance.
                    foreach (PhotonPlayer player in playerListTemp)
                    {
                        InGamePlayerPropertiesChanged(player, m_networkEventManager.CachePlayerProperties[player]);
                    }

                    // Stays in InitHUD, retrying each frame, until every remote slot's HUD is
                    // bound.
                    if (m_missingHUDInit.Count == 0)
                    {
                        m_curViewState = ViewState.SyncPlayers;
                    }
                }
            }
                break;
            // Lasts exactly one frame: the sync coroutine is started once and the state moves on,
            // so it is never started twice.
            case ViewState.SyncPlayers:
                StartCoroutine(m_networkEventManager.StartSyncState());
                m_curViewState = ViewState.WaitingRPC;
                break;
            case ViewState.WaitingRPC:
                // Polled every frame. Nothing else moves this state forward, so gameplay waits
                // here until the network manager reports the sync done.
                if (m_networkEventManager.IsSyncDone)
                {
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
            case ViewState.Main:
                // Checked each Main frame so that a constraint reported while an action list was
                // running is handled once that action ends.
                if (GUIState.IsAppConstrained && !ActionListManager.Instance.IsActionRunning)
                {
                    OnAppConstrainedEvent(true);
                }

                // Start presses are ignored while all input is blocked. StartPress fills
                // m_pausedPlayerInput with whichever input pressed.
                if(!GUIState.IsAllInputBlocked && m_masterInput.StartPress(ref m_pausedPlayerInput))
                {

                    //Número de player a apertar start
                    if(m_pausedPlayerInput.PlayerID != -1 && m_gameSession.GetPlayer(m_pausedPlayerInput.PlayerID).SlotState == PlayerSlot.PlayableState.InGame)
                    {
                        // Navigation in the pause popup follows only this input, through
                        // inputHelper.
                        inputHelper.SetExclusiveInput(m_pausedPlayerInput);
                        OnPauseBtn(m_gameSession.GetPlayer(m_pausedPlayerInput.PlayerID));
                    }

                    // Offline only. A Start press from an input with PlayerID -1 (no slot) joins
                    // an empty WaitForJoin slot that has no input and no open selector, and moves
                    // that slot to character selection.
                    for (int i = 0; i < m_playerHUDArr.Length; i++)
                    {
                        bool updateSlot = false;
                        if (!GameState.isOnline)
                        {
                            if (m_pausedPlayerInput.PlayerID == -1 && m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.WaitForJoin && !playerSelectArr[i].gameObject.activeSelf && m_gameSession.GetPlayer(i).AssignedInput == null)
                            {
                                m_gameSession.GetPlayer(i).SetWaitForJoin(m_pausedPlayerInput);
                                updateSlot = true;
                            }
                        }

                        if (updateSlot)
                        {
                            Debug.Log("P" + (i + 1) + " is joining");
                            // The input is bound to slot i before the slot state changes, so the
                            // selector initialised below reads a slot that already owns its input.
                            m_pausedPlayerInput.AssociateWithPlayer(i);
                            m_gameSession.GetPlayer(i).SetSelectingCharacter(m_pausedPlayerInput);
                            
                            playerSelectArr[i].Init(m_gameSession, i);
                            playerSelectArr[i].gameObject.SetActive(true);
                            playerHUDStateTxtArr[i].gameObject.SetActive(false);
                        }
                    }
                }

                // Time readout. The text turns red at 5 seconds or less, and the beep fires once
                // per whole-second drop in that range. For example, 6 to 5 and 5 to 4 each beep,
                // but several frames spent at 5 beep once.
                if (controller != null)
                {
                    int tCurrentTimeLeft = controller.GetTimeLeft();
                    Color tTextColor = Color.white;

                    if (tCurrentTimeLeft <= 5)
                    {
                        tTextColor = new Color(230, 0, 0);
                    }

                    if (m_stageTimerLastValue > tCurrentTimeLeft && tCurrentTimeLeft <= 5)
                    {
                        btnMoveSfx.Play();
                    }

                    stageTimerTxt.color = tTextColor;
                    stageTimerTxt.text = tCurrentTimeLeft.ToString();
                    stageTimerTxt.Commit();
                    m_stageTimerLastValue = tCurrentTimeLeft;
                }

                // Blink cycle. With 60 fps frames the threshold is passed on about the 49th frame,
                // so texts flip roughly every 0.8 seconds.
                m_playerStateTxtBlinkTime += Time.deltaTime;

                if(m_playerStateTxtBlinkTime > 0.8f)
                {
                    blinkVisible = !blinkVisible;

                    for(int i = 0; i < playerHUDStateTxtArr.Length; i++)
                    {
                        // A WaitForJoin prompt blinks only when its selector is hidden, and a
                        // GameOver text always blinks.
                        if((m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.WaitForJoin && !playerSelectArr[i].gameObject.activeSelf)
                            || m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.GameOver)
                        {
                            playerHUDStateTxtArr[i].gameObject.SetActive(blinkVisible);
                        }

                        // A Continue slot swaps its HUD for the continue text plus the countdown,
                        // refreshed at the blink rate.
                        if(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.Continue)
                        {
                            m_playerHUDArr[i].gameObject.SetActive(false);
                            playerHUDStateTxtArr[i].gameObject.SetActive(true);
                            playerHUDStateTxtArr[i].text = LocalizationTool.GetText(LocalizedTextID.IDS_HUD_CONTINUE) + "\n" + m_gameSession.GetPlayer(i).ContinueCounter;
                            playerHUDStateTxtArr[i].Commit();
                        }

                        if(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.GameOver)
                        {
                            m_playerHUDArr[i].gameObject.SetActive(false);
                            playerHUDStateTxtArr[i].text = LocalizationTool.GetText(LocalizedTextID.IDS_HUD_GAME_OVER);
                            playerHUDStateTxtArr[i].Commit();
                        }
                    }
                    m_playerStateTxtBlinkTime = 0.0f;
                }

                // Selectors run only while input is not blocked. A confirmed pick spawns the
                // character only when a controller is assigned.
                for(int i = 0; i < playerSelectArr.Length; i++)
                {
                    if(!GUIState.IsAllInputBlocked && m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.SelectingCharacter)
                    {
                        playerSelectArr[i].UpdateState();

                        if(playerSelectArr[i].IsCharConfirmed && controller != null)
                        {
                            AddNewPlayerInGame(i);
                        }
                    }
                }

                // The counter shows only from the second hit. For example, a count of 1 hides it
                // and 2 shows "2". Slots not in game keep whatever state they had.
                for(int i = 0; i < playerHitCounterArr.Length; i++)
                {
                    if(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
                    {
                        if(m_gameSession.GetPlayer(i).PlayerController != null && m_gameSession.GetPlayer(i).PlayerController.GetHitCount() > 1)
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

                // Game over needs every counted slot to be out of Continue, SelectingCharacter and
                // InGame. Online, remote slots are skipped, so each client judges only its own
                // players. Both loops stop at the first living slot.
                bool allPlayerDead = true;

                if(GameState.isOnline)
                {
                    for(int i = 0; i < playerEnemyHUDReferencePointArr.Length; i++)
                    {
                        //non-important players
                        if(m_gameSession.GetPlayer(i).AssignedInput is NetworkDummyInput)
                        {
                            continue;
                        }

                        if(IsSlotInGame(m_gameSession.GetPlayer(i)))
                        {
                            allPlayerDead = false;
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < playerEnemyHUDReferencePointArr.Length; i++)
                    {
                        if (IsSlotInGame(m_gameSession.GetPlayer(i)))
                        {
                            allPlayerDead = false;
                            break;
                        }
                    }
                }
                if (allPlayerDead)
                {
                    // Changing state first means this block runs on one frame only, and the next
                    // frames go to UpdateGameOverScreen.
                    m_curViewState = ViewState.GameOver;
                    controller.ToggleTimerPause(true);
                    // Offline only, and only when a wave is running. The event label joins
                    // difficulty, the continue data's stage and the wave id with underscores.
                    if(controller.GetCurrentWave() != null && !GameState.isOnline)
                    {
                        GoogleAnalyticsHelper.LogEvent("GameOver_Wave", (GameState.currentDifficulty + "_" + PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage + "_" + controller.GetCurrentWave().i_id), 0);
                    }
                    StartCoroutine(AnimateGameOver());
                    // Bosses of the listed controller types get TransferOwnership once the local
                    // players have no living slot left. Null entries are skipped.
                    if (controller != null && controller.GetBossesList() != null)
                    {
                        List<PlayerController> tempEnemyList = controller.GetBossesList();
                        foreach (PlayerController playerController in tempEnemyList)
                        {
                            if (playerController == null)
                            {
                                continue;
                            }
                            if (playerController is SrRobertoController || playerController is HardIzzyController || playerController is EspirroController || playerController is JujurandirController || playerController is CyberBrunoController
                                || playerController is BossController || playerController is BigBossController)
                            {
                                playerController.TransferOwnership();
                            }
                        }
                    }
                }
            break;
            case ViewState.PausePopup:
                UpdatePausePopup();
            break;
            case ViewState.ExitConfirmPopup:
                UpdateExitConfirmPopup();
            break;
            case ViewState.GameOver:
                UpdateGameOverScreen();
            break;
            case ViewState.InputLostPopup:
                UpdateInputLostDialog();
            break;
            case ViewState.OptionsPopup:
                UpdateOptionsPopup();
            break;
        }
    }

    /// <summary>
    /// Continue and SelectingCharacter count as alive, so game over waits for pending continue
    /// countdowns and character picks.
    /// </summary>
    private bool IsSlotInGame(PlayerSlot slot)
    {
        if(slot.SlotState == PlayerSlot.PlayableState.Continue || slot.SlotState == PlayerSlot.PlayableState.SelectingCharacter || slot.SlotState == PlayerSlot.PlayableState.InGame)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Spawns the character picked in slot slotIdx and, in the callback, shows its HUD, hides its
    /// selector and wires the same events as Init. Unlike Init, it leaves input unlocked, skips
    /// upgrades and friendly fire for remote dummy inputs, and refreshes the camera's slot list.
    /// slotIdx is a parameter, so the callback captures a stable value.
    /// </summary>
    public void AddNewPlayerInGame(int slotIdx)
    {
        controller.InstantiatePlayer
        (
            m_gameSession.GetPlayer(slotIdx).ChosenCharacter,
            m_gameSession.GetPlayer(slotIdx),
            m_gameSession.GetPlayer(slotIdx).ChosenCharacter.resourcePath,
            (playerController) => {
                m_gameSession.GetPlayer(slotIdx).CreateVisibleSprite(playerController);
                playerHUDStateTxtArr[slotIdx].gameObject.SetActive(false);
                m_playerHUDArr[slotIdx].gameObject.SetActive(true);
                m_playerHUDArr[slotIdx].SetTarget(m_gameSession.GetPlayer(slotIdx));
                playerSelectArr[slotIdx].gameObject.SetActive(false);
                
                if (m_playerHUDArr[slotIdx].playerController != null)
                {
                    m_playerHUDArr[slotIdx].playerController.CONFIRM_HIT += m_enemyHUDArr[slotIdx].OnEnemyHit;
                    m_playerHUDArr[slotIdx].playerController.RECEIVE_HIT += m_enemyHUDArr[slotIdx].OnPlayerHit;
                    m_playerHUDArr[slotIdx].playerController.RECEIVE_HIT += m_playerHUDArr[slotIdx].OnPlayerHit;
                    m_playerHUDArr[slotIdx].playerController.StartSpecialAction += OnPlayerFullScreenSpecialStart;
                    m_playerHUDArr[slotIdx].playerController.EndSpecialAction += OnPlayerFullScreenSpecialEnd;
                    m_playerHUDArr[slotIdx].playerController.HIT_ALL_BOSSES += HitAllBosses;
                    m_playerHUDArr[slotIdx].playerController.HIT_ALL_ENEMIES += HitAllEnemies;
                    m_playerHUDArr[slotIdx].playerController.HIT_ALL_PLAYERS += HitAllPlayers;
                    m_playerHUDArr[slotIdx].playerController.SHAKE_CAM += OnShakeObjects;
                    m_playerHUDArr[slotIdx].playerController.GET_ITEM += GetItem;
                    if (GameState.isOnline)
                    {
                        m_playersNetworkID[slotIdx] = m_playerHUDArr[slotIdx].playerController.GetPhotonView().viewID;
                    }
                    m_playerHUDArr[slotIdx].playerController.SetControllerNumber(slotIdx);

                    if (!(m_gameSession.GetPlayer(slotIdx).AssignedInput is NetworkDummyInput))
                    {
                        SaveData.CharacterUpgrades chosenCharUpgrades = m_gameSession.GetPlayer(slotIdx).PlayerSaveData.GetCharacterUpgrades(m_gameSession.GetPlayer(slotIdx).ChosenCharacter.characterID);
                        playerController.ComboLevelUp(0, chosenCharUpgrades.ComboKick);
                        playerController.ComboLevelUp(1, chosenCharUpgrades.ComboPunch);
                        playerController.BlitzPunchLevelUp(chosenCharUpgrades.BlitzPunch);
                        playerController.BlitzKickLevelUp(chosenCharUpgrades.BlitzKick);
                        if (GameState.isOnline)
                        {
                            playerController.SetFriendlyFireOn((bool)PhotonNetwork.room.customProperties["FriendlyFire"]);
                        }
                        else
                        {
                            SaveData.Preferences playerPreferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
                            playerController.SetFriendlyFireOn(playerPreferences.FriendlyFireEnabled);
                        }

                    }

                    // The camera target list is refreshed from the session so the camera follows
                    // the new player as well.
                    m_cameraTargetController.PlayerSlots = m_gameSession.GetAllPlayers();
                }
            }
        );
    }
    #region Pause Popup Functions
    /// <summary>
    /// Handles one action per frame and returns after it. Confirm and back or Start come from the
    /// pausing input. Down moves Resume to Options to Exit and back to Resume, and Up moves the
    /// opposite way.
    /// </summary>
    private void UpdatePausePopup()
    {
        if(GUIState.IsAllInputBlocked)
        {
            return;
        }

        // Confirm clicks the highlighted button, and that button's handler changes the state.
        if(m_pausedPlayerInput.GUIActionPress)
        {
            GUIState.CurSelectedItem.SimulateClick();
            return;
        }
        // Start also resumes, so the pausing player can toggle pause with the same button.
        if(m_pausedPlayerInput.GUIBackPress || m_pausedPlayerInput.StartPress)
        {
            OnResumeBtn();
            return;
        }

        // The old selector is hidden before the new item is chosen, so exactly one selector stays
        // lit.
        if(inputHelper.DownPressed || inputHelper.DownRepeat)
        {
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            if(GUIState.CurSelectedItem == pausePopupResumeBtn)
            {
                GUIState.CurSelectedItem = pausePopupOptionsBtn;
            }
            else if(GUIState.CurSelectedItem == pausePopupOptionsBtn)
            {
                GUIState.CurSelectedItem = pausePopupExitBtn;
            }
            else if(GUIState.CurSelectedItem == pausePopupExitBtn)
            {
                GUIState.CurSelectedItem = pausePopupResumeBtn;
            }
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
            btnMoveSfx.Play();
            return;
        }
        if(inputHelper.UpPressed || inputHelper.UpRepeat)
        {
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            if(GUIState.CurSelectedItem == pausePopupResumeBtn)
            {
                GUIState.CurSelectedItem = pausePopupExitBtn;
            }
            else if(GUIState.CurSelectedItem == pausePopupExitBtn)
            {
                GUIState.CurSelectedItem = pausePopupOptionsBtn;
            }
            else if(GUIState.CurSelectedItem == pausePopupOptionsBtn)
            {
                GUIState.CurSelectedItem = pausePopupResumeBtn;
            }
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
            btnMoveSfx.Play();
            return;
        }
    }

    /// <summary>
    /// Rows cycle BGM, SFX, Friendly Fire, Back on Down, in reverse on Up. Left and Right react
    /// only to a fresh press, not to repeats, so each press changes a volume by one step, and
    /// either direction toggles friendly fire. The Back row ignores Left and Right.
    /// </summary>
    private void UpdateOptionsPopup()
    {
        if (GUIState.IsAllInputBlocked)
        {
            return;
        }

        // Confirm acts only on rows with an action button. The other rows are changed with Left
        // and Right.
        if (m_pausedPlayerInput.GUIActionPress)
        {
            if (curOptionsItem.actionButton != null)
            {
                curOptionsItem.actionButton.SimulateClick();
            }
            return;
        }
        if (m_pausedPlayerInput.GUIBackPress)
        {
            OnOptionsBackBtn();
            return;
        }

        if (inputHelper.DownPressed || inputHelper.DownRepeat)
        {
            curOptionsItem.selectorElement.SetActive(false);
            if (curOptionsItem == optionsItemVolumeBGM)
            {
                curOptionsItem = optionsItemVolumeSFX;
            }
            else if (curOptionsItem == optionsItemVolumeSFX)
            {
                curOptionsItem = optionsFriendlyFire;
            }
            else if (curOptionsItem == optionsFriendlyFire)
            {
                // The Back row is compared through the back button's GUIMenuItem component,
                // fetched again at each comparison.
                curOptionsItem = optionsBackBtn.GetComponent<GUIMenuItem>();
            }
            else if (curOptionsItem == optionsBackBtn.GetComponent<GUIMenuItem>())
            {
                curOptionsItem = optionsItemVolumeBGM;
            }
            curOptionsItem.selectorElement.SetActive(true);
            btnMoveSfx.Play();
            return;
        }
        if (inputHelper.UpPressed || inputHelper.UpRepeat)
        {
            curOptionsItem.selectorElement.SetActive(false);
            if (curOptionsItem == optionsItemVolumeBGM)
            {
                curOptionsItem = optionsBackBtn.GetComponent<GUIMenuItem>();
            }
            else if (curOptionsItem == optionsBackBtn.GetComponent<GUIMenuItem>())
            {
                curOptionsItem = optionsFriendlyFire;
            }
            else if (curOptionsItem == optionsFriendlyFire)
            {
                curOptionsItem = optionsItemVolumeSFX;
            }
            else if (curOptionsItem == optionsItemVolumeSFX)
            {
                curOptionsItem = optionsItemVolumeBGM;
            }
            curOptionsItem.selectorElement.SetActive(true);
            btnMoveSfx.Play();
            return;
        }

        // Only the first matching branch runs, and the method returns, so a frame never moves the
        // selection and changes a value at once.
        if (inputHelper.LeftPressed)
        {
            if (curOptionsItem == optionsItemVolumeBGM)
            {
                OnVolumeBGMDec();
            }
            else if (curOptionsItem == optionsItemVolumeSFX)
            {
                OnVolumeSFXDec();
            }
            else if(curOptionsItem == optionsFriendlyFire)
            {
                OnChangeFriendlyFireOption();
            }
            return;
        }
        if (inputHelper.RightPressed)
        {
            if (curOptionsItem == optionsItemVolumeBGM)
            {
                OnVolumeBGMInc();
            }
            else if (curOptionsItem == optionsItemVolumeSFX)
            {
                OnVolumeSFXInc();
            }
            else if(curOptionsItem == optionsFriendlyFire)
            {
                OnChangeFriendlyFireOption();
            }
            return;
        }
    }

    /// <summary>
    /// Two-button dialog. Any Left or Right press or repeat swaps the highlight between Confirm and
    /// Cancel.
    /// </summary>
    private void UpdateExitConfirmPopup()
    {
        if(GUIState.IsAllInputBlocked)
        {
            return;
        }

        if (m_pausedPlayerInput.GUIActionPress)
        {
            GUIState.CurSelectedItem.SimulateClick();
            return;
        }
        // Online, this dialog stands in for the pause popup, so Start cancels it too. Offline,
        // Start does nothing here.
        if (m_pausedPlayerInput.GUIBackPress || (GameState.isOnline && m_pausedPlayerInput.StartPress))
        {
            OnCancelExitBtn();
            return;
        }
        if (inputHelper.LeftPressed || inputHelper.LeftRepeat || inputHelper.RightPressed || inputHelper.RightRepeat)
        {
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
            GUIState.CurSelectedItem = GUIState.CurSelectedItem == exitPopupConfirmBtn ? exitPopupCancelBtn : exitPopupConfirmBtn;
            GUIState.CurSelectedItem.selectorElement.SetActive(true);
            btnMoveSfx.Play();
            return;
        }
    }
    #endregion

    #region Game Over Functions
    /// <summary>
    /// Exit waits until AnimateGameOver has cleared the transition flag and the non-looping
    /// game-over music has finished.
    /// </summary>
    private void UpdateGameOverScreen()
    {
        if(GUIState.IsAllInputBlocked)
        {
            return;
        }

        if(!GUIState.IsTransitioning && !audioPlayer.IsPlayingBGM)
        {
            // Online leaves automatically. Offline waits for Start or confirm from any input.
            if(GameState.isOnline)
            {
                OnConfirmExitOnline();
            }
            else if(m_masterInput.StartPress(ref m_pausedPlayerInput) || m_masterInput.GUIActionPress(ref m_pausedPlayerInput))
            {
                OnConfirmExitBtn();
            }
        }
    }
    #endregion

    /// <summary>
    /// Any input can confirm here, not only the one that paused, because the owner of the lost
    /// input may be the one gone.
    /// </summary>
    private void UpdateInputLostDialog()
    {
        if(GUIState.IsAllInputBlocked)
        {
            return;
        }

        IPlatformInput aPlayerInput = null;
        // Common key events are switched off again before the click, undoing the switch made when
        // the dialog opened, and the block state is restored afterwards.
        if(m_inputLostTimeToTurnOn < 0.0f && m_masterInput.GUIActionPress(ref aPlayerInput))
        {
            m_masterInput.GenerateCommonKeyInputEvents(false);
            GUIState.CurSelectedItem.SimulateClick();
            GUIState.RestorePreviousAllInputBlockedState();
        }

        // The countdown stops as soon as it is no longer positive.
        if(m_inputLostTimeToTurnOn > 0.0f)
        {
            m_inputLostTimeToTurnOn -= Time.deltaTime;
        }
    }
    #region Popup options
    /// <summary>
    /// Volume steps are 0.1 and clamped to the 0 to 1 range. For example, 0.05 minus 0.1 gives
    /// -0.05, which becomes 0 and shows "0%". Only the in-memory preferences change. CommitSaveData
    /// in FadeExit is the only save call in this class.
    /// </summary>
    private void OnVolumeBGMDec()
    {
        SaveData.Preferences preferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
        preferences.VolumeBGM -= 0.1f;
        if(preferences.VolumeBGM < 0.0f)
        {
            preferences.VolumeBGM = 0.0f;
        }
        volumeBGMOption.text = Mathf.RoundToInt(100.0f * preferences.VolumeBGM) + "%";
        volumeBGMOption.Commit();

        // The new maximum is applied, then the music is set back to the 0.3 level used while
        // paused, so the change is heard at once.
        if(audioPlayer != null)
        {
            audioPlayer.maxVolume = preferences.VolumeBGM;
            audioPlayer.ChangeVolumeBGM(0.3f);
        }
        btnMoveSfx.Play();
    }
    /// <summary>
    /// Mirror of OnVolumeBGMDec. For example, 0.95 plus 0.1 clamps to 1 and shows "100%".
    /// </summary>
    private void OnVolumeBGMInc()
    {
        SaveData.Preferences preferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
        preferences.VolumeBGM += 0.1f;
        if(preferences.VolumeBGM > 1.0f)
        {
            preferences.VolumeBGM = 1.0f;
        }
        volumeBGMOption.text = Mathf.RoundToInt(100.0f * preferences.VolumeBGM) + "%";
        volumeBGMOption.Commit();

        if(audioPlayer != null)
        {
            audioPlayer.maxVolume = preferences.VolumeBGM;
            audioPlayer.ChangeVolumeBGM(0.3f);
        }
        btnMoveSfx.Play();
    }
    /// <summary>
    /// SFX volume here affects only the two button sources. The move sound played at the end
    /// already uses the new level.
    /// </summary>
    private void OnVolumeSFXDec()
    {
        SaveData.Preferences preferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
        preferences.VolumeSFX -= 0.1f;
        if(preferences.VolumeSFX < 0.0f)
        {
            preferences.VolumeSFX = 0.0f;
        }
        volumeSFXOption.text = Mathf.RoundToInt(100.0f * preferences.VolumeSFX) + "%";
        volumeSFXOption.Commit();

        btnMoveSfx.volume = preferences.VolumeSFX;
        btnSelectSfx.volume = preferences.VolumeSFX;

        btnMoveSfx.Play();
    }
    private void OnVolumeSFXInc()
    {
        SaveData.Preferences preferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
        preferences.VolumeSFX += 0.1f;
        if(preferences.VolumeSFX > 1.0f)
        {
            preferences.VolumeSFX = 1.0f;
        }
        volumeSFXOption.text = Mathf.RoundToInt(100.0f * preferences.VolumeSFX) + "%";
        volumeSFXOption.Commit();

        btnMoveSfx.volume = preferences.VolumeSFX;
        btnSelectSfx.volume = preferences.VolumeSFX;

        btnMoveSfx.Play();
    }
    #endregion
    /// <summary>
    /// Toggles the preference and applies it straight to every player controller in the stage. It
    /// is reached only from the options popup.
    /// </summary>
    private void OnChangeFriendlyFireOption()
    {
        SaveData.Preferences preferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
        preferences.FriendlyFireEnabled = !preferences.FriendlyFireEnabled;
        friendlyFireOption.text = preferences.FriendlyFireEnabled ? LocalizationTool.GetText(LocalizedTextID.IDS_OPTIONS_ENABLED) : LocalizationTool.GetText(LocalizedTextID.IDS_OPTIONS_DISABLED);
        friendlyFireOption.Commit();

        List<PlayerController> vPlayers = controller.GetPlayers();
        for (int i = 0; i < vPlayers.Count; i++)
        {
            vPlayers[i].SetFriendlyFireOn(preferences.FriendlyFireEnabled);
        }

        btnMoveSfx.Play();
    }

    #region GUI Callbacks
    /// <summary>
    /// Parameterless overload for GUI buttons. It always pauses on behalf of slot 0.
    /// </summary>
    public void OnPauseBtn()
    {
        OnPauseBtn(m_gameSession.GetPlayer(0));
    }
    /// <summary>
    /// Online, the game keeps running. This player's input is locked, a waiting icon is shown, and
    /// the exit dialog opens in place of the pause popup. OnPauseBtn never opens the pause popup
    /// online.
    /// </summary>
    public void OnPauseBtn(PlayerSlot aPlayer)
    {
        if(GameState.isOnline)
        {
            if (audioPlayer != null)
            {
                audioPlayer.ChangeVolumeBGM(0.3f);
            }

            aPlayer.PlayerController.ShowHeadIcon(NormalPlayerController.PLAYER_HEAD_ICON.WAITING, false);
            aPlayer.PlayerController.GetPlayerInput().InputLocked(true);
            // Set before OnExitBtn because OnExitBtn first hides the selector of the current item,
            // which therefore must not be null.
            GUIState.CurSelectedItem = exitPopupConfirmBtn;
            OnExitBtn();
            return;
        }

        // Offline, the stage is paused and the music lowered while the popup is open.
        pausePopupPanel.SetActive(true);
        if(controller != null)
        {
            controller.TogglePause(true);
        }

        if(audioPlayer != null)
        {
            audioPlayer.ChangeVolumeBGM(0.3f);
        }
        GUIState.CurSelectedItem = pausePopupResumeBtn;
        GUIState.CurSelectedItem.selectorElement.SetActive(true);

        btnMoveSfx.Play();
        m_curViewState = ViewState.PausePopup;

        // With a single local player, the title has no player number. Otherwise the formatted
        // title gets the one-based slot, so slot 0 shows as 1.
        if(PlatformEnvironment.MaxLocalPlayers == 1)
        {
            pauseTitleTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_PAUSE_POPUP_TITLE_MOBILE);
            pauseTitle_shadowTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_PAUSE_POPUP_TITLE_MOBILE);
        }
        else
        {
            pauseTitleTxt.text = String.Format(LocalizationTool.GetText(LocalizedTextID.IDS_PAUSE_POPUP_TITLE), (aPlayer.SlotIdx + 1));
            pauseTitle_shadowTxt.text = String.Format(LocalizationTool.GetText(LocalizedTextID.IDS_PAUSE_POPUP_TITLE), (aPlayer.SlotIdx + 1));
        }

        pauseTitleTxt.Commit();
        pauseTitle_shadowTxt.Commit();
        
        if(TouchJoystickInput.Instance != null)
        {
            // Hide and move temporarily
            TouchJoystickInput.SetVisible(false);
            // The joystick is detached from the camera while hidden, and DontDestroyOnLoad keeps
            // it alive if exiting loads the title scene.
            TouchJoystickInput.Instance.transform.parent = null;
            DontDestroyOnLoad(TouchJoystickInput.Instance.gameObject);
        }
    }
    /// <summary>
    /// Resume is deferred through a coroutine, which is why OnInputDisconnectedEvent closes the
    /// pause panel itself.
    /// </summary>
    public void OnResumeBtn()
    {
        StartCoroutine(DelayedResume());
    }
    private IEnumerator DelayedResume()
    {
        // Everything below runs on the next frame, after this frame's popup handling has finished.
        yield return null;

        if(GameState.isOnline)
        {
            exitConfirmPopupPanel.SetActive(false);

            // Online, the slot whose input opened the dialog gets its icon cleared and its input
            // unlocked.
            for(int i = 0; i < 4; i++)
            {
                if(m_gameSession.GetPlayer(i).AssignedInput == m_pausedPlayerInput)
                {
                    m_gameSession.GetPlayer(i).PlayerController.ShowHeadIcon(NormalPlayerController.PLAYER_HEAD_ICON.NONE, false);
                    m_gameSession.GetPlayer(i).PlayerController.GetPlayerInput().InputLocked(false);
                    break;
                }
            }
        }

        pausePopupPanel.SetActive(false);
        if(controller != null)
        {
            controller.TogglePause(false);
        }

        if(audioPlayer != null)
        {
            audioPlayer.ChangeVolumeBGM(1.0f);
        }
        btnSelectSfx.Play();
        // Hides the selector of whatever item is current, which works for the pause, exit and
        // lost-input paths alike.
        GUIState.CurSelectedItem.selectorElement.SetActive(false);
        m_curViewState = ViewState.Main;

        // Reverses the detach done by OnPauseBtn, putting the joystick back on the camera at its
        // own depth.
        if(TouchJoystickInput.Instance != null)
        {
            TouchJoystickInput.Instance.transform.parent = Camera.main.transform;
            TouchJoystickInput.Instance.transform.localPosition = new Vector3(0, 0, TouchJoystickInput.Instance.transform.localPosition.z);
            TouchJoystickInput.SetVisible(true);
        }
    }

    /// <summary>
    /// Opens the options on the BGM row. The pause popup's selector is left as it was, and
    /// OnOptionsBackBtn re-selects Options.
    /// </summary>
    public void OnOptionsBtn()
    {
        SaveData.Preferences preferences = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
        pausePopupPanel.SetActive(false);
        optionsPanel.SetActive(true);
        optionsItemVolumeBGM.selectorElement.SetActive(true);
        curOptionsItem = optionsItemVolumeBGM;
        btnSelectSfx.Play();
        m_curViewState = ViewState.OptionsPopup;
    }

    /// <summary>
    /// Every row selector is hidden because any of them may be lit, and the pause popup returns
    /// with Options highlighted.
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
        optionsFriendlyFire.selectorElement.SetActive(false);
        optionsBackBtn.selectorElement.SetActive(false);
        m_curViewState = ViewState.PausePopup;
    }

    public void OnExitBtn()
    {
        pausePopupPanel.SetActive(false);
        exitConfirmPopupPanel.SetActive(true);

        // The previous item's selector is hidden before Confirm becomes the default choice.
        GUIState.CurSelectedItem.selectorElement.SetActive(false);
        GUIState.CurSelectedItem = exitPopupConfirmBtn;
        GUIState.CurSelectedItem.selectorElement.SetActive(true);
        btnSelectSfx.Play();
        m_curViewState = ViewState.ExitConfirmPopup;
    }

    public void OnCancelExitBtn()
    {
        // Online, there is no pause popup to return to, so cancelling resumes play.
        if(GameState.isOnline)
        {
            OnResumeBtn();
            return;
        }

        exitConfirmPopupPanel.SetActive(false);
        pausePopupPanel.SetActive(true);
        btnSelectSfx.Play();
        GUIState.CurSelectedItem.selectorElement.SetActive(false);
        GUIState.CurSelectedItem = pausePopupResumeBtn;
        GUIState.CurSelectedItem.selectorElement.SetActive(true);
        m_curViewState = ViewState.PausePopup;
    }

    /// <summary>
    /// Input stays blocked for the rest of the scene, because FadeExit ends by loading the title
    /// screen.
    /// </summary>
    public void OnConfirmExitBtn()
    {
        btnSelectSfx.Play();
        GUIState.IsAllInputBlocked = true;
        StartCoroutine(FadeExit());
    }

    public void OnConfirmExitOnline()
    {
        GUIState.IsAllInputBlocked = true;
        StartCoroutine(FadeExit());
    }

    /// <summary>
    /// Leaves the stage. It clears any pending bonus level, commits save data for all four slots,
    /// fades the music over 0.4 seconds while the screen fades over 0.5 seconds, waits for the fade
    /// coroutine, then loads "TitleScreen" through PhotonNetwork.LoadLevel, both offline and
    /// online.
    /// </summary>
    private IEnumerator FadeExit()
    {
        GameState.EnteredBonusStage = GameState.Level.None;
        exitFadeObj.gameObject.SetActive(true);

        for(int i = 0; i < 4; i++)
        {
            PlatformEnvironment.CommitSaveData(m_gameSession.GetPlayer(i).AssignedInput, true);
        }

        audioPlayer.StopBGM(0.4f);
        yield return StartCoroutine(GUIState.QuickFadeOutScreen(exitFadeObj, 0.5f));

        GameState.showHeadPlayerIcon = false;

        PhotonNetwork.LoadLevel("TitleScreen");
    }

    /// <summary>
    /// Button version of the game-over exit. It uses the same gate as UpdateGameOverScreen but
    /// always takes the offline confirm path.
    /// </summary>
    public void OnSkipGameOverBtn()
    {
        if(m_curViewState == ViewState.GameOver && !GUIState.IsTransitioning && !audioPlayer.IsPlayingBGM)
        {
            OnConfirmExitBtn();
        }
    }

    /// <summary>
    /// Drops the slot at the front of the queue. An empty queue resumes play and hides the dialog.
    /// Otherwise the title shows the next queued slot, one-based.
    /// </summary>
    public void OnDropPlayerBtn()
    {
        if(m_curViewState == ViewState.InputLostPopup)
        {
            m_lostInputPlayer[0].DropFromGame();
            m_lostInputPlayer.RemoveAt(0);
            if(m_lostInputPlayer.Count == 0)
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
    /// Forwards only when the touch joystick belongs to this slot and the slot is in game, so
    /// another player's on-screen button does nothing.
    /// </summary>
    private void OnSuperBtn(int aSlotIdx)
    {
        if(TouchJoystickInput.Instance != null && TouchJoystickInput.Instance.PlayerID == aSlotIdx && m_gameSession.GetPlayer(aSlotIdx).SlotState == PlayerSlot.PlayableState.InGame)
        {
            TouchJoystickInput.Instance.OnBtnSpecialPressed();
        }
    }

    private void OnSuperBtnRelease(int aSlotIdx)
    {
        if(TouchJoystickInput.Instance != null && TouchJoystickInput.Instance.PlayerID == aSlotIdx && m_gameSession.GetPlayer(aSlotIdx).SlotState == PlayerSlot.PlayableState.InGame)
        {
            TouchJoystickInput.Instance.OnBtnSpecialReleased();
        }
    }

    /// <summary>
    /// Fixed slot mappings for GUI buttons: P1 to P4 map to slots 0 to 3.
    /// </summary>
    public void OnP1SuperBtn(){ OnSuperBtn(0); }
    public void OnP2SuperBtn(){ OnSuperBtn(1); }
    public void OnP3SuperBtn(){ OnSuperBtn(2);}
    public void OnP4SuperBtn(){ OnSuperBtn(3); }

    public void OnP1SuperBtnRelease(){ OnSuperBtnRelease(0); }
    public void OnP2SuperBtnRelease(){ OnSuperBtnRelease(1); }
    public void OnP3SuperBtnRelease(){ OnSuperBtnRelease(2);}
    public void OnP4SuperBtnRelease(){ OnSuperBtnRelease(3); }

    #endregion

    /// <summary>
    /// Shows the right-hand sign or the left one, not both. With no left sign assigned, a request
    /// for the left side leaves both hidden.
    /// </summary>
    private void OnBoraEnable(bool p_useLeftBora)
    {
        boraSign.SetActive(!p_useLeftBora);
        if(boraSignLeft)
        {
            boraSignLeft.SetActive(p_useLeftBora);
        }
    }
    private void OnBoraDisable()
    {
        boraSign.SetActive(false);
        if(boraSignLeft)
        {
            boraSignLeft.SetActive(false);
        }
    }
    private void OnBossHUDEnable()
    {
        if(bossHUDReference != null)
        {
            bossHUDReference.gameObject.SetActive(true);
        }
    }
    private void OnBossHUDDisable()
    {
        if(bossHUDReference != null)
        {
            bossHUDReference.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Kills every in-game player that has a controller, then restarts the stage timer.
    /// </summary>
    private void OnTimeOver()
    {
        for(int i = 0; i < 4; i++)
        {
            PlayerSlot player = m_gameSession.GetPlayer(i);
            if(player.SlotState == PlayerSlot.PlayableState.InGame && player.PlayerController != null)
            {
                player.PlayerController.KillPlayer();
            }
        }
        controller.ResetTime();
    }

    /// <summary>
    /// A shake restarts from the beginning when one is already running. The old coroutine is
    /// stopped and positions are restored first, because AnimateShake captures the current Y as its
    /// baseline and would otherwise record a displaced position.
    /// </summary>
    private void OnShakeObjects()
    {
        if(m_inShakeCam)
        {
            if(m_shakeCoroutine != null)
            {
                StopCoroutine(m_shakeCoroutine);
            }
            ResetShakeableObjectsY();
        }
        m_inShakeCam = true;
        m_shakeCoroutine = StartCoroutine(AnimateShake());
    }

    /// <summary>
    /// Input is blocked and the timer toggled at the start, and OnPlayerFullScreenSpecialEnd
    /// reverses both. The copy in m_currentSpecial is used by HitAllPlayers, HitAllBosses and the
    /// CreateEnergyBall frame event, and controllerMakeSpecial by the Akuma_Eye event. If the
    /// animator refuses the clip, the special ends at once, but the music is still paused.
    /// </summary>
    private void OnPlayerFullScreenSpecialStart(PlayerController aPlayerController, string aAnimationName, AttackInfo specialAttack)
    {
        GUIState.IsAllInputBlocked = true;
        controller.ToggleTimerPause();

        if(TouchJoystickInput.Instance != null)
        {
            TouchJoystickInput.Instance.OnBtnSpecialReleased();
        }

        if(AuthorizeAnimation.AuthorizePlayAnimation(fullScreenSpecialsAnimator, aAnimationName))
        {
            fullScreenSpecialsAnimator.gameObject.SetActive(true);
            // These handlers are removed again at the end of AnimatePlayerFullScreenSpecial, so
            // each special adds and removes exactly one pair.
            fullScreenSpecialsAnimator.AnimationCompleted += OnFullScreenSpriteAnimationCompleted;
            fullScreenSpecialsAnimator.AnimationEventTriggered += OnFullScreenSpriteAnimationTriggered;
            fullScreenSpecialsAnimator.PlayFromFrame(aAnimationName, 0);
            
            isPlayingFullScreenSpecialAnimation = true;
            StageController.SpecialInAction = true;

            m_currentSpecial = new AttackInfo(specialAttack);

            controllerMakeSpecial = aPlayerController;

            StartCoroutine(AnimatePlayerFullScreenSpecial(aPlayerController));
        }
        else
        {
            aPlayerController.SpecialEnd();
        }

        if(audioPlayer != null)
        {
            audioPlayer.PauseBGM(true, 0.2f);
        }
    }

    /// <summary>
    /// Returns the animator to the "Void" clip before hiding it, so the next activation does not
    /// show the last special's frame.
    /// </summary>
    private void OnPlayerFullScreenSpecialEnd(PlayerController aPlayerController)
    {
        GUIState.IsAllInputBlocked = false;
        controller.ToggleTimerPause();

        fullScreenSpecialsAnimator.PlayFromFrame("Void", 0);
        fullScreenSpecialsAnimator.gameObject.SetActive(false);

        if(audioPlayer != null)
        {
            audioPlayer.PauseBGM(false, 1.0f);
        }
    }

    /// <summary>
    /// Waits one frame, hides the main HUD and the foreground, and offline records a super used by
    /// a normal player. It then waits for the completion flag, unhooks the frame handlers, clears
    /// SpecialInAction and ends the caster's special before showing the HUD again.
    /// </summary>
    private IEnumerator AnimatePlayerFullScreenSpecial(PlayerController aPlayerController)
    {
        yield return null;

        mainPanel.SetActive(false);
        if (!GameState.isOnline)
        {
            if (aPlayerController != null && aPlayerController is NormalPlayerController)
            {
                PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetUsedSuper(true);
            }
        }

        for (int i = 0; i < foregroundObjsList.Count; i++)
        {
            foregroundObjsList[i].gameObject.SetActive(false);
        }

        while(isPlayingFullScreenSpecialAnimation)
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
    /// Game-over sequence. Input is blocked and the stage frozen, then a curtain drops, each word
    /// flashes on, off and on under its spotlight, the words fade while the backdrop darkens, and
    /// the animated text plays. Input and the transition flag return only after the text and the
    /// non-looping music have finished.
    /// </summary>
    private IEnumerator AnimateGameOver()
    {
        GUIState.IsAllInputBlocked = true;
        GUIState.IsTransitioning = true;

        if(controller != null)
        {
            controller.TogglePause(true);
            controller.ToggleTimerPause(true);
        }

        for(int i = 0; i < 4; i++)
        {
            PlayerSlot player = m_gameSession.GetPlayer(i);
            if(player.SlotState == PlayerSlot.PlayableState.InGame && player.PlayerController != null)
            {
                player.PlayerController.GetPlayerInput().InputLocked(true);
            }
        }

        if(controller != null)
        {
            List<PlayerController> enemyList = controller.GetEnemyList();
            for(int i = 0; i < enemyList.Count; i++)
            {
                enemyList[i].StopMovimentationProcessor(true);
            }
        }

        // Looping is turned off so the game-over clip ends, which is what lets IsPlayingBGM turn
        // false and unlock exit.
        audioPlayer.Loop = false;
        audioPlayer.ChangeBGM(gameOverClip, 0.2f);

        gameOverLeftSpotlight.gameObject.SetActive(false);
        gameOverRightSpotlight.gameObject.SetActive(false);
        gameOver_GameW.gameObject.SetActive(false);
        gameOver_OverW.gameObject.SetActive(false);
        gameOverAnimTxt.gameObject.SetActive(false);
        gameOverPanel.SetActive(true);

        mainPanel.SetActive(false);

        if(TouchJoystickInput.Instance != null)
        {
            TouchJoystickInput.SetVisible(false);
            TouchJoystickInput.Instance.transform.parent = null;
            DontDestroyOnLoad(TouchJoystickInput.Instance.gameObject);
        }

        // The step is computed once from the first frame's deltaTime. For example, with 0.0167
        // seconds that is about 13.4 units per frame for the whole drop, whatever later frame
        // times are. MoveTowards never overshoots, so the loop ends exactly at -550.
        Vector3 finalPos = new Vector3(0.0f, -550.0f, 0.0f);
        float step = 800.0f * Time.deltaTime;

        while(gameOverCurtainFull.transform.localPosition.y > finalPos.y)
        {
            gameOverCurtainFull.transform.localPosition = Vector3.MoveTowards(gameOverCurtainFull.transform.localPosition, finalPos, step);
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);

        // Each word flashes on for 0.1 seconds, off for 0.1 seconds, then stays on, with 0.2
        // seconds between the two words.
        gameOverLeftSpotlight.gameObject.SetActive(true);
        gameOver_GameW.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        gameOverLeftSpotlight.gameObject.SetActive(false);
        gameOver_GameW.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        gameOverLeftSpotlight.gameObject.SetActive(true);
        gameOver_GameW.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        gameOverRightSpotlight.gameObject.SetActive(true);
        gameOver_OverW.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        gameOverRightSpotlight.gameObject.SetActive(false);
        gameOver_OverW.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        gameOverRightSpotlight.gameObject.SetActive(true);
        gameOver_OverW.gameObject.SetActive(true);

        gameOverLeftSpotlight.Play();
        gameOverRightSpotlight.Play();

        float fadeTime = 0.5f;
        gameOverAnimTxt.gameObject.SetActive(true);

        // Alpha moves by deltaTime / 0.5 per frame. For example, at 60 fps about 30 frames take
        // the words from 1 to 0 and the backdrop from 0 to 1. The values are then set exactly,
        // because frame steps rarely land on 0 and 1.
        float t = 0.0f;
        while(t < fadeTime)
        {
            gameOver_GameW.color = new Color(1.0f, 1.0f, 1.0f, gameOver_GameW.color.a - Time.deltaTime / fadeTime);
            gameOver_OverW.color = new Color(1.0f, 1.0f, 1.0f, gameOver_OverW.color.a - Time.deltaTime / fadeTime);
            gameOverCurtainBG.color = new Color(0.0f, 0.0f, 0.0f, gameOverCurtainBG.color.a + Time.deltaTime / fadeTime);
            yield return null;
            t += Time.deltaTime;
        }
        gameOver_GameW.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        gameOver_OverW.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        gameOverCurtainBG.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);

        yield return new WaitForSeconds(0.1f);
        gameOverAnimTxt.Play();


        // Both the "AnimTxt" clip and the music must end before exit is allowed.
        while(gameOverAnimTxt.IsPlaying("AnimTxt") || audioPlayer.IsPlayingBGM)
        {
            yield return null;
        }

        GUIState.IsTransitioning = false;
        GUIState.IsAllInputBlocked = false;
        m_curViewState = ViewState.GameOver;
    }

    /// <summary>
    /// Clears the flag polled by AnimatePlayerFullScreenSpecial and brings the foreground back as
    /// soon as the clip ends.
    /// </summary>
    private void OnFullScreenSpriteAnimationCompleted(tk2dSpriteAnimator aAnimator, tk2dSpriteAnimationClip aClip)
    {
        isPlayingFullScreenSpecialAnimation = false;
        for(int i = 0; i < foregroundObjsList.Count; i++)
        {
            foregroundObjsList[i].gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Dispatches on the event text of the triggering frame. Shock and burn effects play only on
    /// normal enemies that do not ignore elemental damage. The Akuma effect hits every enemy and
    /// boss, and the eye effect only the caster. IgnoreSpecialPauseForEffect lets these animations
    /// run while the special holds everything else.
    /// </summary>
    private void OnFullScreenSpriteAnimationTriggered(tk2dSpriteAnimator aAnimator, tk2dSpriteAnimationClip aClip, int aTrigger)
    {
        tk2dSpriteAnimationFrame currentFrame = aClip.GetFrame(aTrigger);
        if(currentFrame.eventInfo == "Enemies_Shock_Idle")
        {
            List<PlayerController> tEnemyList = controller.GetEnemyList();
            foreach(PlayerController p in tEnemyList)
            {
                if(p != null && p is NormalPlayerController)
                {
                    NormalPlayerController pc = (NormalPlayerController)p;
                    if(!pc.info_damage.b_ignoreElementalDamage && pc.GetPlayerAnimation() != null)
                    {
                        pc.GetPlayerAnimation().IgnoreSpecialPauseForEffect = true;
                        pc.GetPlayerAnimation().PlayAnimation("Shock_Hit", false, true);
                    }
                }
            }
        }
        else if(currentFrame.eventInfo == "Enemy_Burn_Idle")
        {
            List<PlayerController> tEnemyList = controller.GetEnemyList();
            foreach(PlayerController p in tEnemyList)
            {
                if(p != null && p is NormalPlayerController)
                {
                    NormalPlayerController pc = (NormalPlayerController)p;
                    if(!pc.info_damage.b_ignoreElementalDamage && pc.GetPlayerAnimation() != null)
                    {
                        pc.GetPlayerAnimation().IgnoreSpecialPauseForEffect = true;
                        pc.GetPlayerAnimation().PlayAnimation("Burn_Hit", false, true);
                    }
                }
            }
        }
        else if(currentFrame.eventInfo == "Akuma_Effect")
        {
            List<PlayerController> tEnemyList = controller.GetEnemyList();
            foreach(PlayerController p in tEnemyList)
            {
                if(p != null && p.GetPlayerAnimation() != null)
                {
                    p.GetPlayerAnimation().IgnoreSpecialPauseForEffect = true;
                    p.GetPlayerAnimation().AkumaEffect();
                }
            }
            tEnemyList = controller.GetBossesList();
            foreach(PlayerController p in tEnemyList)
            {
                if(p != null && p.GetPlayerAnimation() != null)
                {
                    p.GetPlayerAnimation().IgnoreSpecialPauseForEffect = true;
                    p.GetPlayerAnimation().AkumaEffect();
                }
            }
        }
        else if(currentFrame.eventInfo == "Akuma_Eye")
        {
            if(controllerMakeSpecial != null && controllerMakeSpecial.GetPlayerAnimation() != null)
            {
                controllerMakeSpecial.GetPlayerAnimation().IgnoreSpecialPauseForEffect = true;
                controllerMakeSpecial.GetPlayerAnimation().AkumaEye();
            }
        }
        else if(currentFrame.eventInfo == "CreateEnergyBall")
        {
            if(m_currentSpecial == null || fullScreenSpecialsSprite == null)
            {
                return;
            }
            // Each custom collider named "P_BULLET" on the current sprite spawns one energy ball
            // of the special's configured bullet prefab.
            foreach(tk2dSpriteColliderDefinition def in fullScreenSpecialsSprite.CurrentSprite.customColliders)
            {
                switch(def.name)
                {
                case "P_BULLET":
                    if(m_currentSpecial.GetAttackConfigurations().EnergyBall_bullet != null)
                    {
                        EnergyBall tEnergyBall = Instantiate(m_currentSpecial.GetAttackConfigurations().EnergyBall_bullet) as EnergyBall;
                        // The collider origin is added to this GUI's world position, and the GUI
                        // is attached to the camera, so the ball appears where the bullet is drawn
                        // on screen.
                        Vector3 position = transform.position + def.origin;
                        tEnergyBall.transform.position = position;
                        tEnergyBall.Setup(null, null, false);
                        tEnergyBall.EnableEnergyBall(false);
                    }
                    break;
                }
            }
        }
        else if(currentFrame.eventInfo == "Shake")
        {
            OnShakeObjects();
        }
        else if(currentFrame.eventInfo == "GameBoyOn")
        {
            // Both GameBoy events need the controller and its camera controller, and they silently
            // do nothing without them.
            if(controller != null && controller.cameraController_camera != null)
            {
                controller.cameraController_camera.EnableGameBoyEffect(true);
            }
        }
        else if(currentFrame.eventInfo == "GameBoyOff")
        {
            if(controller != null && controller.cameraController_camera != null)
            {
                controller.cameraController_camera.EnableGameBoyEffect(false);
            }
        }
    }

    /// <summary>
    /// Lets controllers spawned elsewhere use the full-screen special handlers. The parameter hides
    /// the controller field, and null is ignored.
    /// </summary>
    public void RegisterSpecial(PlayerController controller)
    {
        if(controller == null)
        {
            return;
        }
        controller.StartSpecialAction += OnPlayerFullScreenSpecialStart;
        controller.EndSpecialAction += OnPlayerFullScreenSpecialEnd;
    }
    /// <summary>
    /// Applies an area attack to every enemy. For a special, a copy of the attack is used so the
    /// damage edits below do not touch the caller's AttackInfo. Otherwise the passed instance
    /// itself is edited, and its damage is put back after the loop.
    /// </summary>
    public void HitAllEnemies(PlayerController attacker, AttackInfo attack, bool special)
    {
        // Area hits carry no contact point, so every target receives the zero vector.
        Vector2 hitPoint = Vector2.zero;

        AttackInfo infoAttack = attack;
        if(special)
        {
            infoAttack = new AttackInfo(attack);
        }
        if(infoAttack == null)
        {
            return;
        }
        if(infoAttack.GetAttackConfigurations() == null)
        {
            return;
        }
        if(controller == null)
        {
            return;
        }
        if(controller.GetEnemyList() == null)
        {
            return;
        }

        // Damage is rewritten per target on the shared AttackInfo. Owned objects take full damage
        // and remote copies take 0, so online each hit is counted only by its owning client. The
        // value is restored after the loop.
        float originalDamage = infoAttack.GetAttackConfigurations().f_damage;

        foreach (PlayerController playerController in controller.GetEnemyList())
        {
            if (playerController == null)
            {
                continue;
            }

            if (playerController.GetPlayerIsOwner())
            {
                infoAttack.GetAttackConfigurations().f_damage = originalDamage;
            }
            else
            {
                infoAttack.GetAttackConfigurations().f_damage = 0f;
            }

            playerController.ReceiveHit(null, null, attacker, infoAttack, hitPoint, true);
        }
        infoAttack.GetAttackConfigurations().f_damage = originalDamage;
    }
    /// <summary>
    /// Routes an area attack to every player controller. A non-special attack is copied first. A
    /// special uses m_currentSpecial, the copy made when the special started. Damage is set per
    /// target: the original value where this client owns the target, 0 elsewhere.
    /// </summary>
    public void HitAllPlayers(PlayerController attacker, AttackInfo attack, bool special)
    {
        Vector2 hitPoint = Vector2.zero;

        AttackInfo infoAttack = new AttackInfo(attack);
        if(special)
        {
            infoAttack = m_currentSpecial;
        }
        if(infoAttack == null)
        {
            return;
        }
        if(infoAttack.GetAttackConfigurations() == null)
        {
            return;
        }
        if(controller == null)
        {
            return;
        }
        if(controller.GetPlayers() == null)
        {
            return;
        }

        float originalDamage = infoAttack.GetAttackConfigurations().f_damage;

        foreach (PlayerController playerController in controller.GetPlayers())
        {
            if (playerController == null)
            {
                continue;
            }

            if (playerController.GetPlayerIsOwner())
            {
                infoAttack.GetAttackConfigurations().f_damage = originalDamage;
            }
            else
            {
                infoAttack.GetAttackConfigurations().f_damage = 0f;
            }

            playerController.ReceiveHit(null, null, attacker, infoAttack, hitPoint, true);
        }
    }
    /// <summary>
    /// Same per-owner damage scheme as HitAllPlayers, applied to bosses. Bosses that are inactive
    /// themselves or under an inactive parent are skipped, since activeInHierarchy is false in
    /// either case.
    /// </summary>
    public void HitAllBosses(PlayerController attacker, AttackInfo attack, bool special)
    {
        Vector2 hitPoint = Vector2.zero;

        AttackInfo infoAttack = new AttackInfo(attack);
        if(special)
        {
            infoAttack = m_currentSpecial;
        }
        if(infoAttack == null)
        {
            return;
        }
        if(infoAttack.GetAttackConfigurations() == null)
        {
            return;
        }
        if(controller == null)
        {
            return;
        }
        if(controller.GetBossesList() == null)
        {
            return;
        }

        float originalDamage = infoAttack.GetAttackConfigurations().f_damage;

        foreach (PlayerController playerController in controller.GetBossesList())
        {
            if (playerController == null)
            {
                continue;
            }

            if(!playerController.gameObject.activeInHierarchy || !playerController.gameObject.activeSelf)
            {
                continue;
            }

            if (playerController.GetPlayerIsOwner())
            {
                Debug.Log("A");
                infoAttack.GetAttackConfigurations().f_damage = originalDamage;
            }
            else
            {
                Debug.Log("B");
                infoAttack.GetAttackConfigurations().f_damage = 0f;
            }

            Debug.Log("FOI 5 - " + infoAttack.GetAttackConfigurations().f_damage + " - Base - " + originalDamage + " - Special - " + special);

            playerController.ReceiveHit(null, null, attacker, infoAttack, hitPoint, true);
        }
    }

    /// <summary>
    /// Parameterless overload for callers that want the full flash.
    /// </summary>
    public void MakeFlash()
    {
        MakeFlash(true);
    }
    /// <summary>
    /// Freezes in-game players and enemies, pauses the music and hides the foreground, then plays
    /// "FullFlash" or "Flash". If the animator refuses the clip, OnFlashFinish runs at once with
    /// null arguments, so the freeze is undone within the same call.
    /// </summary>
    public void MakeFlash(bool full)
    {
        GUIState.IsAllInputBlocked = true;
        // Toggled here and toggled back in OnFlashFinish, so the two calls must stay paired.
        controller.ToggleTimerPause();

        for(int i = 0; i < 4; i++)
        {
            if(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
            {
                m_gameSession.GetPlayer(i).PlayerController.StopUpdateProcessor(true);
                m_gameSession.GetPlayer(i).PlayerController.GetPlayerAnimation().PauseAnimation(true);
                m_gameSession.GetPlayer(i).PlayerController.GetPlayerAnimation().ForceSpriteAnimationExibition();
            }
        }
        foreach(PlayerController playerController in controller.GetEnemyList())
        {
            if(playerController != null)
            {
                playerController.StopUpdateProcessor(true);
                playerController.GetPlayerAnimation().PauseAnimation(true);
                playerController.GetPlayerAnimation().ForceSpriteAnimationExibition();
            }
        }

        if(audioPlayer != null)
        {
            audioPlayer.PauseBGM(true, 0.2f);
        }

        for (int i = 0; i < foregroundObjsList.Count; i++)
        {
            foregroundObjsList[i].gameObject.SetActive(false);
        }

        string flashAnimation = full ? "FullFlash" : "Flash";

        if(AuthorizeAnimation.AuthorizePlayAnimation(fullScreenSpecialsAnimator, flashAnimation))
        {
            fullScreenSpecialsAnimator.gameObject.SetActive(true);
            fullScreenSpecialsAnimator.AnimationCompleted += OnFlashFinish;
            fullScreenSpecialsAnimator.PlayFromFrame(flashAnimation, 0);
            StageController.SpecialInAction = true;
        }
        else
        {
            OnFlashFinish(null, null);
        }
    }

    /// <summary>
    /// Undoes everything MakeFlash froze, shows the main panel, resets the animator to "Void", and
    /// calls FLASH_FINISH last.
    /// </summary>
    private void OnFlashFinish(tk2dSpriteAnimator aAnimator, tk2dSpriteAnimationClip aClip)
    {
        isPlayingFullScreenSpecialAnimation = false;
        for (int i = 0; i < foregroundObjsList.Count; i++)
        {
            foregroundObjsList[i].gameObject.SetActive(true);
        }

        // Removes the completion handler so a later special's completion does not also run this
        // flash cleanup.
        fullScreenSpecialsAnimator.AnimationCompleted -= OnFlashFinish;
        StageController.SpecialInAction = false;
        mainPanel.SetActive(true);
        GUIState.IsAllInputBlocked = false;
        controller.ToggleTimerPause();

        fullScreenSpecialsAnimator.PlayFromFrame("Void", 0);
        fullScreenSpecialsAnimator.gameObject.SetActive(false);

        if(audioPlayer != null)
        {
            audioPlayer.PauseBGM(false, 1.0f);
        }

        for(int i = 0; i < 4; i++)
        {
            if(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
            {
                m_gameSession.GetPlayer(i).PlayerController.StopUpdateProcessor(false);
                m_gameSession.GetPlayer(i).PlayerController.GetPlayerAnimation().PauseAnimation(false);
            }
        }
        foreach(PlayerController playerController in controller.GetEnemyList())
        {
            if(playerController != null)
            {
                playerController.StopUpdateProcessor(false);
                playerController.GetPlayerAnimation().PauseAnimation(false);
            }
        }

        if(FLASH_FINISH != null)
        {
            FLASH_FINISH();
        }
    }

    /// <summary>
    /// Captures each object's baseline Y, then until the end time raises objects by a damped sine
    /// and rumbles in-game controllers. The wave and rumble halt while the game is paused or a
    /// special is running. At the end, positions are restored, rumble is cleared on every slot with
    /// an input, and the running flag is released.
    /// </summary>
    private IEnumerator AnimateShake()
    {
        float kShakeOffset = f_shakeOffSet;
        float endTime = Time.time + f_shakeTime;
        bool rumbleOn = false;
        for(int i = 0 ; i < m_shakeObjectsIniPosY.Length; i++)
        {
            if(m_shakeableObjectsList[i] == null)
            {
                continue;
            }
            m_shakeObjectsIniPosY[i] = m_shakeableObjectsList[i].transform.localPosition.y;
        }

        while(Time.time < endTime)
        {
            // Remaining fraction r runs from 1 to 0. The sine argument is r times 0.6 times 50,
            // that is 30r, and the sine is then damped by r. For example, 0.3 seconds left gives r
            // = 0.5, sin(15) ≈ 0.650 and t ≈ 0.325, so objects sit 0.325 units up.
            float t = Mathf.Abs(Time.time - endTime) / f_shakeTime;
            t *= f_shakeTime*50;
            t = Mathf.Sin(t);
            
            t *= Mathf.Abs(Time.time - endTime) / f_shakeTime;
            for(int i = 0 ; i < m_shakeableObjectsList.Length; i++)
            {
                if(m_shakeableObjectsList[i] == null)
                {
                    continue;
                }
                Vector3 pos = m_shakeableObjectsList[i].transform.localPosition;
                // Lerp clamps t to 0 to 1, so negative parts of the sine leave objects at their
                // baseline and they only ever move upward.
                pos.y = Mathf.Lerp(m_shakeObjectsIniPosY[i], m_shakeObjectsIniPosY[i]+kShakeOffset, t);
                m_shakeableObjectsList[i].transform.localPosition = pos;
            }


            // Rumble is sent again every frame to in-game slots, and rumbleOn records that it is
            // active.
            for(int i = 0; i < 4; i++)
            {
                PlayerSlot player = m_gameSession.GetPlayer(i);
                if (player.SlotState == PlayerSlot.PlayableState.InGame)
                {
                    rumbleOn = true;
                    player.AssignedInput.SetRumble(0.2f, 0);
                }
            }
            // While paused or during a special, rumble is stopped once and the loop waits. End
            // time is based on Time.time and is not pushed back.
            while(StageController.IsGamePaused || StageController.SpecialInAction)
            {
                if (rumbleOn)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        PlayerSlot player = m_gameSession.GetPlayer(i);
                        if (player.SlotState == PlayerSlot.PlayableState.InGame)
                        {
                            player.AssignedInput.SetRumble(0, 0);
                        }
                    }
                    rumbleOn = false;
                }
                yield return null;
            }

            yield return null;
        }
        ResetShakeableObjectsY();
        for(int i = 0; i < 4; i++)
        {
            PlayerSlot player = m_gameSession.GetPlayer(i);
            if (player.AssignedInput != null)
            {
                player.AssignedInput.SetRumble(0, 0);
            }
        }

        m_inShakeCam = false;
    }

    /// <summary>
    /// Restores the baselines captured by AnimateShake. It relies on both arrays coming from
    /// StartGame with the same length.
    /// </summary>
    private void ResetShakeableObjectsY()
    {
        for(int i = 0 ; i < m_shakeableObjectsList.Length; i++)
        {
            if(m_shakeableObjectsList[i] == null)
            {
                continue;
            }
            Vector3 pos = m_shakeableObjectsList[i].transform.localPosition;
            pos.y = m_shakeObjectsIniPosY[i];
            m_shakeableObjectsList[i].transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Binds HUDs for remote slots. For each pending slot it looks up "Slot_New_" plus the slot
    /// index, whose int value is a photon view ID, and finds the NormalPlayerController with that
    /// ID. It wires the HUD as Init does and reserves the slot for the sending Photon player. For
    /// example, {"Slot_New_2": 1001} binds slot 2 to view 1001.
    /// </summary>
    public void InGamePlayerPropertiesChanged(PhotonPlayer photonPlayer, ExitGames.Client.Photon.Hashtable aHT)
    {
        Debug.Log("Room Properties callback - missing huds = " + m_missingHUDInit.Count);
        // Generate the avatar for the spawned player.
        var playerArr = m_missingHUDInit.ToArray();
        var characterArr = FindObjectsOfType(typeof(NormalPlayerController)) as NormalPlayerController[];
        // The loop walks an array snapshot because matched slots are removed from m_missingHUDInit
        // inside it.
        for (int i = 0; i < playerArr.Length; i++)
        {
            string key = "Slot_New_" + playerArr[i].SlotIdx;
            Debug.Log("Searching for key " + key);
            if (aHT.ContainsKey(key))
            {
                Debug.Log("key " + key + " found");
                object value;
                aHT.TryGetValue(key, out value);
                if (value is int)
                {
                    int idCharacter = (int)value;
                    NormalPlayerController character = null;

                    for (int j = 0; j < characterArr.Length; j++)
                    {
                        if (characterArr[j].GetPhotonView().viewID == idCharacter)
                        {
                            character = characterArr[j];
                        }
                    }

                    // A character that has not spawned locally yet keeps its slot pending, and
                    // Update's InitHUD state retries on the next frame.
                    if (character == null)
                    {
                        continue;
                    }

                    playerArr[i].CreateVisibleSprite(character);
                    m_playerHUDArr[playerArr[i].SlotIdx].gameObject.SetActive(true);
                    m_playerHUDArr[playerArr[i].SlotIdx].SetTarget(m_gameSession.GetPlayer(playerArr[i].SlotIdx));
                    if (m_playerHUDArr[playerArr[i].SlotIdx].playerController != null)
                    {
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.CONFIRM_HIT += m_enemyHUDArr[playerArr[i].SlotIdx].OnEnemyHit;
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.RECEIVE_HIT += m_enemyHUDArr[playerArr[i].SlotIdx].OnPlayerHit;
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.RECEIVE_HIT += m_playerHUDArr[playerArr[i].SlotIdx].OnPlayerHit;
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.StartSpecialAction += OnPlayerFullScreenSpecialStart;
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.EndSpecialAction += OnPlayerFullScreenSpecialEnd;
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.HIT_ALL_BOSSES += HitAllBosses;
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.HIT_ALL_ENEMIES += HitAllEnemies;
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.HIT_ALL_PLAYERS += HitAllPlayers;
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.SHAKE_CAM += OnShakeObjects;
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.GET_ITEM += GetItem;
                        m_playersNetworkID[playerArr[i].SlotIdx] = m_playerHUDArr[playerArr[i].SlotIdx].playerController.GetPhotonView().viewID;
                        playerHitCounterArr[playerArr[i].SlotIdx].SetActive(false);
                        playerSelectArr[playerArr[i].SlotIdx].gameObject.SetActive(false);
                        playerHUDStateTxtArr[playerArr[i].SlotIdx].gameObject.SetActive(false);
                        m_playerHUDArr[playerArr[i].SlotIdx].playerController.SetControllerNumber(playerArr[i].SlotIdx);
                        //INIT SYNC
                        m_networkEventManager.SlotReserved[playerArr[i].SlotIdx] = photonPlayer.ID;
                    }
                    m_missingHUDInit.Remove(playerArr[i]);
                    Debug.Log("HUD for network player at slot " + playerArr[i].SlotIdx + " active now.");
                }
                else
                {
                    Debug.Log("error parsing " + (value as string));
                }
            }
            else
            {
                Debug.Log("no key " + key + " found");
            }
        }
    }

    private void OnInputDisconnectedEvent(IPlatformInput aInput)
    {
        if(aInput.PlayerID < 0 || aInput is NetworkDummyInput)
        {
            return;
        }

        int playerNumber = aInput.PlayerID + 1;

        m_lostInputPlayer.Add(m_gameSession.GetPlayer(aInput.PlayerID));
        if(m_curViewState == ViewState.InputLostPopup)
        {
            return;
        }

        if(m_curViewState == ViewState.PausePopup)
        {
            // Closed at once: the delayed OnResumeBtn would set Main again after this dialog opens.
            pausePopupPanel.SetActive(false);
            GUIState.CurSelectedItem.selectorElement.SetActive(false);
        }

        // Guard time before UpdateInputLostDialog accepts a confirm press.
        m_inputLostTimeToTurnOn = 1.5f;
        inputLostTitleTxt.text = string.Format(LocalizationTool.GetText(LocalizedTextID.IDS_IN_GAME_LOST_INPUT), playerNumber);
        inputLostTitle_shadowTxt.text = inputLostTitleTxt.text;
        inputLostTitleTxt.Commit();
        inputLostTitle_shadowTxt.Commit();
        GUIState.CurSelectedItem = inputLostPopupDropBtn;
        GUIState.CurSelectedItem.selectorElement.SetActive(true);
        inputLostPanel.SetActive(true);
        m_curViewState = ViewState.InputLostPopup;

        // Any connected controller can now press Drop, and input is unblocked even if a special or
        // transition had blocked it.
        m_masterInput.GenerateCommonKeyInputEvents(true);
        GUIState.IsAllInputBlocked = false;

        if(controller != null && !GameState.isOnline)
        {
            controller.TogglePause(true);
        }

        if(audioPlayer != null)
        {
            audioPlayer.ChangeVolumeBGM(0.3f);
        }
    }

    /// <summary>
    /// Matters only while the dialog is open. The returning slot leaves the queue, and once the
    /// queue is empty the block state and key events are restored and play resumes. Otherwise the
    /// title moves to the next queued slot.
    /// </summary>
    private void OnInputReconnectEvent(IPlatformInput aInput)
    {
        if(aInput.PlayerID < 0 || aInput is NetworkDummyInput)
        {
            return;
        }
        if(m_curViewState == ViewState.InputLostPopup)
        {
            m_lostInputPlayer.Remove(m_gameSession.GetPlayer(aInput.PlayerID));
            if(m_lostInputPlayer.Count == 0)
            {
                GUIState.RestorePreviousAllInputBlockedState();
                m_masterInput.GenerateCommonKeyInputEvents(false);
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
    /// Pauses on behalf of the first in-game slot with local input, and only from Main with no
    /// action list running. m_pausedPlayerInput is set to that slot's input so the popup reads it.
    /// Other states and restriction-lifted events do nothing.
    /// </summary>
    private void OnAppConstrainedEvent(bool aIsRestricted)
    {
        if(aIsRestricted && m_curViewState == ViewState.Main && !ActionListManager.Instance.IsActionRunning)
        {
            for(int i = 0; i < 4; i++)
            {
                if(m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame && !(m_gameSession.GetPlayer(i).AssignedInput is NetworkDummyInput))
                {
                    m_pausedPlayerInput = m_gameSession.GetPlayer(i).AssignedInput;
                    OnPauseBtn(m_gameSession.GetPlayer(i));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Unregisters the three platform events added in Init so they do not call into a destroyed
    /// component.
    /// </summary>
    void OnDestroy()
    {
        PlatformEnvironment.UnregisterControllerConnectionEvent(OnInputReconnectEvent);
        PlatformEnvironment.UnregisterControllerDisconnectionEvent(OnInputDisconnectedEvent);
        PlatformEnvironment.UnregisterAppConstrainedEvent(OnAppConstrainedEvent);

        GameState.showHeadPlayerIcon = false;
    }

    /// <summary>
    /// Finds the slot owning the player, then applies the item. Food unlocks an achievement for
    /// that slot's input. Tron and paper record bonus levels EX1 and EX2. Online, bonus pickups are
    /// also written to the room as "NextLevel", which the master client reads back in Awake when
    /// the next stage starts.
    /// </summary>
    public void GetItem(NormalPlayerController player, Item.ITEM_TYPE type)
    {
        PlayerSlot slot = null;
        for(int i = 0; i < 4; i++)
        {
            if(m_gameSession.GetPlayer(i).PlayerController == player)
            {
                slot = m_gameSession.GetPlayer(i);
                break;
            }
        }

        switch(type)
        {
            case Item.ITEM_TYPE.WEAPON:
                break;
            case Item.ITEM_TYPE.FOOD:
                PlatformEnvironment.UnlockAchievement(GameAchievement.GotFood, slot.AssignedInput);
                break;
            case Item.ITEM_TYPE.GAME:
                break;
            case Item.ITEM_TYPE.TRON:
                GameState.EnteredBonusStage = GameState.Level.LevelEX1;
                break;
            case Item.ITEM_TYPE.PAPER:
                GameState.EnteredBonusStage = GameState.Level.LevelEX2;
                break;
        }

        if(GameState.isOnline)
        {
            if(type == Item.ITEM_TYPE.TRON || type == Item.ITEM_TYPE.PAPER)
            {
                ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.customProperties;
                if(roomProperties.ContainsKey("NextLevel"))
                {
                    // Stored as an int, the form Awake unboxes before casting back to the level
                    // enum.
                    roomProperties["NextLevel"] = (int)GameState.EnteredBonusStage;
                }
                else
                {
                    roomProperties.Add("NextLevel", (int)GameState.EnteredBonusStage);
                }
                // The whole updated table is sent back, so every client sees the new next level.
                PhotonNetwork.room.SetCustomProperties(roomProperties);
            }
        }
    }
}
