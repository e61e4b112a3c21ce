using DalraDor.Module;
using DalraDor.Module.DalraDor2;
using UnityEngine;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// CS2 scenes as TestFes plays them: message window, choices, backlog, skip and jump.
	/// </summary>
	public class Cs2Tests
	{
		private static Cs2Player Player
		{
			get { return ModuleDalraDor2.DalraDor2.cs2Player; }
		}

		private static Cs2Data Data
		{
			get { return Player.GetCs2Data(); }
		}

		private static string Page
		{
			get { return Player.GetTask().LabelBlocks.CurrentBlockName; }
		}

		private static void SystemMessage(Cs2Player.CommandMessageID id)
		{
			Player.ReceiveMessage(0xFFFF0003u, 0, (int)id);
		}

		/// <summary>
		/// Reads scene 0_02_06 up to its choice and takes the given one (0 or 1).
		/// </summary>
		private static void ReadToTheChoiceAndTake(int choice)
		{
			SaveLoadTests.NextPage();
			SaveLoadTests.NextPage();
			SaveLoadTests.NextPage();
			Assert.Equal(Cs2FlowManager.Flow.Select, Player.flowManager.GetCurrentFlow());
			// The choice screen's buttons: the first at 200, the second at 290 (y down).
			Engine.Click(640, choice == 0 ? 490 : 400);
			Engine.Frames(30);
		}

		[Fact]
		public void AScenePlaysItsTextTakesAChoiceAndEndsWithAnExitCode()
		{
			SaveLoadTests.StartScene("0_02_06");
			Assert.Equal("こんにちは。ここから物語が始まります。窓の外で風が鳴っている。", Data.messageWindow.currentMessage);
			Assert.Equal("葵", Data.messageWindow.currentName);

			SaveLoadTests.NextPage();
			Assert.Equal("この台詞には声があります。", Data.messageWindow.currentMessage);

			ReadToTheChoiceAndTake(1);
			Assert.Equal("0_02_06_b", Player.GetTask().LabelName);
			Assert.Equal("右の道を選びました。", Data.messageWindow.currentMessage);

			SaveLoadTests.NextPage();
			Assert.Equal("0_02_06_end", Player.GetTask().LabelName);
			Engine.Frames(60);
			Assert.Equal("雪が降ってきました。", Data.messageWindow.currentMessage);
			SaveLoadTests.NextPage();
			// The movie plays for two seconds before the last line.
			Engine.Frames(150);
			Assert.Equal("これでおしまいです。", Data.messageWindow.currentMessage);
			var task = Player.GetTask();
			Assert.Equal(-1, task.ExitCode);
			SaveLoadTests.NextPage();
			Assert.Equal(0, task.ExitCode);
			SaveLoadTests.EndScene(task);
		}

		/// <summary>
		/// Return held on a page whose text is all shown does not go on while it is held; its
		/// release goes on to the next page.
		/// </summary>
		[Fact]
		public void AHeldReturnGoesOnToTheNextPageOnlyWhenReleased()
		{
			TaskCs2Scene task = SaveLoadTests.StartScene("0_02_06");
			Engine.Click(640, 360);
			Input.SetKey(KeyCode.Return, true);
			Engine.Frames(30);
			Assert.Equal("0_02_06.1", Page);

			Input.SetKey(KeyCode.Return, false);
			Engine.Frames(30);
			Assert.Equal("0_02_06.2", Page);
			SaveLoadTests.EndScene(task);
		}

		/// <summary>
		/// The backlog lists the read lines newest first; returning to a line replays the scene up
		/// to its page.
		/// </summary>
		[Fact]
		public void TheBacklogListsLinesNewestFirstAndReturnsToOne()
		{
			SaveLoadTests.StartScene("0_02_06");
			SaveLoadTests.NextPage();
			SaveLoadTests.NextPage();
			Assert.Equal("0_02_06.3", Page);

			Engine.Key(KeyCode.PageUp);
			Engine.Frames(5);
			Assert.Equal(Cs2FlowManager.Flow.OpenLog, Player.flowManager.GetCurrentFlow());
			Cs2LogInfo log = Data.logInfo;
			Assert.Equal("どちらの道へ行きますか。", log.Log[0].message);
			Assert.Equal("この台詞には声があります。", log.Log[1].message);
			Assert.Equal(new[] { "v0001" }, log.Log[1].pcmlist);

			// The line of page 1 is the oldest: the log return index counts from it.
			GlobalData.Instance.globalVariableSet.IntVariable[519] = 0;
			global::DalraDor.Script.ScriptModelManager.Instance["FeScript"].FindTask("log").SetExitCode(-2);
			Engine.Frames(120);
			Assert.Equal(Cs2FlowManager.Flow.Scene, Player.flowManager.GetCurrentFlow());
			Assert.Equal("0_02_06.1", Page);
			SaveLoadTests.EndScene(Player.GetTask());
		}

		/// <summary>
		/// Read skip runs through read pages and stops at the first unread one (a page counts as
		/// read once it has been clicked past, the page on screen does not); a jump runs through
		/// read lines and stops at a choice.
		/// </summary>
		[Fact]
		public void SkipStopsAtUnreadTextAndAJumpStopsAtAChoice()
		{
			GlobalData.Instance.alreadyReadInformation.Import(new System.Collections.Generic.Dictionary<string, int>());
			SaveLoadTests.StartScene("0_02_06");
			SaveLoadTests.NextPage();
			SaveLoadTests.NextPage();
			SaveLoadTests.EndScene(Player.GetTask());

			SaveLoadTests.StartScene("0_02_06");
			SystemMessage(Cs2Player.CommandMessageID.SKIP);
			Engine.Frames(60);
			Assert.Equal("0_02_06.3", Page);
			Assert.False(Data.modeReadSkip);
			SaveLoadTests.NextPage();
			Engine.Click(640, 490);
			Engine.Frames(30);
			Assert.Equal("0_02_06_a", Player.GetTask().LabelName);
			SaveLoadTests.EndScene(Player.GetTask());

			SaveLoadTests.StartScene("0_02_06");
			SystemMessage(Cs2Player.CommandMessageID.JUMP);
			Engine.Frames(90);
			// The jump ends at the choice's page, and the choice opens.
			Assert.Equal("0_02_06.4", Page);
			Assert.Equal(Cs2FlowManager.Flow.Select, Player.flowManager.GetCurrentFlow());
			SaveLoadTests.EndScene(Player.GetTask());
		}

		/// <summary>
		/// A jump to a scene that does not exist is logged and ends the scene as "end" does.
		/// </summary>
		[Fact]
		public void AJumpToAMissingSceneLogsItAndEndsTheScene()
		{
			PythonTests.CopyData();
			TaskCs2Scene task = null;
			string log = Engine.Log(() => task = SaveLoadTests.StartScene("badjump"));
			Assert.Contains("cannot read no_such_scene", log);
			Assert.Equal(0, task.ExitCode);
			SaveLoadTests.EndScene(task);
		}
	}
}
