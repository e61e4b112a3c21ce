/*
 * Abstract base for the curved scale motions, holding three scale vectors that protobuf-net saves
 * as members 1 to 3. Its SerializeBuffer overrides add the vectors after CsMotion's own fields.
 * Serialize, Deserialize and DebugDeserialize must keep the same layout: the base fields, then
 * Start, Delta and End, each as a float array.
 */
using DalraDor.File;
using DalraDor.Status;
using ProtoBuf;
using UnityEngine;

namespace DalraDor.Motion
{
	/// <summary>
	/// 曲線で拡大縮小するモーション: StartScale is the scale at the start, DeltaScale the change
	/// to reach and EndScale the change applied so far.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(200 + 61, typeof(Motion_ascalefs))]
	[ProtoInclude(200 + 63, typeof(Motion_ascalesf))]
	[ProtoInclude(200 + 65, typeof(Motion_ascaless))]
	public abstract class CsMotionOneShot_ascale : CsMotion
	{
		[ProtoMember(1)]
		protected Vector3 StartScale;
		[ProtoMember(2)]
		protected Vector3 DeltaScale;
		[ProtoMember(3)]
		protected Vector3 EndScale;

		protected CsMotionOneShot_ascale()
		{
		}

		protected CsMotionOneShot_ascale(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}

		/// <summary>
		/// The write order is Start, Delta, End.
		/// </summary>
		protected override void Serialize(SerializeBuffer buffer)
		{
			// The base fields go first, because Deserialize reads NowTime through isEnd before the
			// vectors.
			base.Serialize(buffer);
			buffer.Write(StartScale.ToArray());
			buffer.Write(DeltaScale.ToArray());
			buffer.Write(EndScale.ToArray());
		}

		protected override void Deserialize(SerializeBuffer buffer)
		{
			base.Deserialize(buffer);
			// Each Read takes the next array in the buffer, so these three lines must keep the
			// write order.
			StartScale = new Vector3().FromArray(buffer.Read<float[]>());
			DeltaScale = new Vector3().FromArray(buffer.Read<float[]>());
			EndScale = new Vector3().FromArray(buffer.Read<float[]>());
		}

		protected override void DebugDeserialize(SerializeBuffer buffer, SaveDebugText text)
		{
			// Walks the same layout as Deserialize but only writes text, leaving this motion's
			// fields unchanged.
			base.DebugDeserialize(buffer, text);
			text.Add(strStartScale + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
			text.Add(strDeltaScale + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
			text.Add(strEndScale + " : " + new Vector3().FromArray(buffer.Read<float[]>()));
		}
	}
}
