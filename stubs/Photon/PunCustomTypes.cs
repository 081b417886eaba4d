// Stand-in for Photon PUN's CustomTypes: the engine types PUN itself registers with
// PhotonPeer.RegisterType so they can travel in RPCs and streams: Vector2 ('W'), Vector3 ('V'),
// Quaternion ('Q') as big-endian floats, and PhotonPlayer ('P') as its actor ID.
using ExitGames.Client.Photon;
using UnityEngine;

internal static class PunCustomTypes
{
    internal static void Register()
    {
        PhotonPeer.RegisterType(typeof(Vector2), (byte)'W', SerializeVector2, DeserializeVector2);
        PhotonPeer.RegisterType(typeof(Vector3), (byte)'V', SerializeVector3, DeserializeVector3);
        PhotonPeer.RegisterType(typeof(Quaternion), (byte)'Q', SerializeQuaternion, DeserializeQuaternion);
        PhotonPeer.RegisterType(typeof(PhotonPlayer), (byte)'P', SerializePhotonPlayer, DeserializePhotonPlayer);
    }

    private static short WriteFloats(StreamBuffer outStream, params float[] values)
    {
        byte[] bytes = new byte[values.Length * 4];
        int index = 0;
        foreach (float v in values) Protocol.Serialize(v, bytes, ref index);
        outStream.Write(bytes, 0, bytes.Length);
        return (short)bytes.Length;
    }

    private static float[] ReadFloats(StreamBuffer inStream, int count)
    {
        byte[] bytes = new byte[count * 4];
        inStream.Read(bytes, 0, bytes.Length);
        float[] values = new float[count];
        int index = 0;
        for (int i = 0; i < count; i++) Protocol.Deserialize(out values[i], bytes, ref index);
        return values;
    }

    private static short SerializeVector2(StreamBuffer outStream, object customObject)
    {
        Vector2 v = (Vector2)customObject;
        return WriteFloats(outStream, v.x, v.y);
    }

    private static object DeserializeVector2(StreamBuffer inStream, short length)
    {
        float[] f = ReadFloats(inStream, 2);
        return new Vector2(f[0], f[1]);
    }

    private static short SerializeVector3(StreamBuffer outStream, object customObject)
    {
        Vector3 v = (Vector3)customObject;
        return WriteFloats(outStream, v.x, v.y, v.z);
    }

    private static object DeserializeVector3(StreamBuffer inStream, short length)
    {
        float[] f = ReadFloats(inStream, 3);
        return new Vector3(f[0], f[1], f[2]);
    }

    private static short SerializeQuaternion(StreamBuffer outStream, object customObject)
    {
        Quaternion q = (Quaternion)customObject;
        return WriteFloats(outStream, q.w, q.x, q.y, q.z);
    }

    private static object DeserializeQuaternion(StreamBuffer inStream, short length)
    {
        float[] f = ReadFloats(inStream, 4);
        return new Quaternion(f[1], f[2], f[3], f[0]);
    }

    private static short SerializePhotonPlayer(StreamBuffer outStream, object customObject)
    {
        byte[] bytes = new byte[4];
        int index = 0;
        Protocol.Serialize(((PhotonPlayer)customObject).ID, bytes, ref index);
        outStream.Write(bytes, 0, 4);
        return 4;
    }

    private static object DeserializePhotonPlayer(StreamBuffer inStream, short length)
    {
        byte[] bytes = new byte[4];
        inStream.Read(bytes, 0, 4);
        int index = 0;
        int id;
        Protocol.Deserialize(out id, bytes, ref index);
        return PhotonPlayer.Find(id);
    }
}
