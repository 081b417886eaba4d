// Stand-in for Photon PUN's PhotonPlayer: a player in a room (this client's own player is
// PhotonNetwork.player), with its actor ID, name and custom properties.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    private int actorID = -1;
    private string nameField = "";
    private Hashtable customPropertiesField = new Hashtable();

    /// <summary>True for the player of this client.</summary>
    public readonly bool isLocal;

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        this.actorID = actorID;
        this.nameField = name ?? "";
    }

    /// <summary>Actor number in the room; -1 for the local player outside a room.</summary>
    public int ID { get { return actorID; } }

    internal void ChangeID(int newID) { actorID = newID; }

    public string name
    {
        get { return nameField; }
        set
        {
            if (isLocal) PhotonNetwork.SetPlayerNameInternal(value);
            nameField = value ?? "";
        }
    }

    public bool isMasterClient
    {
        get
        {
            if (PhotonNetwork.offlineMode) return isLocal;
            Room room = PhotonNetwork.room;
            return room != null && room.masterClientIdField == actorID;
        }
    }

    /// <summary>The live custom properties (string keys).</summary>
    public Hashtable customProperties
    {
        get { return customPropertiesField; }
    }

    /// <summary>
    /// Merges propertiesToSet (string keys only; a null value removes the key) into this player's
    /// properties, then OnPhotonPlayerPropertiesChanged(new object[] { player, changed }) goes to all
    /// MonoBehaviours. With expectedValues, nothing is applied unless every expected key currently has
    /// that value.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        PunServer.SetPlayerProperties(this, propertiesToSet, expectedValues);
    }

    /// <summary>The player with this actor ID in the current room (or the local player), or null.</summary>
    public static PhotonPlayer Find(int ID)
    {
        return PunServer.FindPlayer(ID);
    }

    /// <summary>Players are equal when their actor IDs are (as in PUN).</summary>
    public override bool Equals(object p)
    {
        PhotonPlayer other = p as PhotonPlayer;
        return other != null && other.ID == ID;
    }

    public override int GetHashCode() { return ID; }

    public override string ToString()
    {
        if (string.IsNullOrEmpty(name)) return string.Format("#{0:00}{1}", ID, isMasterClient ? "(master)" : "");
        return string.Format("'{0}'{1}", name, isMasterClient ? "(master)" : "");
    }
}
