/*
 * Runs the combo shop scene as a timed sequence. Awake spawns each local player's character
 * off-screen and blocks input, and Init picks the music and shopkeeper. WelcomeAnim fades in,
 * shows the welcome panel, reveals the shop and its button prompts, then unblocks input in
 * MainShop. Update ticks every ShopSlot in MainShop and, once all report done, runs GoodByeAnim,
 * which fades out and hands over to ComboShopController.ShopEnd. Online, a NetworkComboShop is
 * initialised after the welcome and cleared before leaving.
 */
using System.Collections;
using System.Collections.Generic;
using Platform;
using GalbeLor.Tools.Localization;
using UnityEngine;

public class ComboShopGUI : MonoBehaviour
{
    public enum ViewState
    {
        Welcome,
        MainShop,
        GoodBye,
        Disconnected
    }

    #region Variables
    public ComboShopController controller;
    public tk2dSprite fadeObj;
    public tk2dSprite bgFilter;

    [Header("Audio")]
    public AudioClip bgm;

    [Header("Shop Slots")]
    public ShopSlot[] shopSlot;

    [Header("Panels")]
    public GameObject welcomePanel;
    public GameObject mainShopPanel;
    public GameObject goodByePanel;

    [Header("NPCs")]
    public tk2dSpriteAnimator npc1;
    public tk2dSpriteAnimator npc2;

    [Header("Button Styles")]
    public GameObject controlsDesc;
    public GameObject dualShockStyleButtons;
    public GameObject xbox360StyleButtons;
    public GameObject xboxOneStyleButtons;
    public GameObject genericStyleButtons;

    private AudioPlayerMenus        m_audioPlayer;
    private NetworkComboShop        m_networkComboShop;
    /// <summary>
    /// Gates Update, since only MainShop ticks the slots; Awake starts it at Welcome.
    /// </summary>
    private ViewState               m_curViewState;
    #endregion

    #region Properties
    public ViewState CurrentViewState
    {
        get { return m_curViewState; }
        set { m_curViewState = value; }
    }
    #endregion

    #region Unity methods
    /// <summary>
    /// For each of the four in-game slots not driven by NetworkDummyInput, the chosen character's
    /// prefab is created through PhotonNetwork at x = 10000. Screen and lane limits, fidgets, voice
    /// lines and RPCs are then turned off on it.
    /// </summary>
    private void Awake()
    {
        GameSession gSession = GameObject.FindObjectOfType<GameSession>();

        for (int i = 0; i < 4; i++)
        {
            PlayerSlot pSlot = gSession.GetPlayer(i);
            if (pSlot.SlotState == PlayerSlot.PlayableState.InGame && !(pSlot.AssignedInput is NetworkDummyInput))
            {
                GameObject playerPrefab = PhotonNetwork.Instantiate(PlayableCharacterList.GetCharacter(pSlot.ChosenCharacter.characterID).resourcePath, new Vector3(10000, 0, 0), Quaternion.identity, 0);

                NormalPlayerController pCtrl = playerPrefab.GetComponent<NormalPlayerController>();
                pCtrl.LimitPlayerInScreenBounds(false);
                pCtrl.LimitPlayerInGamePlayLane(false);
                pCtrl.DisableFidget(true);
                pCtrl.DisableVOsAndRPCs(true);
            }
        }


        // All input stays blocked until WelcomeAnim finishes.
        GUIState.IsAllInputBlocked = true;

        m_curViewState = ViewState.Welcome;
        
        fadeObj.gameObject.SetActive(true);
    }

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        dualShockStyleButtons.SetActive(false);
        xbox360StyleButtons.SetActive(false);
        xboxOneStyleButtons.SetActive(false);
        genericStyleButtons.SetActive(false);

        controlsDesc.SetActive(false);
        goodByePanel.SetActive(false);
        welcomePanel.SetActive(false);
        mainShopPanel.SetActive(false);

        this.m_audioPlayer = FindObjectOfType<AudioPlayerMenus>();
        this.m_audioPlayer.PlayBGM(bgm, true);

        // Online, the next level comes from the room's "NextLevel" property and stays None if it
        // is absent; offline, it is the app owner's continue stage.
        GameState.Level nextLevel = GameState.Level.None;

        if (GameState.isOnline)
        {
            this.m_networkComboShop = FindObjectOfType<NetworkComboShop>();
            if (PhotonNetwork.room.customProperties.ContainsKey("NextLevel"))
                nextLevel = (GameState.Level)PhotonNetwork.room.customProperties["NextLevel"];
            NetworkEventManager evtMgr = FindObjectOfType<NetworkEventManager>();
            if (evtMgr != null)
                evtMgr.CurrentOnlineGameState = NetworkEventManager.OnlineGameState.ComboShopScene;
        }
        else
        {
            nextLevel = PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage;
        }

        // Levels 1, 3, 5 and EX1 show the second NPC, and every other value, None included, shows
        // the first. AnimateNPC reads which one is active, so this must run before that coroutine
        // starts.
        switch (nextLevel)
        {
            case GameState.Level.Level1:
            case GameState.Level.Level3:
            case GameState.Level.Level5:
            case GameState.Level.LevelEX1:
                {
                    this.npc1.gameObject.SetActive(false);
                    this.npc2.gameObject.SetActive(true);
                    break;
                }
            default:
                {
                    this.npc1.gameObject.SetActive(true);
                    this.npc2.gameObject.SetActive(false);
                    break;
                }
        }

        StartCoroutine(WelcomeAnim());
        StartCoroutine(AnimateNPC());
    }

    /// <summary>
    /// The state becomes GoodBye before the coroutine starts, so later frames skip this block and
    /// GoodByeAnim runs once; the slots are still ticked on the frame the last one finishes.
    /// </summary>
    private void Update()
    {
        if (m_curViewState == ViewState.MainShop)
        {
            bool allPlayersShopDone = true;
            for(int i = 0; i < shopSlot.Length; i++)
            {                
                shopSlot[i].UpdateState();

                if (!shopSlot[i].IsDone)
                    allPlayersShopDone = false;
            }

            if (allPlayersShopDone)
            {
                m_curViewState = ViewState.GoodBye;
                StartCoroutine(GoodByeAnim());
            }
        }
    }
    #endregion

    #region Coroutines
    private IEnumerator WelcomeAnim()
    {

        bgFilter.gameObject.SetActive(false);
        welcomePanel.SetActive(true);

        yield return StartCoroutine(GUIState.QuickFadeInScreen(fadeObj, 0.4f));
        this.fadeObj.gameObject.SetActive(false);

        yield return new WaitForSeconds(3.0f);
        welcomePanel.SetActive(false);

        //Fade bgfilter in
        float duration = 1.5f;
        // Alpha rises by 1/1.5 per second until it reaches 0.6, so the fade takes about 0.9 s; the
        // assignment after the loop pins it at exactly 0.6, since the last step can overshoot.
        float fadeFactor = 1.0f / duration;
        float alpha = 0.0f;
        
        this.bgFilter.color = new Color(this.bgFilter.color.r, this.bgFilter.color.g, this.bgFilter.color.b, alpha);
        bgFilter.gameObject.SetActive(true);

        while (alpha < 0.6f)
        {
            this.bgFilter.color = new Color(this.bgFilter.color.r, this.bgFilter.color.g, this.bgFilter.color.b, alpha);

            alpha += fadeFactor * Time.deltaTime;
            yield return null;
        }

        this.bgFilter.color = new Color(this.bgFilter.color.r, this.bgFilter.color.g, this.bgFilter.color.b, 0.6f);
        mainShopPanel.SetActive(true);

        // PlayStation platforms and Xbox One pick their prompt set by platform. Elsewhere the app
        // owner's input style decides, with generic buttons as the fallback.
        if (Application.platform == RuntimePlatform.PS3 ||
            Application.platform == RuntimePlatform.PS4 ||
            Application.platform == RuntimePlatform.PSP2)
        {
            dualShockStyleButtons.SetActive(true);
        }
        else if (Application.platform == RuntimePlatform.XboxOne)
        {
            xboxOneStyleButtons.SetActive(true);
        }
        else
        {
            switch (PlatformEnvironment.GetAppOwnerInput().InputStyle)
            {
                case ButtonStyle.XInput:
                    xbox360StyleButtons.SetActive(true);
                    break;
                case ButtonStyle.DualShock:
                    dualShockStyleButtons.SetActive(true);
                    break;
                default:
                    genericStyleButtons.SetActive(true);
                    break;
            }
        }

        controlsDesc.SetActive(true);

        // Each slot is initialised and ticked once while the state is still Welcome, before Update
        // starts ticking them.
        for (int i = 0; i < shopSlot.Length; i++)
        {
            shopSlot[i].Init();
            shopSlot[i].UpdateState();
        }

        if (GameState.isOnline)
        {
            this.m_networkComboShop.Init(this);
        }

        // One frame passes before MainShop begins and input is unblocked.
        yield return null;
        m_curViewState = ViewState.MainShop;
        GUIState.IsAllInputBlocked = false;
    }

    private IEnumerator GoodByeAnim()
    {
        // Input is blocked and each slot is sent to the shop owner before the panels close.
        GUIState.IsAllInputBlocked = true;

        for(int i = 0; i < shopSlot.Length; i++)
        {
            shopSlot[i].SetAtShopOwner(true);
        }

        mainShopPanel.SetActive(false);
        controlsDesc.SetActive(false);

        //Fade out BGFilter 
        float duration = 1.5f;
        // Reverse of the welcome fade: alpha goes from 0.6 down to 0 at 1/1.5 per second, about
        // 0.9 s, and is then pinned to 0.
        float fadeFactor = 1.0f / duration;
        float alpha = 0.6f;
        this.bgFilter.color = new Color(this.bgFilter.color.r, this.bgFilter.color.g, this.bgFilter.color.b, alpha);

        while (alpha > 0.0f)
        {
            this.bgFilter.color = new Color(this.bgFilter.color.r, this.bgFilter.color.g, this.bgFilter.color.b, alpha);

            alpha -= fadeFactor * Time.deltaTime;
            yield return null;
        }

        this.bgFilter.color = new Color(this.bgFilter.color.r, this.bgFilter.color.g, this.bgFilter.color.b, 0.0f);

        goodByePanel.SetActive(true);
        if (GameState.isOnline)
        {
            // Looked up again here if Init left the reference null.
            if (this.m_networkComboShop == null)
                this.m_networkComboShop = FindObjectOfType<NetworkComboShop>();
            this.m_networkComboShop.ClearProperties();
        }

        yield return new WaitForSeconds(3.0f);

        fadeObj.gameObject.SetActive(true);
        // ShopEnd loads the next scene, so it runs only after the screen has faded out.
        yield return StartCoroutine(GUIState.QuickFadeOutScreen(fadeObj, 0.2f));

        controller.ShopEnd();
    }

    /// <summary>
    /// Loops forever on whichever NPC is active. The countdown starts at 3 and drops after each
    /// Loop clip, and the fidget plays once it is below zero, so the first fidget follows the fifth
    /// loop. It then resets to 3 + Random.Range(0, 3), which is 3 to 5.
    /// </summary>
    private IEnumerator AnimateNPC()
    {
        string baseClip = npc1.gameObject.activeSelf ? "NPC_1_" : "NPC_2_";
        tk2dSpriteAnimator npc = npc1.gameObject.activeSelf ? npc1 : npc2;
        int count = 3;
        while (true)
        {
            npc.Play(baseClip + "Loop");
            while (npc.IsPlaying(baseClip + "Loop"))
                yield return null;

            if (count < 0)
            {
                npc.Play(baseClip + "Fidget");
                while (npc.IsPlaying(baseClip + "Fidget"))
                    yield return null;
                count = 3 + Random.Range(0, 3);
            }
            else
            {
                count--;
            }
            yield return null;
        }
    }
    #endregion
}
