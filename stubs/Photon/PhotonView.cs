// Stand-in for Photon PUN's PhotonView: the network identity of a GameObject (viewID, owner,
// ownership transfer), the RPC entry point, and the list of components whose OnPhotonSerializeView
// is run to synchronize state.
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    [SerializeField]
    private int viewIdField;

    /// <summary>Actor ID of the owner; 0 for a scene object (then the master client acts as owner).</summary>
    public int ownerId;

    public ViewSynchronization synchronization;
    public OwnershipOption ownershipTransfer = OwnershipOption.Fixed;

    /// <summary>Components whose OnPhotonSerializeView is called when this view is synchronized.</summary>
    public List<Component> ObservedComponents = new List<Component>();

    /// <summary>The network ID; setting it (re)registers the view under the new ID.</summary>
    public int viewID
    {
        get { return viewIdField; }
        set
        {
            if (viewIdField == value) { if (value != 0) PunServer.RegisterView(this); return; }
            PunServer.UnregisterView(this);
            viewIdField = value;
            if (value != 0) PunServer.RegisterView(this);
        }
    }

    internal void SetViewIdRaw(int id) { viewIdField = id; }

    /// <summary>The owner: the player with ownerId; for a scene object the master client (offline: the local player).</summary>
    public PhotonPlayer owner
    {
        get
        {
            if (ownerId != 0) return PhotonPlayer.Find(ownerId);
            return PhotonNetwork.masterClient;
        }
    }

    /// <summary>True when the owner is a player present in the room.</summary>
    public bool isOwnerActive
    {
        get { return ownerId != 0 && PhotonPlayer.Find(ownerId) != null; }
    }

    /// <summary>True when this client controls the view: its owner, or the master client for a scene or orphaned view. Offline always.</summary>
    public bool isMine
    {
        get
        {
            if (PhotonNetwork.offlineMode) return true;
            return ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient);
        }
    }

    public void TransferOwnership(PhotonPlayer newOwner)
    {
        TransferOwnership(newOwner == null ? 0 : newOwner.ID);
    }

    public void TransferOwnership(int newOwnerId)
    {
        ownerId = newOwnerId;
    }

    /// <summary>
    /// Asks the owner for this view: with Takeover the local player becomes owner at once; with
    /// Request OnOwnershipRequest(new object[] { view, requester }) goes to the MonoBehaviours of the
    /// client that controls the view (here when that is this client); Fixed refuses.
    /// </summary>
    public void RequestOwnership()
    {
        PunServer.RequestOwnership(this);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PunServer.RPC(this, methodName, target, parameters);
    }

    /// <summary>A view without an ID (added at run time or in a scene) gets a fresh scene view ID.</summary>
    private void Awake()
    {
        PunServer.EnsureViewId(this);
    }

    private void OnDestroy()
    {
        PunServer.UnregisterView(this);
    }

    public override string ToString()
    {
        return string.Format("View {0} on {1}", viewIdField, this != null ? gameObject.name : "GO==null");
    }
}
