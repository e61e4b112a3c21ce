/*
 * Rotates the target by adding a linearly interpolated rotation to its Rotate value over the
 * duration. Unlike the scale and anchor motions, the delta is the helper's result itself, not that
 * result minus the starting rotation. EndRotate holds the rotation applied so far, so each call
 * adds only the change since the previous one.
 */
using DalraDor.File;
using DalraDor.Status;
using ProtoBuf;
using System.IO;
using UnityEngine;

namespace DalraDor.Motion
{
    /// <summary>
    /// 渐变旋转动效
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 104, typeof(Motion_m2rot))]
    public class Motion_mrot : CsMotionOneShot
    {
        [ProtoMember(1)]
        private Vector3 StartRotate;
        [ProtoMember(2)]
        private Vector3 DeltaRotate;
        [ProtoMember(3)]
        private Vector3 EndRotate;

        public Motion_mrot() { }
        public Motion_mrot(CommonVisualStatusSet status, string[] param) : base(status, param) { }

        protected override void Lerp(float nowTime)
        {
            // Example: with DeltaRotate (0,0,90), calls at 25% and then 50% add 22.5 each. The
            // fraction is clamped, so the total stops at the delta.
            Vector3 rot = Vector3.Lerp(Vector3.zero, DeltaRotate, nowTime / EndTime) - EndRotate;
            TargetStatus.Rotate += rot;
            EndRotate += rot;
        }

        protected override bool Initialize(string[] param)
        {
            if (param.Length < 2) return false;
            if (!CalculateParamTime(param[0], out EndTime)) return false;
            StartRotate = TargetStatus.Rotate;
            // StartRotate is passed to the helper but is not subtracted from its result.
            DeltaRotate = GetParamVector3(StartRotate, param, 1, 3);
            // No rotation has been applied yet.
            EndRotate = Vector3.zero;
            return true;
        }

        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_mrot>(stream);
        }

        protected override void Serialize(SerializeBuffer buffer)
        {
            base.Serialize(buffer);
            // The fields are stored as start, end, delta, and Deserialize and DebugDeserialize
            // read the same sequence.
            buffer.Write(StartRotate.ToArray());
            buffer.Write(EndRotate.ToArray());
            buffer.Write(DeltaRotate.ToArray());
        }

        protected override void Deserialize(SerializeBuffer buffer)
        {
            base.Deserialize(buffer);
            StartRotate = new Vector3().FromArray(buffer.Read<float[]>());
            EndRotate = new Vector3().FromArray(buffer.Read<float[]>());
            DeltaRotate = new Vector3().FromArray(buffer.Read<float[]>());
        }

        protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
        {
            base.DebugDeserialize(buffer, text);
            text.Add($"" + strStartRotate + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            text.Add($"" + strEndRotate + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            text.Add($"" + strDeltaRotate + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
        }
    }
}
