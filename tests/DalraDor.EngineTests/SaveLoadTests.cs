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

		/// <summary>
		/// The page plays again from where it began, so the variables and string table saved are
		/// those it began with, not a change made on it.
		/// </summary>
		[Fact]
		public void ALoadRestoresTheSavedScenePagePictureMusicAndVariables()
		{
			TaskCs2Scene task = StartScene("0_02_06");
			Globals[100] = 5;
			GlobalData.Instance.stringVariable.SetVariable(1, "a");
			NextPage();
			Assert.Equal("0_02_06.2", task.LabelBlocks.CurrentBlockName);
			Globals[100] = 6;
			GlobalData.Instance.stringVariable.SetVariable(1, "b");
			Globals[600] = 7;
			Assert.True(task.GetPlayer().Save(1));
			Assert.Equal(6, Globals[100]);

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
			Assert.Equal("a", GlobalData.Instance.stringVariable.GetVariable(1));
			// Ints from 512 up are global data: a load keeps them.
			Assert.Equal(8, Globals[600]);
			EndScene(loaded);
		}

		private static string SaveFile(int no)
		{
			return ModuleDalraDor2.DalraDor2.SaveManager.SaveFolderPath + string.Format("savedata{0:D4}.dat", no);
		}

		/// <summary>
		/// A save whose bytes were altered, or whose game data no longer matches its checksum, is
		/// refused.
		/// </summary>
		[Fact]
		public void AnAlteredSaveOrAChecksumMismatchIsRefused()
		{
			TaskCs2Scene task = StartScene("0_02_06");
			Assert.True(task.GetPlayer().Save(2));
			Assert.True(task.GetPlayer().Save(3));
			EndScene(task);
			Assert.NotNull(ModuleDalraDor2.DalraDor2.SaveManager.PreviewLoad(2));

			byte[] bytes = System.IO.File.ReadAllBytes(SaveFile(2));
			bytes[bytes.Length - 1] ^= 0xFF;
			System.IO.File.WriteAllBytes(SaveFile(2), bytes);
			Assert.Null(ModuleDalraDor2.DalraDor2.SaveManager.PreviewLoad(2));
			Assert.False(ModuleDalraDor2.DalraDor2.LoadData(2));

			// A well-formed file whose game data was changed after its checksum was taken.
			var file = new global::DalraDor.Utility.BinaryFile(SaveFile(3));
			SaveDataCS2 data;
			using (var stream = new MemoryStream(file.LoadWithHash(null)))
			{
				data = ProtoBuf.Serializer.Deserialize<SaveDataCS2>(stream);
			}
			data.GameSaveData[0] ^= 0xFF;
			using (var stream = new MemoryStream())
			{
				ProtoBuf.Serializer.Serialize(stream, data);
				file.SaveWithHash(stream, null);
			}
			Assert.Null(ModuleDalraDor2.DalraDor2.SaveManager.PreviewLoad(3));
		}

		/// <summary>
		/// Quick save writes the next quick slot; quick load goes back to it from a later page,
		/// with a picture removed since then.
		/// </summary>
		[Fact]
		public void QuickLoadReturnsToTheQuickSavedPage()
		{
			TaskCs2Scene task = StartScene("0_02_06");
			NextPage();
			int slot = ModuleDalraDor2.DalraDor2.saveInformation.nextQuickNo;
			task.GetPlayer().ReceiveMessage(0xFFFF0003u, 0, (int)Cs2Player.CommandMessageID.QSAVE);
			Assert.True(ModuleDalraDor2.DalraDor2.SaveManager.IsExistSaveFile(slot));
			Assert.True(task.GetPlayer().GetCs2Data().canQLoad);

			NextPage();
			Assert.Equal("0_02_06.3", task.LabelBlocks.CurrentBlockName);
			GraphicController.Instance.CommandRemove("cg 1");
			task.GetPlayer().ReceiveMessage(0xFFFF0003u, 0, (int)Cs2Player.CommandMessageID.QLOAD);
			Engine.Frames(90);
			Cs2Player player = ModuleDalraDor2.DalraDor2.cs2Player;
			Assert.Equal(Cs2FlowManager.Flow.Scene, player.flowManager.GetCurrentFlow());
			Assert.Equal("0_02_06.2", player.GetTask().LabelBlocks.CurrentBlockName);
			Assert.Equal("ch01", ((CsGraphicAtrasTexture)Graphic("cg 1")).FileName);
			EndScene(player.GetTask());
		}

		/// <summary>
		/// A colour box shown on an earlier page than the saved one is built again by the load, at
		/// its size, in its colour, shown.
		/// </summary>
		[Fact]
		public void ALoadBuildsAgainAColourBoxOfAnEarlierPage()
		{
			TaskCs2Scene task = EffectsTests.StartScene("boxsave", "cg 3 colorbox 255 0 0 128 200 100\ncg 3 disp 1\n【葵】一。\n#600 = 2\n【葵】二。\n#600 = 3\n【葵】三。\n");
			NextPage();
			task.GetPlayer().ReceiveMessage(0xFFFF0003u, 0, (int)Cs2Player.CommandMessageID.QSAVE);
			NextPage();
			task.GetPlayer().ReceiveMessage(0xFFFF0003u, 0, (int)Cs2Player.CommandMessageID.QLOAD);
			Engine.Frames(90);
			Cs2Player player = ModuleDalraDor2.DalraDor2.cs2Player;
			Assert.Equal("boxsave.2", player.GetTask().LabelBlocks.CurrentBlockName);
			var box = (CsGraphicAtrasTexture)Graphic("cg 3");
			Assert.Equal(new Vector2(200, 100), box.boxSize);
			GameObject mesh = box.GraphicImageGameObject.transform.GetChild(0).gameObject;
			Assert.True(mesh.activeInHierarchy);
			Assert.Equal(new Color(1f, 0f, 0f, 128 / 255f), mesh.GetComponent<MeshRenderer>().material.color);
			EndScene(player.GetTask());
		}

		/// <summary>
		/// Read pages and viewed pictures go into the global save and come back from it.
		/// </summary>
		[Fact]
		public void GlobalDataKeepsReadPagesAndViewedPicturesAcrossARestart()
		{
			StartScene("0_02_06_a");
			NextPage();
			EndScene(ModuleDalraDor2.DalraDor2.cs2Player.GetTask());
			Assert.True(ModuleDalraDor2.DalraDor2.SaveGlobalData());

			GlobalData global = GlobalData.Instance;
			global.alreadyReadInformation.Import(new System.Collections.Generic.Dictionary<string, int>());
			global.alreadyViewedImageList.Import(new System.Collections.Generic.List<string>());
			Assert.False(global.alreadyReadInformation.IsAlreadyRead("0_02_06_a", 1));
			Assert.False(global.alreadyViewedImageList.IsRegist("ev01"));

			Assert.True(ModuleDalraDor2.DalraDor2.SaveManager.LoadGlobal());
			Assert.True(global.alreadyReadInformation.IsAlreadyRead("0_02_06_a", 1));
			Assert.True(global.alreadyViewedImageList.IsRegist("ev01"));
		}
	}
}
