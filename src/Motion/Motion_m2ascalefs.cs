using DalraDor.Status;
using ProtoBuf;

namespace DalraDor.Motion
{
	/// <summary>
	/// Motion_ascalefs as the motion table creates it: saved through SerializeBuffer.
	/// </summary>
	[ProtoContract]
	public class Motion_m2ascalefs : Motion_ascalefs
	{
		public Motion_m2ascalefs() { }
		public Motion_m2ascalefs(CommonVisualStatusSet status, string[] param) : base(status, param) { }

		protected override bool IsSerializeBuffer { get { return true; } }
	}
}
