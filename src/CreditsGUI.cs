/*
 * Scrolls a credits panel upward and leaves the scene when its end is reached or the player skips.
 * Start shows only the credits body mapped to the running platform, measures the travel from the
 * lowest active child, picks the layout and button style and starts the music. Update turns input
 * into a scroll speed, moves the panel and calls EndGame, which picks the next scene from static
 * flags on CreditsController that GameOverAnimation also reads.
 */
using Platform;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreditsGUI : MonoBehaviour {
    //INSPECTOR
    public CreditsController m_controller;
    [SerializeField] Transform m_mainPanel;
    [SerializeField] Transform m_creditsBody;
    [Header("Platform Specific")]
    public Transform m_windowsBody;
    public Transform m_linuxBody;
    public Transform m_osxBody;
    public Transform m_androidBody;
    public Transform m_iosBody;
    public Transform m_ps4Body;
    public Transform m_ps3Body;
    public Transform m_xboxOneBody;
    public Transform m_psvitaBody;
    [Header("Audios")]
    public AudioClip bgm;
    [Header("Platform Layout")]
    public GameObject mobileLayout;
    public GameObject standardLayout;

    public tk2dSprite controlsMask;

    [Header("Button Styles")]
    public GameObject dualShockStyleButtons;
    public GameObject xbox360StyleButtons;
    public GameObject xboxOneStyleButtons;
    public GameObject genericStyleButtons;

    //CONST
    const float SPEED_DEFAULT = 30f;
    const float SPEED_UP = 150f;
    const float SPEED_DOWN = -150f;
    const float MAX_DISTANCE = 30f; //From center

    //PRIVATE VARIABLES
    MasterInput m_input;
    AudioPlayerMenus m_audioPlayer;
    /// <summary>
    /// Keeps EndGame to one call, since pos.y stays past the limit on later frames.
    /// </summary>
    bool m_scrolledEntireScreen = false;
    float m_initialY;
    float m_speed;
    bool m_textLocked = false;
    float m_maxDistance;

    CreditsMask[] m_maskArray;

    Dictionary<RuntimePlatform, Transform> _transformPerPlatform;
    /// <summary>
    /// Built once on first use; editor platforms share the player bodies, so several keys can hold
    /// one Transform, and platforms not listed have no entry.
    /// </summary>
    public Dictionary<RuntimePlatform, Transform> TransformPerPlatform
    {
        get
        {
            if (_transformPerPlatform == null)
            {
                _transformPerPlatform = new Dictionary<RuntimePlatform, Transform>();
                _transformPerPlatform[RuntimePlatform.WindowsPlayer] = m_windowsBody;
                _transformPerPlatform[RuntimePlatform.WindowsEditor] = m_windowsBody;
                _transformPerPlatform[RuntimePlatform.LinuxPlayer] = m_linuxBody;
                _transformPerPlatform[RuntimePlatform.OSXPlayer] = m_osxBody;
                _transformPerPlatform[RuntimePlatform.OSXEditor] = m_osxBody;
                _transformPerPlatform[RuntimePlatform.OSXDashboardPlayer] = m_osxBody;
                _transformPerPlatform[RuntimePlatform.Android] = m_androidBody;
                _transformPerPlatform[RuntimePlatform.IPhonePlayer] = m_iosBody;
                _transformPerPlatform[RuntimePlatform.PS4] = m_ps4Body;
                _transformPerPlatform[RuntimePlatform.PS3] = m_ps3Body;
                _transformPerPlatform[RuntimePlatform.XboxOne] = m_xboxOneBody;
                _transformPerPlatform[RuntimePlatform.PSP2] = m_psvitaBody;
            }
            return _transformPerPlatform;
        }
    }

    void Start () {
        //*Starts
        m_speed = SPEED_DEFAULT;
        m_initialY = m_creditsBody.localPosition.y;

        GameSession gs = FindObjectOfType<GameSession>();
        // No GameSession in the scene means the credits came from the menu, so EndGame returns to
        // TitleScreen rather than EndGameOver.
        CreditsController.TriggeredFromMenu = gs == null;
        // Reset on each run; only skipping with Start clears it, and GameOverAnimation reads it to
        // choose between Splashes and the 3D scene.
        CreditsController.GoTo3DScene = true;

        //*Initialize all platform credits
        HashSet<Transform> uniqueSetOfBodies = new HashSet<Transform>(TransformPerPlatform.Values);
        // The set drops duplicate Transforms so each body is switched off once.
        foreach (Transform t in uniqueSetOfBodies)
        {
            t.gameObject.SetActive(false);
        }

        //*Activate the approriate platform credits layout
        if (TransformPerPlatform.ContainsKey(Application.platform))
        {
            // Platforms not listed show no body. This must come before the height scan, which
            // skips inactive children.
            TransformPerPlatform[Application.platform].gameObject.SetActive(true);
        }

        //*Calculate how much we should scroll to
        const float MIN_HEIGHT = 100;
        float currMinHeight = MIN_HEIGHT;
        Transform[] childs = m_creditsBody.GetComponentsInChildren<Transform>();
        foreach (Transform child in childs)
        {
            if (child.gameObject.activeInHierarchy)
            {
                // The test and the stored value both use the local y, so the body's parents add
                // no offset.
                if (child.localPosition.y < currMinHeight)
                {
                    currMinHeight = child.localPosition.y;
                }
            }
        }
        // The minimum local y starts at 100, and GetComponentsInChildren also returns the body
        // itself. Example: a lowest active child at -2000 gives 30 - (-2000) = 2030.
        m_maxDistance = MAX_DISTANCE - currMinHeight;

        //*Initialize all masks
        m_maskArray = m_mainPanel.GetComponentsInChildren<CreditsMask>(true);
        // Inactive masks are included, so each gets its starting alpha before it is shown.
        foreach (CreditsMask cm in m_maskArray)
        {
            cm.Initialize();
        }

        //*Create input
        m_input = PlatformEnvironment.GetMasterInput();
        m_input.GenerateCommonKeyInputEvents(false);

        //*Initialize layouts
        if (Application.isMobilePlatform)
        {
            // Only mobile swaps the layouts; elsewhere both keep their scene state.
            mobileLayout.SetActive(true);
            standardLayout.SetActive(false);
        }

        // All styles go off, then one of three goes on by platform; the Xbox 360 style stays off.
        dualShockStyleButtons.SetActive(false);
        xbox360StyleButtons.SetActive(false);
        xboxOneStyleButtons.SetActive(false);
        genericStyleButtons.SetActive(false);

        if (Application.platform == RuntimePlatform.PS4 ||
            Application.platform == RuntimePlatform.PS3 ||
            Application.platform == RuntimePlatform.PSP2)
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

        controlsMask.gameObject.SetActive(true);

        m_audioPlayer = AudioPlayerMenus.Instance;
        m_audioPlayer.PlayBGM(bgm, true);
        // GameOverAnimation ends with input blocked, so it is cleared here or Update would read no
        // input.
        GUIState.IsAllInputBlocked = false;
    }

    // Update is called once per frame
    void Update () {
        m_input.UpdatePressingInputs();
        IPlatformInput input = null;

        // While input is blocked, m_speed keeps its last value and scrolling continues.
        if (!GUIState.IsAllInputBlocked)
        {
            // Only the first matching input acts per frame, so the frame of an action press hides
            // the controls instead of speeding up.
            if (m_input.GUIActionPress(ref input))
            {
                StartCoroutine(DisplayCommands());
            }
            else if (m_input.StartPress(ref input))
            {
                // While the controls overlay is shown, Start only hides it; the next press skips
                // the credits.
                if (controlsMask.gameObject.activeSelf)
                {
                    StartCoroutine(DisplayCommands());
                }
                else
                {
                    AudioPlayerMenus.Instance.PlaySelectedSfx();
                    CreditsController.GoTo3DScene = false;
                    EndGame();
                }
            }
            else if (m_input.GUIBackPress(ref input))
            {
                if (controlsMask.gameObject.activeSelf)
                {
                    StartCoroutine(DisplayCommands());
                }

                // Back hides an open overlay and toggles the pause in the same press.
                m_textLocked = !m_textLocked;
            }
            else if (!m_textLocked && m_input.UpDown(ref input))
            {
                // Positive speed moves the body up, so up runs the credits back and down speeds
                // them on. At 60 fps, 30 gives 0.5 units per frame and 150 gives 2.5.
                m_speed = SPEED_DOWN;
            }
            else if (!m_textLocked && (m_input.DownDown(ref input) || m_input.GUIActionHeld(ref input)))
            {
                m_speed = SPEED_UP;
            }
            else
            {
                m_speed = m_textLocked ? 0 : SPEED_DEFAULT;
            }
        }
        
        Vector3 pos = m_creditsBody.transform.localPosition;
        pos.y += m_speed * Time.deltaTime;
        // The move is applied only above the starting y, so reversing halts at the start.
        if (pos.y > m_initialY)
        {
            m_creditsBody.transform.localPosition = pos;
        }

        //Go to next GUI
        if (pos.y >= m_maxDistance && !m_scrolledEntireScreen)
        {
            m_scrolledEntireScreen = true;
            EndGame();
        }
    }

    void EndGame()
    {
        if (CreditsController.TriggeredFromMenu)
        {
            PhotonNetwork.LoadLevel("TitleScreen");
        }
        else
        {
            PhotonNetwork.LoadLevel("EndGameOver");
        }
    }

    IEnumerator DisplayCommands()
    {
        // Hides the controls overlay; the coroutine ends a frame later.
        controlsMask.gameObject.SetActive(false);

        yield return null;
    }
}
