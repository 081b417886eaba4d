/*
 * Holds one online room's settings and converts them between the ISetting lists and dictionaries
 * the menus use and the Photon room custom-property Hashtable. Menu options are ints: 1 means yes,
 * 2 means no, and 0 means not set. The Hashtable instead uses bools, enums and level values offset
 * by one. Building from a RoomInfo copies its properties and its four "Slot_n" entries into the
 * player grid. LobbyController filters, sorts, creates and joins rooms with these objects.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace OnlineScreen
{
    public class Data
    {
        /// <summary>
        /// Second-column states in m_playerIDArray. PlayerCount counts every row whose state is not
        /// PLAYER_EMPTY.
        /// </summary>
        public const int PLAYER_EMPTY = -2;
        public const int PLAYER_SILHOUETTE = -1;
        public const int PLAYER_SELECTED = 0;

        public string m_name;
        public string m_password;
        /// <summary>
        /// Set to 1 when the room has a password and 2 when it has none, whenever a password value
        /// is read.
        /// </summary>
        public int m_private;
        public int m_versus;
        public int m_difficult;
        public int m_friendlyFire;
        public int m_dialog;

        private RoomInfo m_roomInfo;

        // index in list - Player id
        public int[,] m_playerIDArray = new int[4, 2];

        public Stage m_stage = Stage.NoStage;

        /// <summary>
        /// For ordinary levels, the stage value is one more than GameState.Level. For example,
        /// level value 0 is Stage1.
        /// </summary>
        public enum Stage
        {
            All = 0,
            Stage1 = 1,
            Stage2,
            Stage3,
            Stage4,
            Stage5,
            Stage6,
            CharSelect = 9,
            LevelSelect = 10,
            LevelTransition = 11,
            NoStage = 12
        }

        #region Constructors

        public Data(List<ISetting> aSettingList)
        {
            for (int i = 0; i < (m_playerIDArray.Length / 2); ++i)
            {
                // Every slot starts out empty, so PlayerCount is 0 until room data fills the grid.
                m_playerIDArray[i, 0] = PLAYER_SILHOUETTE;
                m_playerIDArray[i, 1] = PLAYER_EMPTY;
            }
            SettingList = aSettingList;
        }
        public Data(RoomInfo aSettingRoomInfo)
        {
            for (int i = 0; i < (m_playerIDArray.Length / 2); ++i)
            {
                m_playerIDArray[i, 0] = PLAYER_SILHOUETTE;
                m_playerIDArray[i, 1] = PLAYER_EMPTY;
            }
            m_name = aSettingRoomInfo.name;

            // The name is copied first, and then the RoomInfo setter copies the room's properties
            // and slots.
            RoomInfo = aSettingRoomInfo;
        }

        #endregion

        public int PlayerCount
        {
            get
            {
                int tPlayerCount = 0;
                for (int i = 0; i < (m_playerIDArray.Length / 2); ++i)
                {
                    if (m_playerIDArray[i, 1] != PLAYER_EMPTY)
                    {
                        ++tPlayerCount;
                    }
                }

                return tPlayerCount;
            }
        }

        public int IntStage
        {
            get { return (int)m_stage; }
            set { m_stage = (Stage)value; }
        }

        public int IntStageCompare
        {
            // NoStage is compared as 0, the same as All, so rooms that have no level yet sort
            // ahead of rooms that are already playing.
            get { return m_stage == Stage.NoStage ? 0 : IntStage; }
        }

        public List<ISetting> SettingList
        {
            get
            {
                List<ISetting> tSettingList = new List<ISetting>();

                tSettingList.Add(new Setting<string>("name", m_name));
                tSettingList.Add(new Setting<int>("private", m_private));
                tSettingList.Add(new Setting<int>("versus", m_versus));
                // The getter builds a new list each time, so editing the list does not change this
                // object.
                tSettingList.Add(new Setting<int>("stage", IntStage));
                tSettingList.Add(new Setting<int>("difficult", m_difficult));
                tSettingList.Add(new Setting<int>("friendlyFire", m_friendlyFire));
                tSettingList.Add(new Setting<int>("dialog", m_dialog));
                tSettingList.Add(new Setting<string>("password", m_password));

                return tSettingList;
            }
            set
            {
                Dictionary<string, ISetting> tSettingDictionary = new Dictionary<string, ISetting>();

                foreach (var tValue in value)
                {
                    // Dictionary.Add throws on a repeated key, so the incoming list must not
                    // contain two settings with the same key.
                    tSettingDictionary.Add(tValue.Key, tValue);
                }

                SettingDictionary = tSettingDictionary;
            }
        }

        public Dictionary<string, ISetting> SettingDictionary
        {
            get
            {
                Dictionary<string, ISetting> tSettingDictionary = new Dictionary<string, ISetting>();

                foreach (var tValue in SettingList)
                {
                    tSettingDictionary.Add(tValue.Key, tValue);
                }

                return tSettingDictionary;
            }
            set
            {
                // Only keys that are present are copied, so missing settings keep their current
                // values. Each value must be the Setting type cast here, or the cast throws.
                if (value.ContainsKey("name"))
                {
                    m_name = ((Setting<string>)value["name"]).val;
                }
                if (value.ContainsKey("stage"))
                {
                    IntStage = ((Setting<int>)value["stage"]).val;
                }
                if (value.ContainsKey("difficult"))
                {
                    m_difficult = ((Setting<int>)value["difficult"]).val;
                }
                if (value.ContainsKey("friendlyFire"))
                {
                    m_friendlyFire = ((Setting<int>)value["friendlyFire"]).val;
                }
                if (value.ContainsKey("dialog"))
                {
                    m_dialog = ((Setting<int>)value["dialog"]).val;
                }
                if (value.ContainsKey("versus"))
                {
                    m_versus = ((Setting<int>)value["versus"]).val;
                }
                // A password key takes priority over "private". An empty password makes the room
                // public (2) and any other password makes it private (1), and "private" is only
                // read when no password key is given.
                if (value.ContainsKey("password"))
                {
                    m_password = ((Setting<string>)value["password"]).val;
                    m_private = string.IsNullOrEmpty(m_password) ? 2 : 1;
                }
                else if (value.ContainsKey("private"))
                {
                    m_private = ((Setting<int>)value["private"]).val;
                }
            }
        }

        public Hashtable SettingHashTable
        {
            get
            {
                Hashtable tHashTable = new Hashtable();

                // Versus is sent as mode 1, and any other m_versus value is sent as mode 0.
                tHashTable.Add("Mode", (GameState.Game_Mode)(m_versus == 1 ? 1 : 0));
                // Stage values 1 to 10 are sent as the level one below them, so Stage3 is sent as
                // level value 2. All, LevelTransition and NoStage send no Level key.
                if (0 < IntStage && IntStage <= (int)Stage.LevelSelect)
                {
                    tHashTable.Add("Level", (GameState.Level)(IntStage - 1));
                }
                // Options left at 0 are omitted. The setter below adds 1 back to difficulty and
                // maps the bools to 1 for true and 2 for false.
                if (m_difficult > 0)
                {
                    tHashTable.Add("Difficult", (GameState.Game_Difficulty)(m_difficult - 1));
                }
                if (m_friendlyFire > 0)
                {
                    tHashTable.Add("FriendlyFire", m_friendlyFire == 1);
                }
                if (m_dialog > 0)
                {
                    tHashTable.Add("Dialog", m_dialog == 1);
                }
                if (!string.IsNullOrEmpty(m_password))
                {
                    tHashTable.Add("Password", m_password);
                }

                return tHashTable;
            }
            set
            {
                #region Versus
                if (value.ContainsKey("Mode"))
                {
                    // Mode 1 becomes 1 (versus), and any other mode becomes 2.
                    m_versus = (int)value["Mode"] == 1 ? 1 : 2;
                }

                #endregion

                #region Selected Level
                if (value.ContainsKey("Level"))
                {
                    int tLevel = (int)value["Level"];
                    switch (tLevel)
                    {
                        case (int)GameState.Level.CharSelect:
                            m_stage = Stage.CharSelect;
                            break;
                        case (int)GameState.Level.LevelSelect:
                            m_stage = Stage.LevelSelect;
                            break;
                        case (int)GameState.Level.LevelTransition:
                            m_stage = Stage.LevelTransition;
                            break;
                        default:
                            // For ordinary levels the offset used in the getter is undone: level
                            // value 2 becomes Stage3. The three menu levels map by name instead.
                            m_stage = (Stage)(tLevel + 1);
                            break;
                    }
                }
                else
                {
                    // A room with no Level key is treated as having no stage.
                    m_stage = Stage.NoStage;
                }
                #endregion

                #region Dialog
                if (value.ContainsKey("Dialog"))
                {
                    m_dialog = (bool)value["Dialog"] ? 1 : 2;
                }
                #endregion

                #region Friendly Fire
                if (value.ContainsKey("FriendlyFire"))
                {
                    m_friendlyFire = (bool)value["FriendlyFire"] ? 1 : 2;
                }
                #endregion

                #region Difficult
                if (value.ContainsKey("Difficult"))
                {
                    m_difficult = (int)value["Difficult"] + 1;
                }
                #endregion

                #region Password
                if (value.ContainsKey("Password"))
                {
                    m_password = (string)value["Password"];
                }
                #endregion

                m_private = string.IsNullOrEmpty(m_password) ? 2 : 1;

                #region Player
                for (int i = 0; i < 4; ++i)
                {
                    // This reads m_roomInfo directly, so the RoomInfo setter must assign the field
                    // before it sets this property. Each slot value is "id;state"; for example,
                    // "3;1" gives player 3 and the view state numbered 1.
                    if (((Dictionary<object, object>)m_roomInfo.customProperties).ContainsKey(string.Format("Slot_{0}", i)))
                    {
                        string[] tSplitedValue = ((string)m_roomInfo.customProperties[string.Format("Slot_{0}", i)]).Split(new char[] { ';' });

                        int tPlayerID = int.Parse(tSplitedValue[0]);

                        m_playerIDArray[i, 0] = tPlayerID;

                        CharSelectSlot.ViewState tPlayerState = (CharSelectSlot.ViewState)int.Parse(tSplitedValue[1]);

                        switch (tPlayerState)
                        {
                            case CharSelectSlot.ViewState.CharacterSelected:
                            case CharSelectSlot.ViewState.CharacterConfirmed:
                                // A selected or confirmed character counts as selected. A slot
                                // still choosing counts as a silhouette, and any other state
                                // empties the slot and resets its ID to 0.
                                m_playerIDArray[i, 1] = PLAYER_SELECTED;
                                break;
                            case CharSelectSlot.ViewState.SelectingCharacter:
                                m_playerIDArray[i, 1] = PLAYER_SILHOUETTE;
                                break;
                            default:
                                m_playerIDArray[i, 1] = PLAYER_EMPTY;
                                m_playerIDArray[i, 0] = PLAYER_SELECTED;
                                break;
                        }
                    }
                    else
                    {
                        // A slot missing from the room's properties is marked empty, and its
                        // player ID is left unchanged.
                        m_playerIDArray[i, 1] = PLAYER_EMPTY;
                    }
                }
                #endregion
            }
        }

        public RoomInfo RoomInfo
        {
            set
            {
                m_roomInfo = value;
                if (m_roomInfo != null)
                {
                    // When a room is assigned, its custom properties are decoded into the fields
                    // straight away. A null room is stored without decoding anything.
                    SettingHashTable = m_roomInfo.customProperties;
                }
            }
            get { return m_roomInfo; }
        }
    }
}
