/*
 * Tracks one player's slot through joining, character selection, play, death, continues and game
 * over, keeping its input, chosen character, lives, continues and score. Local slots change their
 * own state and, when online, write state and lives into the Photon player's custom properties
 * under "PSlot_<index>_state" and "PSlot_<index>_lives". Slots whose input is a NetworkDummyInput
 * ignore the guarded private setters and instead take state and lives from
 * OnPlayerPropertiesChanged, which the constructor subscribes to. Deaths arrive through the
 * controller's DEAD event once CreateVisibleSprite has run, and may start a continue countdown
 * coroutine.
 */
using UnityEngine;
using System.Collections;

//This class is used for saving the ChosenCharacter between Character selection screens
public class PlayerSlot
{
    /// <summary>
    /// The values are sent over the network as ints and cast back on receipt, so reordering members
    /// changes what remote slots see.
    /// </summary>
    public enum PlayableState
    {
        WaitForJoin = 0,
        SelectingCharacter,
        InGame,
        Continue,
        GameOver
    }

    /// <summary>
    /// Step of the pre-game flow a slot has reached, as read from the "characterId;actionState"
    /// room properties by GameSession.CreateOrUpdate: the three selection steps keep the slot
    /// selecting, Play joins it and Exit drops it.
    /// </summary>
    public enum SelectActionState
    {
        /// <summary>
        /// Only the declared order matters here, since the steps are compared by int value
        /// elsewhere.
        /// </summary>
        SelectCharacter = 0,
        SelectDifficulty,
        SelectLevel,
        Play,
        Exit
    }

    private int m_slotIdx;
    private PlayableState m_playableState;
    private PlayerStatsAccessor m_stats;
    private Platform.IPlatformInput m_playerInput; //Used to keep track which controller the player is using.
    private PlayableCharacter m_selectedCharacter; //Characters get selected on the character selection screen.
    private NormalPlayerController m_playerController; //Used to keep track of spawned player so we can set it into a certain state.
    /// <summary>
    /// Set to 10 when the continue countdown starts and lowered once per second until it passes
    /// zero.
    /// </summary>
    private int m_countinueCounter;
    private int m_remainingLives;
    private int m_remainingContinues;
    private int m_totalScore; //Used for high score screen and store.
    private int m_totalSupersUsed;

    private PhotonManager m_photonManager;

    //Needed if player controller does not exist yet
    public System.Action<PlayerSlot, Vector2, bool> actionDead;

    /// <summary>
    /// An unavailable slot starts at GameOver; an available one waits to join with zero continues.
    /// </summary>
    public PlayerSlot(int aIdx, bool aAvailable)
    {
        m_slotIdx = aIdx;
        if (!aAvailable)
        {
            m_playableState = PlayableState.GameOver;
        }
        else
        {
            m_playableState = PlayableState.WaitForJoin;
            if (GameState.isOnline)
            {
                m_remainingContinues = 0;
            }
            else
            {
                m_remainingContinues = 0;
            }
        }
        m_stats = new PlayerStatsAccessor();
        m_playerInput = null;
        m_selectedCharacter = null;
        m_playerController = null;
        // The subscription is made per instance and is never removed in this class.
        PhotonManager.OnPlayerPropertiesChangedEvent += OnPlayerPropertiesChanged;
    }

    public int SlotIdx
    {
        get
        {
            return m_slotIdx;
        }
    }

    /// <summary>
    /// The setter does nothing for network-dummy slots, so remote slots change state only through
    /// direct field writes in the Set, Join and Drop methods or OnPlayerPropertiesChanged.
    /// </summary>
    public PlayableState SlotState
    {
        get
        {
            return m_playableState;
        }
        private set
        {
            if (m_playerInput is Platform.NetworkDummyInput)
                return;
            else
                m_playableState = value;
        }
    }

    public Platform.IPlatformInput AssignedInput
    {
        get
        {
            return m_playerInput;
        }
    }
    public PlayableCharacter ChosenCharacter
    {
        get
        {
            return m_selectedCharacter;
        }
    }

    public PlayerStats Stats
    {
        get { return m_stats; }
    }

    /// <summary>
    /// Like SlotState, the setter is ignored for network-dummy slots, so decrements in OnPlayerDead
    /// leave a remote slot's lives untouched.
    /// </summary>
    public int RemainingLives
    {
        get { return m_remainingLives; }
        private set
        {
            if (m_playerInput is Platform.NetworkDummyInput)
                return;
            else
                m_remainingLives = value;
        }
    }
    public int RemainingContinues
    {
        get { return m_remainingContinues; }
        private set
        {
            if (m_playerInput is Platform.NetworkDummyInput)
                return;
            else
                m_remainingContinues = value;
        }
    }

    public int TotalScore
    {
        get { return m_totalScore; }
        private set
        {
            m_totalScore = value;

        }
    }

    public int ContinueCounter
    {
        get
        {
            return m_countinueCounter;
        }
    }

	public int TotalSupersUsed
	{
		get { return m_totalSupersUsed; }
		private set {
			m_totalSupersUsed++;
		}
	}

	public NormalPlayerController PlayerController
	{
		get{ return m_playerController; }
	}

	/// <summary>
	/// May return null, which OnPlayerDead checks before updating statistics.
	/// </summary>
	public SaveData PlayerSaveData
	{
		get{ return PlatformEnvironment.GetSaveDataForPlayerInput(AssignedInput);	}
	}

    public void SetSelectingCharacter()
    {
        m_playableState = PlayableState.SelectingCharacter;
    }

    public void SetSelectingCharacter(Platform.IPlatformInput aInput)
    {
        m_playerInput = aInput;
        m_playableState = PlayableState.SelectingCharacter;
    }

    public void SetWaitForJoin(Platform.IPlatformInput aInput)
    {
        m_playerInput = aInput;
        m_playableState = PlayableState.WaitForJoin;
    }

    /// <summary>
    /// Writes the state field directly, so this works for remote slots too, though their lives stay
    /// unchanged because the lives setter is guarded. Versus starts with 1 life; every other mode
    /// gets 5.
    /// </summary>
    public void JoinGame(PlayableCharacter aChosenCharacter, Platform.IPlatformInput aInput)
    {
        m_selectedCharacter = aChosenCharacter;
        m_playerInput = aInput;
        m_playableState = PlayableState.InGame;
		if (GameState.isOnline && GameState.currentPlayMode != GameState.Game_Mode.VERSUS)
        {
            RemainingLives = 5;
        }
		else if (GameState.currentPlayMode == GameState.Game_Mode.VERSUS) {
			RemainingLives = 1;
		}
		else
        {
            RemainingLives = 5;
        }
        TotalScore = 0;
        SyncOnlineVars();
    }

    /// <summary>
    /// actionDead is raised with a zero position and the dead flag set. The sync is forced only for
    /// local input, since an unforced sync skips GameOver slots and would never publish the drop.
    /// </summary>
    public void DropFromGame()
    {
        m_playableState = PlayableState.GameOver;
        if (actionDead != null)
            actionDead(this, Vector2.zero, true);
        SyncOnlineVars(m_playerInput != null && !(m_playerInput is Platform.NetworkDummyInput));
    }

    /// <summary>
    /// Must run before any death is handled, because OnPlayerDead uses m_playerController to
    /// unsubscribe.
    /// </summary>
    public void CreateVisibleSprite(NormalPlayerController aController)
    {
        m_playerController = aController;
        m_playerController.input_playerInput.SetOriginalUserInput(m_playerInput);
        m_playerController.DEAD += OnPlayerDead;
    }

    /// <summary>
    /// Example: with 2 lives a death leaves 1, raises actionDead with false and does a normal sync.
    /// With 1 life it reaches 0, unsubscribes, spends a continue and either ends the game or enters
    /// Continue, raising actionDead with true.
    /// </summary>
    public void OnPlayerDead(PlayerController aPlayerController, Vector2 aPosition)
    {
        // Guards against a DEAD event arriving after lives are exhausted, which would otherwise
        // drive lives negative.
        if (RemainingLives == 0)
        {
            Debug.Log("Should not be here at 0 lives.");
            return;
        }
        RemainingLives--;

        Debug.Log("P" + (m_slotIdx + 1) + " is dead!" +
                  "\nRemaining lives: " + RemainingLives);

        SaveData saveData = PlayerSaveData;
        if (saveData != null)
        {
			
            saveData.GetPlayerStatistics().IncreaseTotalLostLives();
            // The check runs on every death at or above 99, so the unlock call repeats on each
            // later death.
            if (saveData.GetPlayerStatistics().TotalLostLives >= 99)
            {
                PlatformEnvironment.UnlockAchievement(GameAchievement.Lost99Lives, AssignedInput);
            }
        }

        if (RemainingLives <= 0)
        {
            // Unhooked so further DEAD events from this controller no longer reach the slot.
            m_playerController.DEAD -= OnPlayerDead;
            RemainingContinues--;
            Debug.Log("P" + (m_slotIdx + 1) + " Remaining continues: " + RemainingContinues);

            if (RemainingContinues <= 0)
            {
                SlotState = PlayableState.GameOver;
                Debug.Log("P" + (m_slotIdx + 1) + " Game Over");
                // Forced because an unforced sync returns early for GameOver slots.
                SyncOnlineVars(true);
                if (actionDead != null)
                    actionDead(this, aPosition, true);
            }
            else
            {
                if (SlotState == PlayableState.InGame)
                {
                    SlotState = PlayableState.Continue;
                    // PlayerSlot is not a MonoBehaviour, so the coroutine runs on the chosen
                    // character and needs it to still exist.
                    m_selectedCharacter.StartCoroutine(StartContinueCounter());
                }
                if (actionDead != null)
                    actionDead(this, aPosition, true);

                SyncOnlineVars(true);
            }
        }
        else
        {
            if (actionDead != null)
                actionDead(this, aPosition, false);
            SyncOnlineVars();
        }
    }

    /// <summary>
    /// The counter runs 10 down to 0 with a one-second wait before each decrement, so it ends at -1
    /// after about 11 seconds. Game over follows only if the slot is still in Continue by then.
    /// </summary>
    IEnumerator StartContinueCounter()
    {
        m_countinueCounter = 10;
        while (m_countinueCounter >= 0)
        {
            yield return new WaitForSeconds(1f);
            m_countinueCounter--;
        }
        if (SlotState == PlayableState.Continue)
        {
            SlotState = PlayableState.GameOver;
            SyncOnlineVars(true);
        }
    }

    /// <summary>
    /// No-op offline. Without force it also skips remote slots and slots already at GameOver. The
    /// current property table is updated in place and then sent back with SetCustomProperties.
    /// </summary>
    private void SyncOnlineVars(bool force = false)
    {
        if (!GameState.isOnline)
            return;
        if (!force)
        {
            if (m_playerInput is Platform.NetworkDummyInput || m_playableState == PlayableState.GameOver)
                return;
        }
        ExitGames.Client.Photon.Hashtable playerHashtable = PhotonNetwork.player.customProperties;
        string key = "PSlot_" + m_slotIdx + "_state";
        if (!playerHashtable.ContainsKey(key))
            playerHashtable.Add(key, (int)m_playableState);
        else
            playerHashtable[key] = (int)m_playableState;
        key = "PSlot_" + m_slotIdx + "_lives";
        if (!playerHashtable.ContainsKey(key))
            playerHashtable.Add(key, m_remainingLives);
        else
            playerHashtable[key] = m_remainingLives;
        PhotonNetwork.player.SetCustomProperties(playerHashtable, null, false);
    }

    /// <summary>
    /// JoinGame first sets default lives and resets the score; outside versus these are then
    /// overwritten with the saved lives, continues and the save data's AmountXP as score.
    /// </summary>
    public void SyncFromContinueData(SaveData.ContinueData aContinueData)
    {
        JoinGame(PlayableCharacterList.GetCharacter(aContinueData.ChosenCharacter), PlatformEnvironment.GetPlayerInput(m_slotIdx));

        if (GameState.currentPlayMode != GameState.Game_Mode.VERSUS)
        {
            RemainingLives = aContinueData.RemainingLives;
            RemainingContinues = aContinueData.RemainingContinues;
            TotalScore = PlatformEnvironment.GetSaveDataForPlayerInput(PlatformEnvironment.GetPlayerInput(m_slotIdx)).AmountXP;
        }
    }

    /// <summary>
    /// Only remote slots react, and only to their own state key. GameOver is copied; Continue and
    /// InGame copy just the lives value and leave the local state as it was; the other states are
    /// ignored.
    /// </summary>
    public void OnPlayerPropertiesChanged(PhotonPlayer aPlayer, ExitGames.Client.Photon.Hashtable aHT)
    {
        if (!(m_playerInput is Platform.NetworkDummyInput))
            return;
        string key = "PSlot_" + m_slotIdx + "_state";
        if (!aHT.ContainsKey(key))
            return;

        object recieved;
        aHT.TryGetValue(key, out recieved);
        // Works because SyncOnlineVars stores the state as an int.
        PlayableState recievedState = (PlayableState)(int)recieved;
        switch (recievedState)
        {
            case PlayableState.GameOver:
                if (m_playableState != PlayableState.GameOver)
                    m_playableState = PlayableState.GameOver;
                break;
            case PlayableState.Continue:
            case PlayableState.InGame:		
				key = "PSlot_" + m_slotIdx + "_lives";
                aHT.TryGetValue(key, out recieved);
                // Assumes the lives key came with the same update, as SyncOnlineVars always writes
                // both keys together.
                m_remainingLives = (int)recieved;
            break;
        }
    }

    public void IncreaseScore(int aPoints)
    {
        TotalScore += aPoints;
    }

    /// <summary>
    /// Goes through the guarded setter, so remote slots are unaffected, and no sync follows.
    /// </summary>
    public void IncreaseLife()
    {
        RemainingLives += 1;
    }

    public void DecreaseScore(int aPoints)
    {
        TotalScore -= aPoints;
        SyncOnlineVars();
    }

    public void IncreaseSupersUsed()
    {
        TotalSupersUsed++;
        SyncOnlineVars();
    }

}
