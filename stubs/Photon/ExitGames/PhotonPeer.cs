// Stand-in for ExitGames.Client.Photon.PhotonPeer and its custom-type registry (Photon's client
// library): PhotonPeer.RegisterType ties a type to a one-byte code and the methods that turn its
// values into bytes and back; Protocol uses the registry for values of those types.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public delegate short SerializeStreamMethod(StreamBuffer outStream, object customObject);
    public delegate object DeserializeStreamMethod(StreamBuffer inStream, short length);

    /// <summary>One registered custom type.</summary>
    public class CustomType
    {
        public readonly byte Code;
        public readonly Type Type;
        public readonly SerializeStreamMethod SerializeStreamFunction;
        public readonly DeserializeStreamMethod DeserializeStreamFunction;

        public CustomType(Type type, byte code, SerializeStreamMethod serializeFunction, DeserializeStreamMethod deserializeFunction)
        {
            Type = type; Code = code; SerializeStreamFunction = serializeFunction; DeserializeStreamFunction = deserializeFunction;
        }
    }

    public class PhotonPeer
    {
        internal static readonly Dictionary<Type, CustomType> TypeDict = new Dictionary<Type, CustomType>();
        internal static readonly Dictionary<byte, CustomType> CodeDict = new Dictionary<byte, CustomType>();
        private static bool builtInsRegistered;

        /// <summary>Registers a type with StreamBuffer based methods. False when the type or the code is
        /// taken already (the first registration stays).</summary>
        public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
        {
            if (customType == null || serializeMethod == null || constructor == null) return false;
            return Add(new CustomType(customType, code, serializeMethod, constructor));
        }

        private static bool Add(CustomType entry)
        {
            EnsureBuiltIns();
            if (TypeDict.ContainsKey(entry.Type) || CodeDict.ContainsKey(entry.Code)) return false;
            TypeDict.Add(entry.Type, entry);
            CodeDict.Add(entry.Code, entry);
            return true;
        }

        /// <summary>The entry for a type or a code, or null. Registers PUN's own types on first use.</summary>
        internal static CustomType Find(Type type)
        {
            EnsureBuiltIns();
            CustomType entry;
            return TypeDict.TryGetValue(type, out entry) ? entry : null;
        }

        internal static CustomType Find(byte code)
        {
            EnsureBuiltIns();
            CustomType entry;
            return CodeDict.TryGetValue(code, out entry) ? entry : null;
        }

        private static void EnsureBuiltIns()
        {
            if (builtInsRegistered) return;
            builtInsRegistered = true;
            // PUN registers the engine's vectors, the quaternion and PhotonPlayer itself.
            global::PunCustomTypes.Register();
        }
    }
}
