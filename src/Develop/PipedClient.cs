using System;
using System.IO;
using System.IO.Pipes;
using ProtoBuf;

namespace DalraDor.Develop
{
	/// <summary>
	/// The client end of a named pipe to the develop tool, which serves it. The constructor
	/// connects; each PipedData goes over the pipe as a length-prefixed protobuf-net payload.
	/// </summary>
	public class PipedClient
	{
		/// <summary>
		/// How long the constructor waits for the tool, in milliseconds, so a game started
		/// without the tool goes on after a short pause.
		/// </summary>
		private const int ConnectTimeout = 1000;

		public PipedClient(string pipeName)
		{
			this.pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
			try
			{
				this.pipeClient.Connect(ConnectTimeout);
			}
			catch (Exception e)
			{
				this.DebugMessage(string.Format("Connect failed : {0} : {1}", pipeName, e.Message));
				return;
			}
			this.pipe = this.pipeClient;
			this.IsConnect = true;
			this.DebugMessage(string.Format("Connected : {0}", pipeName));
		}

		public bool IsConnect { get; private set; }

		protected NamedPipeClientStream pipeClient { get; private set; }

		/// <summary>
		/// The stream the status bytes and messages go through.
		/// </summary>
		protected Stream pipe { get; private set; }

		/// <summary>
		/// Null at the end of the stream.
		/// </summary>
		protected PipedData ReadPipedData()
		{
			return Serializer.DeserializeWithLengthPrefix<PipedData>(this.pipe, PrefixStyle.Base128);
		}

		protected void WritePipedData(PipedData data)
		{
			Serializer.SerializeWithLengthPrefix(this.pipe, data, PrefixStyle.Base128);
			this.pipe.Flush();
		}

		protected virtual void DebugMessage(string msg)
		{
		}
	}
}
