// Stand-in for ExitGames.Client.Photon.OperationResponse (Photon's client library): the reply to an
// operation; the game only names it in the IPunCallbacks.OnWebRpcResponse signature.
namespace ExitGames.Client.Photon
{
    public class OperationResponse
    {
    }
}
