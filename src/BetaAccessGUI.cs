/*
 * Drives the key-entry screen as a small state machine: one ViewState at a time, most tied to one
 * panel, with Update reading keyboard shortcuts for the current state. Start checks for a stored
 * key. If there is one, it revalidates it silently with no panel shown; otherwise it opens the
 * welcome panel. Validation checks the key's format locally, starts the controller's ValidateKey
 * coroutine and gets the result in OnValidateRequestResponse, which maps the server's KeyState to
 * the next view. A valid key is saved and then either entered at once (silent path) or confirmed
 * by the user on the accepted panel.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using GalbeLor.Tools.Localization;

public class BetaAccessGUI : MonoBehaviour
{
    /// <summary>
    /// Order matters: SilentValidationView is first, so it is the value m_curViewState holds before
    /// any switch.
    /// </summary>
    public enum ViewState
    {
        SilentValidationView,
        WelcomeView,
        ValidationView,
        RequiresInternetView,
        InvalidKeyView,
        AcceptedKeyView,
        KeyAlreadyInUseView,
        GenericErrorView
    }


    public Color bgColor;
    public GameObject welcomePanel;
    public GameObject validatingPanel;
    public GameObject requiresInternetPanel;
    public GameObject invalidKeyPanel;
    public GameObject acceptedKeyPanel;
    public GameObject keyInUsePanel;
    public GameObject genericErrorPanel;

    public tk2dUITextInput keyInput;
    public tk2dUIItem keyInputFocus;

    public tk2dTextMesh displayTxt;

    public BetaAccessController controller;

    public AudioSource btnSfx;

    /// <summary>
    /// Only SwitchViewState writes it; OnValidateKeyBtn and OnValidateRequestResponse read it to
    /// tell the silent path from the interactive one.
    /// </summary>
    private ViewState m_curViewState;
    /// <summary>
    /// Panel currently shown; SilentValidationView leaves it unchanged because that view has no
    /// panel.
    /// </summary>
    private GameObject m_curPanel;

    /// <summary>
    /// Sets a black background and Portuguese localization before Start picks the first view.
    /// </summary>
    void Awake()
    {
        PlatformEnvironment.GetConnectedControllerList();
        Camera.main.backgroundColor = Color.black;

        LocalizationTool.InitWithLanguage(Language.Portuguese);
    }

    void Start()
    {
        // Seeded before any switch so the panel swap in SwitchViewState always has a non-null
        // panel to hide, even though this one starts inactive.
        m_curPanel = welcomePanel;

        welcomePanel.SetActive(false);
        validatingPanel.SetActive(false);
        requiresInternetPanel.SetActive(false);
        invalidKeyPanel.SetActive(false);
        acceptedKeyPanel.SetActive(false);
        keyInUsePanel.SetActive(false);
        genericErrorPanel.SetActive(false);
        displayTxt.text = string.Empty;
        displayTxt.Commit();


        if (controller.HaveInsertedKey())
        {
            // m_curViewState already equals SilentValidationView here, so this call returns at its
            // equality check: no panel appears and the black background from Awake stays.
            SwitchViewState(ViewState.SilentValidationView);

            // Loaded into the field because OnValidateKeyBtn and the Valid response both read
            // keyInput.Text, not a parameter.
            keyInput.Text = controller.LoadKey();

            OnValidateKeyBtn();
        }
        else
        {
            SwitchViewState(ViewState.WelcomeView);
        }

        // Made visible for key entry; OnEnterGameBtn hides it again outside the editor.
        Cursor.visible = true;
    }

    void PlaySFX()
    {
        btnSfx.Play();
    }

    void Update()
    {
        // Each frame reads only the active view's shortcuts; SilentValidationView ignores input
        // until the server response arrives.
        switch (m_curViewState)
        {
            case ViewState.WelcomeView:
            {
                // Both branches match except for the paste modifier: Command in macOS players,
                // Control elsewhere.
                if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    if (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand))
                    {
                        if (Input.GetKeyDown(KeyCode.V))
                        {
                            // A paste replaces the whole field with the clipboard, and the break
                            // leaves the switch, so Enter is not also checked in that frame.
                            keyInput.Text = GUIUtility.systemCopyBuffer;
                            break;
                        }
                    }

                    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                    {
                        PlaySFX();
                        OnValidateKeyBtn ();
                    }
                }

                else
                {
                    if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    {
                        if (Input.GetKeyDown(KeyCode.V))
                        {
                            keyInput.Text = GUIUtility.systemCopyBuffer;
                            break;
                        }
                    }

                    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                    {
                        PlaySFX();
                        OnValidateKeyBtn ();
                    }
                }
            }
                break;
    
            // All three error views return to the welcome view on Enter or Escape.
            case ViewState.RequiresInternetView:
            case ViewState.InvalidKeyView:
            case ViewState.GenericErrorView:
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape))
                {
                    PlaySFX();
                    OnBackBtn ();
                    break;
                }
                break;

            case ViewState.AcceptedKeyView:
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    PlaySFX();
                    OnEnterGameBtn ();
                }
                break;

            // A key already in use offers only quitting from the keyboard.
            case ViewState.KeyAlreadyInUseView:
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    PlaySFX();
                    OnExitBtn ();
                }
                break;

            case ViewState.SilentValidationView:
                //NOTE: Blocked
                break;
        }
    }

    private void OnValidateKeyBtn()
    {
        // With no network the request is never started and the key format is not checked.
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            // The length test makes the unanchored pattern cover the whole text: exactly 32
            // characters, each 0-9 or a-f in either case. A 31-character key, or one containing a
            // 'g', fails. On the silent path a bad stored key also lands on InvalidKeyView.
            if (keyInput.Text.Length != 32 || !Regex.IsMatch(keyInput.Text, "[0-9a-f]{32}",RegexOptions.IgnoreCase))
            {
                SwitchViewState(ViewState.InvalidKeyView);
                return;
            }
            
            // The coroutine runs on this component, and its result arrives later in
            // OnValidateRequestResponse.
            StartCoroutine(this.controller.ValidateKey(keyInput.Text,OnValidateRequestResponse));
            
            // The silent path keeps showing no panel while it waits.
            if (m_curViewState != ViewState.SilentValidationView)
            {
                SwitchViewState(ViewState.ValidationView);
            }
        }
        else
        {
            SwitchViewState(ViewState.RequiresInternetView);
        }
    }

    private void OnRetryRequestBtn()
    {
        // Repeats the whole check, including reachability and format.
        OnValidateKeyBtn();
    }

    private void OnBackBtn()
    {
        SwitchViewState(ViewState.WelcomeView);
    }

    private void OnExitBtn()
    {
        Application.Quit();
    }

    private void OnChangeKey()
    {
        SwitchViewState(ViewState.WelcomeView);
    }

    /// <summary>
    /// The key must already be saved, because AllowGameAccess reads it back from PlayerPrefs before
    /// loading the game scene.
    /// </summary>
    private void OnEnterGameBtn()
    {
        if (!Application.isEditor)
        {
            Cursor.visible = false;
        }
        this.controller.AllowGameAccess();
    }

    private void SwitchViewState(ViewState aState)
    {
        // An unchanged state returns here, so repeated calls neither touch the camera nor
        // reschedule the input focus.
        if (aState == m_curViewState) return;

        GameObject targetPanel = null;

        // Any real change replaces Awake's black background with bgColor, including the switch to
        // silent validation.
        Camera.main.backgroundColor = bgColor;

        switch (aState)
        {     
            case ViewState.AcceptedKeyView:
                m_curViewState = ViewState.AcceptedKeyView;
                targetPanel = acceptedKeyPanel;
                break;
         
            case ViewState.GenericErrorView:
                m_curViewState = ViewState.GenericErrorView;
                targetPanel = genericErrorPanel;
                break;
     
            case ViewState.InvalidKeyView:
                m_curViewState = ViewState.InvalidKeyView;
                targetPanel = invalidKeyPanel;
                break;
            
            case ViewState.KeyAlreadyInUseView:
                m_curViewState = ViewState.KeyAlreadyInUseView;
                targetPanel = keyInUsePanel;
                break;
            
            case ViewState.RequiresInternetView:
                m_curViewState = ViewState.RequiresInternetView;
                targetPanel = requiresInternetPanel;
                break;

            case ViewState.SilentValidationView:
                m_curViewState = ViewState.SilentValidationView;
                targetPanel = null;
                break;

            case ViewState.ValidationView:
                m_curViewState = ViewState.ValidationView;
                targetPanel = validatingPanel;
                break;
            
            case ViewState.WelcomeView:
                m_curViewState = ViewState.WelcomeView;
                targetPanel = welcomePanel;
                // Schedules SimulateClick on the input's item 0.1 seconds later, so the field gets
                // focus after the welcome panel is active.
                keyInputFocus.Invoke("SimulateClick", 0.1f);
                break;
        }

        // Skipped only for SilentValidationView; every other state hides the old panel and shows
        // its own.
        if (targetPanel != null)
        {
            m_curPanel.SetActive(false);
            targetPanel.SetActive(true);
            m_curPanel = targetPanel;
        }
    }

    void OnValidateRequestResponse (bool aSuccess, BetaData.KeyState aKeyState)
    {
        // A transport or server error (aSuccess false) goes to the generic error view whatever
        // aKeyState says.
        if (!aSuccess)
        {
            SwitchViewState(ViewState.GenericErrorView);
        }
        else
        {
            switch (aKeyState)
            {
                case BetaData.KeyState.Valid:
                    // Saved first because OnEnterGameBtn leads to AllowGameAccess, which loads the
                    // key from PlayerPrefs.
                    this.controller.SaveKey(keyInput.Text);
                    // On the silent path a valid stored key skips the accepted panel and enters
                    // the game at once.
                    if (m_curViewState == ViewState.SilentValidationView)
                    {
                        OnEnterGameBtn();
                    }
                    else
                    {
                        SwitchViewState(ViewState.AcceptedKeyView);
                    }
                    break;
                case BetaData.KeyState.Invalid:
                    SwitchViewState(ViewState.InvalidKeyView);
                    break;
                case BetaData.KeyState.AlreadyInUse:
                    SwitchViewState(ViewState.KeyAlreadyInUseView);
                    break;
                case BetaData.KeyState.Unknown:
                    SwitchViewState(ViewState.GenericErrorView);
                    break;
            }
        }
    }
}
