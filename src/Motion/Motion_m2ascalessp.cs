using DalraDor.Status;
using ProtoBuf;

namespace DalraDor.Motion
{
	/// <summary>
	/// Motion_ascalessp as the motion table creates it: saved through SerializeBuffer.
	/// </summary>
	[ProtoContract]
	public class Motion_m2ascalessp : Motion_ascalessp
	{
		public Motion_m2ascalessp() { }
		public Motion_m2ascalessp(CommonVisualStatusSet status, string[] param) : base(status, param) { }

		protected override bool IsSerializeBuffer { get { return true; } }
	}
}
