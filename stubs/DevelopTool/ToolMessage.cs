// Stand-in for the develop tool's message: the same protobuf-net contract as the game's PipedData
// (name, text parameters, named byte arrays).
using System.Collections.Generic;
using ProtoBuf;

namespace DevelopTool
{
	[ProtoContract]
	public class ToolMessage
	{
		[ProtoMember(1)]
		public string Message { get; set; }

		[ProtoMember(2)]
		public string[] Param { get; set; } = new string[0];

		[ProtoMember(3)]
		public Dictionary<string, byte[]> Datas { get; set; } = new Dictionary<string, byte[]>();
	}
}
