// Stand-in for Photon PUN's PhotonMessageInfo: who sent an RPC or a serialized update, when, and
// through which PhotonView.
public struct PhotonMessageInfo
{
    private readonly int timeInt;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
    {
        sender = player;
        timeInt = timestamp;
        photonView = view;
    }

    /// <summary>Server time of the message, in seconds.</summary>
    public double timestamp
    {
        get { return ((uint)timeInt) / 1000.0; }
    }

    public override string ToString()
    {
        return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", timestamp, sender);
    }
}
