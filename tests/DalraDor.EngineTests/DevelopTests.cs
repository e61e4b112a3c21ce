using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.Develop;
using DalraDor.Script;
using Player;
using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// The develop tools: the pipe client as the develop tool drives it, and the scene list and
	/// the inspector as the host's scene holds them.
	/// </summary>
	public class DevelopTests
	{
		/// <summary>The develop tool's side of a PipedData.</summary>
		[ProtoContract]
		private class ToolMessage
		{
			[ProtoMember(1)]
			public string Message { get; set; }

			[ProtoMember(2)]
			public string[] Param { get; set; } = new string[0];

			[ProtoMember(3)]
			public Dictionary<string, byte[]> Datas { get; set; } = new Dictionary<string, byte[]>();
		}

		private static ToolMessage Send(Stream pipe, PipedCommon.DataStatus status, string message, params string[] param)
		{
			pipe.WriteByte((byte)status);
			Serializer.SerializeWithLengthPrefix(pipe, new ToolMessage { Message = message, Param = param }, PrefixStyle.Base128);
			pipe.Flush();
			return status == PipedCommon.DataStatus.SendRecv ? Serializer.DeserializeWithLengthPrefix<ToolMessage>(pipe, PrefixStyle.Base128) : null;
		}

		/// <summary>The engine with the labels of its scene model read.</summary>
		private static void StartWithLabels()
		{
			Engine.Start();
			LabelManager labels = DalraDor.Instance.Develop.CurrentScriptModel.LoaderModel.LabelManager;
			for (int i = 0; i < 300 && !labels.IsOK; i++)
			{
				Engine.Frames(1);
			}
			Assert.True(labels.IsOK);
		}

		[Fact]
		public void ThePipeClientJumpsToASelectedLabelOnTheNextFrameAndAnswersBothRequests()
		{
			StartWithLabels();
			GraphicController.Instance.CommandLoad("cg 1", "ch01");
			string name = "dalrador-test-" + Guid.NewGuid().ToString("N");
			LabelInfo selected = null;
			Action<DevelopEventArgs> handler = e => selected = e.LabelInfo;
			DevelopBase.EventSelectScene += handler;
			try
			{
				using (var server = new NamedPipeServerStream(name, PipeDirection.InOut, 1))
				{
					// As the engine starts it: SystemSetting names the pipe.
					Task connected = server.WaitForConnectionAsync();
					ConfigData.Instance.systemSetting.DevelopPipeName = name;
					DevelopManager.Instance.Initialize(DalraDor.Instance.Develop);
					Assert.True(connected.Wait(5000));

					Send(server, PipedCommon.DataStatus.SendData, "SceneSelect", "0_02_06_a");
					// The pipe thread handles one exchange after the other: once this reply is in,
					// the scene select has been queued.
					ToolMessage dir = Send(server, PipedCommon.DataStatus.SendRecv, "RequestCurrentDir");
					Assert.Equal("CurrentDir", dir.Message);
					Assert.Equal(Path.Combine(Engine.GameFolder, "DalraDor"), Encoding.UTF8.GetString(dir.Datas["dir"]));
					Assert.Null(selected);
					Engine.Frames(1);
					Assert.Equal("0_02_06_a", selected.SceneName);

					ToolMessage graphics = Send(server, PipedCommon.DataStatus.SendRecv, "RequestGraphicInfo");
					Assert.Equal("GraphicStatus", graphics.Message);
					Assert.Equal(GraphicManager.Instance.Keys.OrderBy(k => k), graphics.Datas.Keys.OrderBy(k => k));
					Assert.Contains("cg 1", graphics.Datas.Keys);
				}
			}
			finally
			{
				DevelopManager.Instance.End();
				ConfigData.Instance.systemSetting.DevelopPipeName = "";
				DevelopBase.EventSelectScene -= handler;
				GraphicController.Instance.CommandRemove("cg 1");
			}
		}

		[Fact]
		public void ALabelClickedInTheSceneListRaisesEventSelectSceneWithIt()
		{
			StartWithLabels();
			var canvas = new GameObject("Canvas");
			SceneSelectView view = ScenePanels.BuildSceneList(canvas.transform);
			LabelInfo selected = null;
			Action<DevelopEventArgs> handler = e => selected = e.LabelInfo;
			DevelopBase.EventSelectScene += handler;
			try
			{
				// The list is made on its second Update, its rows' buttons on their Start.
				Engine.Frames(3);
				Assert.Equal(new[] { "0_02_06", "0_02_06_a", "0_02_06_b", "0_02_06_end" }, view.Contents.Select(c => c.Text));

				view.Contents.Single(c => c.Text == "0_02_06_b").GetComponent<Button>().onClick.Invoke();
				Assert.Equal("0_02_06_b", selected.SceneName);
			}
			finally
			{
				DevelopBase.EventSelectScene -= handler;
				DalraDorEvent.Instance.RemoveResolutionEvent(view.OnChangeResolution);
				LayerInputManager.Instance.RemoveLayer(view.LayerInput);
				UnityEngine.Object.Destroy(canvas);
				Engine.Frames(1);
			}
		}

		/// <summary>
		/// Through the host example's title boot (TestHappiness2), in a process of its own: a row
		/// of the scene list plays its scene from the title, and the scene's end brings the title
		/// back, whose Start plays the game's scene.
		/// </summary>
		[Fact]
		public void ASceneListRowPlaysItsSceneFromTheTitleWhoseEndBringsTheTitleBack()
		{
			Engine.Start();
			string game = Path.Combine(Path.GetTempPath(), "dalrador-select-" + Guid.NewGuid().ToString("N"));
			Engine.CopyFolder(Path.Combine(Engine.GameFolder, "DalraDor"), Path.Combine(game, "DalraDor"));
			var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Player.dll")}\" \"{game}\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
			};
			string log;
			using (Process player = Process.Start(start))
			{
				// The row 0_02_06_end at (70, 650); a click past each of its two pages (a movie
				// between them); then the title's Start at (640, 290).
				player.StandardInput.Write("frames 10\nclick 70 650\nframes 120\nclick 640 400\nframes 300\nclick 640 400\nframes 60\nclick 640 290\nframes 60\nquit\n");
				player.StandardInput.Close();
				log = player.StandardOutput.ReadToEnd();
				Assert.True(player.WaitForExit(60000));
			}

			int end = log.IndexOf("これでおしまいです。");
			Assert.True(log.IndexOf("雪が降ってきました。") >= 0 && end > 0);
			Assert.True(log.IndexOf("こんにちは。ここから物語が始まります。") > end);
		}

		/// <summary>
		/// Shown by its toggle, the inspector edits the target chosen by its buttons; hidden again,
		/// it puts back the status it found.
		/// </summary>
		[Fact]
		public void AnEditInTheInspectorChangesTheTargetsVisualStatusUntilItIsHidden()
		{
			Engine.Start();
			GraphicController.Instance.CommandLoad("cg 1", "ch01");
			GraphicController.Instance.CommandPosition("cg 1", new Vector3(400, 60, 0));
			var canvas = new GameObject("Canvas");
			VisualStatusView view = ScenePanels.BuildInspector(canvas.transform);
			Transform panel = view.transform;
			try
			{
				canvas.transform.Find("Inspector").GetComponent<Button>().onClick.Invoke();
				Engine.Frames(1);
				panel.Find("CG").GetComponent<Button>().onClick.Invoke();
				panel.Find("Bank 1").GetComponent<Button>().onClick.Invoke();
				Assert.Equal("CG 1", view.ViewText.text);
				Assert.Equal("ch01", view.ViewFile.text);
				InputField x = panel.Find("Position/PositionX").GetComponent<InputField>();
				Assert.Equal("400", x.text);

				x.text = "100";
				x.onEndEdit.Invoke(x.text);
				Assert.Equal(new Vector3(100, 60, 0), GraphicManager.Instance["cg 1"].VisualStatusSet.Now.Position);

				canvas.transform.Find("Inspector").GetComponent<Button>().onClick.Invoke();
				Assert.False(panel.gameObject.activeSelf);
				Assert.Equal(new Vector3(400, 60, 0), GraphicManager.Instance["cg 1"].VisualStatusSet.Now.Position);
			}
			finally
			{
				DalraDorEvent.Instance.RemoveResolutionEvent(view.OnChangeResolution);
				UnityEngine.Object.Destroy(canvas);
				GraphicController.Instance.CommandRemove("cg 1");
				Engine.Frames(1);
			}
		}
	}
}
