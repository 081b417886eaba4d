using System.Collections;
using UnityEngine;
using Platform;



// Receives input from players trying to join.
// Gives the controller access and control codes for PlayerSlot.
public class CharSelectGUI : MonoBehaviour
{
	public CharSelectController controller;
	public CharSelectSlot[] charSlotArr;
	public AudioClip bgm;

	[Header("Fade Obj")]
	public tk2dSprite fadeObj;

	[Header("Joystick Layouts")]
	public GameObject xbox360StyleButtons;
	public GameObject xboxOneStyleButtons;
	public GameObject dualShockStyleButtons;
	public GameObject genericStyleButtons;

	private MasterInput m_masterInput;
	private int m_nextPlayerIdx;
	private AudioPlayerMenus m_audioPlayer;

	// For online
	public NetworkCharSelectOnRoom networkSelection;
	private NetworkEventManager networkEventManager;

	private void Awake()
	{
		fadeObj.gameObject.SetActive(true);
		GUIState.IsAllInputBlocked = true;
	}

	// Initialize slots as available or not.
	// Give first available input control.
	private void Start()
	{
		if (GameState.isOnline)
		{
			networkEventManager = FindObjectOfType<NetworkEventManager>();
			networkEventManager.CurrentOnlineGameState = NetworkEventManager.OnlineGameState.CharacterSelect;
		}

		m_masterInput = PlatformEnvironment.GetMasterInput();
		m_masterInput.GenerateCommonKeyInputEvents(false);
		m_nextPlayerIdx = 0;
		for (int i = 0; i < 4; i++)
		{
			// In offline, slots beyond the local player limit are unavailable.
			if (i >= controller.AvailableSlots && !(GameState.isOnline))
			{
				charSlotArr[i].InitAsNotAvailable(1);
			}
			else
			{
				charSlotArr[i].InitAsWaitInputAction(1);
			}
		}

		if (GameState.isOnline)
		{
			networkSelection.InitializeSlotsCharSelect();
		}
		else
		{
			// Initial condition that allows an available input to assume slot 0.
			if (PlatformEnvironment.GetAppOwnerInput() != PlatformEnvironment.GetMasterInput())
			{
				PlatformEnvironment.GetAppOwnerInput().AssociateWithPlayer(0);
				charSlotArr[0].EnableCharSelection(PlatformEnvironment.GetPlayerInput(0));
				++m_nextPlayerIdx;
			}

			if (GameState.currentPlayMode == GameState.Game_Mode.VERSUS)
			{
				for (int i = 1; i < 4; i++)
				{
					if (PlatformEnvironment.GetPlayerInput(i) != null)
					{
						charSlotArr[i].EnableCharSelection(PlatformEnvironment.GetPlayerInput(i));
						++m_nextPlayerIdx;
					}
				}
			}
		}

		m_audioPlayer = AudioPlayerMenus.Instance;
		m_audioPlayer.PlayBGM(bgm, true);

		dualShockStyleButtons.SetActive(false);
		xbox360StyleButtons.SetActive(false);
		xboxOneStyleButtons.SetActive(false);
		genericStyleButtons.SetActive(false);

		if (Application.platform == RuntimePlatform.PS4
			|| Application.platform == RuntimePlatform.PS3
			|| Application.platform == RuntimePlatform.PSP2)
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

		StartCoroutine(FadeInScreen());
	}

	// Methods to be called from CharSelectSlot.



	// Indicate that the selecting player tried to confirm a character.
	// Target slot checks availability here.
	// Continue input validation and let the slot advance.
	public IEnumerator CanConfirmCharacter(CharSelectSlot aIgnoreSlot)
	{
		// Unlock check for selected player.

		bool canUse = true;

		canUse = PlayableCharacterList.GetCharacter(aIgnoreSlot.SelectedCharacterID).IsUnlockedForPlayer(aIgnoreSlot.AssignedInput);

		int aCharIdx = aIgnoreSlot.SelectedCharacterID;

		if (!GameState.isOnline)
		{
			// Looping other slots. Discard just confirmed instances.
			for (int i = 0; i < charSlotArr.Length; i++)
			{
				if (charSlotArr[i] == aIgnoreSlot)
				{
					continue;
				}

				if (charSlotArr[i].SelectedCharacterID == aCharIdx)
				{
					// Compare with busy slots only.
					if (charSlotArr[i].State == CharSelectSlot.ViewState.CharacterSelected
						|| charSlotArr[i].State == CharSelectSlot.ViewState.CharacterConfirmed)
					{
						canUse = false;
						break;
					}
				}

				if (!PlayableCharacterList.GetCharacter(aCharIdx).IsUnlockedForPlayer(aIgnoreSlot.AssignedInput))
				{
					canUse = false;
					break;
				}
			}
		}
		else
		{
			int slotIdx = aIgnoreSlot.slotIdx - 1;
			networkEventManager.RPCSendCharacterAvailableRequest(slotIdx, aCharIdx, PhotonNetwork.player.ID);
			
			while (networkEventManager.IsCharacterAvailableRequesting)
			{
				yield return null;
			}

			if (canUse)
			{
				canUse = networkEventManager.IsCharacterCanBeUsed;
			}
			networkEventManager.ResetCharacterAvailableOp();

		}

		// Update slot to assign or not the character.
		if (canUse)
		{
			aIgnoreSlot.SetCharacterAsSelected();
		}
		else
		{
			aIgnoreSlot.SetCharacterAsSelecting();
		}
	}

	// Indicate successful confirmation for target slot.
	// Retrieve its data and pass over to a PlayerSlot instance.
	public void CharacterConfirmed(CharSelectSlot aSlot)
	{
		// Create relation between player and character.
		int chosenIdx = 0;
		for (int i = 0; i < charSlotArr.Length; i++)
		{
			if (charSlotArr[i] == aSlot)
			{
				chosenIdx = i;
			}
		}
		controller.AssignSelectedCharacter(chosenIdx, PlayableCharacterList.GetCharacter(aSlot.SelectedCharacterID));
		controller.AssignSelectedInput(chosenIdx, aSlot.AssignedInput);
	}

	// Feed characterSlots with all appropriate inputs.
	// Hold input in CharSelectGUI on start, give back after init.
	// The rest listen to CharSelectGUI calls and ping back.
	// Check if all slots selected confirmed, proceed with gameplay.
	private void Update()
	{
		if (GUIState.IsAllInputBlocked)
		{
			return;
		}

		// Pressing blank dummy.
		IPlatformInput defaultDummy = null;

		// Set inputs.
		m_masterInput.UpdatePressingInputs();
		for (int i = 0; i < charSlotArr.Length; i++)
		{
			charSlotArr[i].UpdateState(this);
		}

		m_masterInput.StartPress(ref defaultDummy);
		if (defaultDummy == m_masterInput)
		{
			Debug.LogError("Passei");
		}
		// Check for incoming inputs and connect new controls.
		if (m_nextPlayerIdx < controller.AvailableSlots
			&& (m_masterInput.StartPress(ref defaultDummy)
				|| m_masterInput.GUIActionPress(ref defaultDummy)))
		{
			// Input not yet assigned to a player.
			if (defaultDummy.PlayerID < 0)
			{
				// User signed, proceed to join.
				if (PlatformEnvironment.InputHasAnyUserConnected(defaultDummy))
				{
					if (!GameState.isOnline)
					{
						Debug.Log("P" + (m_nextPlayerIdx + 1) + " uses input " + (defaultDummy).DisplayName);
						charSlotArr[m_nextPlayerIdx].EnableCharSelection(defaultDummy);
						defaultDummy.AssociateWithPlayer(m_nextPlayerIdx);
						m_nextPlayerIdx++;
					}
					// Send the request along with input and player.
					else 
					{
						if (networkSelection.CanJoinOnThisRoom)
							networkSelection.TryToJoinRoom(defaultDummy);
					}
				}
				else
				{
					// After the user finished signing, call this func again to join properly.
					PlatformEnvironment.RequestUserSigninForInput(defaultDummy, delegate (IPlatformInput tInput, int tResponse)
					{
						Debug.Log("CharSelect user sign in response = " + tResponse);
						if (tResponse == 1)
						{
							if (!GameState.isOnline)
							{
								Debug.Log("P" + (m_nextPlayerIdx + 1) + " uses input " + (tInput).DisplayName);
								charSlotArr[m_nextPlayerIdx].EnableCharSelection(tInput);
								tInput.AssociateWithPlayer(m_nextPlayerIdx);
								m_nextPlayerIdx++;
							}
							else if (networkSelection.CanJoinOnThisRoom)
							{
								networkSelection.TryToJoinRoom(tInput);
							}
						}
					});
				}
			}
		}
		// Ready to return to title screen, discard any selected character.
		else if (m_masterInput.GUIBackPress(ref defaultDummy)
			|| m_masterInput.PunchPressed(ref defaultDummy))
		{
			bool isInEmptyMainMenu = true;

			for (int i = 0; i < charSlotArr.Length; i++)
			{
				if (charSlotArr[i].State != CharSelectSlot.ViewState.WaitingInputAction
					&& charSlotArr[i].State != CharSelectSlot.ViewState.NotAvailable)
				{
					isInEmptyMainMenu = false;
					break;
				}
			}

			// VERSUS has extra exception.
			// Do not allow the first player to press BACK for another one not confirmed yet by a second user.
			if (!GameState.isOnline && GameState.currentPlayMode == GameState.Game_Mode.VERSUS &&
				charSlotArr[0].State == CharSelectSlot.ViewState.CharacterConfirmed && m_nextPlayerIdx == 1
				&& defaultDummy == PlatformEnvironment.GetPlayerInput(0))
			{
				isInEmptyMainMenu = true;
			}

			// Extra exception for brand new rooms.
			if (GameState.isOnline && !networkSelection.HasAnyRemoteSlot)
			{
				isInEmptyMainMenu = true;
				CharacterInfo onConfirmedSlot = null;
				foreach (string id in networkSelection.charactersInfo.Keys)
				{
					CharacterInfo currentSlot = networkSelection.charactersInfo[id];
					if (currentSlot.Input == defaultDummy && currentSlot.State == 5)
					{
						onConfirmedSlot = currentSlot;
						continue;
					}
					else if (currentSlot.State != 5)
					{
						isInEmptyMainMenu = false;
						break;
					}
				}

				if (isInEmptyMainMenu && onConfirmedSlot == null)
					isInEmptyMainMenu = false;

			}

			if (isInEmptyMainMenu)
			{
				if (GameState.isOnline)
				{
					networkSelection.PlayerLeaveRoom();
				}
				else
				{
					if (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN)
					{
						PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().DisableData();
					}
					StartCoroutine(ChangeToScene("TitleScreen"));
				}
			}
		}

		// Look for game ready to start.
		// Everyone selecting or unavailable case - Wait until they stop counting as able to press button.
		bool isReady = true;
		bool isLookingForConfirmedSlot = false;
		if (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN && !GameState.isOnline)
		{
			for (int i = 0; i < charSlotArr.Length; i++)
			// One player subcase
			{
				if (charSlotArr[i].State == CharSelectSlot.ViewState.CharacterConfirmed
					|| charSlotArr[i].State == CharSelectSlot.ViewState.NotAvailable)
				{
					if (charSlotArr[i].State == CharSelectSlot.ViewState.CharacterConfirmed)
					{
						isLookingForConfirmedSlot = true;
					}
					continue;
				}
				// ...While other slots are free to use.
				else if (isLookingForConfirmedSlot && charSlotArr[i].State == CharSelectSlot.ViewState.WaitingInputAction)
				{
					continue;
				}
				else
				{
					isReady = false;
					break;
				}
			}
		}
		else
		// Many players case
		{
			int confirmedCount = 0;
			for (int i = 0; i < charSlotArr.Length; i++)
			{
				// Online do not have on/off button, but sync slots (block) are critical over needing button.
				if (charSlotArr[i].State == CharSelectSlot.ViewState.CharacterConfirmed
					|| charSlotArr[i].State == CharSelectSlot.ViewState.NotAvailable)
				{
					if (charSlotArr[i].State == CharSelectSlot.ViewState.CharacterConfirmed)
					{
						isLookingForConfirmedSlot = true;
						++confirmedCount;
					}
					continue;
				}
				else if (confirmedCount > 1 && isLookingForConfirmedSlot && charSlotArr[i].State == CharSelectSlot.ViewState.WaitingInputAction)
				{
					continue;
				}
				else
				{
					isReady = false;
					break;
				}
			}
		}

		if (GameState.isOnline)
		{
			if (networkSelection.AllPlayersDone())
			{
				StartCoroutine(InitGameplay());
			}
		}
		else if (isReady)
		{
			for (int i = 0; i < charSlotArr.Length; i++)
			{
				if (charSlotArr[i].selectedAudioSource.isPlaying)
				{
					isReady = false;
				}
			}
			if (isReady)
			{
				StartCoroutine(InitGameplay());
			}
		}
	}

	void OnTouchSlot(int aSlotIdx)
	{
		if (m_nextPlayerIdx < controller.AvailableSlots)
		{
			IPlatformInput touchInput = TouchJoystickInput.Instance;

			if (touchInput.PlayerID < 0)
			{
				if (!GameState.isOnline)
				{
					Debug.Log("P" + (m_nextPlayerIdx + 1) + " uses input " + (touchInput).DisplayName);
					charSlotArr[m_nextPlayerIdx].EnableCharSelection(touchInput);
					touchInput.AssociateWithPlayer(m_nextPlayerIdx);
					m_nextPlayerIdx++;
				}
				// Send the request along with input and player.
				else
				{
					if (networkSelection.CanJoinOnThisRoom)
						networkSelection.TryToJoinRoom(touchInput);
				}
			}
		}
	}

	void OnTouchSlot1()
	{

		if (charSlotArr[0].State == CharSelectSlot.ViewState.WaitingInputAction )
		{
			OnTouchSlot(0);
			StartCoroutine(DelayTouches());
		}
		else if (charSlotArr[0].State == CharSelectSlot.ViewState.SelectingCharacter
			|| charSlotArr[0].State == CharSelectSlot.ViewState.CharacterSelected)
		{
			charSlotArr[0].OnTouchCharacter(this);
			StartCoroutine(DelayTouches());
		}
	}
	void OnTouchSlot2()
	{

		if (charSlotArr[1].State == CharSelectSlot.ViewState.WaitingInputAction)
		{
			OnTouchSlot(1);
			StartCoroutine(DelayTouches());
		}
		else if (charSlotArr[1].State == CharSelectSlot.ViewState.SelectingCharacter
			|| charSlotArr[1].State == CharSelectSlot.ViewState.CharacterSelected)
		{
			charSlotArr[1].OnTouchCharacter(this);
			StartCoroutine(DelayTouches());
		}
	}
	void OnTouchSlot3()
	{

		if (charSlotArr[2].State == CharSelectSlot.ViewState.WaitingInputAction)
		{
			OnTouchSlot(2);
			StartCoroutine(DelayTouches());
		}
		else if (charSlotArr[2].State == CharSelectSlot.ViewState.SelectingCharacter
			|| charSlotArr[2].State == CharSelectSlot.ViewState.CharacterSelected)
		{
			charSlotArr[2].OnTouchCharacter(this);
			StartCoroutine(DelayTouches());
		}
	}
	void OnTouchSlot4()
	{

		if (charSlotArr[3].State == CharSelectSlot.ViewState.WaitingInputAction)
		{
			OnTouchSlot(3);
			StartCoroutine(DelayTouches());
		}
		else if (charSlotArr[3].State == CharSelectSlot.ViewState.SelectingCharacter
			|| charSlotArr[3].State == CharSelectSlot.ViewState.CharacterSelected)
		{
			charSlotArr[3].OnTouchCharacter(this);
			StartCoroutine(DelayTouches());
		}
	}

	IEnumerator DelayTouches()
	{
		float delay = 0.2f;

		while (delay > 0.0f)
		{
			delay -= Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator FadeInScreen()
	{
		yield return StartCoroutine(GUIState.QuickFadeInScreen(fadeObj, 0.4f));
		fadeObj.gameObject.SetActive(false);
		GUIState.IsAllInputBlocked = false;
	}

	private IEnumerator FadeOutScreen()
	{
		GUIState.IsAllInputBlocked = true;
		fadeObj.gameObject.SetActive(true);
		yield return StartCoroutine(GUIState.QuickFadeOutScreen(fadeObj, 0.2f));
	}

	public IEnumerator ChangeToScene(string aScene)
	{
		yield return StartCoroutine(FadeOutScreen());
		PhotonNetwork.LoadLevel(aScene);
	}

	private IEnumerator InitGameplay()
	{
		yield return StartCoroutine(FadeOutScreen());
		controller.InitGameplay();
	}
}
