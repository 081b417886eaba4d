// Stand-in for ExitGames.Client.Photon.StreamBuffer (Photon's client library): a growable byte buffer
// with a read/write position, used by the custom-type serializers registered through PhotonPeer.
using System;

namespace ExitGames.Client.Photon
{
    public class StreamBuffer
    {
        private byte[] buf;
        private int pos;
        private int len;

        public StreamBuffer(int size)
        {
            buf = new byte[Math.Max(size, 0)];
        }

        /// <summary>A buffer holding a copy of these bytes, positioned at 0.</summary>
        public StreamBuffer(byte[] data)
        {
            buf = data == null ? new byte[0] : (byte[])data.Clone();
            len = buf.Length;
        }

        public byte[] ToArray()
        {
            byte[] result = new byte[len];
            Buffer.BlockCopy(buf, 0, result, 0, len);
            return result;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (offset < 0 || count < 0 || offset + count > buffer.Length) throw new ArgumentOutOfRangeException("count");
            EnsureCapacity(pos + count);
            Buffer.BlockCopy(buffer, offset, buf, pos, count);
            pos += count;
            if (pos > len) len = pos;
        }

        public void WriteByte(byte value)
        {
            EnsureCapacity(pos + 1);
            buf[pos++] = value;
            if (pos > len) len = pos;
        }

        /// <summary>Copies up to count bytes from Position; returns how many were copied.</summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (offset < 0 || count < 0 || offset + count > buffer.Length) throw new ArgumentOutOfRangeException("count");
            int n = Math.Min(count, Math.Max(0, len - pos));
            if (n > 0) Buffer.BlockCopy(buf, pos, buffer, offset, n);
            pos += n;
            return n;
        }

        /// <summary>The next byte, or -1 at the end (as System.IO.Stream does).</summary>
        public int ReadByte()
        {
            if (pos >= len) return -1;
            return buf[pos++];
        }

        private void EnsureCapacity(int needed)
        {
            if (needed <= buf.Length) return;
            int size = Math.Max(needed, Math.Max(16, buf.Length * 2));
            Array.Resize(ref buf, size);
        }
    }
}
