using System.IO;
using DalraDor.Controller;
using DalraDor.Module;
using DalraDor.Module.DalraDor2;
using DalraDor.Value;
using UnityEngine;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// Save and load of a CS2 scene: slots, integrity, quick saves and the global data.
	/// </summary>
	public class SaveLoadTests
	{
		/// <summary>
		/// Starts a scene file as TestFes does.
		/// </summary>
		internal static TaskCs2Scene StartScene(string name)
		{
			Engine.Start();
			var task = (TaskCs2Scene)ModuleDalraDor2.DalraDor2.LoadScene(name);
			task.GetPlayer().StartScript(null);
			Engine.Frames(30);
			return task;
		}

		/// <summary>
		/// Ends the scene as a screen that started it does.
		/// </summary>
		internal static void EndScene(TaskCs2Scene task)
		{
			Cs2Player player = task.GetPlayer();
			player.Quit();
			player.Dispose();
			Engine.Frames(1);
		}

		/// <summary>
		/// To the next page: a click shows the rest of the text at once, the next goes on.
		/// </summary>
		internal static void NextPage()
		{
			Engine.Click(640, 360);
			Engine.Click(640, 360);
			Engine.Frames(30);
		}

		private static Variable<int> Globals
		{
			get { return GlobalData.Instance.globalVariableSet.IntVariable; }
		}

		private static CsGraphic Graphic(string key)
		{
			return GraphicManager.Instance[key];
		}

		[Fact]
		public void ALoadRestoresTheSavedScenePagePictureMusicAndVariables()
		{
			TaskCs2Scene task = StartScene("0_02_06");
			NextPage();
			Assert.Equal("0_02_06.2", task.LabelBlocks.CurrentBlockName);
			Globals[100] = 5;
			Globals[600] = 7;
			Assert.True(task.GetPlayer().Save(1));

			NextPage();
			Engine.Frames(30);
			Assert.Equal(700f, Graphic("cg 1").Status.Position.x);
			Globals[100] = 9;
			Globals[600] = 8;
			EndScene(task);

			Assert.True(ModuleDalraDor2.DalraDor2.LoadData(1));
			var loaded = (TaskCs2Scene)GlobalData.Instance.loadedSceneTask;
			loaded.GetPlayer().StartLoadScript(null);
			Engine.Frames(60);

			Assert.Equal("0_02_06", loaded.LabelName);
			Assert.Equal("0_02_06.2", loaded.LabelBlocks.CurrentBlockName);
			Assert.Equal("ch01", ((CsGraphicAtrasTexture)Graphic("cg 1")).FileName);
			Assert.Equal(400f, Graphic("cg 1").Status.Position.x);
			Assert.True(SoundController.Instance.CommandIsPlay("bgm 0"));
			Assert.Equal(5, Globals[100]);
			// Ints from 512 up are global data: a load keeps them.
			Assert.Equal(8, Globals[600]);
			EndScene(loaded);
		}
	}
}
