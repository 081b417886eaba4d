/*
 * Interact starts ParqueEnd, which runs the scripted approach and intro for the HardIzzy fight. It
 * pauses the timer, logs the remaining time, blocks input and takes over the players' input. It
 * walks the players to x 4840 while the camera scrolls to 4740 and plays a warning sound. It then
 * switches to zoomCam for a zoom-in, an intro animation, a zoom-out and an animated title card.
 * Afterward it starts the boss music and restores the main camera and player control. It destroys
 * the intro props, widens the camera limits to 4740–8000, unpauses the timer and activates
 * bossController to start the battle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParqueEndEvent : MonoBehaviour
{
	public tk2dSprite fadeObj;

	public tk2dTextMesh continuaTxt;

	public tk2dSpriteAnimator cyberBruno;

	public tk2dSpriteAnimator hardIzzy;

	public tk2dSlicedSprite bossIntroBar;

	public tk2dSprite bossIntroBG;

	public tk2dSprite bossIntroBG2;

	public tk2dSprite bossIntroLata;

	public tk2dSprite bossSombra;

	public tk2dSpriteAnimator cyberBrunoBlink;

	public tk2dTextMesh bossTitle;

	public tk2dCamera zoomCam;

	public Camera mainCam;

	public AudioPlayer audioPlayer;

	public AudioClip bossBGM;

	public AudioClip stageClearBGM;

	public AudioClip warningSound;

	public AudioClip introFail;

	public HardIzzyController bossController;

	private void Interact()
	{
		StartCoroutine(ParqueEnd());
	}

	private IEnumerator ParqueEnd()
	{
		Debug.Log("start event 4");
		Object.FindObjectOfType<StageController>().ToggleTimerPause();
		// The remaining stage time is sent as the event label, turned into a string by
		// concatenating it with an empty string.
		GoogleAnalyticsHelper.LogEvent("SegmentoParque", string.Empty + Object.FindObjectOfType<StageController>().GetTimeLeft(), 0);
		GUIState.IsAllInputBlocked = true;
		cyberBruno.Stop();
		cyberBruno.SetFrame(0);
		GameSession gameSession = Object.FindObjectOfType<GameSession>();
		List<NormalPlayerController> players = new List<NormalPlayerController>(4);
		List<AnimateUserInput> animatedInputs = new List<AnimateUserInput>(4);
		CameraController camController = Camera.main.GetComponent<CameraController>();
		audioPlayer.StopBGM(0f);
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
		// The camera stops at 4740, while the players are walked on to 4840, 100 units further
		// right.
		camController.f_limitRight = 4740f;
		audioPlayer.PlayBGM(warningSound);
		bool allDone = false;
		float timeOut = 10f;
		// Each frame, players left of 4840 get RIGHT pressed and those past it get RIGHT released.
		// The loop ends when all of them are past 4840 or after 10 seconds.
		while (!allDone)
		{
			allDone = true;
			for (int i = 0; i < animatedInputs.Count; i++)
			{
				if (players[i] != null)
				{
					if (players[i].transform.position.x < 4840f)
					{
						animatedInputs[i].GeneratePress(PlayerInput.INPUT_TYPE.RIGHT);
						allDone = false;
						continue;
					}
				}
				if (players[i] != null)
				{
					animatedInputs[i].GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
				}
			}
			timeOut -= Time.deltaTime;
			if (timeOut <= 0f)
			{
				break;
			}
			yield return null;
		}
		// While the camera scrolls at 150 units per second, players who cross 4840 late, such as
		// after the timeout, still get RIGHT released. The last 10 units are covered by the next
		// loop without that check.
		while (camController.transform.position.x < camController.f_limitRight - 10f)
		{
			for (int k = 0; k < animatedInputs.Count; k++)
			{
				if (players[k] != null && players[k].transform.position.x > 4840f)
				{
					animatedInputs[k].GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
				}
			}
			camController.transform.position += new Vector3(150f * Time.deltaTime, 0f, 0f);
			yield return null;
		}
		while (camController.transform.position.x < camController.f_limitRight)
		{
			camController.transform.position += new Vector3(150f * Time.deltaTime, 0f, 0f);
			yield return null;
		}
		// The final scroll step can overshoot, so the camera is pinned to exactly 4740.
		camController.transform.position = new Vector3(4740f, camController.transform.position.y, camController.transform.position.z);
		// Looping for two seconds repeats the warning sound. Turning the loop off lets the current
		// play end, so the wait below can exit.
		audioPlayer.Loop = true;
		yield return new WaitForSeconds(2f);
		audioPlayer.Loop = false;
		while (audioPlayer.IsPlayingBGM)
		{
			yield return null;
		}
		// The audio player is unparented before the main camera's GameObject is deactivated, since
		// deactivating a GameObject also deactivates its children.
		audioPlayer.transform.SetParent(null);
		zoomCam.gameObject.SetActive(true);
		Camera.main.gameObject.SetActive(false);
		// The && means the zoom-in stops once either x reaches 4828 or y reaches 145. Position
		// moves at up to 1000 units per second and zoom grows 15.1 per second, about 1.5 per 0.1
		// second.
		while (zoomCam.transform.position.x < 4828f && zoomCam.transform.position.y < 145f)
		{
			zoomCam.transform.position = Vector3.MoveTowards(zoomCam.transform.position, new Vector3(4828f, 145f, zoomCam.transform.position.z), 1000f * Time.deltaTime);
			zoomCam.ZoomFactor += 15.1f * Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		hardIzzy.Play("HardIzzyIntro02_BanhoAction");
		// The frame check comes after the yield. At frame 30 the can prop appears and the
		// animation pauses. If the clip ends before frame 30, the loop exits without showing the
		// can.
		while (hardIzzy.IsPlaying("HardIzzyIntro02_BanhoAction"))
		{
			yield return null;
			if (hardIzzy.CurrentFrame == 30)
			{
				bossIntroLata.gameObject.SetActive(true);
				hardIzzy.Pause();
				break;
			}
		}
		// This zoom-out also stops on the first axis to reach its target, and the next two lines
		// snap the camera to the exact framing and a zoom of 3.
		while (zoomCam.transform.position.x > 4715.5f && zoomCam.transform.position.y > 120f)
		{
			zoomCam.transform.position = Vector3.MoveTowards(zoomCam.transform.position, new Vector3(4715.5f, 120f, zoomCam.transform.position.z), 1000f * Time.deltaTime);
			zoomCam.ZoomFactor -= 15.1f * Time.deltaTime;
			yield return null;
		}
		zoomCam.transform.position = new Vector3(4715.5f, 120f, zoomCam.transform.position.z);
		zoomCam.ZoomFactor = 3f;
		yield return new WaitForSeconds(0.2f);
		// This resumes the animation paused at frame 30.
		hardIzzy.Paused = false;
		audioPlayer.PlayBGM(introFail);
		bossIntroBar.gameObject.SetActive(true);
		float step = 800f;
		bool adustedPos = false;
		// The bar widens 800 units per second up to 500, about 0.6 seconds from zero width.
		// Meanwhile, when the animation reaches frame 37, the boss sprite shifts 13 units left
		// once, and adustedPos keeps it from shifting again.
		while (bossIntroBar.dimensions.x < 500f)
		{
			bossIntroBar.dimensions += new Vector2(step * Time.deltaTime, 0f);
			if (hardIzzy.CurrentFrame == 37 && !adustedPos)
			{
				hardIzzy.transform.localPosition += new Vector3(-13f, 0f, 0f);
				adustedPos = true;
			}
			yield return null;
		}
		// A step of 5 per second makes each background fade take about 0.2 seconds.
		step = 5f;
		bossIntroBG.gameObject.SetActive(true);
		bossIntroBG.color = new Color(1f, 1f, 1f, 0f);
		while (bossIntroBG.color.a < 1f)
		{
			bossIntroBG.color = new Color(1f, 1f, 1f, bossIntroBG.color.a + step * Time.deltaTime);
			yield return null;
		}
		bossIntroBG.color = new Color(1f, 1f, 1f, 1f);
		// The second background, the title and the shadow are switched on while the flash is fully
		// opaque, so they appear behind it.
		bossIntroBG2.gameObject.SetActive(true);
		bossTitle.gameObject.SetActive(true);
		bossSombra.gameObject.SetActive(true);
		while (bossIntroBG.color.a > 0f)
		{
			bossIntroBG.color = new Color(1f, 1f, 1f, bossIntroBG.color.a - step * Time.deltaTime);
			yield return null;
		}
		bossIntroBG.gameObject.SetActive(false);
		yield return new WaitForSeconds(3f);
		audioPlayer.Loop = true;
		audioPlayer.PlayBGM(bossBGM);
		hardIzzy.Play("HardIzzyIntro03_IdleFinal");
		bossIntroBar.gameObject.SetActive(false);
		bossIntroBG.gameObject.SetActive(false);
		bossIntroBG2.gameObject.SetActive(false);
		bossTitle.gameObject.SetActive(false);
		yield return new WaitForSeconds(1f);
		mainCam.gameObject.SetActive(true);
		zoomCam.gameObject.SetActive(false);
		for (int j = 0; j < animatedInputs.Count; j++)
		{
			if (players[j] != null)
			{
				players[j].input_playerInput.SetUserInput(animatedInputs[j].GetOriginalInput(true));
				players[j].LimitPlayerInScreenBounds(true);
				players[j].SetInEvent(false);
				if (!players[j].GetPlayerIsOwner())
				{
					players[j].GetPlayerInput().EnableOnlineInputs(true);
				}
			}
		}
		// The intro-only sprites are destroyed before the playable bossController is enabled
		// below.
		Object.Destroy(hardIzzy.gameObject);
		Object.Destroy(bossIntroLata.gameObject);
		Object.Destroy(bossSombra.gameObject);
		camController.f_limitRight = 8000f;
		// The left limit at 4740 keeps the camera from scrolling back out of the boss area.
		camController.f_limitLeft = 4740f;
		Object.FindObjectOfType<StageController>().ToggleTimerPause();
		GUIState.IsAllInputBlocked = false;
		bossController.gameObject.SetActive(true);
		bossController.StartBattle();
	}
}
