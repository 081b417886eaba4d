// Stand-in for ExitGames.Client.Photon.Protocol (Photon's client library): big-endian writing and
// reading of primitives into byte arrays, and a self-describing encoding of whole values (primitives,
// strings, arrays, Hashtable, Dictionary and the custom types registered through PhotonPeer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    public static class Protocol
    {
        // Type codes of the value encoding (one byte before each value).
        internal const byte TypeNull = 42;        // '*'
        internal const byte TypeDictionary = 68;  // 'D'
        internal const byte TypeStringArray = 97; // 'a'
        internal const byte TypeByte = 98;        // 'b'
        internal const byte TypeCustom = 99;      // 'c'
        internal const byte TypeDouble = 100;     // 'd'
        internal const byte TypeFloat = 102;      // 'f'
        internal const byte TypeHashtable = 104;  // 'h'
        internal const byte TypeInt = 105;        // 'i'
        internal const byte TypeShort = 107;      // 'k'
        internal const byte TypeLong = 108;       // 'l'
        internal const byte TypeIntArray = 110;   // 'n'
        internal const byte TypeBool = 111;       // 'o'
        internal const byte TypeString = 115;     // 's'
        internal const byte TypeByteArray = 120;  // 'x'
        internal const byte TypeArray = 121;      // 'y'
        internal const byte TypeObjectArray = 122;// 'z'

        #region primitives into a byte array (big-endian)

        public static void Serialize(short value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)value;
        }

        public static void Serialize(int value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = (byte)(value >> 24);
            target[targetOffset++] = (byte)(value >> 16);
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)value;
        }

        public static void Serialize(long value, byte[] target, ref int targetOffset)
        {
            Serialize((int)(value >> 32), target, ref targetOffset);
            Serialize((int)value, target, ref targetOffset);
        }

        public static void Serialize(float value, byte[] target, ref int targetOffset)
        {
            Serialize(BitConverter.SingleToInt32Bits(value), target, ref targetOffset);
        }

        public static void Serialize(double value, byte[] target, ref int targetOffset)
        {
            Serialize(BitConverter.DoubleToInt64Bits(value), target, ref targetOffset);
        }

        public static void Serialize(byte value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = value;
        }

        public static void Serialize(bool value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = value ? (byte)1 : (byte)0;
        }

        public static void Deserialize(out short value, byte[] source, ref int offset)
        {
            value = (short)((source[offset] << 8) | source[offset + 1]);
            offset += 2;
        }

        public static void Deserialize(out int value, byte[] source, ref int offset)
        {
            value = (source[offset] << 24) | (source[offset + 1] << 16) | (source[offset + 2] << 8) | source[offset + 3];
            offset += 4;
        }

        public static void Deserialize(out long value, byte[] source, ref int offset)
        {
            int high, low;
            Deserialize(out high, source, ref offset);
            Deserialize(out low, source, ref offset);
            value = ((long)high << 32) | (uint)low;
        }

        public static void Deserialize(out float value, byte[] source, ref int offset)
        {
            int bits;
            Deserialize(out bits, source, ref offset);
            value = BitConverter.Int32BitsToSingle(bits);
        }

        public static void Deserialize(out double value, byte[] source, ref int offset)
        {
            long bits;
            Deserialize(out bits, source, ref offset);
            value = BitConverter.Int64BitsToDouble(bits);
        }

        public static void Deserialize(out byte value, byte[] source, ref int offset)
        {
            value = source[offset++];
        }

        public static void Deserialize(out bool value, byte[] source, ref int offset)
        {
            value = source[offset++] != 0;
        }

        #endregion

        #region whole values

        /// <summary>
        /// Encodes a value with its type code: null, byte, bool, short, int, long, float, double,
        /// string, byte[], int[], string[], object[], typed arrays, Hashtable, Dictionary and every
        /// type registered through PhotonPeer.RegisterType. Anything else throws, as Photon does.
        /// </summary>
        public static byte[] Serialize(object obj)
        {
            StreamBuffer stream = new StreamBuffer(64);
            Write(stream, obj, true);
            return stream.ToArray();
        }

        /// <summary>Decodes what Serialize(object) wrote.</summary>
        public static object Deserialize(byte[] serializedData)
        {
            if (serializedData == null) throw new ArgumentNullException("serializedData");
            StreamBuffer stream = new StreamBuffer(serializedData);
            return Read(stream);
        }

        /// <summary>Writes one value (with its type code) at the stream's position.</summary>
        public static void Write(StreamBuffer stream, object value, bool setType)
        {
            if (value == null)
            {
                if (setType) stream.WriteByte(TypeNull);
                return;
            }
            Type type = value.GetType();
            byte code = GetCodeOfType(type);
            if (code == TypeCustom)
            {
                CustomType custom = PhotonPeer.Find(type);
                if (setType) stream.WriteByte(TypeCustom);
                stream.WriteByte(custom.Code);
                WriteCustomBody(stream, custom, value);
                return;
            }
            if (setType) stream.WriteByte(code);
            WriteBody(stream, code, value);
        }

        /// <summary>Reads one value (type code first) from the stream's position.</summary>
        public static object Read(StreamBuffer stream)
        {
            int code = stream.ReadByte();
            if (code < 0) throw new InvalidOperationException("Protocol.Read: end of data.");
            return ReadBody(stream, (byte)code);
        }

        private static byte GetCodeOfType(Type type)
        {
            if (type == typeof(int)) return TypeInt;
            if (type == typeof(float)) return TypeFloat;
            if (type == typeof(bool)) return TypeBool;
            if (type == typeof(string)) return TypeString;
            if (type == typeof(byte)) return TypeByte;
            if (type == typeof(short)) return TypeShort;
            if (type == typeof(long)) return TypeLong;
            if (type == typeof(double)) return TypeDouble;
            if (type == typeof(byte[])) return TypeByteArray;
            if (type == typeof(int[])) return TypeIntArray;
            if (type == typeof(string[])) return TypeStringArray;
            if (type == typeof(object[])) return TypeObjectArray;
            if (type == typeof(Hashtable)) return TypeHashtable;
            if (PhotonPeer.Find(type) != null) return TypeCustom;
            if (type.IsArray && type.GetArrayRank() == 1) return TypeArray;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return TypeDictionary;
            throw new Exception("cannot serialize(): " + type);
        }

        private static Type GetTypeOfCode(byte code)
        {
            switch (code)
            {
                case TypeInt: return typeof(int);
                case TypeFloat: return typeof(float);
                case TypeBool: return typeof(bool);
                case TypeString: return typeof(string);
                case TypeByte: return typeof(byte);
                case TypeShort: return typeof(short);
                case TypeLong: return typeof(long);
                case TypeDouble: return typeof(double);
                case TypeByteArray: return typeof(byte[]);
                case TypeIntArray: return typeof(int[]);
                case TypeStringArray: return typeof(string[]);
                case TypeObjectArray: return typeof(object[]);
                case TypeHashtable: return typeof(Hashtable);
                case 0:
                case TypeNull: return typeof(object);
            }
            throw new Exception("deserialize(): unknown type code " + code);
        }

        private static void WriteBody(StreamBuffer stream, byte code, object value)
        {
            byte[] tmp = new byte[8];
            int off = 0;
            switch (code)
            {
                case TypeInt: Serialize((int)value, tmp, ref off); break;
                case TypeFloat: Serialize((float)value, tmp, ref off); break;
                case TypeBool: Serialize((bool)value, tmp, ref off); break;
                case TypeByte: Serialize((byte)value, tmp, ref off); break;
                case TypeShort: Serialize((short)value, tmp, ref off); break;
                case TypeLong: Serialize((long)value, tmp, ref off); break;
                case TypeDouble: Serialize((double)value, tmp, ref off); break;
                case TypeString:
                    {
                        byte[] text = Encoding.UTF8.GetBytes((string)value);
                        if (text.Length > short.MaxValue) throw new NotSupportedException("Strings longer than 32767 bytes are not supported.");
                        WriteShort(stream, (short)text.Length);
                        stream.Write(text, 0, text.Length);
                        return;
                    }
                case TypeByteArray:
                    {
                        byte[] data = (byte[])value;
                        WriteInt(stream, data.Length);
                        stream.Write(data, 0, data.Length);
                        return;
                    }
                case TypeIntArray:
                    {
                        int[] data = (int[])value;
                        WriteInt(stream, data.Length);
                        foreach (int v in data) WriteInt(stream, v);
                        return;
                    }
                case TypeStringArray:
                    {
                        string[] data = (string[])value;
                        WriteShort(stream, checked((short)data.Length));
                        foreach (string s in data) Write(stream, s, true);
                        return;
                    }
                case TypeObjectArray:
                    {
                        object[] data = (object[])value;
                        WriteShort(stream, checked((short)data.Length));
                        foreach (object o in data) Write(stream, o, true);
                        return;
                    }
                case TypeHashtable:
                    {
                        Hashtable table = (Hashtable)value;
                        WriteShort(stream, checked((short)table.Count));
                        foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)table)
                        {
                            Write(stream, pair.Key, true);
                            Write(stream, pair.Value, true);
                        }
                        return;
                    }
                case TypeArray:
                    {
                        Array array = (Array)value;
                        Type element = value.GetType().GetElementType();
                        WriteShort(stream, checked((short)array.Length));
                        byte elementCode = GetCodeOfType(element);
                        stream.WriteByte(elementCode);
                        CustomType custom = elementCode == TypeCustom ? PhotonPeer.Find(element) : null;
                        if (custom != null) stream.WriteByte(custom.Code);
                        foreach (object item in array)
                        {
                            if (custom != null) WriteCustomBody(stream, custom, item);
                            else WriteBody(stream, elementCode, item);
                        }
                        return;
                    }
                case TypeDictionary:
                    {
                        IDictionary dict = (IDictionary)value;
                        Type[] args = value.GetType().GetGenericArguments();
                        byte keyCode = args[0] == typeof(object) ? (byte)0 : GetCodeOfType(args[0]);
                        byte valueCode = args[1] == typeof(object) ? (byte)0 : GetCodeOfType(args[1]);
                        if (keyCode == TypeCustom || valueCode == TypeCustom || keyCode == TypeArray || valueCode == TypeArray || keyCode == TypeDictionary || valueCode == TypeDictionary)
                            throw new Exception("cannot serialize(): " + value.GetType());
                        stream.WriteByte(keyCode);
                        stream.WriteByte(valueCode);
                        WriteShort(stream, checked((short)dict.Count));
                        foreach (DictionaryEntry entry in dict)
                        {
                            if (keyCode == 0) Write(stream, entry.Key, true); else WriteBody(stream, keyCode, entry.Key);
                            if (valueCode == 0) Write(stream, entry.Value, true);
                            else if (entry.Value == null) throw new Exception("cannot serialize(): null in " + value.GetType());
                            else WriteBody(stream, valueCode, entry.Value);
                        }
                        return;
                    }
                default:
                    throw new Exception("cannot serialize(): type code " + code);
            }
            stream.Write(tmp, 0, off);
        }

        private static object ReadBody(StreamBuffer stream, byte code)
        {
            switch (code)
            {
                case TypeNull: return null;
                case TypeInt: return ReadInt(stream);
                case TypeFloat: { byte[] b = ReadBytes(stream, 4); int o = 0; float v; Deserialize(out v, b, ref o); return v; }
                case TypeBool: return ReadBytes(stream, 1)[0] != 0;
                case TypeByte: return ReadBytes(stream, 1)[0];
                case TypeShort: return ReadShort(stream);
                case TypeLong: { byte[] b = ReadBytes(stream, 8); int o = 0; long v; Deserialize(out v, b, ref o); return v; }
                case TypeDouble: { byte[] b = ReadBytes(stream, 8); int o = 0; double v; Deserialize(out v, b, ref o); return v; }
                case TypeString:
                    {
                        short length = ReadShort(stream);
                        return Encoding.UTF8.GetString(ReadBytes(stream, length));
                    }
                case TypeByteArray:
                    return ReadBytes(stream, ReadInt(stream));
                case TypeIntArray:
                    {
                        int[] data = new int[ReadInt(stream)];
                        for (int i = 0; i < data.Length; i++) data[i] = ReadInt(stream);
                        return data;
                    }
                case TypeStringArray:
                    {
                        string[] data = new string[ReadShort(stream)];
                        for (int i = 0; i < data.Length; i++) data[i] = (string)Read(stream);
                        return data;
                    }
                case TypeObjectArray:
                    {
                        object[] data = new object[ReadShort(stream)];
                        for (int i = 0; i < data.Length; i++) data[i] = Read(stream);
                        return data;
                    }
                case TypeHashtable:
                    {
                        short count = ReadShort(stream);
                        Hashtable table = new Hashtable(count);
                        for (int i = 0; i < count; i++)
                        {
                            object key = Read(stream);
                            object value = Read(stream);
                            if (key != null) table[key] = value;
                        }
                        return table;
                    }
                case TypeCustom:
                    {
                        byte customCode = ReadBytes(stream, 1)[0];
                        CustomType custom = PhotonPeer.Find(customCode);
                        if (custom == null) throw new Exception("deserialize(): no custom type registered for code " + customCode);
                        return ReadCustomBody(stream, custom);
                    }
                case TypeArray:
                    {
                        short length = ReadShort(stream);
                        byte elementCode = ReadBytes(stream, 1)[0];
                        CustomType custom = null;
                        Type element;
                        if (elementCode == TypeCustom)
                        {
                            byte customCode = ReadBytes(stream, 1)[0];
                            custom = PhotonPeer.Find(customCode);
                            if (custom == null) throw new Exception("deserialize(): no custom type registered for code " + customCode);
                            element = custom.Type;
                        }
                        else if (elementCode == TypeArray || elementCode == TypeDictionary)
                            throw new Exception("deserialize(): nested typed arrays are not supported");
                        else element = GetTypeOfCode(elementCode);
                        Array array = Array.CreateInstance(element, length);
                        for (int i = 0; i < length; i++)
                            array.SetValue(custom != null ? ReadCustomBody(stream, custom) : ReadBody(stream, elementCode), i);
                        return array;
                    }
                case TypeDictionary:
                    {
                        byte keyCode = ReadBytes(stream, 1)[0];
                        byte valueCode = ReadBytes(stream, 1)[0];
                        Type dictType = typeof(Dictionary<,>).MakeGenericType(GetTypeOfCode(keyCode), GetTypeOfCode(valueCode));
                        IDictionary dict = (IDictionary)Activator.CreateInstance(dictType);
                        short count = ReadShort(stream);
                        for (int i = 0; i < count; i++)
                        {
                            object key = keyCode == 0 ? Read(stream) : ReadBody(stream, keyCode);
                            object value = valueCode == 0 ? Read(stream) : ReadBody(stream, valueCode);
                            dict[key] = value;
                        }
                        return dict;
                    }
            }
            throw new Exception("deserialize(): unknown type code " + code);
        }

        private static void WriteCustomBody(StreamBuffer stream, CustomType custom, object value)
        {
            StreamBuffer tmp = new StreamBuffer(64);
            custom.SerializeStreamFunction(tmp, value);
            byte[] body = tmp.ToArray();
            if (body.Length > short.MaxValue) throw new NotSupportedException("Custom type data longer than 32767 bytes.");
            WriteShort(stream, (short)body.Length);
            stream.Write(body, 0, body.Length);
        }

        private static object ReadCustomBody(StreamBuffer stream, CustomType custom)
        {
            short length = ReadShort(stream);
            byte[] body = ReadBytes(stream, length);
            return custom.DeserializeStreamFunction(new StreamBuffer(body), length);
        }

        private static void WriteShort(StreamBuffer stream, short value)
        {
            byte[] b = new byte[2]; int o = 0;
            Serialize(value, b, ref o);
            stream.Write(b, 0, 2);
        }

        private static void WriteInt(StreamBuffer stream, int value)
        {
            byte[] b = new byte[4]; int o = 0;
            Serialize(value, b, ref o);
            stream.Write(b, 0, 4);
        }

        private static short ReadShort(StreamBuffer stream)
        {
            byte[] b = ReadBytes(stream, 2); int o = 0; short v;
            Deserialize(out v, b, ref o);
            return v;
        }

        private static int ReadInt(StreamBuffer stream)
        {
            byte[] b = ReadBytes(stream, 4); int o = 0; int v;
            Deserialize(out v, b, ref o);
            return v;
        }

        private static byte[] ReadBytes(StreamBuffer stream, int count)
        {
            if (count < 0) throw new InvalidOperationException("Protocol.Read: negative length.");
            byte[] b = new byte[count];
            if (stream.Read(b, 0, count) != count) throw new InvalidOperationException("Protocol.Read: end of data.");
            return b;
        }

        #endregion
    }
}
