/*
 * Changes alpha from the start value to the end value over the first half of the duration, then
 * back to the start over the second half. The class keeps Motion_fade's fields, setup and buffer
 * serialization, and overrides only the curve and the protobuf-net type.
 */
using DalraDor.Status;
using ProtoBuf;
using System.IO;
using UnityEngine;

namespace DalraDor.Motion
{
    /// <summary>
    /// 渐变动效
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 108, typeof(Motion_m2fade2))]
    public class Motion_fade2 : Motion_fade
    {
        public Motion_fade2() { }
        public Motion_fade2(CommonVisualStatusSet status, string[] param) : base(status, param) { }
        protected override void Lerp(float nowTime)
        {
            Color32 v = TargetStatus.Color;
            float hEndTime = EndTime * 0.5f, perc;
            if (nowTime < hEndTime)
            {
                // pstep reduces to nowTime, so perc rises from 0 to 1 over the first half.
                float pstep = hEndTime - (hEndTime - nowTime);
                // A zero half-duration would divide by zero, so the peak value is used instead.
                if (hEndTime == 0) perc = 1;
                else perc = (pstep / hEndTime);
            }
            else
            {
                // The Min stops the fall at zero once nowTime reaches EndTime. With EndTime 2,
                // start 0 and end 200, nowTime 1.5 gives pstep 0.5 and alpha 100, while nowTime 3
                // gives the start alpha.
                float pstep = hEndTime - Mathf.Min(nowTime - hEndTime, hEndTime);
                if (hEndTime == 0) perc = 1;
                else perc = (pstep / hEndTime);
            }
            v.a = ((byte)((EndAlpha - StartAlpha) * perc + StartAlpha));
            TargetStatus.Color = v;
        }
        protected override bool Initialize(string[] param)
        {
            if (param.Length < 3) return false;
            if (!CalculateParamTime(param[0], out EndTime)) return false;
            StartAlpha = TargetStatus.Color.a;
            EndAlpha = TargetStatus.Color.a;
            StartAlpha = CalculateParamByteAt(StartAlpha, param[1]);
            EndAlpha = CalculateParamByteAt(EndAlpha, param[2]);
            return true;
        }

        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_fade2>(stream);
        }

    }
}
