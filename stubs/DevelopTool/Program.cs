// Stand-in for the develop tool, an editor program that serves the named pipe the game's
// DevelopClient connects to (SystemSetting.DevelopPipeName). Start it before the game:
//   dotnet run --project stubs/DevelopTool -- <pipe name>
// then type one message a line: "SceneSelect <label>" is sent as SendData (no reply);
// "RequestCurrentDir", "RequestGraphicInfo" or any other word, with its parameters, as SendRecv,
// and the reply is printed: its name, then each data entry as text, or its size when it is not text.
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using DalraDor.Develop;
using ProtoBuf;

namespace DevelopTool
{
	public static class Program
	{
		private static readonly Encoding StrictUtf8 = new UTF8Encoding(false, true);

		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: DevelopTool <pipe name>");
				return 2;
			}
			using (NamedPipeServerStream pipe = new NamedPipeServerStream(args[0], PipeDirection.InOut, 1))
			{
				Console.WriteLine("waiting for the game on pipe " + args[0]);
				pipe.WaitForConnection();
				Console.WriteLine("connected");
				try
				{
					string line;
					while (pipe.IsConnected && (line = Console.ReadLine()) != null)
					{
						string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
						if (words.Length > 0)
						{
							Send(pipe, words);
						}
					}
				}
				catch (IOException e)
				{
					Console.WriteLine("disconnected: " + e.Message);
				}
			}
			return 0;
		}

		private static void Send(Stream pipe, string[] words)
		{
			ToolMessage message = new ToolMessage { Message = words[0], Param = words.Skip(1).ToArray() };
			bool request = words[0] != "SceneSelect";
			pipe.WriteByte((byte)(request ? PipedCommon.DataStatus.SendRecv : PipedCommon.DataStatus.SendData));
			Serializer.SerializeWithLengthPrefix(pipe, message, PrefixStyle.Base128);
			pipe.Flush();
			if (!request)
			{
				Console.WriteLine("sent " + string.Join(" ", words));
				return;
			}
			ToolMessage reply = Serializer.DeserializeWithLengthPrefix<ToolMessage>(pipe, PrefixStyle.Base128);
			if (reply == null)
			{
				throw new IOException("no reply");
			}
			Print(reply);
		}

		private static void Print(ToolMessage reply)
		{
			Console.WriteLine(string.Join(" ", new[] { reply.Message }.Concat(reply.Param)));
			foreach (string name in reply.Datas.Keys.OrderBy(k => k, StringComparer.Ordinal))
			{
				byte[] data = reply.Datas[name];
				string text = null;
				try
				{
					text = StrictUtf8.GetString(data);
				}
				catch (ArgumentException)
				{
				}
				if (text != null && !text.Any(char.IsControl))
				{
					Console.WriteLine("  " + name + " = " + text);
				}
				else
				{
					Console.WriteLine("  " + name + " : " + data.Length + " bytes");
				}
			}
		}
	}
}
