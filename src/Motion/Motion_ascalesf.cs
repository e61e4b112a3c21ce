/*
 * Animates the target's scale toward a value given in the parameters, along a quarter-cosine curve
 * that starts slowly and speeds up toward the end. Initialize records the starting scale and the
 * total change. Each Lerp call computes the offset for that time and applies only its difference
 * from the offset already applied (EndScale), so Scale is nudged rather than overwritten. The p
 * subclass differs only by clearing TerminateOnEndPoint, and each class serializes through
 * protobuf-net under its own tag.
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
    /// 平滑的渐变动效(缩放 - 缓入快出)
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 64, typeof(Motion_ascalesfp))]
    [ProtoInclude(200 + 163, typeof(Motion_m2ascalesf))]
    public class Motion_ascalesf : CsMotionOneShot_ascale
    {
        public Motion_ascalesf() { }
        public Motion_ascalesf(CommonVisualStatusSet status, string[] param) : base(status, param) { }
        protected override void Lerp(float nowTime)
        {
            float p;
            float s_v = ((float)(Math.PI));
            float e_v = ((float)(Math.PI * 0.5));
            // Mathf.Lerp clamps perc to 0..1, so times after EndTime hold the full delta.
            float perc = ((float)nowTime) / EndTime;
            p = Mathf.Lerp(s_v, e_v, perc);
            Vector3 v = new Vector3(
                 Mathf.Cos(p) - Mathf.Cos(s_v),
                -(Mathf.Sin(p) - Mathf.Sin(s_v)),
                 Mathf.Cos(p) - Mathf.Cos(s_v));
            v.x *= DeltaScale.x;
            v.y *= DeltaScale.y;
            v.z *= DeltaScale.z;
            s_v = ((float)(Math.PI * 0.5));
            e_v = ((float)(Math.PI));
            p = Mathf.Lerp(s_v, e_v, perc);
            // Every axis ends up as (1 - cos(perc·π/2)) times its delta. At perc 0.5 the y angle
            // is 0.75π, so 1 - 0.707 gives about 0.293 of DeltaScale.y.
            v.y = -(Mathf.Sin(p) - Mathf.Sin(s_v));
            v.y *= DeltaScale.y;
            s_v = ((float)(Math.PI));
            e_v = ((float)(Math.PI * 0.5));
            p = Mathf.Lerp(s_v, e_v, perc);
            v.z = Mathf.Cos(p) - Mathf.Cos(s_v);
            v.z *= DeltaScale.z;
            // dv is the step since the previous call. Adding it to both Scale and EndScale keeps
            // EndScale equal to the total offset applied so far.
            Vector3 dv = v - EndScale;
            TargetStatus.Scale += dv;
            EndScale += dv;
        }
        protected override bool Initialize(string[] param)
        {
            // The motion is rejected unless there is a time value plus at least one scale value.
            if (param.Length < 2) return false;
            if (!CalculateParamTime(param[0], out EndTime)) return false;
            StartScale = TargetStatus.Scale;
            Vector3 v = GetParamPercent3(StartScale, param, 1, 3);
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
            return Serializer.Deserialize<Motion_ascalesf>(stream);
        }
    }

    /// <summary>
    /// 平滑的渐变动效(缩放 - 缓入快出)
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 164, typeof(Motion_m2ascalesfp))]
    public class Motion_ascalesfp : Motion_ascalesf
    {
        public Motion_ascalesfp() { }
        /// <summary>
        /// Only TerminateOnEndPoint differs from the parent, and it is set once the base
        /// constructor has run.
        /// </summary>
        public Motion_ascalesfp(CommonVisualStatusSet status, string[] param) : base(status, param) { TerminateOnEndPoint = false; }
        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_ascalesfp>(stream);
        }
    }
}
