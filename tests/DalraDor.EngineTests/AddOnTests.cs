using System.IO;
using DalraDor.AddOn;
using DalraDor.Config;
using DalraDor.Module;
using DalraDor.Module.FeScript;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// The TweetDialog add-on, started by the title's Tweet button (flow.fes: "addon TweetDialog
	/// consumerkey consumersecret #DalraDor #screenshot") from the prefab the host registers.
	/// </summary>
	public class AddOnTests
	{
		private static bool registered;

		private static string TokenFile
		{
			get { return Path.Combine(ConfigData.Instance.SaveFolder, "twitter.json"); }
		}

		private static string Outbox
		{
			get { return Path.Combine(Application.persistentDataPath, "twity-outbox.txt"); }
		}

		/// <summary>
		/// Starts the title as TestHappiness2 does, with that token saved (or none), clicks its
		/// Tweet button and runs until the dialog shows its first box.
		/// </summary>
		private static TaskFeScript OpenDialog(string savedToken, out TweetDialog dialog)
		{
			Engine.Start();
			if (!registered)
			{
				Resources.Register("AddOn/TweetDialog", ScenePanels.BuildTweetDialog());
				registered = true;
			}
			System.IO.File.Delete(TokenFile);
			System.IO.File.Delete(Outbox);
			if (savedToken != null)
			{
				System.IO.File.WriteAllText(TokenFile, savedToken);
			}
			var task = (TaskFeScript)ModuleFeScript.FeScript.LoadScript("flow", null);
			task.fesPlayer.Initialize(SystemData.ReferenceVram.Game, 1000);
			task.fesPlayer.Start();
			Engine.Frames(2);
			// btn[3] is at 520,640 (240x60) from the top left: its centre in Unity's screen
			// coordinates is 640, 720 - 670.
			Engine.Click(640, 50);
			dialog = null;
			for (int i = 0; i < 30 && dialog == null; i++)
			{
				Engine.Frames(1);
				dialog = task.fesPlayer.childGameObject as TweetDialog;
			}
			Assert.NotNull(dialog);
			Engine.Frames(3);
			return task;
		}

		private static void Close(TaskFeScript task)
		{
			AddOnGameObject child = task.fesPlayer.childGameObject;
			if (child != null)
			{
				child.Exit();
				UnityEngine.Object.Destroy(child.gameObject);
			}
			task.EndTask();
			System.IO.File.Delete(TokenFile);
			Engine.Frames(1);
		}

		private static void Press(TweetDialog dialog, string path)
		{
			dialog.transform.Find(path).GetComponent<Button>().onClick.Invoke();
		}

		/// <summary>The exit code the title reads as _EXITCODE_, once the dialog has set it.</summary>
		private static int ExitCode(TweetDialog dialog)
		{
			for (int i = 0; i < 30 && dialog.GetExitCode() == -1; i++)
			{
				Engine.Frames(1);
			}
			return dialog.GetExitCode();
		}

		[Fact]
		public void WithASavedTokenTweetPostsTheCaptureThenTheStatusWithTheHashtagsAndExits0()
		{
			TaskFeScript task = OpenDialog("{\"accessToken\":\"1234-consumerkey\",\"accessTokenSecret\":\"1234-consumersecret\"}", out TweetDialog dialog);
			try
			{
				Transform edit = dialog.transform.Find("EditDialog");
				Assert.True(edit.gameObject.activeSelf);
				Assert.NotNull(edit.Find("ImageCapture").GetComponent<Image>().sprite);
				// 280 less " #DalraDor #screenshot".
				Assert.Equal("残り 258 文字", edit.Find("Remain").GetComponent<UnityEngine.UI.Text>().text);
				InputField message = edit.Find("Message").GetComponent<InputField>();
				message.text = "こんにちは";
				message.onEndEdit.Invoke(message.text);
				Assert.Equal("残り 248 文字", edit.Find("Remain").GetComponent<UnityEngine.UI.Text>().text);

				Press(dialog, "EditDialog/Tweet");
				Assert.Equal(0, ExitCode(dialog));
				string[] posts = System.IO.File.ReadAllLines(Outbox);
				Assert.Equal(2, posts.Length);
				Assert.StartsWith("POST media/upload media_data=", posts[0]);
				Assert.Equal("POST statuses/update media_ids=1&status=" + System.Uri.EscapeDataString("こんにちは #DalraDor #screenshot"), posts[1]);

				// The title takes the ended dialog down.
				Engine.Frames(1);
				Assert.Null(task.fesPlayer.childGameObject);
			}
			finally
			{
				Close(task);
			}
		}

		[Fact]
		public void CancelExits1AndPostsNothing()
		{
			TaskFeScript task = OpenDialog("{\"accessToken\":\"1234-consumerkey\",\"accessTokenSecret\":\"1234-consumersecret\"}", out TweetDialog dialog);
			try
			{
				Press(dialog, "EditDialog/Cancel");
				Assert.Equal(1, ExitCode(dialog));
				Assert.False(System.IO.File.Exists(Outbox));
			}
			finally
			{
				Close(task);
			}
		}

		/// <summary>
		/// A token saved for another app (key and secret) is refused: the error box shows the
		/// service's error and its OK ends the dialog with 2.
		/// </summary>
		[Fact]
		public void AFailedPostShowsTheErrorAndExits2()
		{
			TaskFeScript task = OpenDialog("{\"accessToken\":\"1234-oldkey\",\"accessTokenSecret\":\"1234-oldsecret\"}", out TweetDialog dialog);
			try
			{
				Press(dialog, "EditDialog/Tweet");
				Engine.Frames(3);
				Transform error = dialog.transform.Find("ErrorMessage");
				Assert.True(error.gameObject.activeSelf);
				Assert.Equal("code : 89\nInvalid or expired token.\n", error.Find("ErrorText").GetComponent<UnityEngine.UI.Text>().text);
				Assert.Equal(-1, dialog.GetExitCode());

				Press(dialog, "ErrorMessage/OK");
				Assert.Equal(2, ExitCode(dialog));
				Assert.False(System.IO.File.Exists(Outbox));
			}
			finally
			{
				Close(task);
			}
		}

		/// <summary>
		/// Without a saved token the PIN box shows; the PIN gives the token, which is saved, and
		/// the edit dialog opens. An empty PIN gets no token: the dialog ends with 2.
		/// </summary>
		[Fact]
		public void WithoutASavedTokenThePinGivesTheTokenAndAnEmptyPinExits2()
		{
			TaskFeScript task = OpenDialog(null, out TweetDialog dialog);
			try
			{
				Assert.True(dialog.transform.Find("InputPin").gameObject.activeSelf);
				dialog.transform.Find("InputPin/EditPin").GetComponent<InputField>().text = "1234";
				Press(dialog, "InputPin/OK");
				Engine.Frames(3);
				Assert.True(dialog.transform.Find("EditDialog").gameObject.activeSelf);
				Assert.Equal("{\"accessToken\":\"1234-consumerkey\",\"accessTokenSecret\":\"1234-consumersecret\"}", System.IO.File.ReadAllText(TokenFile));
			}
			finally
			{
				Close(task);
			}

			task = OpenDialog(null, out dialog);
			try
			{
				Press(dialog, "InputPin/OK");
				Assert.Equal(2, ExitCode(dialog));
				Assert.False(System.IO.File.Exists(TokenFile));
			}
			finally
			{
				Close(task);
			}
		}
	}
}
