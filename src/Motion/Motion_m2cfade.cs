using DalraDor.Status;
using ProtoBuf;

namespace DalraDor.Motion
{
	/// <summary>
	/// Motion_cfade as the motion table creates it: saved through SerializeBuffer.
	/// </summary>
	[ProtoContract]
	public class Motion_m2cfade : Motion_cfade
	{
		public Motion_m2cfade() { }
		public Motion_m2cfade(CommonVisualStatusSet status, string[] param) : base(status, param) { }

		protected override bool IsSerializeBuffer { get { return true; } }
	}
}
