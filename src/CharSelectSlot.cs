/*
 * Drives one player's slot on the character select screen as a small state machine. An init call
 * puts the slot into waiting or not-available, and EnableCharSelection binds an input and starts
 * browsing. From then on, a per-frame UpdateState call from the scene GUI turns presses into
 * browsing, a pending availability check, selection and confirmation. Each state change goes
 * through RefreshSlotHUD, which toggles the panes and arrows for the current ViewState. Most
 * changes are also published through the static OnChangeCharacterEvent, except for slots driven by
 * NetworkDummyInput, and all slots share one static blink timer that only slot 1 advances.
 */
using UnityEngine;
using System.Collections;
using Platform;
using GalbeLor.Tools.Localization;


public class CharSelectSlot : MonoBehaviour
{
    /// <summary>
    /// Available is never stored in m_curState by this class; it is only sent through
    /// OnChangeCharacterEvent by CharacterBackPress, and RefreshSlotHUD has no case for it.
    /// </summary>
    public enum ViewState
    {
        Available,
        WaitingInputAction,
        SelectingCharacter,
        CheckingCharacterAvailable,
        CharacterSelected,
        CharacterConfirmed,
        NotAvailable
    }

    /// <summary>
    /// One-based slot number. It becomes the zero-based player index (slotIdx - 1) for input
    /// association, the touch joystick check and the event, and slot 1 also drives the shared blink
    /// timer.
    /// </summary>
    public int slotIdx;
    /// <summary>
    /// Seconds between flips of the shared visible flag, so the press-start item is shown for 0.5 s
    /// and then hidden for 0.5 s.
    /// </summary>
    const  float kBlinkTime = 0.5f;

    [Header("Panels")]
    public GameObject characterDetailsPane;
    public GameObject waitInputPane;
    public GameObject actionPane;

    [Header("Character Details Items")]
    public tk2dTextMesh  playerNameTxt;
    public tk2dSpriteAnimator playerSprite;
    public tk2dTiledSprite strBar;
    public tk2dTiledSprite spdBar;
    public tk2dSprite    powerOrb;
    public tk2dTextMesh  powerOrbTxt;

    [Header("Wait Input Items")]
    public GameObject pressStartItem;

    [Header("Action Pane Itens")]
    public tk2dTextMesh controlActionTxt;

    [Header("Audio Helpers")]
    public PlayerSelectionAudioList audioList;
    public AudioSource selectedAudioSource;
    public GameObject setaPrev;
    public GameObject setaNext;


    public GUIInputHelper inputHelper;
    private ViewState m_curState;
    
    /// <summary>
    /// Character ID of the current entry, read from PlayableCharacterList; m_curListIdx is the
    /// position in that list. SelectedCharacterID returns this value, and ConfirmSelectedCharacter
    /// uses it to index the audio list.
    /// </summary>
    private int m_curCharIdx;
    private int m_curListIdx;
    private IPlatformInput m_assignedInput;
    /// <summary>
    /// Static so every slot blinks in step: it counts down in slot 1's Update and, once below zero,
    /// is reset to kBlinkTime while visible is flipped.
    /// </summary>
    private static float remainingTime;
    private static bool visible = true;

    #region Network Callback
    /// <summary>
    /// Raised with (zero-based slot, character ID, state, input) when browsing and on each state
    /// change; CharacterBackPress sends ViewState.Available here without changing the slot's own
    /// state.
    /// </summary>
    public static System.Action<int, int, ViewState, IPlatformInput> OnChangeCharacterEvent;
    #endregion

    #region Public Methods

    public ViewState State { get { return m_curState; } }
    public IPlatformInput AssignedInput
    {
        get { return m_assignedInput; }
        set { m_assignedInput = value; }
    }

    public int SelectedCharacterID { get { return m_curCharIdx; } }

    /// <summary>
    /// Resolves playerId to a list position through GetCharacterIndex and caches that entry's
    /// character ID. It then drops any bound input and shows the not-available message.
    /// </summary>
    public void InitAsNotAvailable(int playerId = 1)
    {
        m_assignedInput = null;
        m_curListIdx    = PlayableCharacterList.GetCharacterIndex(playerId);
        m_curCharIdx    = PlayableCharacterList.Get()[m_curListIdx].characterID;
        m_curState      = ViewState.NotAvailable;
        RefreshSlotHUD();
    }

    public void InitAsWaitInputAction(int playerId = 1)
    {
        m_assignedInput = null;
        m_curListIdx    = PlayableCharacterList.GetCharacterIndex(playerId);
        m_curCharIdx    = PlayableCharacterList.Get()[m_curListIdx].characterID;
        // BlinkControlAction loops only while the state is WaitingInputAction, so a coroutine is
        // already running exactly when the previous state was WaitingInputAction; this value is
        // kept to test that.
        var prevSate    = m_curState;
        m_curState      = ViewState.WaitingInputAction;
        RefreshSlotHUD();
        //prevent creating a lot of coroutines
        if (prevSate != ViewState.WaitingInputAction)
            StartCoroutine(BlinkControlAction());
    }

    /// <summary>
    /// Called each frame by the scene GUI, and only SelectingCharacter and CharacterSelected react
    /// to input. The else-if chain handles at most one press per call: down beats up, then action
    /// or start, then back or punch. Other states ignore input, including
    /// CheckingCharacterAvailable while the scene's CanConfirmCharacter coroutine runs.
    /// </summary>
    public void UpdateState(CharSelectGUI aSceneGUI)
    {
        switch (m_curState)
        {
            case ViewState.SelectingCharacter:
                if (inputHelper != null)
                {
                    if (inputHelper.DownPressed || inputHelper.DownRepeat )
                    {
                        OnNextCharacterBtn();
                    }
                    else if (inputHelper.UpPressed || inputHelper.UpRepeat )
                    {
                        OnPrevCharacterBtn();
                    }
                    else if (m_assignedInput.GUIActionPress || m_assignedInput.StartPress )
                    {
                        // The state changes before the coroutine starts, so later UpdateState
                        // calls fall into the do-nothing CheckingCharacterAvailable case until the
                        // scene GUI resolves the check.
                        SetCharacterAsCheckingAvailable();
                        StartCoroutine(aSceneGUI.CanConfirmCharacter(this));
                    }
                    else if (m_assignedInput.GUIBackPress || m_assignedInput.PunchPressed )
                    {
                        CharacterBackPress();
                    }
                }
                break;
            case ViewState.CheckingCharacterAvailable:
                //do nothing
                break;
            case ViewState.CharacterSelected:
                if (inputHelper != null)
                {
                    if (m_assignedInput.GUIActionPress || m_assignedInput.StartPress )
                    {
                        // The scene GUI is told first, then the slot moves to CharacterConfirmed,
                        // after which UpdateState no longer reacts to this slot's input.
                        aSceneGUI.CharacterConfirmed(this);
                        ConfirmSelectedCharacter();
                    }
                    else if (m_assignedInput.GUIBackPress || m_assignedInput.PunchPressed )
                    {
                        SetCharacterAsSelecting();
                    }
                }
                break;
        }
        
    }

    /// <summary>
    /// Applies the current state to the view; a state without a case, such as Available, leaves the
    /// view as it was.
    /// </summary>
    public void RefreshSlotHUD()
    {
        switch (m_curState)
        {
            case ViewState.WaitingInputAction:
                setaNext.SetActive(false);
                setaPrev.SetActive(false);
                characterDetailsPane.SetActive(false);
                waitInputPane.SetActive(true);
                actionPane.SetActive(false);
                break;
            case ViewState.SelectingCharacter:
                {
                    PlayableCharacter charData = PlayableCharacterList.Get()[m_curListIdx];

                    // A character locked for this input gets "???" as its name and a black tint on
                    // its sprite. The stat bars and power orb are still filled from the same data.
                    if (charData.IsUnlockedForPlayer(m_assignedInput))
                    {
                        playerNameTxt.text = PlayableCharacterList.Get()[m_curListIdx].characterName;
                        playerNameTxt.Commit();
                        playerSprite.Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    }
                    else
                    {
                        playerNameTxt.text = "???";
                        playerNameTxt.Commit();
                        playerSprite.Sprite.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
                    }


                    // Bar width is ten units per level, with the height kept; for example,
                    // strLevel 3 gives a width of 30.
                    strBar.dimensions = new Vector2(10 * charData.strLevel, strBar.dimensions.y);
                    spdBar.dimensions = new Vector2(10 * charData.spdLevel, spdBar.dimensions.y);

                    // Each power maps to a localized label and a fixed sprite id on the orb; a
                    // value not listed leaves the previous text and sprite in place.
                    switch (charData.superPower)
                    {
                        case PlayableCharacter.SuperPowerID.Earth:
                            powerOrbTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_ORB_EARTH);
                            powerOrb.spriteId = 16;
                            break;
                        case PlayableCharacter.SuperPowerID.Fire:
                            powerOrbTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_ORB_FIRE);
                            powerOrb.spriteId = 14;
                            break;
                        case PlayableCharacter.SuperPowerID.Sand:
                            powerOrbTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_ORB_SAND);
                            powerOrb.spriteId = 13;
                            break;
                        case PlayableCharacter.SuperPowerID.Lightning:
                            powerOrbTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_ORB_THUNDER);
                            powerOrb.spriteId = 15;
                            break;
                        case PlayableCharacter.SuperPowerID.Water:
                            powerOrbTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_ORB_WATER);
                            powerOrb.spriteId = 11;
                            break;
                        case PlayableCharacter.SuperPowerID.Wind:
                            powerOrbTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_ORB_WIND);
                            powerOrb.spriteId = 12;
                            break;
                        case PlayableCharacter.SuperPowerID.All:
                            powerOrbTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_ORB_ALL);
                            powerOrb.spriteId = 17;
                            break;
                    }

                    // Character ID 5, while locked, plays the Idle_Shadow clip. Every other case
                    // plays "Idle_" followed by the character ID, so ID 3 plays Idle_3.
                    if (charData.characterID == 5 && !charData.IsUnlockedForPlayer(m_assignedInput))
                    {
                        playerSprite.Play("Idle_Shadow");
                    }
                    else
                    {
                        playerSprite.Play("Idle_" + charData.characterID);
                    }

                    setaNext.SetActive(true);
                    setaPrev.SetActive(true);
                    characterDetailsPane.SetActive(true);
                    waitInputPane.SetActive(false);
                    actionPane.SetActive(false);
                }
                break;
            case ViewState.CheckingCharacterAvailable:
                controlActionTxt.gameObject.SetActive(true);
                controlActionTxt.text =  LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_WAIT);
                controlActionTxt.Commit();
                setaNext.SetActive(false);
                setaPrev.SetActive(false);
                characterDetailsPane.SetActive(true);
                waitInputPane.SetActive(false);
                actionPane.SetActive(true);
                break;
            case ViewState.CharacterSelected:
                controlActionTxt.gameObject.SetActive(true);
                controlActionTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_CONFIRM);
                controlActionTxt.Commit();
                setaNext.SetActive(false);
                setaPrev.SetActive(false);
                characterDetailsPane.SetActive(true);
                waitInputPane.SetActive(false);
                actionPane.SetActive(true);
                break;
            case ViewState.CharacterConfirmed:
                controlActionTxt.gameObject.SetActive(true);
                controlActionTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_READY);
                controlActionTxt.Commit();
                setaNext.SetActive(false);
                setaPrev.SetActive(false);
                characterDetailsPane.SetActive(true);
                waitInputPane.SetActive(false);
                actionPane.SetActive(true);
                break;
            // Unlike the other action states, this one hides the details pane, so only the
            // not-available message shows.
            case ViewState.NotAvailable:
                controlActionTxt.gameObject.SetActive(true);
                controlActionTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_CHAR_SELECT_NOT_AVAILABLE);
                controlActionTxt.Commit();
                setaNext.SetActive(false);
                setaPrev.SetActive(false);
                characterDetailsPane.SetActive(false);
                waitInputPane.SetActive(false);
                actionPane.SetActive(true);
                break;
            default:
                break;
        }       
    }
    #endregion

    #region Update
    /// <summary>
    /// Only the slot with slotIdx 1 advances the shared timer, so the blink steps once per frame
    /// however many slots exist; with no slot 1 in the scene, visible never changes.
    /// </summary>
    void Update()
    {
        if (slotIdx == 1)
        {
            remainingTime -= Time.deltaTime;
            if (remainingTime < 0)
            {
                remainingTime = kBlinkTime;
                visible = !visible;
            }
        }


    }
    
    
    /// <summary>
    /// While waiting, mirrors the shared visible flag onto this slot's press-start item each frame,
    /// and hides the item once the state leaves WaitingInputAction.
    /// </summary>
    IEnumerator BlinkControlAction()
    {
        while (m_curState == ViewState.WaitingInputAction)
        {
            pressStartItem.gameObject.SetActive(visible);
            yield return null;
        }

        pressStartItem.gameObject.SetActive(false);
    }
    #endregion

    #region Character Selection
    /// <summary>
    /// Binds the given input to this slot: the GUIInputHelper on the same object takes it as
    /// exclusive input, and the input is associated with zero-based player index slotIdx - 1. The
    /// state is set before RefreshSlotHUD so the selecting layout is drawn.
    /// </summary>
    public void EnableCharSelection(IPlatformInput aInput)
    {
        m_curState = ViewState.SelectingCharacter;
        m_assignedInput = aInput;
        GetComponent<GUIInputHelper>().SetExclusiveInput(aInput);
        m_assignedInput.AssociateWithPlayer(slotIdx - 1);
        RefreshSlotHUD();

        AudioPlayerMenus.Instance.PlayButtonSfx();
    }

    public void OnNextCharacterBtn()
    {
        // When a touch joystick exists, only the slot whose zero-based index matches its PlayerID
        // can browse; other slots return unchanged.
        if (Platform.TouchJoystickInput.Instance != null && Platform.TouchJoystickInput.Instance.PlayerID != (slotIdx - 1))
        {
            return;
        }
        
        // Wraps past the end; with 8 entries, index 7 becomes 0.
        int tempIdx = m_curListIdx + 1;
        tempIdx = tempIdx % PlayableCharacterList.Get().Count;

        // Entries with character ID 50 or above are skipped by moving the index and recursing, so
        // browsing only stops on IDs below 50.
        if (PlayableCharacterList.Get()[tempIdx].characterID >= 50)
        {
            m_curListIdx = tempIdx;
            OnNextCharacterBtn();
            return;
        }

        m_curListIdx    = tempIdx;
        m_curCharIdx    = PlayableCharacterList.Get()[m_curListIdx].characterID;
        RefreshSlotHUD();
        AudioPlayerMenus.Instance.PlayButtonSfx();

        if (OnChangeCharacterEvent != null && !(m_assignedInput is NetworkDummyInput))
        {
            OnChangeCharacterEvent(slotIdx - 1, m_curCharIdx, m_curState, AssignedInput);
        }
    }

    public void OnPrevCharacterBtn()
    {
        if (Platform.TouchJoystickInput.Instance != null && Platform.TouchJoystickInput.Instance.PlayerID != (slotIdx - 1))
        {
            return;
        }

        // Wraps before the start, so index 0 becomes Count - 1; entries at ID 50 or above are then
        // skipped the same way as in OnNextCharacterBtn.
        int tempIdx = m_curListIdx - 1;
        if (tempIdx < 0)
        {
            tempIdx = PlayableCharacterList.Get().Count - 1;
        }

        if (PlayableCharacterList.Get()[tempIdx].characterID >= 50)
        {
            m_curListIdx = tempIdx;
            OnPrevCharacterBtn();
            return;
        }

        m_curListIdx = tempIdx;
        m_curCharIdx = PlayableCharacterList.Get()[m_curListIdx].characterID;
        RefreshSlotHUD();
        AudioPlayerMenus.Instance.PlayButtonSfx();

        if (OnChangeCharacterEvent != null && !(m_assignedInput is NetworkDummyInput))
        {
            OnChangeCharacterEvent(slotIdx - 1, m_curCharIdx, m_curState, AssignedInput);
        }
    }

    /// <summary>
    /// Touch version of the action press in UpdateState: it starts the availability check while
    /// selecting or confirms while selected, and other states ignore it.
    /// </summary>
    public void OnTouchCharacter(CharSelectGUI aSceneGUI)
    {
        // Only accept the player with the same ID making input in the TouchJoystickInput
        if (TouchJoystickInput.Instance != null && TouchJoystickInput.Instance.PlayerID != (slotIdx - 1))
        {
            return;
        }
        if (m_curState == ViewState.SelectingCharacter)
        {
            SetCharacterAsCheckingAvailable();
            StartCoroutine(aSceneGUI.CanConfirmCharacter(this));
        }
        else if (m_curState == ViewState.CharacterSelected)
        {
            aSceneGUI.CharacterConfirmed(this);
            ConfirmSelectedCharacter();
        }

    }

    /// <summary>
    /// Jumps to the character for playerId without changing the state or raising
    /// OnChangeCharacterEvent.
    /// </summary>
    public void SetCharacterByPlayerId(int playerId)
    {
        m_curListIdx = PlayableCharacterList.GetCharacterIndex(playerId);
        m_curCharIdx = PlayableCharacterList.Get()[m_curListIdx].characterID;
        RefreshSlotHUD();
        AudioPlayerMenus.Instance.PlayButtonSfx();
    }

    /// <summary>
    /// Moves to CharacterSelected, where UpdateState waits for a confirm or back press, and
    /// publishes the change.
    /// </summary>
    public void SetCharacterAsSelected()
    {
        m_curState = ViewState.CharacterSelected;
        RefreshSlotHUD();
        AudioPlayerMenus.Instance.PlaySelectedSfx();

        if (OnChangeCharacterEvent != null && !(m_assignedInput is NetworkDummyInput))
        {
            OnChangeCharacterEvent(slotIdx - 1, m_curCharIdx, m_curState, AssignedInput);
        }
    }

    public void ConfirmSelectedCharacter()
    {
        m_curState = ViewState.CharacterConfirmed;
        RefreshSlotHUD();
        AudioPlayerMenus.Instance.PlaySelectedSfx();

        if (OnChangeCharacterEvent != null && !(m_assignedInput is NetworkDummyInput))
        {
            OnChangeCharacterEvent(slotIdx - 1, m_curCharIdx, m_curState, AssignedInput);
        }
        // The voice line only plays for local slots. Clips are indexed by character ID, not list
        // position, so audioList.audioList needs an entry at each selectable character ID.
        if (!(m_assignedInput is NetworkDummyInput))
        {
            // Portuguese picks a random clip from index 1 to the last, because the integer
            // Random.Range excludes its max; with 3 clips this gives 1 or 2. Other languages
            // always use clip 0.
            if (LocalizationTool.CurrentLanguage == Language.Portuguese)
            {
                selectedAudioSource.clip = audioList.audioList[SelectedCharacterID].audios[Random.Range(1, audioList.audioList[SelectedCharacterID].audios.Count)];
            }
            else
            {
                selectedAudioSource.clip = audioList.audioList[SelectedCharacterID].audios[0];
            }
            // Volume comes from the app owner's SFX preference for every local slot.
            selectedAudioSource.volume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX;
            selectedAudioSource.Play();
        }
        
    }

    /// <summary>
    /// Returns to browsing, as the back press in CharacterSelected does through UpdateState, and
    /// publishes the change.
    /// </summary>
    public void SetCharacterAsSelecting()
    {
        m_curState = ViewState.SelectingCharacter;
        RefreshSlotHUD();

        if (OnChangeCharacterEvent != null && !(m_assignedInput is NetworkDummyInput))
        {
            OnChangeCharacterEvent(slotIdx - 1, m_curCharIdx, m_curState, AssignedInput);
        }
    }

    public void SetCharacterAsCheckingAvailable()
    {
        m_curState = ViewState.CheckingCharacterAvailable;
        RefreshSlotHUD();

        if (OnChangeCharacterEvent != null && !(m_assignedInput is NetworkDummyInput))
        {
            OnChangeCharacterEvent(slotIdx - 1, m_curCharIdx, m_curState, AssignedInput);
        }
    }

    /// <summary>
    /// Leaves this slot's state unchanged and reports ViewState.Available through the event. The
    /// title screen loads only when no event is raised, the game is offline and this slot uses the
    /// app owner's input.
    /// </summary>
    public void CharacterBackPress()
    {
        if (OnChangeCharacterEvent != null && !(m_assignedInput is NetworkDummyInput))
        {
            OnChangeCharacterEvent(slotIdx - 1, m_curCharIdx, ViewState.Available, AssignedInput);
        }
        else if (!GameState.isOnline && m_assignedInput == PlatformEnvironment.GetAppOwnerInput())
        {
            PhotonNetwork.LoadLevel("TitleScreen");
        }
    }
    #endregion
}
