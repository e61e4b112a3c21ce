/*
 * A startup driver that boots the "flow" screen script once the module system is ready, and boots
 * it again after a return-to-title request. InitGame is guarded by isInit, so it runs only once
 * and the scene selection handler is subscribed once. BootGame runs again each time isStart is
 * cleared. When the task's exit code leaves -1, the task is ended and the application quits.
 */
using DalraDor;
using DalraDor.File;
using DalraDor.Module;
using DalraDor.Module.DalraDor2;
using DalraDor.Module.FeScript;
using DalraDor.Develop;
using DalraDor.Script;
using UnityEngine;

public class TestHappiness2 : MonoBehaviour
{
	private bool isStart;
	private bool isInit;
	private ScriptTask task;

	// Use this for initialization
	void Start ()
	{		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!isStart)
		{
            if (DalraDor.DalraDor.Instance.isModuleInitialized)
			{
                if (!isInit)
				{
					InitGame();
					isInit = true;
				}
				BootGame();
				isStart = true;
			}
		}
		else if (task != null)
		{
			// タスクが終了していたら、FEScriptであればアプリケーションを終了する
			if (task.ExitCode != -1)
			{
				task.EndTask();
				task = null;
				Quit();
			}
		}

		// The flag is cleared first so that each request is handled only once.
		if (DalraDor.DalraDor.Instance.returnTitle)
		{
			DalraDor.DalraDor.Instance.returnTitle = false;
			// シーン修了＆削除
			task.EndTask();

			task = null;
			isStart = false;

			GlobalData.Instance.globalVariableSet.intVariable[513] = 1;
		}
	}

    private void InitGame()
    {
	    InitFileManager();
	    // シーン選択処理を受ける
	    DevelopBase.EventSelectScene += EventSelectScene;

        var fileManager = FileManager.Instance;
        var dummy = PackageManager.Instance;
        var globalData = GlobalData.Instance;
    }

    private void BootGame()
    {
		// 一番最初に読み込む画面スクリプトを選択する
		var name = "flow";

		task = ModuleFeScript.FeScript.LoadScript(name, null);
		// On failure task stays null, so Update neither watches an exit code nor quits.
		if (task == null)
		{
			DalraDor.DalraDor.Instance.Develop.WriteLine("画面スクリプト " + name + " をロード出来ませんでした", LogMessageType.Error);
			return;
		}

		// FEScriptの開始
		var feTask = task as TaskFeScript;
		// A task that is not an FEScript task is kept in task, but no player is started for it.
		if (feTask != null)
		{
			feTask.fesPlayer.Initialize(SystemData.ReferenceVram.Game, 1000);
			feTask.fesPlayer.Start();
		}
    }

    private void Quit()
    {
		Application.Quit();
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
		// 現在のタスクはなんだろうか
		var feTask = task as TaskFeScript;

		// A scene selection is acted on only while an FEScript task is current, and it takes
		// effect at once rather than on the next Update.
		if (feTask != null)
		{
			// ギャラ絵非表示
			GlobalData.Instance.baseImage.Show(false);

			// シーンジャンプ
			GlobalData.Instance.sceneSelectFile = labelInfo.SceneName;
			feTask.fesPlayer.JumpCurrentTag("_SCENE_SELECT_");
		}
	}

	/// <summary>
	/// シーン終了
	/// </summary>
    private void EndScene()
    {
        // A scene task has its player quit and an FEScript task is ended; task is cleared in both
        // cases.
        if (task != null)
        {
            var cs2Task = task as TaskCs2Scene;
            if (cs2Task != null)
            {
                cs2Task.GetPlayer().Quit();
            }

            var feTask = task as TaskFeScript;
            if (feTask != null)
            {
                feTask.EndTask();
            }

            task = null;
        }
    }
}
