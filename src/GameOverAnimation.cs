/*
 * Plays a game-over sequence, then loads the next scene. Play runs two coroutines side by side:
 * FadeMusic dips the background music, swaps in the game-over clip and raises it back to the saved
 * BGM volume, while AnimateGameOver drops a curtain, flashes spotlights and words, fades to black
 * and plays the text animation. The sequence ends once that animation and the music have both
 * stopped, then loads Splashes or the 3D scene based on CreditsController.GoTo3DScene.
 */
using UnityEngine;
using System.Collections;
using Platform;

public class GameOverAnimation : MonoBehaviour
{
    [SerializeField]
    private bool playOnStart = false;

    [SerializeField]
    private GameObject curtainFull;
    [SerializeField]
    private tk2dSlicedSprite curtainBG;

    [SerializeField]
    private tk2dSpriteAnimator leftSpotlight;
    [SerializeField]
    private tk2dSpriteAnimator rightSpotlight;

    [SerializeField]
    private tk2dSprite gameW;
    [SerializeField]
    private tk2dSprite overW;

    [SerializeField]
    private tk2dSpriteAnimator animTxt;

    [SerializeField]
    private AudioClip clip;

    [SerializeField]
    private tk2dSprite fadeObj;

    AudioPlayerMenus audioPlayer;

    private void Start()
    {
        Play();
    }

    public void Play()
    {
        audioPlayer = AudioPlayerMenus.Instance;
        StartCoroutine(FadeMusic());
        StartCoroutine(AnimateGameOver());
    }

    IEnumerator FadeMusic()
    {
        float fadeTime = 0.2f;
        float maxVolume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeBGM;
        // Rate that moves the full saved volume in 0.2 s; with VolumeBGM 1 this is 5 per second,
        // about 0.083 per frame at 60 fps.
        float fadeFactor = maxVolume / fadeTime;

        while (audioPlayer.BGMVolume > 0)
        {
            yield return null;
            audioPlayer.BGMVolume -= fadeFactor * Time.deltaTime;
        }

        // Snaps to exact bounds because the last step usually overshoots.
        audioPlayer.BGMVolume = 0;
        audioPlayer.PlayBGM(clip, false);

        while (audioPlayer.BGMVolume < maxVolume)
        {
            yield return null;
            audioPlayer.BGMVolume += fadeFactor * Time.deltaTime;
        }

        audioPlayer.BGMVolume = maxVolume;
    }

    IEnumerator AnimateGameOver()
    {
        GUIState.IsAllInputBlocked = true;
        GUIState.IsTransitioning = true;
        leftSpotlight.gameObject.SetActive(false);
        rightSpotlight.gameObject.SetActive(false);
        gameW.gameObject.SetActive(false);
        overW.gameObject.SetActive(false);
        animTxt.gameObject.SetActive(false);

        if (Platform.TouchJoystickInput.Instance != null)
        {
            Platform.TouchJoystickInput.SetVisible(false);
            // The touch joystick is hidden, detached and kept across scene loads so it survives
            // the LoadLevel at the end.
            Platform.TouchJoystickInput.Instance.transform.parent = null;
            GameObject.DontDestroyOnLoad(Platform.TouchJoystickInput.Instance.gameObject);
        }

        Vector3 finalPos = new Vector3(0, -550, 0);
        // The step comes from the first frame's deltaTime only, so the curtain moves a fixed
        // amount each frame, about 13.3 units at 60 fps. MoveTowards stops exactly at -550, which
        // ends the loop.
        float step = 800 * Time.deltaTime;
        while(curtainFull.transform.localPosition.y > finalPos.y)
        {
            curtainFull.transform.localPosition = Vector3.MoveTowards(curtainFull.transform.localPosition, finalPos, step);
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        // Each word flickers on, off and on again with its spotlight, left then right.
        leftSpotlight.gameObject.SetActive(true);
        gameW.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        leftSpotlight.gameObject.SetActive(false);
        gameW.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        leftSpotlight.gameObject.SetActive(true);
        gameW.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        rightSpotlight.gameObject.SetActive(true);
        overW.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        rightSpotlight.gameObject.SetActive(false);
        overW.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        rightSpotlight.gameObject.SetActive(true);
        overW.gameObject.SetActive(true);

        leftSpotlight.Play();
        rightSpotlight.Play();

        float fadeTime = 0.5f;
        animTxt.gameObject.SetActive(true);
        float t = 0;
        // Both words fade out and the backdrop fades to black over 0.5 s; the end values are then
        // set exactly, since summed frame steps rarely hit them.
        while(t < fadeTime)
        {
            gameW.color = new Color(1, 1, 1, gameW.color.a - Time.deltaTime/fadeTime);
            overW.color = new Color(1, 1, 1, overW.color.a - Time.deltaTime/fadeTime);
            curtainBG.color = new Color(0, 0, 0, curtainBG.color.a + Time.deltaTime/fadeTime);

            yield return null;
            t += Time.deltaTime;
        }
        gameW.color = new Color(1, 1, 1, 0);
        overW.color = new Color(1, 1, 1, 0);
        curtainBG.color = new Color(0, 0, 0, 1);

        yield return new WaitForSeconds(0.1f);

        animTxt.Play();
        // Waits until both the text animation and the game-over music have finished.
        while (animTxt.IsPlaying("AnimTxt") || audioPlayer.IsBGMPlaying)
        {
            yield return null;
        }

        GUIState.IsTransitioning = false;
        // Input stays blocked after the sequence; CreditsGUI.Start is what clears it.
        GUIState.IsAllInputBlocked = true;

        // GoTo3DScene is static, so it holds what CreditsGUI last set: false only when the credits
        // were skipped with Start.
        if (!CreditsController.GoTo3DScene)
        {
            yield return new WaitForSeconds(2);
            fadeObj.gameObject.SetActive(true);
            // Waits for the screen fade to finish before loading.
            yield return StartCoroutine(GUIState.QuickFadeOutScreen(fadeObj, 0.2f));
            PhotonNetwork.LoadLevel("Splashes");
        }
        else
        {
            PhotonNetwork.LoadLevel("Quarto_Final_Jogo");
        }
    }
}
