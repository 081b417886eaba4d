/*
 * Interact starts LocadoraStart. It pauses the stage timer, blocks input, takes over each in-game
 * player's input and places each player at a fixed start point chosen by slot index. It then fades
 * the black fadeObj out and holds RIGHT until each player reaches a target x or 7 seconds pass.
 * After a 0.5-second pause it restores each player's original input, screen bounds and event flag,
 * and re-enables online inputs for players the client doesn't own. Finally it unblocks input and
 * makes a second ToggleTimerPause call to pair with the first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocadoraStartEvent : MonoBehaviour
{
	public tk2dSprite fadeObj;

	private void Interact()
	{
		StartCoroutine(LocadoraStart());
	}

	private IEnumerator LocadoraStart()
	{
		Debug.Log("start event 1");
		Object.FindObjectOfType<StageController>().ToggleTimerPause();
		GUIState.IsAllInputBlocked = true;
		GameSession gameSession = Object.FindObjectOfType<GameSession>();
		List<NormalPlayerController> players = new List<NormalPlayerController>(4);
		List<AnimateUserInput> animatedInputs = new List<AnimateUserInput>(4);
		for (int i = 0; i < 4; i++)
		{
			PlayerSlot p = gameSession.GetPlayer(i);
			if (p.SlotState != PlayerSlot.PlayableState.InGame || !(p.PlayerController != null))
			{
				continue;
			}
			players.Add(p.PlayerController);
			p.PlayerController.LimitPlayerInScreenBounds(false);
			if (p.SlotIdx == 0)
			{
				p.PlayerController.transform.position = new Vector3(-86f, 61f, 0f);
			}
			else if (p.SlotIdx == 1)
			{
				p.PlayerController.transform.position = new Vector3(-64f, 36f, 0f);
			}
			else if (p.SlotIdx == 2)
			{
				p.PlayerController.transform.position = new Vector3(-64f, 86f, 0f);
			}
			else if (p.SlotIdx == 3)
			{
				p.PlayerController.transform.position = new Vector3(-86f, 11f, 0f);
			}
			AnimateUserInput animInput = new AnimateUserInput(p.AssignedInput, this);
			p.PlayerController.input_playerInput.SetUserInput(animInput);
			p.PlayerController.GetPlayerInput().EnableOnlineInputs(false);
			p.PlayerController.SetInEvent(true);
			animatedInputs.Add(animInput);
			// The player input is unlocked so the scripted presses below can move the character.
			p.PlayerController.GetPlayerInput().InputLocked(false);
		}
		yield return null;
		float fadeFactor = 0.5f;
		// The fade starts from the sprite's current alpha and drops 0.5 per second, so from full
		// black it takes about two seconds.
		while (fadeObj.color.a > 0f)
		{
			fadeObj.color = new Color(0f, 0f, 0f, fadeObj.color.a - fadeFactor * Time.deltaTime);
			yield return null;
		}
		fadeObj.gameObject.SetActive(false);
		for (int j = 0; j < animatedInputs.Count; j++)
		{
			animatedInputs[j].GeneratePress(PlayerInput.INPUT_TYPE.RIGHT);
		}
		bool allPlaced = false;
		// targetPos is indexed by list position, not by SlotIdx. If only slots 0 and 2 are in
		// game, the slot 2 player stops at 132, not 80.
		float[] targetPos = new float[4] { 110f, 132f, 80f, 155f };
		float timeOut = 7f;
		while (!allPlaced)
		{
			// A player at or past its target, or a null entry, gets RIGHT released again on every
			// frame until the loop ends.
			allPlaced = true;
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i] != null)
				{
					if (players[i].transform.position.x < targetPos[i])
					{
						allPlaced = false;
						continue;
					}
				}
				animatedInputs[i].GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
			}
			timeOut -= Time.deltaTime;
			if (timeOut <= 0f)
			{
				break;
			}
			yield return null;
		}
		// This release also covers players still walking when the 7-second timeout hit.
		for (int j = 0; j < animatedInputs.Count; j++)
		{
			animatedInputs[j].GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
		}
		yield return new WaitForSeconds(0.5f);
		for (int j = 0; j < animatedInputs.Count; j++)
		{
			if (players[j] != null)
			{
				// Each player goes back to the input AnimateUserInput was built from, undoing the
				// SetUserInput call made at the start.
				players[j].input_playerInput.SetUserInput(animatedInputs[j].GetOriginalInput(true));
				players[j].LimitPlayerInScreenBounds(true);
				players[j].SetInEvent(false);
				if (!players[j].GetPlayerIsOwner())
				{
					players[j].GetPlayerInput().EnableOnlineInputs(true);
				}
			}
		}
		GUIState.IsAllInputBlocked = false;
		Object.FindObjectOfType<StageController>().ToggleTimerPause();
	}
}
