/*
 * Abstract base for the motions that end when their time runs out. It adds no fields or behaviour,
 * and its ProtoInclude tags let protobuf-net rebuild the right subclass on load.
 */
using DalraDor.Status;
using ProtoBuf;

namespace DalraDor.Motion
{
	/// <summary>
	/// 時間で終わるモーション
	/// </summary>
	[ProtoContract]
	[ProtoInclude(200 + 1, typeof(Motion_move))]
	[ProtoInclude(200 + 3, typeof(Motion_mscale))]
	[ProtoInclude(200 + 4, typeof(Motion_mrot))]
	[ProtoInclude(200 + 6, typeof(Motion_cfade))]
	[ProtoInclude(200 + 7, typeof(Motion_fade))]
	[ProtoInclude(200 + 9, typeof(Motion_mbase))]
	public abstract class CsMotionOneShot : CsMotion
	{
		protected CsMotionOneShot()
		{
		}

		/// <summary>
		/// The base constructor runs Initialize on param and sets IsValid before any subclass
		/// constructor body runs.
		/// </summary>
		protected CsMotionOneShot(CommonVisualStatusSet status, string[] param) : base(status, param)
		{
		}
	}
}
