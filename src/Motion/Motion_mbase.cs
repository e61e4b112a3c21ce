/*
 * Shifts the target's Anchor linearly by the difference between its value at setup and a point
 * given in the parameters. Each Lerp call applies only the step since the previous call, and
 * EndPosition holds the offset already added, so Anchor changes from other sources are kept. State
 * is saved by protobuf-net tags or, on the SerializeBuffer path, as float arrays in a fixed order.
 */
using DalraDor.File;
using DalraDor.Status;
using ProtoBuf;
using System.IO;
using UnityEngine;

namespace DalraDor.Motion
{
    /// <summary>
    /// 主动画基础动效
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 109, typeof(Motion_m2base))]
    public class Motion_mbase : CsMotionOneShot
    {

        [ProtoMember(1)]
        private Vector3 StartPosition;
        [ProtoMember(2)]
        private Vector3 DeltaPosition;
        [ProtoMember(3)]
        private Vector3 EndPosition;

        public Motion_mbase() { }
        public Motion_mbase(CommonVisualStatusSet status, string[] param) : base(status, param) { }

        protected override void Lerp(float nowTime)
        {
            // Example: with DeltaPosition (10,0,0), a call at 30% adds 3, and the next call at 50%
            // adds 5 - 3 = 2. Vector3.Lerp clamps the fraction, so the total never goes beyond
            // DeltaPosition.
            var v = Vector3.Lerp(Vector3.zero, DeltaPosition, nowTime / EndTime) - EndPosition;
            TargetStatus.Anchor += v;
            EndPosition += v;
        }

        protected override bool Initialize(string[] param)
        {
            if (param.Length < 2) return false;
            if (!CalculateParamTime(param[0], out EndTime)) return false;
            StartPosition = TargetStatus.Anchor;
            Vector3 v = GetParamVector3(StartPosition, param, 1, 3);
            // The delta is measured from the anchor at setup, so changes made by others during the
            // motion add to the final anchor rather than being cancelled.
            DeltaPosition = v - StartPosition;
            // No offset has been applied yet.
            EndPosition = new Vector3();
            return true;
        }

        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_mbase>(stream);
        }

        protected override void Serialize(SerializeBuffer buffer)
        {
            base.Serialize(buffer);
            // The fields are written as start, end, delta, not in declaration order. Deserialize
            // and DebugDeserialize read them in this same order.
            buffer.Write(StartPosition.ToArray());
            buffer.Write(EndPosition.ToArray());
            buffer.Write(DeltaPosition.ToArray());
        }

        protected override void Deserialize(SerializeBuffer buffer)
        {
            base.Deserialize(buffer);
            StartPosition = new Vector3().FromArray(buffer.Read<float[]>());
            EndPosition = new Vector3().FromArray(buffer.Read<float[]>());
            DeltaPosition = new Vector3().FromArray(buffer.Read<float[]>());
        }

        protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
        {
            base.DebugDeserialize(buffer, text);
            text.Add($"" + strStartPosition + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            text.Add($"" + strEndPosition + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            text.Add($"" + strDeltaPosition + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
        }
    }
}
