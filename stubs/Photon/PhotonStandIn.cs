// Test-facing controls of the Photon PUN stand-in (not part of PUN): reset between tests, run a PUN
// frame by hand, simulate other players and rooms on the in-process server, and put values through
// the byte layer (Protocol with the registered custom types).
using ExitGames.Client.Photon;

public static class PhotonStandIn
{
    /// <summary>
    /// Back to a fresh start: disconnected, not offline, no rooms, no queued replies, a new local
    /// player, no registered views, PhotonNetwork settings at their defaults. Registered custom types
    /// stay (as in Photon, the registry is per process).
    /// </summary>
    public static void Reset() { PunServer.Reset(); }

    /// <summary>One PUN frame (what PhotonHandler.Update does): queued replies, callbacks, view sync.</summary>
    public static void Update() { PunServer.Update(); }

    /// <summary>Runs PUN frames until nothing is queued (or maxFrames); returns the frames run.</summary>
    public static int DeliverAll(int maxFrames = 100)
    {
        int frames = 0;
        while (PunServer.PendingCount > 0 && frames < maxFrames && PhotonNetwork.isMessageQueueRunning)
        {
            PunServer.Update();
            frames++;
        }
        return frames;
    }

    /// <summary>Server replies and events waiting for the next PUN frame (online mode).</summary>
    public static int PendingCount { get { return PunServer.PendingCount; } }

    /// <summary>A simulated player joins the current online room; OnPhotonPlayerConnected follows next frame.</summary>
    public static PhotonPlayer AddRemotePlayer(string name = null) { return PunServer.AddRemotePlayer(name); }

    /// <summary>A simulated player leaves; in the current room OnPhotonPlayerDisconnected (and OnMasterClientSwitched) follow.</summary>
    public static void RemoveRemotePlayer(PhotonPlayer player) { PunServer.RemoveRemotePlayer(player); }

    /// <summary>An RPC that a simulated player sent arrives at a view of this client.</summary>
    public static void ReceiveRpc(PhotonView view, string methodName, object[] args, PhotonPlayer sender) { PunServer.ExecuteRpc(view, methodName, args, sender); }

    /// <summary>A room on the server made by another (simulated) client, hosted by a remote master.</summary>
    public static Room CreateRemoteRoom(string name, RoomOptions options = null, string hostName = null)
    {
        return PunServer.CreateRemoteRoom(name, options, hostName);
    }

    /// <summary>Encodes the value with Protocol (custom types through their registered methods) and decodes it again.</summary>
    public static object RoundTrip(object value)
    {
        return Protocol.Deserialize(Protocol.Serialize(value));
    }

    /// <summary>Runs OnPhotonSerializeView (writing) of the view's observed components; returns the encoded values.</summary>
    public static byte[] SerializeView(PhotonView view) { return PunServer.SerializeView(view); }

    /// <summary>Feeds encoded values (from SerializeView) to OnPhotonSerializeView (reading) of the view's observed components.</summary>
    public static void DeserializeView(PhotonView view, byte[] data) { PunServer.DeserializeView(view, data); }
}
