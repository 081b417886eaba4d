/*
 * Shows a warning dialog when a save-data load or save fails, and hands control back once the
 * player dismisses it. Start registers OnResultCallback with the controller, which calls it with
 * the failing mode and result. The dialog text is picked from both, and input is unblocked so the
 * player can dismiss it. Dismissing lets the controller's waiting LoadData routine go on. LoadData
 * calls OperationDone at the end to set up the menus and move the title screen to the main menu.
 */
using UnityEngine;

public class TitleSceneCheckSaveDataGUI : MonoBehaviour {
	public TitleSceneGUI mainGUI;
	public TitleSceneController controller;

	#region Dialogs
	[Header("Warning Dialog")]
	public GameObject warningDialogPanel;
	public tk2dTextMesh warningDialogPanelTitleTxt;
	public tk2dTextMesh warningDialogPanelTitleShadowTxt;
	public tk2dTextMesh warningDialogPanelDescTxt;
	public tk2dSlicedSprite warningDialogPanelBG;
	public tk2dUIItem warningDialogDismissBtn;
	#endregion
	
	private void Start()
	{
		// Registered here so that any failure reported during LoadData reaches this dialog.
		controller.SetSaveDataResultCallback(OnResultCallback);
		warningDialogPanel.SetActive(false);
	}

	public void UpdateState(Platform.MasterInput aMasterInput, Platform.IPlatformInput aInput)
	{
		// Acts only while the panel is showing and input is unblocked; a GUI action press on
		// aInput then triggers the dismiss button as if it had been clicked.
		if(warningDialogPanel.activeSelf && !GUIState.IsAllInputBlocked && aInput.GUIActionPress)
		{
			warningDialogDismissBtn.SimulateClick();
		}
	}

	private void OnResultCallback(TitleSceneController.Mode aMode, SaveData.Result aResult)
	{
		// The mode picks between the save-error and load-error texts; for example, Corrupted while
		// CreatingSave shows the save corruption text, and in SaveLoading it shows the load one.
		if(aMode == TitleSceneController.Mode.CreatingSave)
		{
			warningDialogPanelTitleTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_TITLE);
			warningDialogPanelTitleShadowTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_TITLE);

			// Commit pushes the new strings into the text meshes; the title and its shadow get the
			// same text in both branches.
			warningDialogPanelTitleTxt.Commit();
			warningDialogPanelTitleShadowTxt.Commit();

			switch(aResult)
			{
			case SaveData.Result.NoSpaceAvailable:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_NO_SPACE);
				break;
			case SaveData.Result.OnlineSyncNotConnected:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_SYNC_NOT_ONLINE);
				break;
			case SaveData.Result.OnlineSyncError:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_SYNC_ERROR);
				break;
			case SaveData.Result.OnlineSyncMaintenance:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_SYNC_MAINTENANCE);
				break;
			case SaveData.Result.GenericError:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_GENERIC_ERROR);
				break;
			case SaveData.Result.Corrupted:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_CORRUPTED);
				break;
			// Results with no case here are logged and shown with the generic save error text.
			default:
				Debug.Log("Save error result: " + aResult);
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_GENERIC_ERROR);
				break;
			}
		}
		else
		{
			warningDialogPanelTitleTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_LOAD_ERROR_TITLE);
			warningDialogPanelTitleShadowTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_LOAD_ERROR_TITLE);
			
			warningDialogPanelTitleTxt.Commit();
			warningDialogPanelTitleShadowTxt.Commit();

			// This branch has no GenericError case, so that result goes through the default below:
			// it is logged and shown with the generic load error text.
			switch(aResult)
			{
			case SaveData.Result.NoSpaceAvailable:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_SAVE_NO_SPACE);
				break;
			case SaveData.Result.OnlineSyncNotConnected:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_LOAD_SYNC_NOT_ONLINE);
				break;
			case SaveData.Result.OnlineSyncError:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_LOAD_SYNC_ERROR);
				break;
			case SaveData.Result.OnlineSyncMaintenance:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_LOAD_SYNC_MAINTENANCE);
				break;
			case SaveData.Result.Corrupted:
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_LOAD_ERROR_CORRUPTED);
				break;
			default:
				Debug.Log("Load error result: " + aResult);
				warningDialogPanelDescTxt.text = GalbeLor.Tools.Localization.LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_LOAD_GENERIC_ERROR);
				break;
			}
		}
		
		warningDialogPanelDescTxt.Commit();
		warningDialogPanel.SetActive(true);
		
		// CheckSignIn blocks input before the save check starts, so it is released here for the
		// dismiss press to register in UpdateState.
		GUIState.IsAllInputBlocked = false;
	}
	
	/// <summary>
	/// Hides the dialog, clears the controller's wait flag so LoadData can move on, and blocks
	/// input again for the rest of the operation.
	/// </summary>
	private void OnDismissWarningDialog()
	{
		warningDialogPanel.SetActive(false);
		controller.ContinueSaveDataOperation();
		
		GUIState.IsAllInputBlocked = true;
	}
	
	/// <summary>
	/// Called by LoadData after the save data has been loaded or created and its language applied.
	/// </summary>
	public void OperationDone()
	{
		mainGUI.mainMenuManager.Config();
		mainGUI.optionsManager.Config();
		
		for(int i = 0; i < PlatformEnvironment.GetConnectedControllerList().Count; i++)
		{
			PlatformEnvironment.GetAppOwnerSaveData().GetFromJoystickProfile(PlatformEnvironment.GetConnectedControllerList()[i]);
		}
		
		Debug.Log("Operation Done");
		
		mainGUI.SwitchState(TitleSceneGUI.ViewState.MainMenuView);	
		// Releases the input block that stayed on through the save operation.
		GUIState.IsAllInputBlocked = false;
	}
}
