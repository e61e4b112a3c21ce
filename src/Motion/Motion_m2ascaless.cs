using DalraDor.Status;
using ProtoBuf;

namespace DalraDor.Motion
{
	/// <summary>
	/// Motion_ascaless as the motion table creates it: saved through SerializeBuffer.
	/// </summary>
	[ProtoContract]
	public class Motion_m2ascaless : Motion_ascaless
	{
		public Motion_m2ascaless() { }
		public Motion_m2ascaless(CommonVisualStatusSet status, string[] param) : base(status, param) { }

		protected override bool IsSerializeBuffer { get { return true; } }
	}
}
