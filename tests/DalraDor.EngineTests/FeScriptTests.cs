using System;
using System.IO;
using DalraDor.Module;
using DalraDor.Module.FeScript;
using DalraDor.Value;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// FeScript screens run through the module as TestHappiness2 starts its title: objects,
	/// handlers, branches, exit codes and child scripts.
	/// </summary>
	public class FeScriptTests
	{
		/// <summary>
		/// Copies the test's script (Data/fes) into the engine's game copy and starts it as
		/// TestHappiness2 starts "flow".
		/// </summary>
		private static TaskFeScript StartScript(string name, string child = null)
		{
			Engine.Start();
			foreach (string file in new[] { name, child })
			{
				if (file == null)
				{
					continue;
				}
				System.IO.File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "fes", file + ".fes"),
					Path.Combine(Engine.GameFolder, "DalraDor", "fes", file + ".fes"), true);
			}
			var task = (TaskFeScript)ModuleFeScript.FeScript.LoadScript(name, null);
			task.fesPlayer.Initialize(SystemData.ReferenceVram.Game, 1000);
			task.fesPlayer.Start();
			return task;
		}

		private static Variable<int> Globals
		{
			get { return GlobalData.Instance.globalVariableSet.IntVariable; }
		}

		[Fact]
		public void AClickOnAButtonRunsItsPushHandlerWhoseExitCodeEndsTheScript()
		{
			TaskFeScript task = StartScript("test_button");
			try
			{
				FeScriptPlayer player = task.fesPlayer;
				Assert.Equal(-1, task.ExitCode);
				Engine.Frames(2);
				Assert.Equal(-1, task.ExitCode);

				// btn[1] is at 100,200 (240x60) from the top left: its centre in Unity's screen
				// coordinates is 220, 720 - 230.
				Engine.Click(220, 490);
				// The input manager, which updates after the scripts, holds the press one frame
				// and takes the release the next, so the button sees the release two frames on.
				Engine.Frames(2);

				Assert.Equal(6, task.ExitCode);
				Assert.Equal(10, Globals[600]);
				Assert.Equal(40, Globals[601]);
				Assert.False(player.fesButtonManager.IsEnable(player.objectManager.GetObject("btn", 0)));
				Assert.True(player.fesButtonManager.IsEnable(player.objectManager.GetObject("btn", 1)));
			}
			finally
			{
				task.EndTask();
				Engine.Frames(1);
			}
		}

		/// <summary>
		/// A push handler that waits ends there: the main script goes on from its own line, not
		/// from the handler's line after the wait; the focus the pointer gives the button first,
		/// which has no handler, leaves the main script's wait as it was too.
		/// </summary>
		[Fact]
		public void AHandlerThatWaitsReturnsTheMainScriptToWhereItWas()
		{
			UnityEngine.Input.mousePosition = UnityEngine.Vector3.zero;
			TaskFeScript task = StartScript("test_handler_wait");
			try
			{
				Engine.Frames(1);
				// btn is at 100,100 (240x60) from the top left.
				UnityEngine.Input.mousePosition = new UnityEngine.Vector3(220, 590, 0);
				Engine.Frames(1);
				Engine.Click(220, 590);
				Engine.Frames(12);

				Assert.Equal(7, Globals[602]);
				Assert.Equal(1, task.ExitCode);
			}
			finally
			{
				task.EndTask();
				Engine.Frames(1);
			}
		}

		/// <summary>
		/// Lines that once stopped the script or sent it back run on to its exit code: a line with
		/// only an object's name and a text with "$str" but no number (test_lines, 3); a single-line
		/// if whose condition fails after a single-line else, which ends the label's if/else scan,
		/// steps to the next line, not back to the label's first (test_ifelse, 12).
		/// </summary>
		[Theory]
		[InlineData("test_lines", 3)]
		[InlineData("test_ifelse", 12)]
		public void PlainLinesRunOnToTheScriptsExitCode(string script, int exitCode)
		{
			TaskFeScript task = StartScript(script);
			try
			{
				Assert.Equal(exitCode, task.ExitCode);
			}
			finally
			{
				task.EndTask();
				Engine.Frames(1);
			}
		}

		[Fact]
		public void AChildScriptsExitCodeReachesItsParent()
		{
			TaskFeScript task = StartScript("test_parent", "test_child");
			try
			{
				Assert.Equal(50, task.ExitCode);
				Assert.Equal(5, task.fesPlayer.childScriptTask.ExitCode);
			}
			finally
			{
				task.EndTask();
				Engine.Frames(1);
			}
		}
	}
}
