/*
 * Named-pipe client that links the running game to an external develop tool. When the pipe is
 * connected at construction, a background thread loops, reading one status byte at a time. For
 * SendData it reads and handles a message without replying; for SendRecv it reads a message,
 * answers it and writes the answer back; any other value ends listening. Handlers can select a
 * script scene, report the data path or serialize graphic status. The loop also stops when End
 * clears the listen flag, when the pipe disconnects, or when a read or handler throws.
 */
using System.IO;
using System.IO.Pipes;
using System.Threading;
using DalraDor.File;
using DalraDor.Script;
using ProtoBuf;
using UnityEngine;

namespace DalraDor.Develop
{
	public class DevelopClient : PipedClient
	{
		public DevelopClient(string name) : base(name)
		{
			this.dalraDor = SingletonMonoBehaviour<DalraDor>.Instance;
			this.develop = this.dalraDor.Develop;
			this.sendEvent = new AutoResetEvent(false);
			this.Start();
		}

		private void Start()
		{
			// With no connection, no thread starts and the client stays idle.
			if (!base.IsConnect)
			{
				return;
			}
			this.thread = new System.Threading.Thread(new ThreadStart(this.ThreadMethod));
			// Marked as background so the thread does not keep the process alive at exit.
			this.thread.IsBackground = true;
			this.thread.Start();
		}

		public void End()
		{
			this.IsListen = false;
		}

		private void ThreadMethod()
		{
			this.DebugMessage("ThreadStart");
			// End only clears this flag, so a thread blocked in ReadByte keeps waiting until data
			// arrives or the pipe fails.
			this.IsListen = true;
			while (this.IsListen && this.pipeClient.IsConnected && this.Process())
			{
			}
			this.DebugMessage("ThreadEnd");
		}

		private bool Process()
		{
			PipedCommon.DataStatus dataStatus;
			try
			{
				// The first byte tells whether a payload follows and whether it needs a reply; any
				// value other than the two handled kinds stops the loop.
				dataStatus = (PipedCommon.DataStatus)this.pipe.ReadByte();
				PipedData pipedData = null;
				this.DebugMessage(string.Format("Process : {0}", dataStatus));
				switch (dataStatus)
				{
				case PipedCommon.DataStatus.SendData:
					pipedData = base.ReadPipedData();
					this.pipeClient.Flush();
					this.SendProcess(pipedData);
					break;
				case PipedCommon.DataStatus.SendRecv:
					pipedData = base.ReadPipedData();
					this.pipeClient.Flush();
					pipedData = this.SendWithReadProcess(pipedData);
					// The reply goes back on the same pipe before the next status byte is read.
					base.WritePipedData(pipedData);
					// Draining is Windows-only; elsewhere it throws, which would end the loop.
					if (System.OperatingSystem.IsWindows()) this.pipeClient.WaitForPipeDrain();
					break;
				default:
					this.IsListen = false;
					this.EndProcess();
					break;
				}
				this.DebugMessage("ProcessEnd");
			}
			catch
			{
				// Any exception, whether from the pipe or from a handler, is treated as a
				// disconnect and ends the thread loop.
				this.DebugMessage("Disconnected");
				return false;
			}
			return true;
		}

		protected virtual void SendProcess(PipedData data)
		{
			string message = data.Message;
			string[] param = data.Param;
			// Only SceneSelect is acted on, with param[0] as the label name; other messages are
			// ignored.
			if (message != null && message == "SceneSelect")
			{
				this.SceneSelect(param[0]);
			}
		}

		protected virtual PipedData SendWithReadProcess(PipedData data)
		{
			string message = data.Message;
			_ = data.Param;
			if (message != null && message == "RequestCurrentDir")
			{
				return this.RequestCurrentDir();
			}
			if (message != null && message == "RequestGraphicInfo")
			{
				return this.RequestGraphicStatus();
			}
			// Unknown requests still get a reply, so the tool waiting on a SendRecv is always
			// answered.
			return new PipedData("Receive Data");
		}

		protected virtual void EndProcess()
		{
		}

		protected override void DebugMessage(string msg)
		{
			Debug.Log(msg);
		}

		/// <summary>
		/// Returns default(T) both when the named entry is missing and when protobuf
		/// deserialization fails, so callers cannot tell the two apart.
		/// </summary>
		public T Deserialize<T>(string name, PipedData pipedData)
		{
			byte[] bytes;
			if (!pipedData.Datas.TryGetValue(name, out bytes))
			{
				return default(T);
			}
			try
			{
				using (Stream stream = new MemoryStream(bytes))
				{
					stream.Seek(0L, SeekOrigin.Begin);
					return Serializer.Deserialize<T>(stream);
				}
			}
			catch
			{
			}
			return default(T);
		}

		private void SceneSelect(string name)
		{
			// Runs on the pipe thread; an unknown label name is ignored, and a found label is only
			// queued through SelectScene for the main loop.
			LabelInfo labelInfo = this.develop.CurrentScriptModel.LoaderModel.LabelManager.FindLabel(name);
			if (labelInfo == null)
			{
				return;
			}
			SingletonMonoBehaviour<DalraDor>.Instance.SelectScene(labelInfo);
		}

		private PipedData RequestCurrentDir()
		{
			string currentDataPath = PackageManager.CurrentDataPath;
			PipedData pipedData = new PipedData("CurrentDir");
			pipedData.SetString("dir", currentDataPath);
			return pipedData;
		}

		private PipedData RequestGraphicStatus()
		{
			GraphicManager graphicManager = KeyManager<GraphicManager, CsGraphic>.Instance;
			global::DalraDor.File.SaveBuffer saveBuffer = new global::DalraDor.File.SaveBuffer();
			// Graphic manager state is written into a save buffer, and that buffer is copied into
			// the reply.
			saveBuffer.OnSaveDataProcess(graphicManager, false);
			PipedData pipedData = new PipedData("GraphicStatus");
			pipedData.FromSaveBuffer(saveBuffer);
			return pipedData;
		}

		private bool IsListen;

		private System.Threading.Thread thread;

		private DevelopBase develop;

		private AutoResetEvent sendEvent;

		private DalraDor dalraDor;
	}
}
