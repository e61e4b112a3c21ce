using System.Runtime.CompilerServices;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

namespace DalraDor.File
{
    /// <summary>
    /// Lets protobuf-net save the Unity structs that the [ProtoContract] classes hold (the
    /// motions' Vector3 and Color32 members), through surrogates registered with the default
    /// runtime model when the assembly loads.
    /// </summary>
    public static class ProtoSurrogates
    {
        [ProtoContract]
        public struct Vector3Surrogate
        {
            [ProtoMember(1)] public float x;
            [ProtoMember(2)] public float y;
            [ProtoMember(3)] public float z;

            public static implicit operator Vector3Surrogate(Vector3 v) => new Vector3Surrogate { x = v.x, y = v.y, z = v.z };

            public static implicit operator Vector3(Vector3Surrogate s) => new Vector3(s.x, s.y, s.z);
        }

        [ProtoContract]
        public struct Color32Surrogate
        {
            [ProtoMember(1)] public byte r;
            [ProtoMember(2)] public byte g;
            [ProtoMember(3)] public byte b;
            [ProtoMember(4)] public byte a;

            public static implicit operator Color32Surrogate(Color32 c) => new Color32Surrogate { r = c.r, g = c.g, b = c.b, a = c.a };

            public static implicit operator Color32(Color32Surrogate s) => new Color32(s.r, s.g, s.b, s.a);
        }

        [ModuleInitializer]
        internal static void Register()
        {
            RuntimeTypeModel.Default.Add(typeof(Vector3), false).SetSurrogate(typeof(Vector3Surrogate));
            RuntimeTypeModel.Default.Add(typeof(Color32), false).SetSurrogate(typeof(Color32Surrogate));
        }
    }
}
