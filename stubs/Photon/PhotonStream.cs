// Stand-in for Photon PUN's PhotonStream: the list of values a PhotonView's observed components write
// (isWriting) or read back (isReading) in OnPhotonSerializeView.
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
    private readonly bool write;
    private List<object> writeData;
    private object[] readData;
    private int currentItem;

    /// <summary>A writing stream (write true, data ignored) or a reading stream over incomingData.</summary>
    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        if (write || incomingData == null)
            writeData = new List<object>();
        else
            readData = incomingData;
    }

    public bool isWriting { get { return write; } }
    public bool isReading { get { return !write; } }

    /// <summary>Number of values in the stream.</summary>
    public int Count
    {
        get { return write ? writeData.Count : (readData == null ? 0 : readData.Length); }
    }

    /// <summary>Replaces the data of a reading stream and rewinds it.</summary>
    public void SetReadStream(object[] incomingData, byte pos = 0)
    {
        readData = incomingData;
        currentItem = pos;
    }

    /// <summary>The next value of a reading stream; null (with an error) when writing or past the end.</summary>
    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        if (readData == null || currentItem >= readData.Length)
        {
            Debug.LogError("Error: PhotonStream.ReceiveNext() read past the end of the stream (" + Count + " values).");
            return null;
        }
        return readData[currentItem++];
    }

    /// <summary>The next value without moving on.</summary>
    public object PeekNext()
    {
        if (write)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        if (readData == null || currentItem >= readData.Length) return null;
        return readData[currentItem];
    }

    /// <summary>Appends a value to a writing stream.</summary>
    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("Error: you cannot write/send to this stream that you are reading!");
            return;
        }
        writeData.Add(obj);
    }

    /// <summary>The values written (or the values being read).</summary>
    public object[] ToArray()
    {
        return write ? writeData.ToArray() : (readData == null ? new object[0] : (object[])readData.Clone());
    }

    public void Serialize(ref bool myBool) { if (write) writeData.Add(myBool); else if (HasNext()) myBool = (bool)readData[currentItem++]; }
    public void Serialize(ref int myInt) { if (write) writeData.Add(myInt); else if (HasNext()) myInt = (int)readData[currentItem++]; }
    public void Serialize(ref string value) { if (write) writeData.Add(value); else if (HasNext()) value = (string)readData[currentItem++]; }
    public void Serialize(ref char value) { if (write) writeData.Add(value); else if (HasNext()) value = (char)readData[currentItem++]; }
    public void Serialize(ref short value) { if (write) writeData.Add(value); else if (HasNext()) value = (short)readData[currentItem++]; }
    public void Serialize(ref float obj) { if (write) writeData.Add(obj); else if (HasNext()) obj = (float)readData[currentItem++]; }
    public void Serialize(ref PhotonPlayer obj) { if (write) writeData.Add(obj); else if (HasNext()) obj = (PhotonPlayer)readData[currentItem++]; }
    public void Serialize(ref Vector3 obj) { if (write) writeData.Add(obj); else if (HasNext()) obj = (Vector3)readData[currentItem++]; }
    public void Serialize(ref Vector2 obj) { if (write) writeData.Add(obj); else if (HasNext()) obj = (Vector2)readData[currentItem++]; }
    public void Serialize(ref Quaternion obj) { if (write) writeData.Add(obj); else if (HasNext()) obj = (Quaternion)readData[currentItem++]; }

    private bool HasNext()
    {
        return readData != null && currentItem < readData.Length;
    }
}
