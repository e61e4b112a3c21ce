/*
 * A startup driver for scene scripts. Update waits for the module system to be initialized, then
 * runs once to load the file table, subscribe to the development tool's scene selection event and
 * start a fixed first scene. The event handler only records the scene name and sets a flag. On the
 * next Update the current task is closed and the selected scene is loaded and started.
 */
using DalraDor;
using DalraDor.File;
using DalraDor.Module;
using DalraDor.Module.DalraDor2;
using DalraDor.Develop;
using DalraDor.Script;
using DalraDor.Module.FeScript;
using UnityEngine;

public class TestFes : MonoBehaviour
{
	private bool isStart;
	private bool selectScene;
	private string selectSceneName;
	private ScriptTask task;

	void Start ()
	{		
	}
	
	void Update ()
	{
		// シーン選択
		if (selectScene)
		{
			// 一端シーン閉じて
			if (task != null)
			{
				// A scene task is shut down through its player; any other task is ended with
				// EndTask.
				var sceneTask = task as TaskCs2Scene;
				if (sceneTask != null)
				{
					var player = sceneTask.GetPlayer();
					player.Quit();
					player.Dispose();
				}
				else
				{
					task.EndTask();
				}
				task = null;
			}

			// 次のシーン開いて
			task = ModuleDalraDor2.DalraDor2.LoadScene(selectSceneName);
			// Only a scene task has its script started; a task of any other type is kept but not
			// started.
			var cs2Task = task as TaskCs2Scene;
			if (cs2Task != null)
			{
				cs2Task.GetPlayer().StartScript(null);
			}

			// フラグ落とす
			selectScene = false;
		}

		if (!isStart)
		{						
			if (DalraDor.DalraDor.Instance.isModuleInitialized)
			{
				DebugTest();
				isStart = true;
			}
		}
	}

	private void DebugTest()
	{
		InitFileManager();
		
		var dummy = GlobalData.Instance;

		// シーン選択処理を受ける
		DevelopBase.EventSelectScene += EventSelectScene;

		// 一番最初に読み込むシーンを選択する
		var name = "0_02_06";
		task = ModuleDalraDor2.DalraDor2.LoadScene(name);

		// シーンを開始
		var cs2Task = task as TaskCs2Scene;
		if (cs2Task != null)
		{
			cs2Task.GetPlayer().StartScript(null);
		}
	}

	private void InitFileManager()
	{
		var fileManager = FileManager.Instance;
		fileManager.ReadInfoTable("config/folder.json");
	}

	/// <summary>
	/// 開発ツール上でのシーン選択処理
	/// </summary>
	/// <param name="e">開発ツールイベント引数</param>
	private void EventSelectScene(DevelopEventArgs e)
	{
		// イベント引数
		var labelInfo = e.LabelInfo;
		selectSceneName = labelInfo.SceneName;
		selectScene = true;
	}

	private string GetCurrentDataPath()
	{
		// If the path has no '/', LastIndexOf gives -1 and the result is just "DalraDor".
		var path = Application.dataPath;

		// Parent folder of the data path plus DalraDor, so /game/App/Assets gives
		// /game/App/DalraDor.
		return path.Substring(0, path.LastIndexOf('/') + 1) + "DalraDor";
	}
}
