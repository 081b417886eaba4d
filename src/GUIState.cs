/*
 * Holds static GUI state: an input lock, an app-constrained flag, a transition flag, the current
 * panel and the selected item. It also has coroutines that fade a sprite or animate loading dots.
 * The fades keep IsTransitioning true while they run, and the button and input helpers ignore
 * input until then.
 */
using UnityEngine;
using System.Collections;

public class GUIState
{
    private static bool _appIsConstrained    =   false;
    private static bool _locked              =   false;
    private static bool _previousLocked      =   false;
	
    private GUIState() { }

    /// <summary>
    /// Reads true while either flag is set, so setting false does not unblock while
    /// EventAppConstrained(true) holds. Each set saves the old lock value.
    /// </summary>
    public static bool IsAllInputBlocked
    {
        get { return _locked || _appIsConstrained; }
        set { _previousLocked = _locked; _locked = value; }
    }

    public static bool IsAppConstrained
    {
        get { return _appIsConstrained; }
    }
    
    /// <summary>
    /// Gives only one level of undo, because the setter overwrites the saved value. Starting from
    /// false, blocking and then restoring gives false, and a second restore gives true.
    /// </summary>
    public static void RestorePreviousAllInputBlockedState()
    {
        IsAllInputBlocked = _previousLocked;
    }

    public static bool IsTransitioning { get; set; }
	
	public static bool IsInGameplayCutscene { get; set; }

    public static GUIButtonDispatcher CurSelectedItem { get; set; }

    public static GameObject CurPanel { get; set; }

    /// <summary>
    /// Clears only the lock, not the constrained flag, and leaves CurSelectedItem and
    /// IsInGameplayCutscene unchanged.
    /// </summary>
    public void ResetState()
    {
        GUIState.IsAllInputBlocked = false;
        GUIState.IsTransitioning = false;
        GUIState.CurPanel = null;
    }

    public static IEnumerator QuickFadeInScreen(tk2dSprite aFadeSprite, float aDuration = 0.4f)
    {
        GUIState.IsTransitioning = true;

        // With 0.4s, alpha drops 2.5 per second of scaled Time.deltaTime. At a time scale of zero
        // the fade stalls with IsTransitioning still true, and stopping the coroutine early also
        // leaves it true.
        float fadeFactor = 1.0f / aDuration;
        float alpha = 1.0f;

        aFadeSprite.color = new Color(aFadeSprite.color.r, aFadeSprite.color.g, aFadeSprite.color.b, alpha);

        while (alpha > 0.0f)
        {
            aFadeSprite.color = new Color(aFadeSprite.color.r, aFadeSprite.color.g, aFadeSprite.color.b, alpha);

            alpha -= (fadeFactor * Time.deltaTime);

            yield return null;
        }

        // Set to exactly 0 because the last step usually goes below zero.
        aFadeSprite.color = new Color(aFadeSprite.color.r, aFadeSprite.color.g, aFadeSprite.color.b, 0.0f);

        GUIState.IsTransitioning = false;
    }

    public static IEnumerator QuickFadeOutScreen(tk2dSprite aFadeSprite, float aDuration = 0.2f)
    {
        GUIState.IsTransitioning = true;

        float fadeFactor = 1.0f / aDuration;
        float alpha = 0.0f;

        aFadeSprite.color = new Color(aFadeSprite.color.r, aFadeSprite.color.g, aFadeSprite.color.b, alpha);

        while (alpha < 1.0f)
        {
            aFadeSprite.color = new Color(aFadeSprite.color.r, aFadeSprite.color.g, aFadeSprite.color.b, alpha);

            alpha += (fadeFactor * Time.deltaTime);

            yield return null;
        }

        aFadeSprite.color = new Color(aFadeSprite.color.r, aFadeSprite.color.g, aFadeSprite.color.b, 1.0f);

        GUIState.IsTransitioning = false;
    }

    public static IEnumerator AnimateLoadingText(tk2dTextMesh animatedLoadingTxt)
    {
        yield return new WaitForSeconds(0.2f);
            
        int dotsCount = 0;

        System.Text.StringBuilder sb = new System.Text.StringBuilder(4);

        while (animatedLoadingTxt.gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.2f);

            sb.Length = 0;

            for (int i = 0; i < dotsCount; ++i)
                sb.Append(".");

            animatedLoadingTxt.text = sb.ToString();
            animatedLoadingTxt.Commit();

            // Cycles 0 to 4, so the text shows zero to four dots and changes every 0.2 seconds.
            dotsCount = (dotsCount < 4) ? dotsCount + 1 : 0;
        }
    }

    public static void EventAppConstrained(bool aIsConstrained)
    {
       	_appIsConstrained = aIsConstrained;
    }
}
