/*
 * A startup driver that waits in Update until the module system reports it is initialized. It then
 * runs once to load the file table, touch the global data instance and start the "minigame"
 * script. After that it polls the script task and quits the application when the task's exit code
 * leaves -1.
 */
using DalraDor;
using DalraDor.File;
using DalraDor.Module;
using DalraDor.Module.FeScript;
using UnityEngine;

public class LP02MiniGameTest : MonoBehaviour
{
	private bool isStart;
    private TaskFeScript fesTask;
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
                DebugTest();
                isStart = true;
            }
        }
        else if (fesTask != null)
        {
            // タスクが終了していたら、FEScriptであればアプリケーションを終了する
            if (fesTask.ExitCode != -1)
            {
                Quit();
                // Clearing the task makes the quit happen only once.
                fesTask = null;
            }
        }
    }

	private void DebugTest()
	{
		// ファイル管理システムの初期化
		InitFileManager();

		// データ管理システムの初期化
		var dummy = GlobalData.Instance;

        // FEScriptのミニゲームシステムを呼び出す
        var scriptName = "minigame";
        var task = ModuleFeScript.FeScript.LoadScript(scriptName, null) as TaskFeScript;
        // If the load fails, fesTask ends up null, so Update never quits.
        if (task == null)
        {
            Debug.Log("画面スクリプト " + scriptName + " をロード出来ませんでした");
        }
        else
        {
            task.fesPlayer.Initialize(SystemData.ReferenceVram.Game, 1000);
            task.fesPlayer.Start();
        }

        fesTask = task;
	}

    private void InitFileManager()
    {
        var fileManager = FileManager.Instance;
        fileManager.ReadInfoTable("config/folder.json");
    }

    private void Quit()
    {
        Application.Quit();
    }
}
