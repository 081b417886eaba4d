/*
 * Runs the startup save sequence for the app owner. LaunchPlatformEnvironment sets the
 * localization language. Init then goes straight to the splash scene, or runs LoadData. LoadData
 * registers load and save handlers, starts each platform operation, and polls until the handlers
 * clear m_currentUser and any reported error has been dismissed. If no save has been committed
 * yet, it creates one and reloads the current scene. Otherwise it applies the saved language and
 * controller profiles and moves on to the splash scene. Errors go out through the result callback,
 * and ContinueOperation releases the wait after the UI dismisses them.
 */
using UnityEngine;
using System.Collections;
using GalbeLor.Tools.Localization;

public class LaunchGameController : MonoBehaviour {

    public enum Mode {
        SaveLoading = 0,
        CreatingSave,
    }

    public Platform.IPlatformInput AppOwner {
        get {
            return PlatformEnvironment.GetAppOwnerInput();
        }
    }

    /// <summary>
    /// Set when an error has been passed to the result callback. The polling loops in LoadData keep
    /// waiting until ContinueOperation clears it.
    /// </summary>
    bool m_waitDialogDismiss;
    /// <summary>
    /// Non-null while a load or commit is pending. The task-result handlers set it to null, which
    /// ends the matching wait loop.
    /// </summary>
    Platform.IPlatformInput m_currentUser;
    System.Action<Mode, SaveData.Result> m_resultCallback;

    void Awake () {
        m_currentUser = null;
    }

    public IEnumerator LaunchPlatformEnvironment () {
        PlatformEnvironment.UserMode  aUserMode = PlatformEnvironment.UserManagementMode;
        yield return new WaitForSeconds (1.0f);

        Language bestLanguage = PlatformEnvironment.BestLocalizationLanguage;
        Debug.Log ("Start Language: " + bestLanguage);
        Resolution startResolution = Screen.currentResolution;
        Debug.Log ("Start resolution: " + startResolution.width + "x" + startResolution.height + " - " + (Screen.fullScreen? "Fullscreen" : "Windowed"));

        LocalizationTool.InitWithLanguage (bestLanguage);
        GetComponent<RefreshLocalizedStrings> ().ForceRefresh ();
    }

    public IEnumerator Init () {
        PlatformEnvironment.UserMode  aUserMode = PlatformEnvironment.UserManagementMode;
        yield return new WaitForSeconds (1.0f);

        if (aUserMode == PlatformEnvironment.UserMode.MultiUser) {
            if (PlatformEnvironment.GetAppOwnerInput () == null) {
                Debug.Log ("Directly splashes");
                PhotonNetwork.LoadLevel ("Splashes");
            } else {
                StartCoroutine (LoadData ());
            }
        } else {
            StartCoroutine (LoadData ());
        }
    }

    /// <summary>
    /// Success, TaskIgnored and Canceled count as finished with no UI. Any other result goes to the
    /// callback and holds the loop until dismissal. Without a callback, the error is not shown and
    /// loading carries on.
    /// </summary>
    void OnLoadTaskResult (Platform.IPlatformInput aPlayer, SaveData.Result aResult) {
        m_currentUser = null;
        if (aResult != SaveData.Result.Success && aResult != SaveData.Result.TaskIgnored && aResult != SaveData.Result.Canceled) {
            if (m_resultCallback != null) {
                m_resultCallback (Mode.SaveLoading, aResult);
                m_waitDialogDismiss = true;
            }
        }
    }

    void OnSaveTaskResult (Platform.IPlatformInput aPlayer, SaveData.Result aResult) {
        m_currentUser = null;
        if (aResult != SaveData.Result.Success && aResult != SaveData.Result.TaskIgnored && aResult != SaveData.Result.Canceled) {
            if (m_resultCallback != null) {
                m_resultCallback (Mode.CreatingSave, aResult);
                m_waitDialogDismiss = true;
            }
        }
    }

    IEnumerator LoadData () {
        yield return null;

        // Reset before the handlers are registered so a leftover dismissal flag cannot hold the
        // wait loops below.
        m_waitDialogDismiss = false;
        PlatformEnvironment.RegisterSaveDataFinishedLoadingEvent(OnLoadTaskResult);
        PlatformEnvironment.RegisterSaveDataFinishedSavingEvent(OnSaveTaskResult);

        yield return null;

        // Assigned before LoadSaveData so that a handler firing during that call still clears it
        // and the loop below does not hang.
        m_currentUser = PlatformEnvironment.GetAppOwnerInput ();

        Debug.Log ("Load SaveData");
        PlatformEnvironment.LoadSaveData (m_currentUser);
        while (m_currentUser != null || m_waitDialogDismiss) { yield return null; }

        //  Checking commit item
        SaveData saveData = PlatformEnvironment.GetAppOwnerSaveData();
        // A commit value of 0 means no save exists yet. It is seeded with the current language,
        // its commit value is raised, it is committed, and then the current scene is reloaded.
        if (saveData.CurCommitVal == 0) {
            //  Creating data
            m_currentUser = PlatformEnvironment.GetAppOwnerInput ();

            Debug.Log ("Creating save data");
            saveData.GetPreferences().LanguageID = LocalizationTool.CurrentLanguage;
            saveData.IncreaseCommitVal ();
            PlatformEnvironment.CommitSaveData(m_currentUser, false);
            while (m_currentUser != null || m_waitDialogDismiss) { yield return null; }
            
            // The handlers are removed before the scene changes so they stop being called on this
            // object.
            PlatformEnvironment.UnregisterSaveDataFinishedLoadingEvent(OnLoadTaskResult);
            PlatformEnvironment.UnregisterSaveDataFinishedSavingEvent(OnSaveTaskResult);
            
            PhotonNetwork.LoadLevel (Application.loadedLevelName);
        } else {
            yield return null;

            PlatformEnvironment.UnregisterSaveDataFinishedLoadingEvent(OnLoadTaskResult);
            PlatformEnvironment.UnregisterSaveDataFinishedSavingEvent(OnSaveTaskResult);

            // The saved language wins over the one chosen at launch. Unused assets are unloaded
            // only after an actual switch.
            if (saveData.GetPreferences().LanguageID != LocalizationTool.CurrentLanguage) {
                LocalizationTool.InitWithLanguage (saveData.GetPreferences().LanguageID);

                Resources.UnloadUnusedAssets ();
            }

            // Each connected controller gets its stored joystick profile applied from the save.
            int idx=0;
            System.Collections.Generic.List<Platform.IPlatformInput> aJoystickList = PlatformEnvironment.GetConnectedControllerList();
            while (idx < aJoystickList.Count) {
                saveData.GetFromJoystickProfile (aJoystickList [idx]);
                ++idx;
            }

            yield return new WaitForSeconds (1.0f);
            GoogleAnalyticsHelper.LogEvent ("GameRun", "Start", 0);
            PhotonNetwork.LoadLevel ("Splashes");
        }
    }

    public void SetResultCallback (System.Action<Mode, SaveData.Result> aCallback) {
        m_resultCallback = aCallback;
    }

    /// <summary>
    /// Called once the error dialog has been dismissed. Clearing the flag lets whichever LoadData
    /// wait loop is active continue.
    /// </summary>
    public void ContinueOperation () {
        m_waitDialogDismiss = false;
    }
}
