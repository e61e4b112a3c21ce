using DalraDor.Status;
using ProtoBuf;

namespace DalraDor.Motion
{
	/// <summary>
	/// Motion_ascalesfp as the motion table creates it: saved through SerializeBuffer.
	/// </summary>
	[ProtoContract]
	public class Motion_m2ascalesfp : Motion_ascalesfp
	{
		public Motion_m2ascalesfp() { }
		public Motion_m2ascalesfp(CommonVisualStatusSet status, string[] param) : base(status, param) { }

		protected override bool IsSerializeBuffer { get { return true; } }
	}
}
