/*
 * Drives one player's character choice in an in-game join slot. Left and right input step through
 * PlayableCharacterList, skipping entries that are locked for the slot's input or have an ID of 50
 * or more, and the name label is refreshed after each move. Init must run first, because it binds
 * the slot's input, restores any earlier choice and resets the confirm flags. UpdateState is then
 * called each frame. On confirm it rejects a character already held by another in-game player,
 * then either joins the player locally or, when online, raises OnAddNewPlayerInGameEvent and waits
 * for the master's confirmation.
 */
using System;
using UnityEngine;

public class InGameCharSelectSlot : MonoBehaviour
{
	public tk2dTextMesh characterNameTxt;

	public GUIInputHelper inputHelper;


	/// <summary>
	/// Index of the player slot in the GameSession, also passed as the first argument of
	/// OnChangeCharacterEvent.
	/// </summary>
	private int m_slotIdx;

	/// <summary>
	/// characterID of the shown entry, kept in step with m_curListIdx by the selection methods;
	/// UpdateState compares and looks up characters by this ID.
	/// </summary>
	private int m_curCharIdx;

	/// <summary>
	/// Controla o indice no array de PlayableCharacter do personagem atualmente selecionado.
	/// </summary>
	private int m_curListIdx;


	private Platform.IPlatformInput m_assignedInput;
	private GameSession m_gameSession;
	private bool m_confirmedChar = false;
	private bool m_waitMasterConfirmChar = false;

	public static Action<int, int> OnChangeCharacterEvent; // slotIdx / playerId
	public static Action<PlayerSlot, PlayableCharacter> OnAddNewPlayerInGameEvent;

	/// <summary>
	/// Makes UpdateState ignore input on its first call after Init, so input is read only from the
	/// second call on.
	/// </summary>
	private bool _firstRun = true;

	public bool IsCharConfirmed { get { return m_confirmedChar; } }

	public bool WaitMasterConfirmChar { get { return m_waitMasterConfirmChar; } set { m_waitMasterConfirmChar = value; } }

	// Use this for initialization
	public void Init (GameSession aGameSession, int aPlayerIdx)
	{
		m_slotIdx = aPlayerIdx;
		m_gameSession = aGameSession;
		// Starts at ID 1 with list index 0, so a previous choice with ID 1 needs no steps in the
		// loop below.
		m_curCharIdx = 1;
		m_curListIdx = 0;
		m_assignedInput = aGameSession.GetPlayer (aPlayerIdx).AssignedInput;
		inputHelper.SetExclusiveInput (m_assignedInput);

		if (aGameSession.GetPlayer (aPlayerIdx).ChosenCharacter != null)
		{
			int playerId = aGameSession.GetPlayer (aPlayerIdx).ChosenCharacter.characterID;

			// Steps forward until the list reaches the previously chosen ID, giving up after one
			// pass over the list if that character is locked or has an ID of 50 or more.
			int steps = 0;
			int stepLimit = PlayableCharacterList.Get().Count;
			while (m_curCharIdx != playerId && steps++ < stepLimit)
			{
				OnNextCharacterBtn();
			}
		}

		aGameSession.GetPlayer (aPlayerIdx).SetSelectingCharacter ();
		m_confirmedChar = false;
		m_waitMasterConfirmChar = false;
		_firstRun = true;
		RefreshSlotInfo();
	}

	private void RefreshSlotInfo()
	{
		characterNameTxt.text = PlayableCharacterList.Get()[m_curListIdx].characterName;
		characterNameTxt.Commit();
	}

	public void OnNextCharacterBtn()
	{
		// Wraps past the end: with 5 entries, index 4 steps to 0. Locked entries and IDs of 50 or
		// more are skipped by recursing from the skipped index.
		int idx = m_curListIdx + 1;
		idx %= PlayableCharacterList.Get().Count;

		if (!PlayableCharacterList.Get()[idx].IsUnlockedForPlayer(m_assignedInput) || PlayableCharacterList.Get()[idx].characterID >= 50)
		{
			m_curListIdx = idx;
			OnNextCharacterBtn ();
			return;
		}

		m_curListIdx = idx;
		m_curCharIdx = PlayableCharacterList.Get()[m_curListIdx].characterID;
		RefreshSlotInfo();
		// Slots with no input, or driven by a NetworkDummyInput, change without raising the event;
		// it also fires for each step Init takes.
		if (OnChangeCharacterEvent != null && m_assignedInput != null && !((m_assignedInput) is global::Platform.NetworkDummyInput))
		{
			OnChangeCharacterEvent (m_slotIdx, m_curCharIdx);
		}
	}

	public void OnPrevCharacterBtn()
	{
		// Wraps below zero to the last entry and skips the same entries as OnNextCharacterBtn.
		int idx = m_curListIdx - 1;
		if (idx < 0)
		{
			idx = PlayableCharacterList.Get().Count - 1;
		}

		if (!PlayableCharacterList.Get()[idx].IsUnlockedForPlayer(m_assignedInput) || PlayableCharacterList.Get()[idx].characterID >= 50)
		{
			m_curListIdx = idx;
			OnPrevCharacterBtn ();
			return;
		}

		m_curListIdx = idx;
		m_curCharIdx = PlayableCharacterList.Get()[m_curListIdx].characterID;
		RefreshSlotInfo();
		if (OnChangeCharacterEvent != null && m_assignedInput != null && !((m_assignedInput) is global::Platform.NetworkDummyInput))
		{
			OnChangeCharacterEvent (m_slotIdx, m_curCharIdx);
		}
	}

	/// <summary>
	/// Jumps straight to the list entry for the given ID, without the lock or ID-50 skip and
	/// without raising OnChangeCharacterEvent.
	/// </summary>
	public void SetCharacterByPlayerId (int playerId)
	{
		m_curListIdx = PlayableCharacterList.GetCharacterIndex (playerId);
		m_curCharIdx = PlayableCharacterList.Get()[m_curListIdx].characterID;
		RefreshSlotInfo();
	}

	public void UpdateState()
	{
		if (_firstRun)
		{
			_firstRun = false;
			return;
		}
		// Once confirmed, or while waiting for the master, the slot ignores all input.
		if (m_confirmedChar || m_waitMasterConfirmChar)
			return;

		if(inputHelper != null)
		{
			// Right takes priority over left, and left over confirm, so only one action is taken
			// per call.
			if(inputHelper.RightPressed || inputHelper.RightRepeat)
			{
				OnNextCharacterBtn();
			}
			else if(inputHelper.LeftPressed || inputHelper.LeftRepeat)
			{
				OnPrevCharacterBtn();
			}
			else if(m_assignedInput.GUIActionPress || m_assignedInput.StartPress)
			{
				bool valid = true;
				// Checks all four player slots; a character held by another in-game player cannot
				// be picked again.
				for(int i = 0; i < 4; i++)
				{
					if(i != m_slotIdx && m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame && m_gameSession.GetPlayer(i).ChosenCharacter != null && m_gameSession.GetPlayer(i).ChosenCharacter.characterID == m_curCharIdx)
					{
						valid = false;
						break;
					}
				}

				if (!PlayableCharacterList.GetCharacter (m_curCharIdx).IsUnlockedForPlayer (m_assignedInput))
				{
					valid = false;
				}

				if(valid)
				{
					if (GameState.isOnline)
					{
						// The event is raised only for slots not driven by NetworkDummyInput; the
						// wait flag is then cleared only by Init or the public setter.
						if (OnAddNewPlayerInGameEvent != null && !((m_gameSession.GetPlayer (m_slotIdx).AssignedInput) is global::Platform.NetworkDummyInput))
						{
							OnAddNewPlayerInGameEvent (m_gameSession.GetPlayer (m_slotIdx), PlayableCharacterList.GetCharacter (m_curCharIdx));
						}

						m_waitMasterConfirmChar = true;
					}
					else
					{
						m_gameSession.GetPlayer(m_slotIdx).JoinGame(PlayableCharacterList.GetCharacter(m_curCharIdx), m_assignedInput);
						m_confirmedChar = true;
					}
				}
			}
		}
	}
}
