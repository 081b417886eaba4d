/*
 * Plays the fixed splash sequence, then asks the controller to change scene. Start hides every
 * assigned splash and starts RunSplashes, which shows splashes by enum index with fades of
 * fadeTime seconds. A full-screen square fades from opaque to clear over the first splash, later
 * splashes fade in over the previous one, and the square fades back to opaque at the end.
 * WaitSplash holds each splash for its timeVisible. The static s_isFirstTime lets confirm or start
 * skip that wait only after the sequence has completed once in this run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Platform;

public class SplashesSceneGUI : MonoBehaviour
{	
	public SplashesSceneController controller;
	
	/// <summary>
	/// Indexed by SplashesOrder, so it needs at least four entries; RunSplashes uses indices 1 to
	/// 3.
	/// </summary>
	public Splash[] splashes;

	public tk2dSprite cameraFadeSquare;

    /// <summary>
    /// Seconds each fade lasts; with zero the fade loops do not run and each fade jumps straight to
    /// its final alpha.
    /// </summary>
    public float fadeTime;

    /// <summary>
    /// Static, so after the first full run, later visits to the scene let the player skip each
    /// wait.
    /// </summary>
    private static bool s_isFirstTime = true;

    private enum SplashesOrder
    {
        BetaWarning = 0,
        GalbeLor,
        Parceria,
        _vellevan
    }

	// Use this for initialization
	void Start ()
	{
		for(int i = 0; i < splashes.Length; i++)
		{
			if(splashes[i].splash)
			{
				splashes[i].splash.SetActive(false);
			}
		}

		StartCoroutine(RunSplashes());
	}
	
    private IEnumerator RunSplashes()
    {
        // 1.5 seconds pass in total before the first splash appears.
        yield return new WaitForSeconds(1.0f);

        yield return new WaitForSeconds(0.5f);
        {
            int localSplash = (int)SplashesOrder.GalbeLor;
            splashes[localSplash].splash.SetActive(true);
            yield return StartCoroutine(FadeInCamera());
            yield return StartCoroutine(WaitSplash(splashes[localSplash].timeVisible));
            yield return StartCoroutine(FadeOutSprite(splashes[localSplash].splash.GetComponent<tk2dSprite>()));
            splashes[localSplash].splash.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);
        {
            int localSplash = (int)SplashesOrder.Parceria;
            splashes[localSplash].splash.SetActive(true);
            // This splash is not faded out; the next one fades in over it, and both are hidden
            // together after the camera fade.
            yield return StartCoroutine(FadeInText(splashes[localSplash].splash.GetComponent<tk2dTextMesh>()));
            
            yield return StartCoroutine(WaitSplash(splashes[localSplash].timeVisible));
        }

        {
            int start = (int)SplashesOrder._vellevan;

            int localSplash = start;
            splashes[localSplash].splash.SetActive(true);
            yield return StartCoroutine(FadeInSprite(splashes[localSplash].splash.GetComponent<tk2dSprite>()));
            yield return StartCoroutine(WaitSplash(splashes[localSplash].timeVisible));
            yield return StartCoroutine(FadeOutCamera());
            
            // Index 2, the text splash left visible under this one.
            splashes[localSplash - 1].splash.SetActive(false);
            splashes[localSplash].splash.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);

        s_isFirstTime = false;

        controller.ChangeScene();	
    }

    /// <summary>
    /// Alpha drops by deltaTime/fadeTime per frame, e.g. fadeTime 0.5 at 60 fps removes about 0.033
    /// per frame over about 30 frames; the final assignment snaps it to exactly 0, since the sum
    /// rarely lands on it.
    /// </summary>
    private IEnumerator FadeInCamera()
    {
        cameraFadeSquare.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        var t = 0.0F;
        while (t < fadeTime)
        {
            cameraFadeSquare.color = new Color(1.0f, 1.0f, 1.0f, cameraFadeSquare.color.a - Time.deltaTime / fadeTime);
            yield return null;
            t += Time.deltaTime;
        }

        cameraFadeSquare.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }

    /// <summary>
    /// Reverse of FadeInCamera: the square goes from clear to opaque, covering the last splash.
    /// </summary>
    private IEnumerator FadeOutCamera()
    {
        cameraFadeSquare.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        float t = 0.0F;
        while (t < fadeTime)
        {
            cameraFadeSquare.color = new Color(1.0f, 1.0f, 1.0f, cameraFadeSquare.color.a + Time.deltaTime / fadeTime);
            yield return null;
            t += Time.deltaTime;
        }

        cameraFadeSquare.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    private IEnumerator FadeInSprite(tk2dSprite aSprite)
    {
        aSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        var t = 0.0F;
        while (t < fadeTime)
        {
            aSprite.color = new Color(1.0f, 1.0f, 1.0f, aSprite.color.a + Time.deltaTime / fadeTime);
            yield return null;
            t += Time.deltaTime;
        }

        aSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    private IEnumerator FadeInText(tk2dTextMesh aText)
    {
        aText.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        
        var t = 0.0F;
        while (t < fadeTime)
        {
            aText.color = new Color(1.0f, 1.0f, 1.0f, aText.color.a + Time.deltaTime / fadeTime);
            yield return null;
            t += Time.deltaTime;
        }

        aText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    }

    private IEnumerator FadeOutSprite(tk2dSprite aSprite)
    {
        aSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        float t = 0.0F;
        while (t < fadeTime)
        {
            aSprite.color = new Color(1.0f, 1.0f, 1.0f, aSprite.color.a - Time.deltaTime / fadeTime);
            yield return null;
            t += Time.deltaTime;
        }

        aSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    }

    private IEnumerator FadeOutText(tk2dTextMesh aText)
    {
        aText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        float t = 0.0F;
        while (t < fadeTime)
        {
            aText.color = new Color(1.0f, 1.0f, 1.0f, aText.color.a - Time.deltaTime / fadeTime);
            yield return null;
            t += Time.deltaTime;
        }

        aText.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }


    /// <summary>
    /// Counts frame time up to aTimeToWait and updates pending presses each frame before reading
    /// them. Confirm or start ends the wait early only when it is not the first run and input is
    /// not blocked.
    /// </summary>
    private IEnumerator WaitSplash(float aTimeToWait, bool canSkip = false)
    {
        MasterInput masterInput = PlatformEnvironment.GetMasterInput();
        masterInput.GenerateCommonKeyInputEvents(true);

        IPlatformInput aInput = null; 

        float t = 0;
        while (t < aTimeToWait)
        {
            masterInput.UpdatePressingInputs();

            if (!s_isFirstTime && !GUIState.IsAllInputBlocked && (masterInput.GUIActionPress(ref aInput) || masterInput.StartPress(ref aInput)))
            {
                break;
            }

            yield return null;

            t += Time.deltaTime;
        }

    }

    [System.Serializable]
    public class Splash
    {
        public GameObject splash;
        /// <summary>
        /// Default hold time in seconds for a splash.
        /// </summary>
        public float timeVisible = 1.5f;
    }
}
