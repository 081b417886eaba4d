/*
 * Interact starts Balcao. Balcao pauses the stage timer, blocks all input and hands each in-game
 * player to a scripted AnimateUserInput, with screen bounds and online inputs off. It walks the
 * players right while scrolling the camera to a right limit of 1428. It then fades fadeObj to
 * opaque white, jumps the camera to 1972 and sets the camera limits to 1972–5000. When the
 * coroutine ends, the timer stays paused, input stays blocked and the scripted inputs stay
 * assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocadoraBalcaoEvent : MonoBehaviour
{
	public tk2dSprite fadeObj;

	private void Interact()
	{
		StartCoroutine(Balcao());
	}

	private IEnumerator Balcao()
	{
		Debug.Log("start event 2");
		Object.FindObjectOfType<StageController>().ToggleTimerPause();
		GUIState.IsAllInputBlocked = true;
		GameSession gameSession = Object.FindObjectOfType<GameSession>();
		// Both lists are filled together, so index j pairs a controller with its scripted input.
		List<NormalPlayerController> players = new List<NormalPlayerController>(4);
		List<AnimateUserInput> animatedInputs = new List<AnimateUserInput>(4);
		CameraController camController = Camera.main.GetComponent<CameraController>();
		for (int i = 0; i < 4; i++)
		{
			PlayerSlot p = gameSession.GetPlayer(i);
			if (p.SlotState != PlayerSlot.PlayableState.InGame || !(p.PlayerController != null))
			{
				continue;
			}
			players.Add(p.PlayerController);
			p.PlayerController.LimitPlayerInScreenBounds(false);
			AnimateUserInput animInput = new AnimateUserInput(p.AssignedInput, this);
			p.PlayerController.input_playerInput.SetUserInput(animInput);
			p.PlayerController.GetPlayerInput().EnableOnlineInputs(false);
			p.PlayerController.SetInEvent(true);
			animatedInputs.Add(animInput);
		}
		camController.f_limitRight = 1428f;
		for (int j = 0; j < animatedInputs.Count; j++)
		{
			// Only players left of x 1600 get a held RIGHT press.
			if (players[j] != null && players[j].transform.position.x < 1600f)
			{
				animatedInputs[j].GeneratePress(PlayerInput.INPUT_TYPE.RIGHT);
			}
		}
		float timeOut = 5f;
		// Each frame, players past x 1643 get RIGHT released. The loop ends when every non-null
		// player is past 1643, when the camera reaches its limit, or after 5 seconds.
		while (camController.transform.position.x < camController.f_limitRight)
		{
			bool canBreak = true;
			for (int i = 0; i < animatedInputs.Count; i++)
			{
				if (players[i] != null)
				{
					if (players[i].transform.position.x > 1643f)
					{
						animatedInputs[i].GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
						continue;
					}
				}
				if (players[i] != null)
				{
					canBreak = false;
				}
			}
			if (canBreak)
			{
				break;
			}
			// The camera scrolls at 150 units per second, about 2.5 units per frame at 60 fps.
			camController.transform.position += new Vector3(150f * Time.deltaTime, 0f, 0f);
			timeOut -= Time.deltaTime;
			if (timeOut <= 0f)
			{
				break;
			}
			yield return null;
		}
		// This loop finishes the camera scroll with no timeout, whichever way the previous loop
		// ended.
		while (camController.transform.position.x < camController.f_limitRight)
		{
			camController.transform.position += new Vector3(150f * Time.deltaTime, 0f, 0f);
			yield return null;
		}
		for (int j = 0; j < animatedInputs.Count; j++)
		{
			animatedInputs[j].GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
		}
		yield return new WaitForSeconds(0.5f);
		float fadeFactor = 0.5f;
		fadeObj.color = new Color(1f, 1f, 1f, 0f);
		fadeObj.gameObject.SetActive(true);
		// At 0.5 per second, the fade to white takes about two seconds.
		while (fadeObj.color.a < 1f)
		{
			fadeObj.color = new Color(1f, 1f, 1f, fadeObj.color.a + fadeFactor * Time.deltaTime);
			yield return null;
		}
		fadeObj.color = new Color(1f, 1f, 1f, 1f);
		// The camera jump and the new limits happen only once the screen is fully white.
		camController.transform.position = new Vector3(1972f, camController.transform.position.y, camController.transform.position.z);
		camController.f_limitLeft = 1972f;
		camController.f_limitRight = 5000f;
	}
}
