/*
 * Animates the target's scale toward a value given in the parameters, along a quarter-sine curve
 * that moves fast at first and slows near the end. Initialize records the current scale and the
 * total change. Each Lerp call then works out the offset due at that moment and adds only its
 * difference from the offset already applied, which is kept in EndScale. Because of this, changes
 * to Scale made by other code in the meantime are kept. The p subclass clears TerminateOnEndPoint
 * and is otherwise the same, and each class round-trips through protobuf-net under its own
 * ProtoInclude tag.
 */
using DalraDor.File;
using DalraDor.Status;
using ProtoBuf;
using System;
using System.IO;
using UnityEngine;

namespace DalraDor.Motion
{
    /// <summary>
    /// 平滑的渐变动效(缩放 - 快入慢出)
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 62, typeof(Motion_ascalefsp))]
    [ProtoInclude(200 + 161, typeof(Motion_m2ascalefs))]
    public class Motion_ascalefs : CsMotionOneShot_ascale
    {
        /// <summary>
        /// protobuf-net uses this parameterless constructor to create instances when it
        /// deserializes.
        /// </summary>
        public Motion_ascalefs() { }
        public Motion_ascalefs(CommonVisualStatusSet status, string[] param) : base(status, param) { }
        protected override void Lerp(float nowTime)
        {
            float p;
            float s_v = ((float)(Math.PI * 0.5));
            float e_v = 0;
            // Mathf.Lerp below clamps perc to 0..1, so calls after EndTime give the full delta.
            float perc = ((float)nowTime) / EndTime;
            p = Mathf.Lerp(s_v, e_v, perc);
            Vector3 v = new Vector3(
                 Mathf.Cos(p) - Mathf.Cos(s_v),
                -(Mathf.Sin(p) - Mathf.Sin(s_v)),
                 Mathf.Cos(p) - Mathf.Cos(s_v));
            v.x *= DeltaScale.x;
            v.y *= DeltaScale.y;
            v.z *= DeltaScale.z;
            s_v = ((float)(Math.PI));
            e_v = ((float)(Math.PI * 1.5));
            p = Mathf.Lerp(s_v, e_v, perc);
            // Every axis ends up as sin(perc·π/2) times its delta. At perc 0.5 the y angle is
            // 1.25π, which gives 0.707, so with DeltaScale.y = 2 the offset is about 1.414.
            v.y = -(Mathf.Sin(p) - Mathf.Sin(s_v));
            v.y *= DeltaScale.y;
            s_v = ((float)(Math.PI * 0.5));
            e_v = 0;
            p = Mathf.Lerp(s_v, e_v, perc);
            v.z = Mathf.Cos(p) - Mathf.Cos(s_v);
            v.z *= DeltaScale.z;
            // Example: if the last call applied 0.8 and the new offset is 1.414, dv is 0.614.
            // Scale grows by that amount and EndScale becomes 1.414.
            Vector3 dv = v - EndScale;
            TargetStatus.Scale += dv;
            EndScale += dv;
        }
        protected override bool Initialize(string[] param)
        {
            if (param.Length < 2) return false;
            if (!CalculateParamTime(param[0], out EndTime)) return false;
            StartScale = TargetStatus.Scale;
            Vector3 v = GetParamPercent3(StartScale, param, 1, 3);
            // DeltaScale is the full change, and the curve carries the offset from zero up to it.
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
            return Serializer.Deserialize<Motion_ascalefs>(stream);
        }
    }

    /// <summary>
    /// 平滑的渐变动效(缩放 - 快入慢出)
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 162, typeof(Motion_m2ascalefsp))]
    public class Motion_ascalefsp : Motion_ascalefs
    {
        public Motion_ascalefsp() { }
        /// <summary>
        /// Same motion as the parent; TerminateOnEndPoint is set to false only after the base
        /// constructor has finished.
        /// </summary>
        public Motion_ascalefsp(CommonVisualStatusSet status, string[] param) : base(status, param) { TerminateOnEndPoint = false; }
        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_ascalefsp>(stream);
        }
    }
}
