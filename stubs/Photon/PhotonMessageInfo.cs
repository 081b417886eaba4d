// Stand-in for Photon PUN's PhotonMessageInfo: who sent an RPC or a serialized update, and through
// which PhotonView.
public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
    {
        sender = player;
        photonView = view;
    }
}
