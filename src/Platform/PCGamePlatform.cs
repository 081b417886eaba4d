using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Platform
{
    /// <summary>
    /// Shared PC base for IPlatform: two keyboard inputs, one shared save slot on disk, connection
    /// events, and no-op sign-in, paired-user and virtual keyboard support.
    /// </summary>
    public abstract class PCGamePlatform : MonoBehaviour, IPlatform
    {        
        /// <summary>
        /// Holds only the two keyboards added in Awake, so its count stays below MaxLocalPlayers.
        /// </summary>
        protected List<IPlatformInput> m_controllerList;
        protected IPlatformInput[] m_inputs;
        protected PCMasterInput m_masterInput;
        protected SaveData m_saveData;
        protected PCSaveDataTask m_saveDataTask;

        protected PCGamePlatform()
            : base()
        {
        }

        /// <summary>
        /// Runs before Start and before any Update, so the controller list, master input and save
        /// task exist before other objects query this platform during their own Start.
        /// </summary>
        protected virtual void Awake()
        {
            // With vSyncCount set to 1, Unity ignores targetFrameRate, and the frame rate follows
            // the display refresh.
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = 60;
            Screen.SetResolution(1280, 720, true);
            // Capacity comes from MaxLocalPlayers, so a subclass override of it also sizes
            // m_inputs.
            m_controllerList = new List<IPlatformInput>((int)MaxLocalPlayers);
            m_inputs = new IPlatformInput[MaxLocalPlayers];
            m_masterInput = new PCMasterInput();
            // Controller IDs 0 and 1 choose the two different default key layouts in
            // KeyboardInput.
            m_controllerList.Add(new KeyboardInput(0));
            m_controllerList.Add(new KeyboardInput(1));

            Cursor.visible = false; // disable cursor

            // The save file sits one folder above the data folder, next to the game's data
            // directory rather than inside it.
            m_saveDataTask = new PCSaveDataTask(this, Application.dataPath + "/../SaveGame.dat");
            // One SaveData object is shared by every input on this platform;
            // GetSaveDataForPlayerInput returns this same instance.
            m_saveData = new SaveData("0");
        }

        protected virtual void Start()
        {                        
            // Clears rumble on every input at start and again on destroy, so a motor is never left
            // running; the keyboards ignore the call.
            for (int i = 0; i < m_controllerList.Count; ++i) { m_controllerList[i].SetRumble(0f, 0f); }
        }
        protected virtual void OnDestroy()
        {
            for (int i = 0; i < m_controllerList.Count; ++i) { m_controllerList[i].SetRumble(0f, 0f); }
        }

        protected virtual void Update()
        {
            for (int i = 0; i < m_controllerList.Count; ++i) {
                // Called once per frame for every input; keyboard inputs do nothing here because
                // they query Unity's Input directly.
                m_controllerList[i].UpdateKeyStates();
            }            
        }

        public virtual bool SupportsTouchGUI { get { return false; } }
        public virtual bool ShouldUseVirtualKeyboard { get { return false; } }
        public virtual bool SupportsExitFromMenu { get { return true; } }
        public PlatformEnvironment.OnlineService OnlineService { get { return PlatformEnvironment.OnlineService.SteamPlay; } }

        /// <summary>
        /// Each platform defines the amount of supported local input sources.
        /// </summary>        
        public virtual uint MaxLocalPlayers { get { return 4; } }
        /// <summary>
        /// Language to use as the 'ideal' language that PlayerPrefs should contain when the game finally loads.
        /// </summary>
        /// <returns>The language to use if there's no language profile saved in PlayerPrefs.</returns>        
        public virtual GalbeLor.Tools.Localization.Language BestLocalizationLanguage
        {
            get
            {
                // Only Portuguese maps to a language of its own; every other system language falls
                // back to English.
                SystemLanguage lang = Application.systemLanguage;
                switch (lang)
                {
                    case SystemLanguage.Portuguese:
                        {
                            return GalbeLor.Tools.Localization.Language.Portuguese;
                        }
                    default:
                        {
                            return GalbeLor.Tools.Localization.Language.English;
                        }
                }
            }
        }

        public virtual bool RequiresSignedIn { get { return true; } }
        public virtual bool IsOnlineAgeRestricted { get { return false; } }
        public virtual bool SupportsResolutionChange { get { return true; } }
        public virtual bool SupportsWindowedMode { get { return true; } }
        
        /// <summary>
        /// Retrieves the input associated with the given player.
        /// </summary>        
        /// <returns>The input used by the player, or null if no input is associated with it.</returns>
        public virtual IPlatformInput GetPlayerInput(int aPlayerID)
        {
            // Returns the first input whose PlayerID matches; with -1 it returns any input that
            // was never associated.
            for (int i = 0; i < m_controllerList.Count; ++i)
            {
                if (m_controllerList[i].PlayerID == aPlayerID)
                {
                    return m_controllerList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieves the a list of all active devices registered by the operating system and usable by the game.
        /// </summary>        
        public virtual List<IPlatformInput> GetConnectedControllerList()
        {
            // Returns the internal list itself, so callers that change it change the platform's
            // controllers.
            return m_controllerList;
        }

        /// <summary>
        /// Retrieves an input source that is non specific to any platform nor input index.
        /// Even if the game supports just a single controller.
        /// The source returned is If your game was to support a multiplayer scenario where requests from a mouse and keyboard device.
        /// For instance, in order to obtain the index and name for either the main player or a second one, you would first
        /// call this method the retrieve the master source and capture its on device index and user friendly name.
        /// Any future calls to GetPlayerInput would then maintain the same index and name under the platform for the
        /// aforementioned input device.
        /// </summary>        
        /// <returns>A platform non-specific input source.</returns>
        public virtual MasterInput GetMasterInput()
        {
            return m_masterInput;
        }

        /// <summary>
        /// Retrieves the main app owner input, the underlying platform will always ensure
        /// an app owner will exist and will make the following calls return its input.
        /// So under normal circumstances you can guarantee that this function never returns null.
        /// </summary>        
        /// <returns>A platform specific input for the active app owner.</returns>
        public virtual IPlatformInput GetAppOwnerInput()
        {
            // Player 0 owns the app; when no input is tied to it, the master input is used, so
            // this never returns null.
            IPlatformInput ret = GetPlayerInput(0);
            if (ret != null)
            {
                return ret;
            }
            else
            {
                return m_masterInput;
            }
        }

        /// <summary>
        /// Promotes a given input as the app owner, this method must be treated with care
        /// as it may have varying effects on the user experience from platform to platform.
        /// </summary>        
        /// <param name="aInput">The input object that will be promoted as the new app owner.</param>
        public virtual void PromoteAsAppOwner(IPlatformInput aInput)
        {
            // none
        }

        /// <summary>
        /// Local saves no longer require a profile (device storage is automatic).
        /// Cloud saves, such as Steam Cloud, still need to know which profile to load/save from, thus
        /// this function checks if current state is compatible with cloud storage and allows game to proceed with it.
        /// </summary>        
        /// <returns>value if the input object given has enough information to be used for cloud saving.</returns>
        public virtual bool InputHasAnyUserConnected(IPlatformInput aInput)
        {
            return true;
        }

        /// <summary>
        /// Attempts to save the information configured to store for the given user.
        /// </summary>
        /// <param name="aPlayer">The platform input that will be commit its save data.</param>
        public virtual void CommitSaveData(IPlatformInput aPlayer)
        {
            // A null input starts no save and raises no finished-saving event.
            if (aPlayer == null) { return; }
            StartCoroutine(m_saveDataTask.RunSaveTask(aPlayer));
        }

        /// <summary>
        /// Attempts to save the information configured to store for the given user.
        /// </summary>
        /// <param name="aPlayer">The platform input that will be commit its save data.</param>
        public virtual void QuickSave(IPlatformInput aPlayer)
        {
            if (aPlayer == null) { return; }
            StartCoroutine(RunQuickSave(aPlayer));
        }

        protected virtual IEnumerator RunQuickSave(IPlatformInput aPlayer)
        {
            // The logging handler is added only when no save was already running, so it is removed
            // only by the same call that added it.
            bool wasRunning = m_saveDataTask.IsSavingInProgress;
            PlatformEnvironment.OnSaveDataFinishedSavingEvent resultAction = (IPlatformInput player, SaveData.Result result) =>
            {
                Debug.Log("QuickSave for " + player.DisplayName + " : " + result);
                return;
            };
            // Registered before the save starts so the handler sees that save's result.
            if (!wasRunning) { this.RegisterSaveDataFinishedSavingEvent(resultAction); }
            // Waits for the save coroutine to end before the handler is removed.
            yield return StartCoroutine(m_saveDataTask.RunSaveTask(aPlayer));
            if (!wasRunning) { this.UnregisterSaveDataFinishedSavingEvent(resultAction); }
        }

        /// <summary>
        /// Attempts to load save data for a given platform input.
        /// </summary>
        /// <param name="aPlayer">The platform input that will have its save data loaded.</param>
        public virtual void LoadSaveData(IPlatformInput aPlayer)
        {
            if(aPlayer == null) { return; }
            StartCoroutine(m_saveDataTask.RunLoadTask(aPlayer));
        }

        /// <summary>
        /// Asks the underlying platform to unlock the supplied achievement.
        /// </summary>
        /// <param name="aAchievement">The achievement to unlock.</param>
        public virtual void UnlockAchievement(GameAchievement aAchievement, IPlatformInput aTargetPlayerInput) {
            Debug.Log("Unlocked Achievement: " + aAchievement);
        }

        /// <summary>
        /// Retrieves the game save data object for a given platform input.
        /// All inputs share the same save data on this platform.
        /// </summary>        
        /// <param name="aInput">The input to query save data.</param>
        /// <returns>The shared save data object, or null if no input was given.</returns>
        public virtual SaveData GetSaveDataForPlayerInput(IPlatformInput aInput) {
            // Every non-null input gets the same shared object; only null returns null.
            if (aInput == null)
            {
                return null;
            }            
            
            return m_saveData;
        }

        /// <summary>
        /// Retrieves the save data for the main app owner, using the mechanism described on 'GetSaveDataForPlayerInput'.
        /// </summary>        
        /// <returns>A valid save data object or null if it could not be created for the given input.</returns>
        public virtual SaveData GetAppOwnerSaveData()
        {
            return m_saveData;
        }

        /// <summary>
        /// Asks the platform to ask the user to sign in for the given input.
        /// This platform has no sign in, so nothing happens.
        /// </summary>
        /// <param name="aInput">The platform input that refers to a user that will be signed in.</param>
        /// <param name="aCallback">A function that would be invoked when the operation ended.</param>
        public virtual void RequestUserSigninForInput(IPlatformInput aInput, System.Action<IPlatformInput, int> aCallback)
        {
            // none
        }

        protected event PlatformEnvironment.OnControllerInputConnectedEvent m_controllerConnectedAction;
        protected event PlatformEnvironment.OnControllerInputDisconnectedEvent m_controllerDisconnectedAction;

        /// <summary>
        /// Call by the underlying platform when an input has been connected or disconnected.
        /// </summary>
        /// <param name="aInput">The input whose connection changed.</param>
        /// <param name="aIsConnected">True if the input was connected, false if it was disconnected.</param>
        protected void OnEvent_Controller(IPlatformInput aInput, bool aIsConnected)
        {
            // Inputs with PlayerID -1 belong to no player, so their connection changes raise
            // neither event.
            if (aIsConnected)
            {
                if (aInput.PlayerID != -1)
                {
                    // Events raise nothing when no handler is registered, because an empty event
                    // is null.
                    if (m_controllerConnectedAction != null) { m_controllerConnectedAction(aInput); }
                }
            }
            else
            {
                if (aInput.PlayerID != -1)
                {
                    if (m_controllerDisconnectedAction != null) { m_controllerDisconnectedAction(aInput); }
                }
            }
        }

        public virtual void RegisterControllerConnectionEvent(PlatformEnvironment.OnControllerInputConnectedEvent aEvt)
        {
            m_controllerConnectedAction += aEvt;
        }
        public virtual void RegisterControllerDisconnectionEvent(PlatformEnvironment.OnControllerInputDisconnectedEvent aEvt)
        {
            m_controllerDisconnectedAction += aEvt;
        }

        /// <summary>
        /// Unregisters a OnControllerInputConnected event.
        /// </summary>
        /// <param name="aEvt">The event that was registered before and will no longer receive relevant events.</param>
        public virtual void UnregisterControllerConnectionEvent(PlatformEnvironment.OnControllerInputConnectedEvent aEvt)
        {
            m_controllerConnectedAction -= aEvt;
        }
        /// <summary>
        /// Unregisters a OnControllerInputDisconnected event.
        /// </summary>
        /// <param name="aEvt">The event that was registered before and will no longer receive relevant events.</param>
        public virtual void UnregisterControllerDisconnectionEvent(PlatformEnvironment.OnControllerInputDisconnectedEvent aEvt)
        {
            m_controllerDisconnectedAction -= aEvt;
        }

        /// <summary>
        /// Registers a OnSaveDataFinishedSaving event.
        /// </summary>
        /// <param name="aEvt">The event to register.</param>
        public virtual void RegisterSaveDataFinishedSavingEvent(PlatformEnvironment.OnSaveDataFinishedSavingEvent aEvt) {
            m_saveDataTask.RegisterFinishedSavingEvent(aEvt);
        }

        /// <summary>
        /// Registers a OnSaveDataFinishedLoading event.
        /// </summary>
        /// <param name="aEvt">The event to register.</param>
        public virtual void RegisterSaveDataFinishedLoadingEvent(PlatformEnvironment.OnSaveDataFinishedLoadingEvent aEvt) {
            m_saveDataTask.RegisterFinishedLoadingEvent(aEvt);
        }

        /// <summary>
        /// Unregisters a OnSaveDataFinishedSaving event.
        /// </summary>
        /// <param name="aEvt">The event that was registered before and will no longer receive relevant events.</param>
        public virtual void UnregisterSaveDataFinishedSavingEvent(PlatformEnvironment.OnSaveDataFinishedSavingEvent aEvt) {
            m_saveDataTask.UnregisterFinishedSavingEvent(aEvt);
        }

        /// <summary>
        /// Unregisters a OnSaveDataFinishedLoading event.
        /// </summary>
        /// <param name="aEvt">The event that was registered before and will no longer receive relevant events.</param>
        public virtual void UnregisterSaveDataFinishedLoadingEvent(PlatformEnvironment.OnSaveDataFinishedLoadingEvent aEvt) {
            m_saveDataTask.UnregisterFinishedLoadingEvent(aEvt);
        }

        /// <summary>
        /// Registers a OnPairedUserSignedIn event.
        /// Use this event to know when a system controller UI requests a user to sign it and it succeeds.
        /// </summary>
        /// <param name="aEvt">The event to register.</param>
        public virtual void RegisterPairedUserSignedInEvent(PlatformEnvironment.OnPairedUserSignedIn aEvt)
        {
            // none
        }

        /// <summary>
        /// Registers a OnPairedUserSignedOut event.
        /// Use this event to know when a paired user signs out.
        /// </summary>
        /// <param name="aEvt">The event to register.</param>
        public virtual void RegisterPairedUserSignedOutEvent(PlatformEnvironment.OnPairedUserSignedOut aEvt)
        {
            // none
        }

        /// <summary>
        /// Used to retrieve events relative to AppConstrained states.
        /// In XBox One it's represented by the Snap mode, 
        /// </summary>
        /// <param name="aEvt">The event to register.</param>
        public virtual void RegisterAppConstrainedEvent(PlatformEnvironment.OnAppConstrained aEvt)
        {
            // none
        }
        public virtual void UnregisterAppConstrainedEvent(PlatformEnvironment.OnAppConstrained aEvt)
        {
            // none
        }


        /// <summary>
        /// PC has no virtual keyboard, so this always returns null and callers must handle that.
        /// </summary>
        public virtual IPlatformVirtualKeyboard LaunchVirtualKeyboard(string aStartTxt, int aMaxLen)
        {
            return null;
        }
    }
}
