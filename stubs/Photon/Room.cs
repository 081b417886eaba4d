// Stand-in for Photon PUN's RoomInfo (a room as the lobby lists it) and Room (the room this client is
// in, or a room of the in-process game server): name, open/visible, player limit and count, custom
// properties (with the names the lobby may see), and the properties update with the expected-values
// check.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomInfo
{
    protected string nameField;
    protected bool openField = true;
    protected bool visibleField = true;
    protected byte maxPlayersField;
    protected int playerCountField;
    protected Hashtable customPropertiesField = new Hashtable();

    protected RoomInfo() { }

    /// <summary>A lobby listing: a copy of the room's lobby-visible values.</summary>
    internal RoomInfo(string name, bool open, bool visible, byte maxPlayers, int playerCount, Hashtable lobbyProperties)
    {
        nameField = name;
        openField = open;
        visibleField = visible;
        maxPlayersField = maxPlayers;
        playerCountField = playerCount;
        customPropertiesField = lobbyProperties ?? new Hashtable();
    }

    public string name { get { return nameField; } }
    public bool open { get { return openField; } }
    public bool visible { get { return visibleField; } }
    public byte maxPlayers { get { return maxPlayersField; } }
    public virtual int playerCount { get { return playerCountField; } }
    public Hashtable customProperties { get { return customPropertiesField; } }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", nameField, visibleField ? "visible" : "hidden", openField ? "open" : "closed", maxPlayersField, playerCount);
    }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int nextActorNr = 1;
    internal int masterClientIdField;
    internal bool autoCleanUpField = true;
    internal bool isOffline;
    private string[] propertiesListedInLobbyField = new string[0];

    internal Room(string roomName, RoomOptions options, bool offline)
    {
        isOffline = offline;
        nameField = roomName;
        if (options == null) options = new RoomOptions();
        openField = options.IsOpen;
        visibleField = options.IsVisible;
        maxPlayersField = options.MaxPlayers;
        autoCleanUpField = options.CleanupCacheOnLeave;
        if (options.CustomRoomProperties != null)
            customPropertiesField = StripToStringKeys(options.CustomRoomProperties, true);
        if (options.CustomRoomPropertiesForLobby != null)
            propertiesListedInLobbyField = (string[])options.CustomRoomPropertiesForLobby.Clone();
    }

    public new string name { get { return nameField; } internal set { nameField = value; } }

    /// <summary>Closed rooms can't be joined (they stay listed while visible).</summary>
    public new bool open
    {
        get { return openField; }
        set
        {
            openField = value;
            PunServer.RoomListChanged();
        }
    }

    /// <summary>Invisible rooms are not listed in the lobby.</summary>
    public new bool visible
    {
        get { return visibleField; }
        set
        {
            visibleField = value;
            PunServer.RoomListChanged();
        }
    }

    public override int playerCount { get { return players.Count; } }

    public bool autoCleanUp { get { return autoCleanUpField; } }

    /// <summary>
    /// Merges propertiesToSet (string keys only; a null value removes the key) into the room's
    /// properties, then OnPhotonCustomRoomPropertiesChanged(changed) goes to all MonoBehaviours. With
    /// expectedValues, nothing is applied unless every expected key currently has that value.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        PunServer.SetRoomProperties(this, propertiesToSet, expectedValues);
    }

    internal Hashtable LiveProperties { get { return customPropertiesField; } }

    /// <summary>What the lobby shows of this room.</summary>
    internal RoomInfo ToListing()
    {
        Hashtable listed = new Hashtable();
        foreach (string key in propertiesListedInLobbyField)
        {
            if (key != null && customPropertiesField.ContainsKey(key)) listed[key] = customPropertiesField[key];
        }
        return new RoomInfo(nameField, openField, visibleField, maxPlayersField, players.Count, listed);
    }

    internal static Hashtable StripToStringKeys(Hashtable source, bool dropNullValues)
    {
        Hashtable result = new Hashtable();
        if (source == null) return result;
        foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)source)
        {
            if (pair.Key is string && (!dropNullValues || pair.Value != null)) result[pair.Key] = pair.Value;
        }
        return result;
    }
}

/// <summary>Stand-in for PUN's RoomOptions: the settings of a room to create.</summary>
public class RoomOptions
{
    private bool isVisibleField = true;
    private bool isOpenField = true;
    private bool cleanupCacheOnLeaveField = PhotonNetwork.autoCleanUpPlayerObjects;

    public bool IsVisible { get { return isVisibleField; } set { isVisibleField = value; } }
    public bool IsOpen { get { return isOpenField; } set { isOpenField = value; } }
    public byte MaxPlayers;
    public bool CleanupCacheOnLeave { get { return cleanupCacheOnLeaveField; } set { cleanupCacheOnLeaveField = value; } }
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];

    // The older lower-case names of the same settings.
    public bool isVisible { get { return isVisibleField; } set { isVisibleField = value; } }
    public bool isOpen { get { return isOpenField; } set { isOpenField = value; } }
    public byte maxPlayers { get { return MaxPlayers; } set { MaxPlayers = value; } }
}

/// <summary>Stand-in for PUN's TypedLobby; Default is the unnamed lobby (the only one here).</summary>
public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

/// <summary>Stand-in for PUN's FriendInfo: a result of PhotonNetwork.FindFriends.</summary>
public class FriendInfo
{
    public string Name { get; internal set; }
    public bool IsOnline { get; internal set; }
    public string Room { get; internal set; }
}

/// <summary>Stand-in for PUN's AuthenticationValues: what PhotonNetwork.AuthValues sends on connect.</summary>
public class AuthenticationValues
{
    private CustomAuthenticationType authType = CustomAuthenticationType.None;

    public CustomAuthenticationType AuthType { get { return authType; } set { authType = value; } }
    public string AuthGetParameters { get; set; }

    /// <summary>Appends key=value (both URL-escaped) to AuthGetParameters.</summary>
    public virtual void AddAuthParameter(string key, string value)
    {
        string ampersand = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
        AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, ampersand,
            System.Uri.EscapeDataString(key ?? ""), System.Uri.EscapeDataString(value ?? ""));
    }
}

/// <summary>Stand-in for PUN's ServerSettings (PhotonNetwork.PhotonServerSettings).</summary>
public class ServerSettings
{
    public CloudRegionCode PreferredRegion = CloudRegionCode.eu;
}

/// <summary>Stand-in for PUN's SceneManagerHelper: the active scene's name.</summary>
public class SceneManagerHelper
{
    public static string ActiveSceneName
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    }
}
