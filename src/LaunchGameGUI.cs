/*
 * Shows the launch screen around LaunchGameController. Awake hides both panels and blocks all
 * input. Start waits for the controller to set the language, then Init shows the animated saving
 * panel, hooks OnResultCallback and starts controller.Init. When the controller reports a load or
 * save error, a localized warning dialog replaces the main panel and input is unblocked.
 * Dismissing it, either by the dialog button or by the app owner's action press handled in Update,
 * restores the panel, blocks input again and calls ContinueOperation so the controller's wait loop
 * goes on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GalbeLor.Tools.Localization;

public class LaunchGameGUI : MonoBehaviour {

    public LaunchGameController controller;

    [Header("Main Panel")]
    public GameObject mainPanel;
    public tk2dTextMesh animatedSavingTxt;

    [Header("Warning Dialog")]
    public GameObject warningDialogPanel;
    public tk2dTextMesh warningDialogPanelTitleTxt;
    public tk2dTextMesh warningDialogPanelTitleShadowTxt;
    public tk2dTextMesh warningDialogPanelDescTxt;
    public tk2dSlicedSprite warningDialogPanelBG;
    public tk2dUIItem warningDialogDismissBtn;

    Platform.MasterInput m_masterInput;

    void Awake () {
        warningDialogPanel.SetActive (false);
        mainPanel.SetActive (false);
        // Input stays blocked for the whole screen except while a warning dialog is open.
        GUIState.IsAllInputBlocked = true;
    }

    /// <summary>
    /// Init runs only after LaunchPlatformEnvironment has set the language, so the saving screen
    /// and any error texts use it.
    /// </summary>
    IEnumerator Start () {
        yield return StartCoroutine (controller.LaunchPlatformEnvironment ());
        Init ();
    }

    void Init () {
        // The callback must be in place before controller.Init starts; otherwise the controller's
        // load and save errors are not shown and loading simply continues.
        controller.SetResultCallback (OnResultCallback);

        warningDialogPanel.SetActive (false);
        mainPanel.SetActive (true);
        
        StartCoroutine (AnimateSavingText ());

        m_masterInput = PlatformEnvironment.GetMasterInput ();
        m_masterInput.GenerateCommonKeyInputEvents (true);
        
        StartCoroutine (controller.Init ());
    }

    /// <summary>
    /// Each frame the pressed-input state is refreshed. A dismiss is accepted only while the dialog
    /// is visible and input is unblocked, and only from the app owner's input.
    /// </summary>
    void Update() {
        if (m_masterInput != null) {
            m_masterInput.UpdatePressingInputs();

            if (warningDialogPanel.activeSelf && !GUIState.IsAllInputBlocked) {
                if (controller.AppOwner != null) {
                    // When the app owner is the master input object itself, its ref overload of
                    // GUIActionPress is used. Otherwise the owner's own GUIActionPress property is
                    // read.
                    if (controller.AppOwner == (m_masterInput as Platform.IPlatformInput)) {
                        Platform.IPlatformInput aInput = null;
                        if (m_masterInput.GUIActionPress (ref aInput)) {
                            // SimulateClick routes the press through the same dismiss button a
                            // pointer click would use.
                            warningDialogDismissBtn.SimulateClick ();
                        }
                    } else if (controller.AppOwner.GUIActionPress) {
                        warningDialogDismissBtn.SimulateClick ();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The mode picks the save or load title, and the result picks the description. Any result
    /// without its own case is logged and gets the generic text. In load mode that includes
    /// GenericError, which falls through to default.
    /// </summary>
    void OnResultCallback (LaunchGameController.Mode aMode, SaveData.Result aResult) {
        if (aMode == LaunchGameController.Mode.CreatingSave) {
            warningDialogPanelTitleTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_TITLE);
            warningDialogPanelTitleShadowTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_TITLE);
            // A tk2dTextMesh shows a new text only after Commit rebuilds its mesh, so each edited
            // mesh is committed.
            warningDialogPanelTitleTxt.Commit ();
            warningDialogPanelTitleShadowTxt.Commit ();

            switch (aResult) {
            case SaveData.Result.NoSpaceAvailable:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_SAVE_NO_SPACE);
                break;
            case SaveData.Result.OnlineSyncNotConnected:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_SAVE_SYNC_NOT_ONLINE);
                break;
            case SaveData.Result.OnlineSyncError:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_SAVE_SYNC_ERROR);
                break;
            case SaveData.Result.OnlineSyncMaintenance:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_SAVE_SYNC_MAINTENANCE);
                break;
            case SaveData.Result.GenericError:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_SAVE_GENERIC_ERROR);
                break;
            case SaveData.Result.Corrupted:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_CORRUPTED);
                break;
            default:
                Debug.Log ("Save error result: " + aResult);
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_SAVE_GENERIC_ERROR);
                break;
            }
        } else {
            warningDialogPanelTitleTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_LOAD_ERROR_TITLE);
            warningDialogPanelTitleShadowTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_LOAD_ERROR_TITLE);
            warningDialogPanelTitleTxt.Commit ();
            warningDialogPanelTitleShadowTxt.Commit ();

            switch (aResult) {
            case SaveData.Result.NoSpaceAvailable:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_SAVE_NO_SPACE);
                break;
            case SaveData.Result.OnlineSyncNotConnected:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_LOAD_SYNC_NOT_ONLINE);
                break;
            case SaveData.Result.OnlineSyncError:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_LOAD_SYNC_ERROR);
                break;
            case SaveData.Result.OnlineSyncMaintenance:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_LOAD_SYNC_MAINTENANCE);
                break;
            case SaveData.Result.Corrupted:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_LOAD_ERROR_CORRUPTED);
                break;
            default:
                Debug.Log ("Load error result: " + aResult);
                warningDialogPanelDescTxt.text = LocalizationTool.GetText (LocalizedTextID.IDS_SAVE_DATA_LOAD_GENERIC_ERROR);
                break;
            }
        }
        warningDialogPanelDescTxt.Commit ();

        warningDialogPanel.SetActive (true);
        mainPanel.SetActive (false);
        // Unblocking input here is what lets Update accept the dismiss press.
        GUIState.IsAllInputBlocked = false;
    }

    /// <summary>
    /// This undoes OnResultCallback step by step. Input is blocked again because the controller
    /// resumes its save work after this.
    /// </summary>
    void OnDismissWarningDialog () {
        warningDialogPanel.SetActive (false);
        mainPanel.SetActive (true);
        controller.ContinueOperation ();
        GUIState.IsAllInputBlocked = true;
    }

    /// <summary>
    /// Every 0.2 s this shows dotsCount dots, with the count cycling 0,1,2,3,4,0. The text goes "",
    /// ".", "..", "...", "....", then back to "". The loop runs for as long as the coroutine is
    /// alive.
    /// </summary>
    IEnumerator AnimateSavingText () {
        int dotsCount = 0;
        StringBuilder sb = new StringBuilder (4);
        while (true) {
            yield return new WaitForSeconds (0.2f);
            sb.Length = 0;
            for (int i=0 ; i<dotsCount ; ++i) {
                sb.Append (".");
            }
            animatedSavingTxt.text = sb.ToString ();
            animatedSavingTxt.Commit ();
            dotsCount = dotsCount < 4 ? dotsCount + 1 : 0;
        }
    }
}
