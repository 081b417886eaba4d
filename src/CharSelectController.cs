/*
 * Turns the players' character and input picks into a game session and then loads the save screen.
 * CharSelectGUI calls AssignSelectedCharacter and AssignSelectedInput as each slot is confirmed,
 * filling two parallel four-entry arrays indexed by player. It then calls InitGameplay once, which
 * builds PlayerSlots from those arrays, reads the dialog and difficulty settings from the room or
 * from local preferences, creates a persistent session and loads the next scene.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using Platform;



// Receives controller methods from CharSelectGUI and feeds results to PlayerSlot.
// Creates a GameSession and transition to the GameplayScene.
public class CharSelectController : MonoBehaviour
{
	/// <summary>
	/// Local player limit taken from the platform. Offline, slots at or past it are dropped, while
	/// the arrays below always hold four entries.
	/// </summary>
	private int m_availableSlots;
	private PlayableCharacter[] m_chosenCharacters;
	private IPlatformInput[] m_chosenInputs;



	// Initialize storage.
	private void Awake()
	{
		m_availableSlots = (int)PlatformEnvironment.MaxLocalPlayers;
		m_chosenCharacters = new PlayableCharacter[4];
		m_chosenInputs = new IPlatformInput[4];
	}



	// Channel a mono version of fields deemed as protected.
	public int AvailableSlots
	{
		get { return m_availableSlots; }
	}
	public PlayableCharacter[] ListCharacters
	{
		get { return m_chosenCharacters; }
	}
	public IPlatformInput[] ListInputs
	{
		get { return m_chosenInputs; }
	}

	// Receive relevant selection information from CharSelectGUI.
	public void AssignSelectedCharacter(int aPlayerIdx, PlayableCharacter aChar)
	{
		Debug.Log("Player" + (aPlayerIdx + 1) + " as " + aChar.characterName);
		// aPlayerIdx must be 0 to 3, and a later call for the same index replaces the earlier
		// pick.
		m_chosenCharacters[aPlayerIdx] = aChar;
	}
	public void AssignSelectedInput(int aPlayerIdx, IPlatformInput aInput)
	{
		m_chosenInputs[aPlayerIdx] = aInput;
		m_chosenInputs[aPlayerIdx].AssociateWithPlayer(aPlayerIdx);
	}

	// Serialize choices to initialize a GameSession.
	// Advance to start a GameplayScene.
	public void InitGameplay()
	{
		PlayerSlot[] initSlots = new PlayerSlot[4];
		StringBuilder logMessage = new StringBuilder();

		// Example offline with a limit of 2 and only player 0 chosen: slot 0 joins, slot 1 stays
		// as created, and slots 2 and 3 are dropped. Online, every unchosen slot is dropped.
		for (int i = 0; i < initSlots.Length; i++)
		{
			initSlots[i] = new PlayerSlot(i, true);
			if (m_chosenCharacters[i] != null)
			{
				initSlots[i].JoinGame(m_chosenCharacters[i], m_chosenInputs[i]);
			}
			else if (GameState.isOnline)
			{
				initSlots[i].DropFromGame();
			}
			else if (i >= m_availableSlots)
			{
				initSlots[i].DropFromGame();
			}
		}

		if (GameState.isOnline)
		{
			ExitGames.Client.Photon.Hashtable customProperties = PhotonNetwork.room.customProperties;

			// A room without the Dialog key turns dialogs off, and one without Difficult keeps the
			// current difficulty.
			if (customProperties.ContainsKey("Dialog"))
				GameState.currentCutsceneDialogsEnabled = (bool)customProperties["Dialog"];
			else
				GameState.currentCutsceneDialogsEnabled = false;

			if (customProperties.ContainsKey("Difficult"))
				GameState.currentDifficulty = (GameState.Game_Difficulty)(int)customProperties["Difficult"];
		}
		else
		{
			GameState.currentCutsceneDialogsEnabled = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().CutsceneDialogsEnabled;
		}

		if (GameState.currentPlayMode == GameState.Game_Mode.VERSUS)
		{
			GameVersusSession versusSession = GameVersusSession.CreateVersus(initSlots);
			// Kept alive so the session survives the scene load at the end of this method.
			DontDestroyOnLoad(versusSession.gameObject);
		}
		else
		{
			GameSession session = GameSession.Create(initSlots);
			DontDestroyOnLoad(session.gameObject);
			// Prepares continue.
			if (!GameState.isOnline)
			{
				PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().UpdateFromPlayer(session.GetPlayer(0));
			}
		}

		// Change view from CharSelectGUI to SaveGameScene.
		if (GameState.isOnline && PhotonNetwork.room != null)
		{
			NetworkEventManager networkEventManager = FindObjectOfType<NetworkEventManager>();

			PhotonNetwork.isMessageQueueRunning = false;
			SaveScreenController.NextLevel = "LevelSelectScreen";

			// Only the master client sets the network level and closes and hides the room.
			if (PhotonNetwork.isMasterClient)
			{
				networkEventManager.CurrentLevel = GameState.Level.LevelSelect;
				PhotonNetwork.room.open = false;
				PhotonNetwork.room.visible = false;
			}
		}

		GUIState.IsAllInputBlocked = true;
		PhotonNetwork.LoadLevel("SaveGameScene");
	}
}
