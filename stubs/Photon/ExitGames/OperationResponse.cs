// Stand-in for ExitGames.Client.Photon.OperationResponse (Photon's client library): the reply to an
// operation; the game only names it in the IPunCallbacks.OnWebRpcResponse signature.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte parameterCode]
        {
            get { object v; return Parameters.TryGetValue(parameterCode, out v) ? v : null; }
            set { Parameters[parameterCode] = value; }
        }
    }
}
