/*
 * RunFromGameOver makes fadeObj an active, fully transparent black sprite and starts
 * ShowLinkFromGameOver. That coroutine blocks all input and waits for the current BGM to end. It
 * then fades the link text and logo in, holds them for four seconds, fades them out and loads the
 * "Splashes" scene. Run does nothing.
 */
using System.Collections;
using UnityEngine;

public class BetaLevelEndEvent : MonoBehaviour
{
	public AudioPlayer audioPlayer;

	public AudioClip stageClearBGM;

	public tk2dSprite fadeObj;

	public tk2dTextMesh continuaTxt;

	public tk2dTextMesh link;

	public tk2dSprite logo;

	private IEnumerator Run()
	{
		yield break;
	}

	public void RunFromGameOver()
	{
		fadeObj.color = new Color(0f, 0f, 0f, 0f);
		fadeObj.gameObject.SetActive(true);
		StartCoroutine(ShowLinkFromGameOver());
	}

	public IEnumerator ShowLinkFromGameOver()
	{
		// Input is left blocked here, and the scene load at the end closes the sequence.
		GUIState.IsAllInputBlocked = true;
		fadeObj.color = new Color(0f, 0f, 0f, 0f);
		fadeObj.gameObject.SetActive(true);
		float fadeFactor = 0.5f;
		continuaTxt.color = new Color(1f, 1f, 1f, 0f);
		while (audioPlayer.IsPlayingBGM)
		{
			yield return null;
		}
		continuaTxt.gameObject.SetActive(false);
		link.color = new Color(1f, 1f, 1f, 0f);
		logo.color = new Color(1f, 1f, 1f, 0f);
		link.gameObject.SetActive(true);
		logo.gameObject.SetActive(true);
		// At fadeFactor 0.5 alpha rises about 0.5 per second, so a fade from 0 takes about two
		// seconds. The last step can overshoot 1, which the next two lines pin back to 1.
		while (link.color.a < 1f)
		{
			link.color = new Color(1f, 1f, 1f, link.color.a + fadeFactor * Time.deltaTime);
			logo.color = new Color(1f, 1f, 1f, logo.color.a + fadeFactor * Time.deltaTime);
			yield return null;
		}
		link.color = new Color(1f, 1f, 1f, 1f);
		logo.color = new Color(1f, 1f, 1f, 1f);
		yield return new WaitForSeconds(4f);
		// The fade-out runs at the same rate, so it also takes about two seconds from full
		// opacity.
		while (link.color.a > 0f)
		{
			link.color = new Color(1f, 1f, 1f, link.color.a - fadeFactor * Time.deltaTime);
			logo.color = new Color(1f, 1f, 1f, logo.color.a - fadeFactor * Time.deltaTime);
			yield return null;
		}
		yield return new WaitForSeconds(0.2f);
		Application.LoadLevel("Splashes");
	}
}
