using System.Diagnostics;
using System.IO;
using DalraDor.Module;
using DalraDor.Module.DalraDor2;
using DalraDor.Module.FeScript;
using DalraDor.Script;
using UnityEngine;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// The start (DalraDor): what Awake and Start set up, the resolution event, and the quit.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void StartBuildsTheLayerSetsBothVramsAndBothModules()
		{
			Engine.Start();

			LayerSetManager layerSets = LayerSetManager.Instance;
			Assert.NotNull(layerSets.DefaultVisual2DLayerSet);
			Assert.NotNull(layerSets.DefaultVisual3DLayerSet);
			Assert.NotNull(layerSets.DefaultNovelLayerSet);
			Assert.NotNull(layerSets.DefaultUILayerSet);
			Assert.NotNull(layerSets.DefaultFesLayerSet);
			Assert.Same(SystemData.Instance.CurrentVram, VramManager.Instance["game"]);
			Assert.Same(SystemData.Instance.SystemVram, VramManager.Instance["system"]);
			Assert.True(DalraDor.Instance.isModuleInitialized);
			Assert.NotNull(ModuleManager.Instance.GetModule<ModuleDalraDor2>());
			Assert.NotNull(ModuleManager.Instance.GetModule<ModuleFeScript>());
			Assert.IsType<TaskCs2Scene>(ScriptModelManager.Instance["DalraDorScene"].TaskModel);
			Assert.IsType<TaskFeScript>(ScriptModelManager.Instance["FeScript"].TaskModel);
		}

		[Fact]
		public void AChangeOfScreenSizeFiresTheResolutionEventWithBothSizes()
		{
			Engine.Start();
			ResolutionEventArgs fired = null;
			System.EventHandler<ResolutionEventArgs> handler = (sender, e) => fired = e;
			DalraDorEvent.Instance.AddResolutionEvent(handler);
			try
			{
				Screen.SetResolution(1920, 1080, false);
				Engine.Frames(1);
				Assert.Equal(new Vector2Int(1920, 1080), fired.newScreenSize);
				Assert.Equal(new Vector2Int(1280, 720), fired.oldScreenSize);
				Assert.Equal(new Vector2Int(1920, 1080), SystemData.Instance.WindowResolution);
			}
			finally
			{
				Screen.SetResolution(1280, 720, false);
				Engine.Frames(1);
				DalraDorEvent.Instance.RemoveResolutionEvent(handler);
			}
		}

		/// <summary>
		/// Through the host example: quit runs OnApplicationQuit, which writes the user copies of
		/// the config and the global save into the save folder.
		/// </summary>
		[Fact]
		public void QuitWritesTheConfigCopiesAndTheGlobalSave()
		{
			Engine.Start();
			string game = Path.Combine(Path.GetTempPath(), "dalrador-quit-" + System.Guid.NewGuid().ToString("N"));
			Engine.CopyFolder(Path.Combine(Engine.GameFolder, "DalraDor"), Path.Combine(game, "DalraDor"));
			string persistent = Path.Combine(game, "persistent");
			RunHost(game, "TestObject", "frames 3\nquit\n");

			Assert.True(System.IO.File.Exists(Path.Combine(persistent, "SoundConfig.json")));
			Assert.True(System.IO.File.Exists(Path.Combine(persistent, "TextConfig.json")));
			Assert.True(System.IO.File.Exists(Path.Combine(persistent, "savedatageneral.dat")));
		}

		/// <summary>
		/// Through the host example, with no config/SaveConfig.json packaged: the start goes on
		/// with the persistent folder as the save folder, shows the title and writes the global
		/// save there.
		/// </summary>
		[Fact]
		public void AStartWithNoSaveConfigShowsTheTitleAndSavesInThePersistentFolder()
		{
			Engine.Start();
			string game = Path.Combine(Path.GetTempPath(), "dalrador-nosave-" + System.Guid.NewGuid().ToString("N"));
			Engine.CopyFolder(Path.Combine(Engine.GameFolder, "DalraDor"), Path.Combine(game, "DalraDor"));
			System.IO.File.Delete(Path.Combine(game, "DalraDor", "config", "SaveConfig.json"));

			string output = RunHost(game, "TestHappiness2", "frames 30\ndump\nquit\n");
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("texture=title_bg.png", output);
			Assert.True(System.IO.File.Exists(Path.Combine(game, "persistent", "savedatageneral.dat")));
		}

		/// <summary>
		/// Runs the host example on a game folder with the given boot component and input, and
		/// returns what it wrote to standard output.
		/// </summary>
		private static string RunHost(string game, string boot, string input)
		{
			var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(System.AppContext.BaseDirectory, "Player.dll")}\" \"{game}\" {boot}")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			using (Process player = Process.Start(start))
			{
				player.StandardInput.Write(input);
				player.StandardInput.Close();
				string output = player.StandardOutput.ReadToEnd();
				Assert.True(player.WaitForExit(60000));
				return output;
			}
		}
	}
}
