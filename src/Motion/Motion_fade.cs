/*
 * Fades only the alpha channel of the target's color between two byte values taken from the
 * parameters; red, green and blue are kept as they are on each call. Both alphas default to the
 * current alpha before the parameters are applied. Motion_fade2 derives from this class and reuses
 * its fields and buffer serialization.
 */
using DalraDor.File;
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
    [ProtoInclude(200 + 8, typeof(Motion_fade2))]
    [ProtoInclude(200 + 107, typeof(Motion_m2fade))]
    public class Motion_fade : CsMotionOneShot
    {
        /// <summary>
        /// Protected so that Motion_fade2 can build its own curve from the same values.
        /// </summary>
        [ProtoMember(1)]
        protected byte StartAlpha;
        [ProtoMember(2)]
        protected byte EndAlpha;

        public Motion_fade() { }

        public Motion_fade(CommonVisualStatusSet status, string[] param) : base(status, param) { }
        protected override void Lerp(float nowTime)
        {
            Color32 v = TargetStatus.Color;
            // Mathf.Lerp clamps the fraction and the cast truncates: going from 0 to 255, half
            // time gives 127.5, which is stored as 127.
            v.a = (byte)Mathf.Lerp(StartAlpha, EndAlpha, nowTime / EndTime);
            TargetStatus.Color = v;
        }

        protected override bool Initialize(string[] param)
        {
            // Requires a time, a start alpha and an end alpha.
            if (param.Length < 3) return false;
            if (!CalculateParamTime(param[0], out EndTime)) return false;
            StartAlpha = TargetStatus.Color.a;
            EndAlpha = TargetStatus.Color.a;
            // Each alpha is parsed with the current alpha passed in as its base value.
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
            return Serializer.Deserialize<Motion_fade>(stream);
        }

        protected override void Serialize(SerializeBuffer buffer)
        {
            base.Serialize(buffer);
            // Two single bytes follow the base fields. Deserialize and DebugDeserialize must read
            // them in the same order.
            buffer.Write(StartAlpha);
            buffer.Write(EndAlpha);
        }

        protected override void Deserialize(SerializeBuffer buffer)
        {
            base.Deserialize(buffer);
            StartAlpha = buffer.Read<byte>();
            EndAlpha = buffer.Read<byte>();
        }

        protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
        {
            base.DebugDeserialize(buffer, text);
            text.Add($"" + strStartAlpha + " : " + buffer.Read<byte>());
            text.Add($"" + strEndAlpha + " : " + buffer.Read<byte>());
        }
    }
}
