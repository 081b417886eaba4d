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

    /// <summary>Number of values in the stream.</summary>
    public int Count
    {
        get { return write ? writeData.Count : (readData == null ? 0 : readData.Length); }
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

    /// <summary>The values written.</summary>
    public object[] ToArray()
    {
        return writeData.ToArray();
    }
}
