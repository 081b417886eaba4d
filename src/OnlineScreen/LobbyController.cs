/*
 * Runs the online lobby. It first checks a remote maintenance flag and only connects to Photon
 * when no maintenance is reported. It builds the room browser's list from Photon's room list,
 * keeping only joinable rooms that match this platform and mode, and can pick the room with the
 * lowest stage and fewest players. When the local player receives a slot, it records the slot and
 * room name, fills in the room's progress properties if it is the master client, and switches to
 * character select. Error events from PhotonManager and NetworkEventManager become lobby error
 * popups.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;

using MiniJSON;
using GalbeLor.Tools.Localization;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace OnlineScreen
{
    public class LobbyController : MonoBehaviour
    {
        private string m_currentRoomName = string.Empty;
        public bool IsVersus { get { return GameState.currentPlayMode == GameState.Game_Mode.VERSUS; } }

        public bool Connected { get { return PhotonNetwork.connectionState == ConnectionState.Connected; } }

        /// <summary>
        /// Outside a connection the count is 0, not Photon's last known value.
        /// </summary>
        public int PlayerCount { get { return Connected ? PhotonNetwork.countOfPlayers : 0; } }

        // Address of the server-maintenance check (scene data; empty, the request fails and the lobby connects).
        public string serverCheckUrl;

        private IEnumerator CheckingServer()
        {
            WWW www = new WWW(serverCheckUrl);

            int serverMaintenance = 0;

            // The coroutine checks once per frame until the request finishes.
            while (!www.isDone)
            {
                yield return null;
            }

            if(www.error == null)
            {
                // The response body is Base64-encoded JSON. If the maintenance flag is "1", the
                // localized messages are decoded the same way.
                string json = Utils.FromBase64String(www.text);
                object obj = Json.Deserialize(json);
                if(obj != null)
                {
                    Dictionary<string, object> message = (Dictionary<string, object>)obj;

                    if(message != null && message.ContainsKey("serverMaintenance"))
                    {
                        string status = (string)message["serverMaintenance"];
                        // If the status does not parse, TryParse leaves 0, so the lobby treats the
                        // server as available.
                        int.TryParse(status, out serverMaintenance);

                        string portugueseMessage = null;
                        string englishMessage = null;

                        if(serverMaintenance == 1)
                        {
                            if (message.ContainsKey("portugueseMessage"))
                            {
                                portugueseMessage = (string)message["portugueseMessage"];
                                portugueseMessage = Utils.FromBase64String(portugueseMessage);
                            }

                            if (message.ContainsKey("englishMessage"))
                            {
                                englishMessage = (string)message["englishMessage"];
                                englishMessage = Utils.FromBase64String(englishMessage);
                            }

                            SaveData.Preferences savePrefs = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();
                            // The Portuguese message is shown only for the Portuguese language
                            // setting, and every other language gets the English one.
                            if (savePrefs.LanguageID == Language.Portuguese)
                            {
                                LobbyGUI.Instance.PopupManager.m_serverMaintenanceText.text = portugueseMessage;
                            }
                            else
                            {
                                LobbyGUI.Instance.PopupManager.m_serverMaintenanceText.text = englishMessage;
                            }

                            LobbyGUI.Instance.OpenErrorPopup(PhotonManager.ErrorType.ServerMaintenance);
                        }
                    }
                }
            }

            // A failed request, unreadable JSON or a missing flag all leave serverMaintenance at
            // 0, so the lobby still connects. It does so only when Photon is disconnected.
            if ((serverMaintenance == 0) && (PhotonNetwork.connectionState == ConnectionState.Disconnected))
            {
                PhotonManager.Connect(ConnectionCallback);
            }
        }

        void Awake()
        {
            // Marking the session online here means scenes loaded later from the lobby take their
            // network branches.
            GameState.isOnline = true;

            StartCoroutine(CheckingServer());

            NetworkEventManager tNetworkEventManager = FindObjectOfType<NetworkEventManager>();
            if (tNetworkEventManager != null)
            {
                tNetworkEventManager.CurrentOnlineGameState = NetworkEventManager.OnlineGameState.Lobby;
                // The network manager is kept alive across scene loads, since later scenes such as
                // the level transition look it up with FindObjectOfType.
                DontDestroyOnLoad(tNetworkEventManager.gameObject);
            }
        }

        void Start()
        {
            if(PhotonNetwork.player.customProperties != null)
            {
                Hashtable setCustomPropertiesFromStart = new Hashtable();
                foreach(var key in PhotonNetwork.player.customProperties.Keys)
                {
                    // Each leftover key from an earlier session is set to null, which Photon
                    // treats as deleting that property.
                    setCustomPropertiesFromStart.Add(key, null);
                }
                PhotonNetwork.player.SetCustomProperties(setCustomPropertiesFromStart, null, false);
            }
        }

        void OnEnable()
        {
            // These handlers attach to static events while the lobby is enabled and detach when it
            // is disabled, so the events hold no reference to a disabled lobby.
            PhotonManager.OnRoomCreatedJoinedFailedEvent += CreatedOrJoinedRoomFailedEvent;
            PhotonManager.OnRoomErrorMsg += OnRoomErrorCallback;
            NetworkEventManager.OnPlayerSlotRequestEvent += PlayerTryingJoinOnRoomEvent;
            PhotonManager.OnAuthenticationFailedEvent += AuthenticationFailedEvent;
        }

        void OnDisable()
        {
            PhotonManager.OnRoomCreatedJoinedFailedEvent -= CreatedOrJoinedRoomFailedEvent;
            PhotonManager.OnRoomErrorMsg -= OnRoomErrorCallback;
            NetworkEventManager.OnPlayerSlotRequestEvent -= PlayerTryingJoinOnRoomEvent;
            PhotonManager.OnAuthenticationFailedEvent -= AuthenticationFailedEvent;
        }

        public void CreateRoom(Data aRoomData)
        {
            if (PhotonNetwork.connectionState != ConnectionState.Connected)
            {
                return;
            }
            // The name is saved so the slot event can pass it on to character select.
            m_currentRoomName = aRoomData.m_name;
            // The room's initial custom properties come from Data.SettingHashTable.
            PhotonManager.CreateOrJoinToRoom(aRoomData.m_name, true, 0, null, aRoomData.SettingHashTable);
        }

        public void JoinRoom(Data aRoomData)
        {
            m_currentRoomName = aRoomData.m_name;
            Debug.LogFormat("Entering in room {0}", aRoomData.m_name);
            // Only rooms with no stage or still in character select can be joined. Rooms in any
            // other stage show an error popup.
            if (aRoomData.m_stage == Data.Stage.NoStage || aRoomData.m_stage == Data.Stage.CharSelect)
            {
                PhotonManager.CreateOrJoinToRoom(aRoomData.m_name, false, 0, null, null);
            }
            else
            {
                Debug.LogError("[LobbyController.JoinRoom]");
                LobbyGUI.Instance.OpenErrorPopup(PhotonManager.ErrorType.EnteringRoom);
            }
        }

        public List<Data> GetFreeRooms()
        {
            List<Data> tFreeRooms = new List<Data>();
            RoomInfo[] tRooms = PhotonNetwork.GetRoomList();
            for (int i = 0; i < tRooms.Length; ++i)
            {
                if (ValidRoom(tRooms[i]))
                {
                    tFreeRooms.Add(new Data(tRooms[i]));
                }
            }

            return tFreeRooms;
        }

        /// <summary>
        /// A room passes only if it is open and visible, has fewer than 4 players, uses the same
        /// online service, and matches the local versus/co-op mode. For example, an open co-op room
        /// with NumPlayers 3 on the same service passes. Versus rooms must also be in character
        /// select.
        /// </summary>
        bool ValidRoom(RoomInfo room)
        {
            if (!room.open || !room.visible)
            {
                return false;
            }
            Hashtable tRoomProperties = room.customProperties;
            if (!tRoomProperties.ContainsKey("NumPlayers"))
            {
                return false;
            }

            // The casts assume the room stored these properties as ints, and a value of any other
            // type throws.
            int tNumPlayers = (int)tRoomProperties["NumPlayers"];

            if (tNumPlayers >= 4)
            {
                return false;
            }

            PlatformEnvironment.OnlineService tOnlineService = PlatformEnvironment.OnlineService.None;
            if (!tRoomProperties.ContainsKey("OnlineService"))
            {
                return false;
            }

            tOnlineService = (PlatformEnvironment.OnlineService)tRoomProperties["OnlineService"];

            if (PlatformEnvironment.OnlineServiceType != tOnlineService)
            {
                return false;
            }

            if (!tRoomProperties.ContainsKey("Mode"))
            {
                return false;
            }
            
            bool tIsOnVsMode =  1 == (int) tRoomProperties["Mode"];
            if (tIsOnVsMode != IsVersus)
            {
                return false;
            }

            if (tIsOnVsMode)
            {
                if (tRoomProperties.ContainsKey("Level"))
                {
                    int tSelectedLevel = (int)tRoomProperties["Level"];
                    return tSelectedLevel == (int)GameState.Level.CharSelect;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public RoomInfo GetRoomInfoByName(string aRoomName)
        {
            RoomInfo[] tRooms = PhotonNetwork.GetRoomList();
            for (int i = 0; i < tRooms.Length; ++i)
            {
                if (tRooms[i].name == aRoomName)
                {
                    return tRooms[i];
                }
            }

            return null;
        }

        public Data SearchEarlierRoom()
        {
            List<Data> tRooms = GetFreeRooms();
            // Rooms are sorted by ascending stage, with NoStage counted as 0, and then by
            // ascending player count. For example, a room with no stage and 2 players comes before
            // a Stage2 room with 1 player.
            tRooms.Sort((a, b) =>
            {
                int tStageValue = a.IntStageCompare.CompareTo(b.IntStageCompare);
                return tStageValue == 0 ? a.PlayerCount.CompareTo(b.PlayerCount) : tStageValue;
            });
            // Returns null when no room passes ValidRoom.
            return tRooms.Count == 0 ? null : tRooms[0];
        }

        private void ConnectionCallback(bool success, string msg)
        {
            if (success)
            {
                LobbyGUI.Instance.ClosePopup();
            }
            else
            {
                Debug.LogError("[LobbyController.ConnectionCallback] " + msg);
                LobbyGUI.Instance.OpenErrorPopup(PhotonManager.ErrorType.Internet);
            }
        }

        private void OnRoomErrorCallback(string msg, PhotonManager.ErrorType aErrorType)
        {
            Debug.LogError("[LobbyController.OnRoomErrorCallback] " + msg);
            LobbyGUI.Instance.OpenErrorPopup(aErrorType);
        }

        private void CreatedOrJoinedRoomFailedEvent(string msg, PhotonManager.ErrorType aErrorType, Platform.IPlatformInput aInput)
        {
            Debug.LogError("[LobbyController.CreatedOrJoinedRoomFailedEvent] " + msg);
            LobbyGUI.Instance.OpenErrorPopup(aErrorType);
        }

        private void RoomCreatedSuccessfulEvent(int slot, Platform.IPlatformInput aInput)
        {
            // This stores the slot and room name for character select, the same way
            // PlayerTryingJoinOnRoomEvent does.
            NetworkCharSelectOnRoom.SlotReserved = slot;
            NetworkCharSelectOnRoom.RoomName = m_currentRoomName;
            StartCoroutine(LobbyGUI.Instance.ChangeToScene("CharacterSelect"));
        }

        private void PlayerTryingJoinOnRoomEvent(int slotIdx, int photonPlayerId)
        {
            // The slot event reaches every client, so only the event for the local player's own ID
            // is handled.
            if(PhotonNetwork.player.ID == photonPlayerId)
            {
                int tSlotNumber = slotIdx;
                if(tSlotNumber >= 0)
                {
                    NetworkCharSelectOnRoom.SlotReserved = tSlotNumber;
                    NetworkCharSelectOnRoom.RoomName = m_currentRoomName;
                    if(PhotonNetwork.isMasterClient)
                    {
                        // The master client writes the unlock progress from its own save into the
                        // room, and LevelTransitionGUI later reads "LastLevelUnlock" from there.
                        // Hashtable.Add throws on an existing key, so these keys must not be in
                        // the room properties yet.
                        Hashtable tRoomProperties = PhotonNetwork.room.customProperties;
                        GameState.Game_Mode tRoomGameMode = (GameState.Game_Mode)tRoomProperties["Mode"];
                        GameState.Game_Difficulty tRoomDifficulty = GameState.Game_Difficulty.NORMAL;
                        // Campaign rooms keep their chosen difficulty. Versus rooms have NORMAL
                        // added, and unlock progress is then read for that difficulty.
                        if(tRoomGameMode == GameState.Game_Mode.CAMPAIGN)
                        {
                            tRoomDifficulty = (GameState.Game_Difficulty)tRoomProperties["Difficult"];
                        }
                        else
                        {
                            tRoomProperties.Add("Difficult", (int)tRoomDifficulty);
                        }

                        SaveData tMainData = PlatformEnvironment.GetAppOwnerSaveData();
                        GameState.Level mMaxLevel = tMainData.GetStageProgressForDifficulty(tRoomDifficulty);
                        int tUnlockedLevelEX1 = tMainData.IsLevelEX1Unlocked() ? 1 : 0;
                        int tUnlockedLevelEX2 = tMainData.IsLevelEX2Unlocked() ? 1 : 0;

                        tRoomProperties.Add("LastLevelUnlock", (int)mMaxLevel);
                        tRoomProperties.Add("LevelEX1Unlocked", tUnlockedLevelEX1);
                        tRoomProperties.Add("LevelEX2Unlocked", tUnlockedLevelEX2);

                        tRoomProperties.Add("OnlineService", (int)PlatformEnvironment.OnlineServiceType);
                        PhotonNetwork.room.SetCustomProperties(tRoomProperties);
                    }
                    StartCoroutine(LobbyGUI.Instance.ChangeToScene("CharacterSelect"));
                }
                else
                {
                    // A negative slot is an error code: -1 means the room is full, -2 means
                    // entering failed, and -3 means the user limit was reached. Any other negative
                    // value is ignored.
                    switch(tSlotNumber)
                    {
                        case -1:
                            LobbyGUI.Instance.OpenErrorPopup(PhotonManager.ErrorType.RoomFull);
                            break;
                        case -2:
                            LobbyGUI.Instance.OpenErrorPopup(PhotonManager.ErrorType.EnteringRoom);
                            break;
                        case -3:
                            LobbyGUI.Instance.OpenErrorPopup(PhotonManager.ErrorType.MaxUser);
                            break;
                    }
                }
            }
        }

        private void AuthenticationFailedEvent(string message)
        {
            Debug.Log(message);
            // Authentication failures show the same popup as a lost internet connection.
            LobbyGUI.Instance.OpenErrorPopup(PhotonManager.ErrorType.Internet);
        }
    }
}
