/*
 * Runs an online lobby screen in which several panes, each paired with its own sub-GUI manager,
 * are shown one at a time. Per-frame work goes to the manager of the active pane, or only to the
 * popup manager while any popup is open. Awake shows the fade overlay and blocks input. Start
 * hides the panes, initializes every manager, picks the first view from the static mode, starts
 * music and fades in, which releases input. Update also watches the controller's connection to
 * open or auto-close a connecting popup, and leaving the scene fades out before PhotonNetwork
 * loads the next level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace OnlineScreen
{
    public class LobbyGUI : MonoBehaviour
    {
        /// <summary>
        /// None is the state before any pane is shown; in QuickMatch it stays None, which is what
        /// SearchingMatch tests for.
        /// </summary>
        public enum ViewState
        {
            None,
            CreateRoomView,
            RoomListView,
            RoomInfoView,
            InsertPasswordView,
            SearchView,
        }

        /// <summary>
        /// Start maps CreateRoom and JoinRoom to a view; QuickMatch selects no view, so Update
        /// shows the FindingRoom popup instead.
        /// </summary>
        public enum Mode
        {
            None,
            CreateRoom,
            JoinRoom,
            QuickMatch
        }

        public LobbyController m_controller;

        public tk2dSprite fadeObj;

        /// <summary>
        /// In debug builds Update consumes this once, swaps the play mode between VERSUS and
        /// CAMPAIGN and reloads the lobby scene.
        /// </summary>
        [Tooltip("(DEBUG)Toggle Versus mode")]
        [SerializeField]
        bool reverseVersus;
        /// <summary>
        /// When not None in a debug build, Update copies this into the static m_mode, clears it and
        /// reloads the lobby so Start opens with that mode.
        /// </summary>
        [Tooltip("(DEBUG)Toggle CreateRoom/RoomList")]
        [SerializeField]
        Mode setMode;

        [Header("Panes")]
        [SerializeField]
        Transform m_createRoomPane;
        [SerializeField]
        Transform m_roomListPane;
        [SerializeField]
        Transform m_roomInfoPane;
        [SerializeField]
        Transform m_insertPasswordPane;
        [SerializeField]
        Transform m_searchPane;
        [SerializeField]
        Transform m_popupPane;

        [SerializeField]
        [Header("GUI Managers")]
        CreateRoomGUI m_createRoomManager;
        [SerializeField]
        RoomListGUI m_roomListManager;
        [SerializeField]
        RoomInfoGUI m_roomInfoManager;
        [SerializeField]
        InsertPasswordGUI m_insertPasswordManager;
        [SerializeField]
        SearchGUI m_searchManager;
        [SerializeField]
        PopupGUI m_popupManager;

        /// <summary>
        /// Matched against setting keys by both RemoveNonVersusSettings overloads using
        /// Array.IndexOf, so only exact, case-sensitive matches are removed.
        /// </summary>
        static readonly string[] excludeSettingKeyOnVersusArray = { "difficult", "friendlyFire", "dialog" };

        [Header("Audios")]
        public AudioClip bgm;

        // Input
        [HideInInspector]
        public Platform.MasterInput m_input;

        AudioPlayerMenus m_audioPlayer;

        /// <summary>
        /// Tracks the visible pane so SwitchState can hide it; starting null means the first switch
        /// hides nothing.
        /// </summary>
        Transform m_curPane = null;
        ViewState m_curViewState = ViewState.None;

        /// <summary>
        /// Found with FindObjectOfType on first access and cached in _instance; yields null if no
        /// LobbyGUI exists in the scene.
        /// </summary>
        public static LobbyGUI Instance {
            get {
                if( _instance == null ) {
                    _instance = FindObjectOfType<LobbyGUI>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Static so the value outlives scene reloads; Start reads it after the debug setMode path
        /// reloads the lobby.
        /// </summary>
        public static Mode m_mode = Mode.None;

        /// <summary>
        /// Assigned only by EnterInListWithNewSearchFilter.
        /// </summary>
        public Data filterData { get; private set; }

        static LobbyGUI _instance;

        public PopupGUI PopupManager {
            get {
                return m_popupManager;
            }
        }

        // Use this for initialization
        void Awake()
        {
			// fadein 먼저 완료해 놓고 시작
			fadeObj.gameObject.SetActive(true);
			// Input stays blocked until FadeInScreen, started at the end of Start, finishes.
			GUIState.IsAllInputBlocked = true;
		}

		void Start ()
        {
            // The popup pane is not hidden here; its visibility follows the popup manager's state
            // through Refresh.
            m_createRoomPane.gameObject.SetActive(false);
            m_roomListPane.gameObject.SetActive(false);
            m_roomInfoPane.gameObject.SetActive(false);
            m_insertPasswordPane.gameObject.SetActive(false);
            m_searchPane.gameObject.SetActive(false);

            m_input = PlatformEnvironment.GetMasterInput();
            m_input.GenerateCommonKeyInputEvents( true );

            // Every manager is initialized before the first SwitchState, because SwitchState calls
            // OnActivate on one of them.
            m_createRoomManager.Initialize();
            m_roomListManager.Initialize();
            m_roomInfoManager.Initialize();
            m_insertPasswordManager.Initialize();
            m_searchManager.Initialize();
            m_popupManager.Initialize();

            // QuickMatch matches neither branch below, so m_curViewState stays None.
            if( m_mode == Mode.None ) {
                m_mode = Mode.CreateRoom;
            }

            if( m_mode == Mode.CreateRoom ) {
                SwitchState( ViewState.CreateRoomView );
            } else if( m_mode == Mode.JoinRoom ) {
                SwitchState( ViewState.RoomListView );
            }

            // Applies the popup manager's current state before the first Update.
            m_popupManager.Refresh();


            m_audioPlayer = AudioPlayerMenus.Instance;
            m_audioPlayer.PlayBGM( bgm, true );

            StartCoroutine( FadeInScreen() );
        }

        public bool IsOnPopup {
            get {
                // True for any popup state other than None, including Error.
                return ( m_popupManager.m_state != PopupGUI.State.None );
            }
        }

        /// <summary>
        /// Seconds the Connecting popup lingers after the connection is up; reset to 2 each time it
        /// closes, so at 60 fps it closes about 120 frames later.
        /// </summary>
        float timeToClose = 2.0f;

        bool SearchingMatch {
            get {
                return ( m_mode == Mode.QuickMatch && m_curViewState == ViewState.None );
            }
        }

        // Update is called once per frame
        void Update()
        {
            if( Debug.isDebugBuild ) {
                if( setMode != Mode.None ) {
                    m_mode = setMode;
                    setMode = Mode.None;

                    PhotonNetwork.LoadLevel( "OnlineLobby" );
                }

                if( reverseVersus ) {
                    reverseVersus = false;

                    var b = ( GameState.currentPlayMode == GameState.Game_Mode.VERSUS );

                    GameState.currentPlayMode = ( ( b ) ?
                        GameState.Game_Mode.CAMPAIGN : GameState.Game_Mode.VERSUS );

                    PhotonNetwork.LoadLevel( "OnlineLobby" );
                }
            }

            // The countdown runs only while connected with the Connecting popup shown, so leftover
            // time carries into the next countdown if the connection drops midway. While
            // disconnected, Connecting is opened only when no other popup is up.
            if( m_controller.Connected && m_popupManager.m_state == PopupGUI.State.Connecting ) {
                timeToClose -= Time.deltaTime;
                if( timeToClose <= 0.0f ) {
                    timeToClose = 2.0f;

                    Instance.ClosePopup();
                }
            } else if( m_controller.Connected == false && IsOnPopup == false ) {
                OpenPopup( PopupGUI.State.Connecting );
            }

            if( SearchingMatch && IsOnPopup == false ) {
                OpenPopup( PopupGUI.State.FindingRoom );
            }

            // With a popup open, the view managers get no update this frame.
            if( IsOnPopup ) {
                m_popupManager.UpdateState();
                return;
            }

            switch( m_curViewState ) {
                case ViewState.CreateRoomView:
                    m_createRoomManager.UpdateState();
                    break;

                case ViewState.RoomListView:
                    m_roomListManager.UpdateState();
                    break;

                case ViewState.RoomInfoView:
                    m_roomInfoManager.UpdateState();
                    break;

                case ViewState.InsertPasswordView:
                    m_insertPasswordManager.UpdateState();
                    break;

                case ViewState.SearchView:
                    m_searchManager.UpdateState();
                    break;
            }

        }

        public void SwitchState( ViewState aState )
        {
            // Logged before the early return, so repeated requests for the same state still appear
            // in the log.
            Debug.Log( "switch state: " + m_curViewState + " -> " + aState );

            // Requesting the current state is ignored, so OnActivate is not rerun.
            if( m_curViewState == aState ) {
                return;
            }

            Transform targetPane = null;

            // OnActivate runs before the new pane is activated and before m_curViewState changes.
            switch( aState ) {
                case ViewState.CreateRoomView:
                    targetPane = m_createRoomPane;
                    m_createRoomManager.OnActivate();
                    break;

                case ViewState.RoomListView:
                    targetPane = m_roomListPane;
                    m_roomListManager.OnActivate();
                    break;

                case ViewState.RoomInfoView:
                    targetPane = m_roomInfoPane;
                    m_roomInfoManager.OnActivate();
                    break;

                case ViewState.InsertPasswordView:
                    targetPane = m_insertPasswordPane;
                    m_insertPasswordManager.OnActivate();
                    break;

                case ViewState.SearchView:
                    targetPane = m_searchPane;
                    m_searchManager.OnActivate();
                    break;
            }

            // Views sharing a pane would keep it visible without toggling.
            if( targetPane != m_curPane ) {
                if( m_curPane != null ) {
                    m_curPane.gameObject.SetActive( false );
                }

                targetPane.gameObject.SetActive( true );
                m_curPane = targetPane;
            }

            m_curViewState = aState;
        }

        public void EnterInRoomInfo( Data aRoomData ) 
        {
            // Room data is handed over before SwitchState, so it is already set when OnActivate
            // runs.
            m_roomInfoManager.SetRoomData( aRoomData );
            SwitchState( ViewState.RoomInfoView );
        }

        public void EnterInInsertPassword( Data aRoomData ) 
        {
            m_insertPasswordManager.m_roomData = aRoomData;
            SwitchState( ViewState.InsertPasswordView );
        }

        public void EnterInGame( Data aRoomData ) 
        {
            // The blocking popup opens before the join request, and the current view is left as it
            // is.
            OpenPopup( PopupGUI.State.JoiningRoom );
            m_controller.JoinRoom( aRoomData );
        }

        public void EnterInListWithNewSearchFilter( Data aFilterData ) 
        {
            filterData = aFilterData;
            // If the room list is already showing, SwitchState returns early and only this flag
            // and filterData change.
            m_roomListManager.m_forceListRefresh = true;
            SwitchState( ViewState.RoomListView );
        }

        public void RoomClose()
        {
            // In QuickMatch there is no room list to return to, so the lobby is left entirely.
            if( m_mode == Mode.QuickMatch ) {
                LoadPreviousScene();
            } else {
                m_roomListManager.m_forceListRefresh = true;
                SwitchState( ViewState.RoomListView );
            }
        }

        public void OpenPopup( PopupGUI.State aState ) 
        {
            m_popupManager.m_state = aState;
            // Blocks input; OpenErrorPopup below clears blocking instead.
            GUIState.IsAllInputBlocked = true;
            m_popupManager.Refresh();
        }

        public void OpenErrorPopup( PhotonManager.ErrorType aErrorType )
        {
            m_popupManager.m_errorType = aErrorType;
            GUIState.IsAllInputBlocked = false;
            m_popupManager.m_state = PopupGUI.State.Error;
            m_popupManager.Refresh();
        }

        public void ClosePopup()
        {
            // Clears the error type too, so a later popup does not show a stale error.
            m_popupManager.m_errorType = PhotonManager.ErrorType.None;
            m_popupManager.m_state = PopupGUI.State.None;
            m_popupManager.Refresh();
            GUIState.IsAllInputBlocked = false;
        }

        public static void InitializeSettingContainerList( List<ISettingContainer> aContainerList ) 
        {
            // Sorts by descending world Y so the highest container comes first; Ys of 2, 5 and -1
            // become 5, 2, -1 with Idx 0, 1, 2.
            aContainerList.Sort( ( ISettingContainer a, ISettingContainer b ) => {
                return  b.MonoBehaviour.transform.position.y.CompareTo( a.MonoBehaviour.transform.position.y );
            } );

            for( int i = 0; i < aContainerList.Count; i++ ) {
                // Idx is set before Initialize, so each container knows its position when it
                // initializes.
                aContainerList[i].Idx = i;
                aContainerList[i].Initialize();
            }
        }

        public static void RemoveNonVersusSettings( List<ISettingContainer> aContainerList ) 
        {
            for( int i = 0; i < aContainerList.Count; i++ ) {
                var remove = ( Array.IndexOf( excludeSettingKeyOnVersusArray, aContainerList[i].Key ) > -1 );

                if( remove ) {
                    aContainerList[i].MonoBehaviour.gameObject.SetActive( false );
                    // RemoveAt shifts later items down, and i-- makes the loop revisit the same
                    // index; with keys a, difficult, dialog, b both middle items are removed and b
                    // is still checked.
                    aContainerList.RemoveAt( i );
                    i--;
                }
            }
        }

        public static void RemoveNonVersusSettings( Dictionary<string, Transform[]> aOptionsDictionary ) 
        {
            // The dictionary is never modified while iterating, which keeps the foreach valid;
            // entries are only hidden.
            foreach ( var kv in aOptionsDictionary ) {
                var remove = ( Array.IndexOf( excludeSettingKeyOnVersusArray, kv.Key ) > -1 );

                if( remove ) {
                    // Only the parent of the first non-null transform is hidden; null entries are
                    // skipped, and an all-null array hides nothing.
                    foreach( var c in kv.Value ) {
                        if( c != null ) {
                            c.parent.gameObject.SetActive( false );
                            break;
                        }
                    }
                }
            }
        }

        public void OnBackBtn()
        {
            // Ignored while input is blocked, which covers fades and any popup opened through
            // OpenPopup.
            if( GUIState.IsAllInputBlocked ) {
                return;
            }

            AudioPlayerMenus.Instance.PlaySelectedSfx();
            LoadPreviousScene();
        }

        public void LoadPreviousScene()
        {
            StartCoroutine( ChangeToScene( "TitleScreen" ) );
         }

        IEnumerator FadeInScreen()
        {
            // When the 0.4 second fade ends, the overlay is deactivated and input is released.
            yield return StartCoroutine( GUIState.QuickFadeInScreen( fadeObj, 0.4f ) );
            fadeObj.gameObject.SetActive( false );
            GUIState.IsAllInputBlocked = false;
        }

        IEnumerator FadeOutScreen()
        {
            // Input stays blocked and the overlay stays active, since a scene load follows.
            GUIState.IsAllInputBlocked = true;
            fadeObj.gameObject.SetActive( true );
            yield return StartCoroutine( GUIState.QuickFadeOutScreen( fadeObj, 0.2f ) );
        }

        /// <summary>
        /// Must be run through StartCoroutine; the scene loads only after the 0.2 second fade-out
        /// finishes.
        /// </summary>
        public IEnumerator ChangeToScene( string aScene )
        {
            yield return StartCoroutine( FadeOutScreen() );
            PhotonNetwork.LoadLevel( aScene );
        }
    }
}
