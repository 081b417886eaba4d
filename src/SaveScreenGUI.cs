/*
 * Shows the saving screen and its error dialog. On Start it hands OnResultCallback to the
 * controller, shows the main panel and animates dots on the saving text. When the controller
 * reports a failed save, the callback fills the dialog title and message for that result, swaps
 * the dialog in for the main panel and records whose input may dismiss it. Update turns that
 * input's confirm press into a click on the dismiss button. OnDismissWarningDialog swaps the
 * panels back and tells the controller to continue.
 */
using System.Text;
using Platform;
using GalbeLor.Tools.Localization;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SaveScreenGUI : MonoBehaviour 
{
    public SaveScreenController controller;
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

    
    /// <summary>
    /// Input that may dismiss the dialog; OnResultCallback sets it before Update reads it.
    /// </summary>
    private IPlatformInput m_currentUser = null;
    
    // Use this for initialization
	private void Start ()
    {
        controller.SetResultCallback(OnResultCallback);

        warningDialogPanel.SetActive(false);
        mainPanel.SetActive(true);
        StartCoroutine(AnimateSavingText());

        GUIState.IsAllInputBlocked = false;
	}
	
	// Update is called once per frame
	private void Update ()
    {
        // Checked only while the dialog is up and input is not blocked; dismissing sets the block
        // again, so further presses are ignored until the next error unblocks it.
        if (warningDialogPanel.activeSelf && !GUIState.IsAllInputBlocked)
        {
            if (m_currentUser.GUIActionPress)
            {
                warningDialogDismissBtn.SimulateClick();
            }
        }
	}


    void OnResultCallback(IPlatformInput aPlayer, SaveData.Result aResult)
    {
        if (aPlayer != null)
        {
            // Player numbers are shown 1-based: PlayerID 0 shows P1.
            int pID = aPlayer.PlayerID + 1;
            warningDialogPanelTitleTxt.text         = "P" + (pID) + " - " + LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_TITLE);
            warningDialogPanelTitleShadowTxt.text   = "P" + (pID) + " - " + LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_TITLE);
        }
        else
        {
            warningDialogPanelTitleTxt.text         = LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_TITLE);
            warningDialogPanelTitleShadowTxt.text   = LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_TITLE);
        }
        warningDialogPanelTitleTxt.Commit();
        warningDialogPanelTitleShadowTxt.Commit();

        switch (aResult)
        {
            case SaveData.Result.NoSpaceAvailable:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_NO_SPACE);
                break;
            case SaveData.Result.OnlineSyncNotConnected:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_SYNC_NOT_ONLINE);
                break;
            case SaveData.Result.OnlineSyncError:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_SYNC_ERROR);
                break;
            case SaveData.Result.OnlineSyncMaintenance:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_SYNC_MAINTENANCE);
                break;
            case SaveData.Result.GenericError:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_GENERIC_ERROR);
                break;
            case SaveData.Result.Corrupted:
                warningDialogPanelDescTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_CORRUPTED);
                break;
            // Any result without its own message falls back to the generic error text and is
            // logged.
            default:
                Debug.Log("Load error result: " + aResult);

                warningDialogPanelDescTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_GENERIC_ERROR);
                break;
         }
        warningDialogPanelDescTxt.Commit();

        warningDialogPanel.SetActive(true);
        mainPanel.SetActive(false);
        if (aPlayer != null)
        {
            m_currentUser = aPlayer;
        }
        else
        {
            // Without a player, player 0's input is the one allowed to dismiss.
            m_currentUser = PlatformEnvironment.GetPlayerInput(0);
        }

        // Unblocks input so Update will accept the dismiss press.
        GUIState.IsAllInputBlocked = false;
    }

    private void OnDismissWarningDialog()
    {

        warningDialogPanel.SetActive(false);
        mainPanel.SetActive(true);

        controller.ContinueOperation();

        GUIState.IsAllInputBlocked = true;
    }

    /// <summary>
    /// Every 0.2 seconds rewrites the text with 0 to 4 dots, cycling 0,1,2,3,4,0; it runs for the
    /// life of this component.
    /// </summary>
    IEnumerator AnimateSavingText()
    {
        int dotsCount = 0;

        StringBuilder sb = new StringBuilder(4);
        
        while (true)
        {
            yield return new WaitForSeconds(0.2f);

            sb.Length = 0;

            for (int i = 0; i < dotsCount; ++i)
            {
                sb.Append(".");
            }

            animatedSavingTxt.text = sb.ToString();
            animatedSavingTxt.Commit();

            dotsCount = (dotsCount < 4) ? dotsCount + 1 : 0;
        }
    }
}
