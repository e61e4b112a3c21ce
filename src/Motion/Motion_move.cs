/*
 * Moves the target's Position in a straight line from where it was at setup to a point given in
 * the parameters. Position records the last interpolated point, and each Lerp call adds only the
 * difference to the target. Because of this, displacements from other code are added on top
 * instead of being overwritten. Fields are saved by protobuf-net tags or as float arrays through
 * SerializeBuffer.
 */
using DalraDor.File;
using DalraDor.Status;
using ProtoBuf;
using System.IO;
using UnityEngine;

namespace DalraDor.Motion
{
    /// <summary>
    /// 渐变移动动效
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200 + 101, typeof(Motion_m2move))]
    public class Motion_move : CsMotionOneShot
    {

        [ProtoMember(1)]
        private Vector3 StartPosition;
        [ProtoMember(2)]
        private Vector3 EndPosition;
        [ProtoMember(3)]
        private Vector3 Position;

        public Motion_move() { }
        public Motion_move(CommonVisualStatusSet status, string[] param) : base(status, param) { }

        protected override void Lerp(float nowTime)
        {
            Vector3 p;
            // Once the duration has passed, the remaining distance is added in one step. This
            // branch runs before the division, so a zero EndTime completes at once without
            // dividing.
            if (nowTime >= EndTime)
            {
                p = EndPosition - Position;
                TargetStatus.Position += p;
                Position = EndPosition;
                return;
            }
            // Example: moving from (0,0,0) to (10,0,0) over 2, a call at time 1 adds 5. A later
            // call at 2.3 takes the branch above and adds the last 5.
            Vector3 ipos = Vector3.Lerp(StartPosition, EndPosition, nowTime / EndTime);
            p = ipos - Position;
            Position = ipos;
            TargetStatus.Position += p;
        }

        protected override bool Initialize(string[] param)
        {
            if (param.Length < 2) return false;
            if (!CalculateParamTime(param[0], out EndTime)) return false;
            StartPosition = TargetStatus.Position;
            EndPosition = GetParamVector3(StartPosition, param, 1, 3);
            // Starting level with the target means the first step adds nothing extra.
            Position = StartPosition;
            return true;
        }

        protected override void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, this);
        }

        protected override CsMotion Deserialize(Stream stream)
        {
            return Serializer.Deserialize<Motion_move>(stream);
        }

        protected override void Serialize(SerializeBuffer buffer)
        {
            base.Serialize(buffer);
            // The order is start, end, current, and the readers below must match it.
            buffer.Write(StartPosition.ToArray());
            buffer.Write(EndPosition.ToArray());
            buffer.Write(Position.ToArray());
        }

        protected override void Deserialize(SerializeBuffer buffer)
        {
            base.Deserialize(buffer);
            StartPosition = new Vector3().FromArray(buffer.Read<float[]>());
            EndPosition = new Vector3().FromArray(buffer.Read<float[]>());
            Position = new Vector3().FromArray(buffer.Read<float[]>());
        }

        protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
        {
            base.DebugDeserialize(buffer, text);
            // Each Read advances the buffer, so these lines follow the same order as Deserialize.
            text.Add($"" + strStartPosition + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            text.Add($"" + strEndPosition + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
            text.Add($"" + strPosition + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
        }
    }
}
