/*
 * Holds five float arrays that protobuf-net serializes as members one to five; the struct has no
 * logic of its own.
 */
using ProtoBuf;
namespace DalraDor.Motion
{
    [ProtoContract]
    public struct ParamSpline
    {
        [ProtoMember(1)]
        public float[] x;
        [ProtoMember(2)]
        public float[] y;
        [ProtoMember(3)]
        public float[] b;
        [ProtoMember(4)]
        public float[] c;
        [ProtoMember(5)]
        public float[] d;
    }
}
