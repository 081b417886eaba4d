// Stand-in for Photon PUN's Photon.MonoBehaviour (a MonoBehaviour with its photonView),
// IPunCallbacks (the callbacks PUN sends by name to every MonoBehaviour) and IPunObservable
// (OnPhotonSerializeView).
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
                    pvCache = GetComponent<PhotonView>();
                    if (pvCache == null && this != null && gameObject != null)
                        pvCache = gameObject.AddComponent<PhotonView>();
                }
                return pvCache;
            }
        }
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
