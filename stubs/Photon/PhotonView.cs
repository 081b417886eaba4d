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

    public byte group;
    public int prefix = -1;
    public int instantiationId;
    public object[] instantiationData;
    public bool isRuntimeInstantiated;

    public ViewSynchronization synchronization;
    public OwnershipOption ownershipTransfer = OwnershipOption.Fixed;
    public OnSerializeTransform onSerializeTransformOption = OnSerializeTransform.PositionAndRotation;
    public OnSerializeRigidBody onSerializeRigidBodyOption = OnSerializeRigidBody.All;

    /// <summary>Components whose OnPhotonSerializeView is called when this view is synchronized.</summary>
    public List<Component> ObservedComponents = new List<Component>();

    /// <summary>The first observed component (the older single-component form).</summary>
    public Component observed
    {
        get { return ObservedComponents != null && ObservedComponents.Count > 0 ? ObservedComponents[0] : null; }
        set
        {
            if (ObservedComponents == null) ObservedComponents = new List<Component>();
            if (ObservedComponents.Count == 0) ObservedComponents.Add(value);
            else ObservedComponents[0] = value;
        }
    }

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

    /// <summary>True for a view that belongs to the scene (not made by PhotonNetwork.Instantiate).</summary>
    public bool isSceneView { get { return CreatorActorNr == 0; } }

    public int CreatorActorNr { get { return viewIdField / PunServer.MaxViewIds; } }

    /// <summary>The owner: the player with ownerId; for a scene object the master client (offline: the local player).</summary>
    public PhotonPlayer owner
    {
        get
        {
            if (ownerId != 0) return PhotonPlayer.Find(ownerId);
            return PhotonNetwork.masterClient;
        }
    }

    public int OwnerActorNr { get { return ownerId; } }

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
        PunServer.RPC(this, methodName, target, null, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == null)
        {
            Debug.LogError("PhotonView.RPC: the target player of \"" + methodName + "\" is null.");
            return;
        }
        PunServer.RPC(this, methodName, PhotonTargets.All, targetPlayer, parameters);
    }

    public void RpcSecure(string methodName, PhotonTargets target, bool encrypt, params object[] parameters)
    {
        RPC(methodName, target, parameters);
    }

    public static PhotonView Get(Component component)
    {
        return component == null ? null : component.GetComponent<PhotonView>();
    }

    public static PhotonView Get(GameObject gameObj)
    {
        return gameObj == null ? null : gameObj.GetComponent<PhotonView>();
    }

    /// <summary>The live view with this ID, or null.</summary>
    public static PhotonView Find(int viewID)
    {
        return PunServer.FindView(viewID);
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
        return string.Format("View ({3}){0} on {1} {2}", viewIdField, this != null ? gameObject.name : "GO==null", isSceneView ? "(scene)" : string.Empty, prefix);
    }
}
