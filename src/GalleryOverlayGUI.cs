/*
 * Shows a selected gallery image full size and grows or shrinks it with a timed scale animation.
 * OpenItemStart blocks all input, loads the texture, and after ANIMATION_TIME activates the
 * overlay and starts growing it. CloseItemStart starts shrinking it. Update calls Animate while a
 * target time is set; Animate moves the scale between 0.01 and 1, and at the end calls OpenItemEnd
 * or CloseItemEnd, which unblock input, and the close end also hides the overlay. LoadImage swaps
 * the texture and schedules the release of unused assets. Start picks the layout and button icon
 * set for the platform.
 */
using UnityEngine;
using System.Collections;
using System;

public class GalleryOverlayGUI : MonoBehaviour
{
    #region Animation Parameters
    private const float ANIMATION_MIN_SCALE = 0.01f;
    private const float ANIMATION_TIME = 0.2f;

    [SerializeField]
    Transform m_overlay;
    [SerializeField]
    Transform m_imageContainerTransform;
    [SerializeField]
    MeshRenderer m_openedImage;

    [Header("Platform Layout")]
    public GameObject mobileLayout;
    public GameObject standardLayout;

    [Header("Button Styles")]
    public GameObject dualShockStyleButtons;
    public GameObject xbox360StyleButtons;
    public GameObject xboxOneStyleButtons;
    public GameObject genericStyleButtons;
    #endregion

    #region Animation Controller
    bool animationIsOpeningImage;
    float animationTimeInitial;
    float animationTimeFinal;
    #endregion

    #region Getters
    public bool ImageIsOpened
    {
        get
        {
            return m_overlay.gameObject.activeInHierarchy;
        }
    }

    bool AnimationIsPlaying
    {
        get
        {
            // An animationTimeFinal of 0 marks no running animation; Animate resets it to 0 when
            // it finishes.
            return (animationTimeFinal == 0) ? false : true;
        }
    }
    #endregion

    void Start()
    {
        m_openedImage.sortingLayerName = "UI";
        m_openedImage.sortingOrder = 7;
        m_imageContainerTransform.localScale = Vector3.one * ANIMATION_MIN_SCALE;

        // On non-mobile platforms, the layouts stay as they were set in the scene.
        if (Application.isMobilePlatform)
        {
            mobileLayout.SetActive(true);
            standardLayout.SetActive(false);
        }

        dualShockStyleButtons.SetActive(false);
        xbox360StyleButtons.SetActive(false);
        xboxOneStyleButtons.SetActive(false);
        genericStyleButtons.SetActive(false);

        if ((Application.platform == RuntimePlatform.PS4) ||
        	(Application.platform == RuntimePlatform.PS3) ||
        	(Application.platform == RuntimePlatform.PSP2))
        {
            dualShockStyleButtons.SetActive(true);
        }
        else if (Application.platform == RuntimePlatform.XboxOne)
        {
            xboxOneStyleButtons.SetActive(true);
        }
        else
        {
            genericStyleButtons.SetActive(true);
        }
    }
	
	void Update () 
	{
        if(AnimationIsPlaying)
        {
            Animate();
        }
	}

    void Animate()
    {
        // Progress comes from level time: started at 10.0 with an end of 10.2, time 10.1 gives
        // 0.5. When closing, the scale is then 0.5 × (0.01 − 1) + 1 = 0.505.
        float amountTime = (Time.timeSinceLevelLoad - animationTimeInitial) / (animationTimeFinal - animationTimeInitial);
        bool animationFinished = false;
        if(amountTime >= 1f)
        {
            amountTime = 1f;
            animationFinished = true;
        }

        float scaleInitial = 0;
        float scaleFinal = 0;
        if (animationIsOpeningImage)
        {
            scaleInitial = ANIMATION_MIN_SCALE;
            scaleFinal = 1;
        }
        else
        {
            scaleInitial = 1;
            scaleFinal = ANIMATION_MIN_SCALE;
        }

        float curScale = Mathf.Abs((amountTime * (scaleFinal - scaleInitial)) + scaleInitial);
        m_imageContainerTransform.localScale = Vector3.one * curScale;

        if(animationFinished)
        {
            // This is cleared before the end call, so the next Update stops animating.
            animationTimeFinal = 0;
            if (animationIsOpeningImage)
            {
                OpenItemEnd();
            }
            else
            {
                CloseItemEnd();
            }
        }
    }

    #region Accessed by GalleryGUI
    public void OpenItemStart(GalleryItem aItem)
    {
        GUIState.IsAllInputBlocked = true;
        LoadImage(aItem);
        // Invoke calls the method by its name string, so renaming OpenItemStartInitializeAnimation
        // breaks it silently. Input stays blocked through both this delay and the animation.
        Invoke("OpenItemStartInitializeAnimation", ANIMATION_TIME);
    }

    public void OpenItemStartInitializeAnimation()
    {
        m_overlay.gameObject.SetActive(true);
        
        animationIsOpeningImage = true;
        animationTimeInitial = Time.timeSinceLevelLoad;
        animationTimeFinal = animationTimeInitial + ANIMATION_TIME;
    }

    void OpenItemEnd()
    {
        GUIState.IsAllInputBlocked = false;
    }


    public void CloseItemStart()
    {
        GUIState.IsAllInputBlocked = true;
        // The overlay stays active until CloseItemEnd, so ImageIsOpened remains true while the
        // image shrinks.
        animationIsOpeningImage = false;
        animationTimeInitial = Time.timeSinceLevelLoad;
        animationTimeFinal = animationTimeInitial + ANIMATION_TIME;
    }

    void CloseItemEnd()
    {
        GUIState.IsAllInputBlocked = false;
        m_overlay.gameObject.SetActive(false);
    }

    public void LoadImage(GalleryItem aItem)
    {
        m_openedImage.material.mainTexture = Resources.Load<Texture2D>(aItem.m_textureToLoadResourcesPath);
        StartCoroutine(ClearMemory());
    }
    #endregion

    /// <summary>
    /// Waits 0.1 seconds before unloading unused assets, then 0.4 seconds more before a full
    /// garbage collection. Each LoadImage starts its own run, so quick navigation stacks several of
    /// them.
    /// </summary>
    IEnumerator ClearMemory()
    {
        yield return new WaitForSeconds(0.1f);

        Resources.UnloadUnusedAssets();

        yield return new WaitForSeconds(0.4f);
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }
}
