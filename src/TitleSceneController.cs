/*
 * Runs the title scene's save-data check as a coroutine and reports failures to one registered
 * callback. Awake clears leftover session, network and player state. LoadData registers for load
 * and save completion events and requests a load. It then waits until a result arrives and any
 * error dialog has been dismissed; the result handlers and ContinueSaveDataOperation set the two
 * flags it waits on. An empty save is created, committed and then reloaded by restarting the
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class TitleSceneController : MonoBehaviour {
	public enum Mode
	{
		SaveLoading,
		CreatingSave
	}
	
	private bool m_waitDialogDismiss = false;
	private bool m_operationDone = false;
	
	private System.Action<Mode, SaveData.Result> m_saveResultCallback = null;
	
	private void Awake()
	{
		for(int i = 0; i < PlatformEnvironment.GetConnectedControllerList().Count; i++)
			PlatformEnvironment.GetConnectedControllerList()[i].AssociateWithPlayer(-1);

		GameSession session = GameObject.FindObjectOfType<GameSession>();
		if(session != null)
		{
			Destroy(session.gameObject);
		}
		
		if(PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			PhotonNetwork.Disconnect();
		}
		
		NetworkEventManager mgr = GameObject.FindObjectOfType<NetworkEventManager>();
		if(mgr != null)
		{
			Destroy(mgr.gameObject);
		}

		m_waitDialogDismiss = false;
		// Set true here so nothing reads as pending before LoadData begins; LoadData clears it
		// right before each request.
		m_operationDone = true;
	}
	
	private void Update()
	{
	}
	
	private void OnLoadTaskResult(Platform.IPlatformInput aPlayer, SaveData.Result aResult)
	{
		// Success, TaskIgnored and Canceled count as finished with no dialog, and any other result
		// is reported. The dialog wait is set only when a callback exists, so without one the
		// routine never waits for a dismissal.
		if(aResult != SaveData.Result.Success &&
		   aResult != SaveData.Result.TaskIgnored &&
		   aResult != SaveData.Result.Canceled)
		{
			if(m_saveResultCallback != null)
			{
				m_saveResultCallback.Invoke(Mode.SaveLoading, aResult);
				
				m_waitDialogDismiss = true;
			}
		}
		
		m_operationDone = true;
	}
	
	private void OnSaveTaskResult(Platform.IPlatformInput aPlayer, SaveData.Result aResult)
	{
		if(aResult != SaveData.Result.Success &&
		   aResult != SaveData.Result.TaskIgnored &&
		   aResult != SaveData.Result.Canceled)
		{
			if(m_saveResultCallback != null)
			{
				m_saveResultCallback.Invoke(Mode.CreatingSave, aResult);

				m_waitDialogDismiss = true;
			}
		}
		
		m_operationDone = true;
	}
	
	public IEnumerator LoadData(TitleSceneCheckSaveDataGUI aManager)
	{
		yield return null;
		
		m_waitDialogDismiss = false; 
		
		PlatformEnvironment.RegisterSaveDataFinishedLoadingEvent(OnLoadTaskResult);
		PlatformEnvironment.RegisterSaveDataFinishedSavingEvent(OnSaveTaskResult);

		yield return null;
		
		// Cleared before the request so that a result delivered while LoadSaveData runs is not
		// overwritten afterwards.
		m_operationDone = false;
		
		Debug.Log("Load SaveData");
		
		PlatformEnvironment.LoadSaveData(PlatformEnvironment.GetAppOwnerInput());
		
		while(!m_operationDone || m_waitDialogDismiss)
		{
			yield return null;
		}
		
		SaveData data = PlatformEnvironment.GetAppOwnerSaveData();
		
		// A commit value of 0 is taken as no save yet: the current language is stored, the value
		// is raised and the data committed.
		if(data.CurCommitVal == 0)
		{
			m_operationDone = false;

			Debug.Log("Creating save data");
			
			data.GetPreferences().LanguageID = GalbeLor.Tools.Localization.LocalizationTool.CurrentLanguage;
			
			data.IncreaseCommitVal();
			PlatformEnvironment.CommitSaveData(PlatformEnvironment.GetAppOwnerInput(), false);
			
			while(!m_operationDone || m_waitDialogDismiss)
			{
				yield return null;
			}

			// The handlers are removed before restarting because the new run registers them again
			// and then loads the fresh save.
			PlatformEnvironment.UnregisterSaveDataFinishedLoadingEvent(OnLoadTaskResult);
			PlatformEnvironment.UnregisterSaveDataFinishedSavingEvent(OnSaveTaskResult);
			
			StartCoroutine(LoadData(aManager));
			
			yield break;
		}

		yield return null;
		
		PlatformEnvironment.UnregisterSaveDataFinishedLoadingEvent(OnLoadTaskResult);
		PlatformEnvironment.UnregisterSaveDataFinishedSavingEvent(OnSaveTaskResult);

		// Switches localization to the saved language when it differs, then frees assets no longer
		// in use.
		if(data.GetPreferences().LanguageID != GalbeLor.Tools.Localization.LocalizationTool.CurrentLanguage)
		{
			GalbeLor.Tools.Localization.LocalizationTool.InitWithLanguage(data.GetPreferences().LanguageID);
			Resources.UnloadUnusedAssets();
		}

		yield return new WaitForSeconds(1.0f);
		
		aManager.OperationDone();
	}
	
	public void SetSaveDataResultCallback(System.Action<Mode, SaveData.Result> aCallback)
	{
		m_saveResultCallback = aCallback;
	}
	
	public void ContinueSaveDataOperation()
	{
		m_waitDialogDismiss = false;
	}
}
