/*
 * Scales the target linearly from its scale at setup toward a value given in the parameters and
 * read through GetParamPercent3. Initialize fixes the total change. Each Lerp call computes the
 * offset due at that time and adds only its difference from EndScale, the offset applied so far,
 * so other scale changes survive. Serialization follows the same protobuf-net and ordered
 * SerializeBuffer paths as the other motions.
 */
using DalraDor.File;
using DalraDor.Status;
using ProtoBuf;
using System.IO;
using UnityEngine;

namespace DalraDor.Motion
{
    /// <summary>
    /// 渐变缩放动效
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 103, typeof(Motion_m2scale))]
    public class Motion_mscale : CsMotionOneShot
    {
        [ProtoMember(1)]
        private Vector3 StartScale;
        [ProtoMember(2)]
        private Vector3 DeltaScale;
        [ProtoMember(3)]
        private Vector3 EndScale;

        public Motion_mscale() { }
        public Motion_mscale(CommonVisualStatusSet status, string[] param) : base(status, param) { }
        protected override void Lerp(float nowTime)
        {
            // Example: with DeltaScale (1,1,0), calls at 40% and then 100% add 0.4 and then 0.6 on
            // x and y. Vector3.Lerp clamps the fraction, so calls after the end add zero.
            Vector3 v = Vector3.Lerp(Vector3.zero, DeltaScale, nowTime / EndTime) - EndScale;
            TargetStatus.Scale += v;
            EndScale += v;

        }

        protected override bool Initialize(string[] param)
        {
            if (param.Length < 2) return false;
            if (!CalculateParamTime(param[0], out EndTime)) return false;
            StartScale = TargetStatus.Scale;
            Vector3 v = GetParamPercent3(StartScale, param, 1, 3);
            // The change from start to target; the offset moves from zero up to this value.
            DeltaScale = v - StartScale;
            EndScale = Vector3.zero;
            return true;
        }

        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_mscale>(stream);
        }

        protected override void Serialize(SerializeBuffer buffer)
        {
            base.Serialize(buffer);
            // The start, end, delta order must match Deserialize and DebugDeserialize.
            buffer.Write(StartScale.ToArray());
            buffer.Write(EndScale.ToArray());
            buffer.Write(DeltaScale.ToArray());
        }

        protected override void Deserialize(SerializeBuffer buffer)
        {
            base.Deserialize(buffer);
            // The values are read back in the order Serialize wrote them.
            StartScale = new Vector3().FromArray(buffer.Read<float[]>());
            EndScale = new Vector3().FromArray(buffer.Read<float[]>());
            DeltaScale = new Vector3().FromArray(buffer.Read<float[]>());
        }

        protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
        {
            base.DebugDeserialize(buffer, text);
            text.Add($"" + strStartScale + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            text.Add($"" + strEndScale + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            text.Add($"" + strDeltaScale + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
        }
    }
}
