/*
 * A protobuf-net record of three floats, time, min and max, with no check between them.
 */
using ProtoBuf;

namespace DalraDor.Motion
{
    [ProtoContract]
    public struct ParamTimeMinMax
    {
        [ProtoMember(1)]
        public float time;

        [ProtoMember(2)]
        public float min;

        [ProtoMember(3)]
        public float max;
    }
}
