/*
 * Animates the target's scale toward a value given in the parameters, with a half-cosine curve
 * that is slow at both ends and fastest in the middle. Initialize captures the current scale and
 * the total change. Every Lerp call works out the offset due at that moment and adds only the
 * change since the last call, tracked in EndScale, to the target's Scale. The p subclass clears
 * TerminateOnEndPoint and is otherwise the same, and both serialize through protobuf-net.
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
    /// 平滑的渐变动效(缩放 - 缓入缓出)
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 66, typeof(Motion_ascalessp))]
    [ProtoInclude(200 + 165, typeof(Motion_m2ascaless))]
    public class Motion_ascaless : CsMotionOneShot_ascale
    {
        public Motion_ascaless() { }
        public Motion_ascaless(CommonVisualStatusSet status, string[] param) : base(status, param) { }

        protected override void Lerp(float nowTime)
        {
            float p;
            float s_v = ((float)(Math.PI));
            float e_v = 0;
            float perc = ((float)nowTime) / EndTime;
            p = Mathf.Lerp(s_v, e_v, perc);
            Vector3 v = new Vector3(
                 Mathf.Cos(p) - Mathf.Cos(s_v),
                -(Mathf.Sin(p) - Mathf.Sin(s_v)),
                 Mathf.Cos(p) - Mathf.Cos(s_v));
            // Over the half turn the raw cosine term runs from 0 to 2, so the 0.5 factor brings
            // the result to 0..1 of the delta.
            v.x *= DeltaScale.x * 0.5f;
            v.y *= DeltaScale.y * 0.5f;
            v.z *= DeltaScale.z * 0.5f;
            s_v = ((float)(Math.PI * 0.5));
            e_v = ((float)(Math.PI * 1.5));
            p = Mathf.Lerp(s_v, e_v, perc);
            // Every axis ends up as (1 - cos(perc·π)) / 2 times its delta. At perc 0.25 the y
            // angle is 0.75π, giving (1 - 0.707) / 2 ≈ 0.146, and at perc 0.5 the result is
            // exactly half.
            v.y = -(Mathf.Sin(p) - Mathf.Sin(s_v));
            v.y *= DeltaScale.y * 0.5f;
            s_v = ((float)(Math.PI));
            e_v = 0;
            p = Mathf.Lerp(s_v, e_v, perc);
            v.z = Mathf.Cos(p) - Mathf.Cos(s_v);
            v.z *= DeltaScale.z * 0.5f;
            // Only the change since the last call is applied, so scale edits made by other code in
            // between are not undone.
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
            return Serializer.Deserialize<Motion_ascaless>(stream);
        }
    }

    /// <summary>
    /// 平滑的渐变动效(缩放 - 缓入缓出)
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 166, typeof(Motion_m2ascalessp))]
    public class Motion_ascalessp : Motion_ascaless
    {
        public Motion_ascalessp() { }
        /// <summary>
        /// Identical to the parent, except that TerminateOnEndPoint is set to false after base
        /// construction.
        /// </summary>
        public Motion_ascalessp(CommonVisualStatusSet status, string[] param) : base(status, param) { TerminateOnEndPoint = false; }
        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_ascalessp>(stream);
        }
    }
}
