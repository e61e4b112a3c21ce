using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace DalraDor.Develop
{
	/// <summary>
	/// One message of the develop pipe, a protobuf-net contract: its name, its text parameters and
	/// named byte arrays (Datas), the latter holding strings as UTF-8 or a SaveBuffer's entries.
	/// </summary>
	[ProtoContract]
	public class PipedData
	{
		[ProtoMember(1)]
		public string Message { get; private set; }

		[ProtoMember(2)]
		public string[] Param { get; private set; } = new string[0];

		[ProtoMember(3)]
		public Dictionary<string, byte[]> Datas { get; private set; } = new Dictionary<string, byte[]>();

		/// <summary>
		/// For protobuf-net.
		/// </summary>
		private PipedData()
		{
		}

		public PipedData(string message)
		{
			this.Message = message;
		}

		/// <summary>
		/// The data of that name, or null when there is none.
		/// </summary>
		public byte[] this[string name]
		{
			get
			{
				byte[] data;
				this.Datas.TryGetValue(name, out data);
				return data;
			}
		}

		/// <summary>
		/// UTF-8, as SaveBuffer stores strings; a null string stores no entry.
		/// </summary>
		public void SetString(string name, string value)
		{
			if (value == null)
			{
				this.Datas.Remove(name);
				return;
			}
			this.Datas[name] = Encoding.UTF8.GetBytes(value);
		}

		/// <summary>
		/// Copies every entry of the buffer, under its key.
		/// </summary>
		public void FromSaveBuffer(global::DalraDor.File.SaveBuffer saveBuffer)
		{
			foreach (KeyValuePair<string, byte[]> entry in saveBuffer.DataBuffer)
			{
				this.Datas[entry.Key] = entry.Value;
			}
		}
	}
}
