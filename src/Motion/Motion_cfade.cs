/*
 * Fades the target's whole color, all four channels, from its color at setup to a color given in
 * the parameters. Unlike the offset-based motions, Lerp writes the absolute interpolated color on
 * each call, which replaces any other color change. The fields are saved for protobuf-net by
 * member tag. On the SerializeBuffer path they are written as byte arrays in a fixed order, and
 * the reader and the debug dump follow that order.
 */
using DalraDor.File;
using DalraDor.Status;
using ProtoBuf;
using System.IO;
using UnityEngine;

namespace DalraDor.Motion
{
    /// <summary>
    /// 渐变色彩动效
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 106, typeof(Motion_m2cfade))]
    public class Motion_cfade : CsMotionOneShot
    {
        [ProtoMember(1)]
        private Color32 StartColor;
        [ProtoMember(2)]
        private Color32 EndColor;

        public Motion_cfade() { }
        public Motion_cfade(CommonVisualStatusSet status, string[] param) : base(status, param) { }
        protected override void Lerp(float nowTime)
        {
            // Color32.Lerp clamps the fraction to 0..1, so times after EndTime hold EndColor.
            TargetStatus.Color = Color32.Lerp(StartColor, EndColor, nowTime / EndTime);
        }

        protected override bool Initialize(string[] param)
        {
            if (param.Length < 2) return false;
            if (!CalculateParamTime(param[0], out EndTime)) return false;
            StartColor = TargetStatus.Color;
            // The end color is built from the parameter entries starting at index 1, with
            // StartColor passed to the helper as its base.
            EndColor = GetParamColor32(StartColor, param, 1, 4);
            return true;
        }

        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_cfade>(stream);
        }

        protected override void Serialize(SerializeBuffer buffer)
        {
            base.Serialize(buffer);
            // The colors are written after the base fields, start then end. Deserialize and
            // DebugDeserialize read them in exactly this order, so all three methods must change
            // together.
            buffer.Write(StartColor.ToArray());
            buffer.Write(EndColor.ToArray());
        }

        protected override void Deserialize(SerializeBuffer buffer)
        {
            base.Deserialize(buffer);
            StartColor = new Color32().FromArray(buffer.Read<byte[]>());
            EndColor = new Color32().FromArray(buffer.Read<byte[]>());
        }

        protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
        {
            base.DebugDeserialize(buffer, text);
            // Each Read consumes the buffer just as Deserialize does, which keeps this dump
            // aligned with the fields that follow.
            text.Add($"" + strStartColor + " : " + new Color32().FromArray(buffer.Read<byte[]>()));
            text.Add($"" + strEndColor + " : " + new Color32().FromArray(buffer.Read<byte[]>()));
        }
    }
}
