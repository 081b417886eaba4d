// Stand-in for Photon PUN's Photon.MonoBehaviour (a MonoBehaviour with its photonView),
// Photon.PunBehaviour (the same with empty overridable callbacks), IPunCallbacks (the callbacks PUN
// sends by name to every MonoBehaviour) and IPunObservable (OnPhotonSerializeView).
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        /// <summary>
        /// The PhotonView on this GameObject. A scene would hold one wherever a script uses it; as
        /// there are no scene files, a GameObject without one gets a (scene) PhotonView on first use.
        /// </summary>
        public PhotonView photonView
        {
            get
            {
                if (pvCache == null)
                {
                    pvCache = PhotonView.Get(this);
                    if (pvCache == null && this != null && gameObject != null)
                        pvCache = gameObject.AddComponent<PhotonView>();
                }
                return pvCache;
            }
        }
    }

    /// <summary>A Photon.MonoBehaviour implementing every PUN callback as an empty virtual method.</summary>
    public class PunBehaviour : Photon.MonoBehaviour, IPunCallbacks
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnPhotonMaxCccuReached() { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnUpdatedFriendList() { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
        public virtual void OnCustomAuthenticationResponse(Dictionary<string, object> data) { }
        public virtual void OnWebRpcResponse(OperationResponse response) { }
        public virtual void OnOwnershipRequest(object[] viewAndPlayer) { }
        public virtual void OnLobbyStatisticsUpdate() { }
    }
}

/// <summary>The callbacks PUN calls by name on all MonoBehaviours.</summary>
public interface IPunCallbacks
{
    void OnConnectedToPhoton();
    void OnLeftRoom();
    void OnMasterClientSwitched(PhotonPlayer newMasterClient);
    void OnPhotonCreateRoomFailed(object[] codeAndMsg);
    void OnPhotonJoinRoomFailed(object[] codeAndMsg);
    void OnCreatedRoom();
    void OnJoinedLobby();
    void OnLeftLobby();
    void OnFailedToConnectToPhoton(DisconnectCause cause);
    void OnConnectionFail(DisconnectCause cause);
    void OnDisconnectedFromPhoton();
    void OnPhotonInstantiate(PhotonMessageInfo info);
    void OnReceivedRoomListUpdate();
    void OnJoinedRoom();
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer);
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer);
    void OnPhotonRandomJoinFailed(object[] codeAndMsg);
    void OnConnectedToMaster();
    void OnPhotonMaxCccuReached();
    void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged);
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps);
    void OnUpdatedFriendList();
    void OnCustomAuthenticationFailed(string debugMessage);
    void OnCustomAuthenticationResponse(System.Collections.Generic.Dictionary<string, object> data);
    void OnWebRpcResponse(ExitGames.Client.Photon.OperationResponse response);
    void OnOwnershipRequest(object[] viewAndPlayer);
    void OnLobbyStatisticsUpdate();
}

/// <summary>A component a PhotonView observes: it writes or reads its state in OnPhotonSerializeView.</summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
