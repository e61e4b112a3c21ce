/*
 * Runs one scene script through a Cs2Player that is created in Initialize and driven each frame by
 * OnUpdate. PlayNext moves the label blocks ahead one step and then captures the step-type save
 * data into the scene script model. PlayNextJump moves ahead without that capture. After a load,
 * OnAfterLoad links the task's variables to the global set, hands the task to a parent
 * TaskFeScript, reloads the player and records itself as the loaded scene.
 */
using DalraDor.Script;
using DalraDor.File;
using DalraDor.Platform;
using DalraDor.Module.FeScript;
using DalraDor.ScriptModels;

namespace DalraDor.Module.DalraDor2
{
    /// <summary>
    /// CSMタスククラス
    /// </summary>
    public class TaskCs2Scene : ScriptTask
    {
        /// <summary>
        /// プレイヤー
        /// </summary>
        private Cs2Player cs2Player = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TaskCs2Scene()
            : base()
        {
        }

        /// <summary>
        /// タスクを生成します。
        /// </summary>
        /// <returns>タスククラス</returns>
        public override ScriptTask CreateTask()
        {
            // Returns a fresh, uninitialized task, so no player or state is shared between copies.
            return (new TaskCs2Scene());
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // The player is created after base.Initialize, so it sees the task already set up. The
            // message window is then pointed at this task.
            cs2Player = new Cs2Player(this);
            cs2Player.Initialize();

            cs2Player.GetCs2Data().messageWindow.ResetParentTask(this);
        }

        /// <summary>
        /// 終了処理を行います。
        /// </summary>
        public override void EndTask()
        {
            // Releases the look-ahead cache held for this task's label blocks before the base
            // cleanup.
            if (LabelBlocks != null)
            {
                FileCacheManager.Instance.ClearLookAhead(LabelBlocks);
            }

            base.EndTask();
        }

        /// <summary>
        /// 更新処理を行います。
        /// </summary>
        /// <param name="deltaTime">デルタ時間</param>
        public override void OnUpdate(float deltaTime)
        {
            // OnUpdate can run before Initialize has created the player, so the null check skips
            // those frames.
            if (cs2Player != null)
            {
                 cs2Player.Play(deltaTime);
            }
        }

        /// <summary>
        /// スクリプトのスタートコマンドを実行します。
        /// </summary>
        public void StartScript()
        {
            cs2Player.StartScript(null);
        }

        /// <summary>
        /// プレイヤーを返します。
        /// </summary>
        /// <returns>プレイヤー</returns>
        public Cs2Player GetPlayer()
        {
            return (cs2Player);
        }

        /// <summary>
        /// スクリプトのページングを行います。
        /// </summary>
        protected override bool PlayNextBlock()
        {
            // StepLabel(1) moves ahead one step and returns whether it could.
            return (LabelBlocks.StepLabel(1));
        }
        
        /// <summary>
        /// スクリプトのページングを行います(外部用)
        /// </summary>
        /// <returns></returns>
        public bool PlayNext()
        {
            bool res = PlayNextBlock();
            if (res)
            {
                // The snapshot is taken only after a successful step, so a failed step keeps the
                // previous step data.
                OnLabelChanged();
            }
            return (res);
        }

        /// <summary>
        /// スクリプトのページング(ジャンプなし)を行います(外部用)
        /// </summary>
        /// <returns></returns>
        public bool PlayNextJump()
        { 
            bool res = PlayNextBlock();

            return (res);
        }

        /// <summary>
        /// ページング処理で実行される処理です。
        /// </summary>
        public void OnLabelChanged()
        {
            // ステップデータ作成
            byte[] buffer = SingletonClass<SaveLoadManager>.Instance.GetSaveData(SaveLoadManager.strSaveTypeStep);

            // スクリプトモデルへデータを保存
            var model = ScriptModel as ScriptModelCs2Scene;
            // This stores the latest step state on the scene model. The cast assumes ScriptModel
            // is a ScriptModelCs2Scene.
            model.SetStepSaveData(buffer);
        }

        /// <summary>
        /// シーンロード後に実行される処理です。
        /// </summary>
        /// <param name="parentTask">親タスク</param>
        public void OnLoadScene(ScriptTask parentTask)
        {
            // A parent of any other type skips the scene-task handover, but the player load still
            // runs.
            TaskFeScript sceneTask = parentTask as TaskFeScript;
            if (sceneTask != null)
            {
                sceneTask.ChangeSceneTask(this);
            }

            cs2Player.Load(parentTask);

            cs2Player.GetCs2Data().messageWindow.ResetParentTask(this);
        }

        /// <summary>
        /// ロード後処理が行われた際に呼ばれるイベントです
        /// </summary>
        /// <returns>成否</returns>
        public override bool OnAfterLoad()
        {
            // The variables are linked to the global set before OnLoadScene, so the player reloads
            // with global values in place.
            base.OnAfterLoad();

            // 親をグローバル変数に設定
            Variable.SetParent(GlobalData.Instance.globalVariableSet);

            // Cs2制御に必要なデータをロードする
            OnLoadScene(ParentScriptTask);

            GlobalData.Instance.loadedSceneTask = this;
            DalraDor.Instance.SetSceneName(LabelName);
            return (true);
        }
    };
}
