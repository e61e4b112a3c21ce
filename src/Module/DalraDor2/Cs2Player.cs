/*
 * Runs one script scene frame by frame and turns player input and window messages into a stack of
 * control flows. Every Cs2Player shares one static Cs2Data: Initialize creates it on first use and
 * takes its command and flow objects from it, and Dispose tears it down so the next Initialize
 * builds a fresh one. Each Play call copies global variables, sets which message window buttons
 * are enabled for the current flow, updates global motions, runs the flow manager, then updates
 * the background DesyncFes scripts. Button presses arrive through ReceiveMessage and mostly push a
 * flow such as OpenLog, Jump or Load for the flow manager to run on later calls, while saving,
 * thumbnails, auto timing and voice replay are done directly here. DesyncFes keeps at most one
 * background script task under the scene task and drops it once the task reports an exit code.
 */
using System;
using System.Collections.Generic;
using DalraDor.Config;
using DalraDor.Controller;
using UnityEngine;
using DalraDor.Script;
using DalraDor.Sound;
using DalraDor.Develop;
using static DalraDor.Module.ModuleDalraDor2;
using DalraDor.Utility;
using DalraDor.Value;
using DalraDor.Module.FeScript;
using static DalraDor.Module.ModuleFeScript;

namespace DalraDor.Module.DalraDor2
{
    using DalraDor2 = global::DalraDor.Module.ModuleDalraDor2.DalraDor2;

    /// <summary>
    /// Keeps little state of its own beyond the scene task, the flow and command references and the
    /// voice sounds; most state lives in the static cs2Data, so it is shared between player
    /// instances. Initialize has to run before StartScript, the input methods and most others,
    /// because they use cs2Data, flowManager or novelCommand without checking for null.
    /// </summary>
    public class Cs2Player
    {
        /// <summary>
        /// メッセージコマンドのID
        /// </summary>
        public enum CommandMessageID
        {
            /// <summary>
            /// The switch in ReceiveMessage compares the system trigger's lParam with these
            /// numbers, so changing a value changes which message triggers that action. HIDE is 3
            /// while the others start at 13, and EX01 to EX04 map to extra button indices 0 to 3.
            /// </summary>
            SKIP = 13,
            AUTO = 14,
            LOG = 15,
            JUMP = 16,
            BACK = 17,
            VOICE = 18,
            SAVE = 19,
            LOAD = 20,
            QSAVE = 21,
            QLOAD = 22,
            HIDE = 3,
            CONFIG = 23,
            EX01 = 100,
            EX02 = 101,
            EX03 = 102,
            EX04 = 103,

            // 強制でコールされるコマンド
            FORCE_SAVE = 1000,
            FORCE_LOAD = 1001,
            FORCE_QSAVE = 1002,
            FORCE_QLOAD = 1003,
            FORCE_CONFIG = 1004,
            FORCE_LOG = 1005

        }

        /// <summary>
        /// 再生モード
        /// </summary>
        public enum PlayMode
        {
            /// <summary>
            /// ChangePlayMode turns each value into the flag pair modeAutoNext and modeReadSkip,
            /// and Normal clears both flags.
            /// </summary>
            Normal,
            Auto,
            Skip
        }

        /// <summary>
        /// 選択肢の情報
        /// </summary>
        public struct SelectParam
        {
            public int no;
            public String next;
            public String str;
        }

        /// <summary>
        /// Scene task passed to the constructor; label blocks, script model, label name and exit
        /// code are read from it or written to it, and both Dispose and EndTask end it.
        /// </summary>
        private TaskCs2Scene taskScene;
        /// <summary>
        /// Static, so one Cs2Data outlives any single player: Initialize creates it only when it is
        /// null, and Dispose is where it goes back to null. A second player that initializes before
        /// the first is disposed reuses the same data.
        /// </summary>
        private static Cs2Data cs2Data;

        public ScriptTask parentTask { get; private set; }
        public Cs2FlowManager flowManager { get; private set; }
        public NovelCommand novelCommand { get; private set; }

        public String playMovieFileName;
        public Int32 playMovieCancelFlag;
        
        public String playFesFileName;

        /// <summary>
        /// Set only by Quit; once it is true, Play does nothing, and no code in this class clears
        /// it.
        /// </summary>
        public bool isQuit { get; private set; }

        /// <summary>
        /// Sounds opened for a log voice or a repeated voice; PlayLogVoice and ReplayVoice fill it,
        /// and CloseLogVoice closes each entry and resets it to null.
        /// </summary>
        public CsSound[] logPcmSound { get; set; }

        /// <summary>
        /// モードの選択肢
        /// </summary>
        public List<SelectParam> selectParam;

        /// <summary>
        /// 次を押したらOnにしておく。無操作モードの中断に利用する
        /// </summary>
        public bool preInput = false;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="task">task.</param>
        public Cs2Player(TaskCs2Scene task)
        {
            // Only the task is stored; cs2Data, flowManager and novelCommand stay unset until
            // Initialize.
            this.taskScene = task;
        }

        /// <summary>
        /// Kaisouモードを立てる
        /// </summary>
        public void ChangeKaisouMode()
        {
            // Writes to the static data, so it needs Initialize first and stays on until that data
            // is disposed; in the Scene flow, CheckMessageWindowButton reads it to turn off the
            // save and load buttons.
            cs2Data.playModeKaisou = true;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Only the first player after a Dispose builds new data; later calls reuse it, so the
            // flows, log and modes it holds carry over.
            if (cs2Data == null)
            {
                cs2Data = new Cs2Data(this);
            }

            this.novelCommand = cs2Data.novelCommand;
            this.flowManager = cs2Data.flowManager;

            // Bound after the player holds the flow manager, which the command player reads when it
            // takes the new blocks.
            cs2Data.SetPlayer(this);

            // Publishes this player through the static field on DalraDor2; Dispose clears it
            // again.
            DalraDor2.cs2Player = this;
        }

        /// <summary>
        /// 終端
        /// </summary>
        public void Dispose()
        {
            // Teardown runs in a fixed order: release the Python side, clear all sounds, clear the
            // shown message, dispose the shared data, clear the flows, drop the global reference
            // and the scene button, and last end the scene task.
            SingletonClass<PythonManager>.Instance.OnReleaseSceneTask();

            if (SingletonClass<SoundController>.Instance != null)
            {
                SingletonClass<SoundController>.Instance.CommandClearAll();
            }

            if (this.novelCommand != null)
            {
                this.novelCommand.ClearDisplayMessage();
                this.novelCommand = null;
            }

            if (cs2Data != null)
            {
                cs2Data.Dispose();
                // Setting the static field to null is what makes the next Initialize build fresh
                // data instead of reusing this one.
                cs2Data = null;
            }

            if (this.flowManager != null)
            {
                this.flowManager.Clear();
                this.flowManager = null;
            }

            DalraDor2.cs2Player = null;
            // The scene's click area goes with the scene, so the screen under it takes clicks again.
            Cs2InputManager.Instance.EnableSceneButton(false);

            // The scene task is ended last, after the shared data, the flows and the scene button
            // have been released.
            this.taskScene.EndTask();
        }

        /// <summary>
        /// 再生呼び出し
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        public void Play(float deltaTime)
        {
            // The whole frame is skipped before Initialize, after Dispose and after Quit. Buttons
            // are set from the flow that is current before this frame's Exec, so a flow pushed
            // during Exec changes the buttons on the next frame.
            if (cs2Data != null && this.flowManager != null && this.isQuit == false)
            {
                // 全局変数の保存を常に行うように
                VariableSet globalVariable = GlobalData.Instance.globalVariableSet;
                // Copies the global variable set into VariableData on every frame, not only when a
                // save is made.
                VariableData.Instance.Data.SetVariable(globalVariable);

                // メッセージウィンドウのボタンのチェック
                CheckMessageWindowButton();

                // GlobalMotionのアクションを実行する
                if (cs2Data.globalMotionManager != null)
                {
                    cs2Data.globalMotionManager.Update(deltaTime);
                }

                // スクリプトを進める
                this.flowManager.Exec(deltaTime);

                // デシンクFESの更新
                PlayDesyncTask();
            }
        }

        /// <summary>
        /// ラベルを取得する
        /// </summary>
        /// <returns>The label blocks.</returns>
        public LabelBlocks GetLabelBlocks()
        {
            // Reads from the scene task at call time; StartScript, StartLoadScript and Load pass
            // the result to novelCommand.
            return taskScene.LabelBlocks;
        }

        /// <summary>
        /// スクリプトモデルを取得する
        /// </summary>
        /// <returns>The label blocks.</returns>
        public ScriptModel GetScriptModel()
        {
            return taskScene.ScriptModel;
        }

        /// <summary>
        /// 終了する
        /// </summary>
        public void Quit()
        {
            // Play stops advancing flows from the next call on, and exit code 0 is set on the
            // task; this method does not call EndTask itself.
            this.isQuit = true;
            this.taskScene.SetExitCode(0);
        }

        /// <summary>
        /// 終了する
        /// </summary>
        public void EndTask()
        {
            this.taskScene.EndTask();
        }

        /// <summary>
        /// デシンクFESの再生
        /// </summary>
        private void PlayDesyncTask()
        {
            // Walks the shared desyncFes collection and skips null slots; each entry's Update ends
            // its task and drops it once the task reports an exit code.
            foreach (DesyncFes fes in cs2Data.desyncFes)
            {
                if (fes != null)
                {
                    fes.Update();
                }
            }
        }

        /// <summary>
        /// Sends a hide request to each background script through DesyncFes.Show(false); entries
        /// that hold no task ignore it.
        /// </summary>
        public void HideDesyncTask()
        {
            foreach (DesyncFes fes in cs2Data.desyncFes)
            {
                if (fes != null)
                {
                    fes.Show(false);
                }
            }
        }

        /// <summary>
        /// 再生開始時処理
        /// </summary>
        public void StartScript(ScriptTask parent)
        {
            // Label blocks are handed to novelCommand, and a Scene flow is pushed only when the
            // stack is empty. If flows are already stacked, they stay as they are and the scene
            // button is not turned on.
            this.parentTask = parent;

            novelCommand.ChangeLabelBlocks(GetLabelBlocks());

            // カレントのフローに一つでもScene指定以外があった場合は
            // シーンタイトルのままになっているので自分で積む
            if (this.flowManager.GetFlowStackCount() == 0)
            {
                this.flowManager.PushFlow(Cs2FlowManager.Flow.Scene);
                // A click on the scene reaches it through the scene button.
                Cs2InputManager.Instance.EnableSceneButton(true);
            }
        }

        /// <summary>
        /// ロード開始時のプレイヤー処理
        /// </summary>
        /// <param name="parent">Parent.</param>
        public void StartLoadScript(ScriptTask parent)
        {
            // Same setup as StartScript but without the scene button, and StartLoad is always
            // pushed on top. From an empty stack this leaves Scene with StartLoad above it.
            this.parentTask = parent;

            novelCommand.ChangeLabelBlocks(GetLabelBlocks());

            // カレントのフローに一つでもScene指定以外があった場合は
            // シーンタイトルのままになっているので自分で積む
            if (this.flowManager.GetFlowStackCount() == 0)
            {
                this.flowManager.PushFlow(Cs2FlowManager.Flow.Scene);
            }

            this.flowManager.PushFlow(Cs2FlowManager.Flow.StartLoad);
        }

        /// <summary>
        /// セーブデータのロード
        /// </summary>
        /// <param name="no"></param>
        public void LoadData(int no)
        {
            // The slot number is kept in cs2Data.loadDataNo, the same field QuickLoad fills before
            // it pushes its flow; unlike QuickLoad, this does not check that the file exists.
            cs2Data.loadDataNo = no;

            // フローを積む。ここでは積むだけ。
            // 最後に積んだLoad処理が実際に動くのを覚えておいて下さい
            // Controller/制御フロー/Cs2controlLoaderを参照
            this.flowManager.PushFlow(Cs2FlowManager.Flow.Scene);
            // Scene is pushed every time, even when one is already on the stack, and LoadNoFade
            // goes on top of it.
            this.flowManager.PushFlow(Cs2FlowManager.Flow.LoadNoFade);
        }

        /// <summary>
        /// ロード時のプレイヤー処理
        /// </summary>
        /// <param name="parent">Parent.</param>
        public void Load(ScriptTask parent)
        {
            // Unlike the two start methods, no flow is pushed; the label blocks are swapped first,
            // and novelCommand.OnLoad runs after that.
            this.parentTask = parent;

            novelCommand.ChangeLabelBlocks(GetLabelBlocks());
            this.novelCommand.OnLoad();
        }

        /// <summary>
        /// モーションを全削除する
        /// </summary>
        public void ClearMotion()
        {
            cs2Data.layerGroup.ClearMotion();
        }

        /// <summary>
        /// Returns the static shared data, which is null before the first Initialize and after
        /// Dispose.
        /// </summary>
        public Cs2Data GetCs2Data()
        {
            return cs2Data;
        }

        /// <summary>
        /// TaskCs2Sceneを取得する
        /// </summary>
        /// <returns>The task.</returns>
        public TaskCs2Scene GetTask()
        {
            return taskScene;
        }

        /// <summary>
        /// CATメッセージを受け取る所です
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="wParam">W param.</param>
        /// <param name="lParam">L param.</param>
        public void ReceiveMessage(UInt32 command, Int32 wParam, Int32 lParam)
        {
            // Three command values are handled; any other command, and any system trigger lParam
            // with no case, is ignored.
            switch (command)
            {
                case 0xFFFE0000u:
                    // lParam is a log position counted from the end of the log, which PlayLogVoice
                    // converts itself.
                    PlayLogVoice(lParam); // SE放送が回ってくるのでなっがっている間だけは再生可能にしておく
                    break;

                // ボイスボタンが押された時  
                case 0xFFFE0001u:
                    // wParam picks the log entry in the same way as PlayLogVoice, and lParam is
                    // the index of the string variable that receives the name; an entry that is
                    // not found gives an empty string.
                    string voice = GetLogName(wParam);
                    StringVariable stringVariable = GlobalData.Instance.stringVariable;
                    int index = voice.IndexOf("＠");
                    if (index >= 0)
                    {
                        // Everything up to and including the first full-width ＠ is removed, so
                        // "3＠abc" becomes "abc"; a name without the mark is stored whole.
                        voice = voice.Remove(0, index + 1);  // IDからIndexを除外する
                    }
                    stringVariable.SetVariable(lParam, voice);
                    break;

            // システムトリガー
            case 0xFFFF0003u:
                // メッセージのボタンを押した時や右クリック
                switch (lParam)
                {
                    // InputAction also sends HIDE and LOG through this switch, so key input and
                    // window buttons go through the same path.
                    case (int)CommandMessageID.SKIP:
                        ChangePlayMode(PlayMode.Skip);
                        break;

                    case (int)CommandMessageID.AUTO:
                        ChangePlayMode(PlayMode.Auto);
                        break;

                    case (int)CommandMessageID.LOG:
                        this.flowManager.PushFlow(Cs2FlowManager.Flow.OpenLog); // ログ開く
                        break;

                    case (int)CommandMessageID.JUMP:
                        // Jump is pushed only when the current message has already been read, the
                        // same test that enables the JUMP button in the Scene flow.
                        if (cs2Data.novelCommand.IsReadCurrent())
                        {
                            this.flowManager.PushFlow(Cs2FlowManager.Flow.Jump);
                        }
                        break;

                    case (int)CommandMessageID.BACK:
                        // Back is pushed only when routePathInfo accepts beforeSelInfo as a valid
                        // position; the Scene flow uses the same test to enable the BACK button.
                        if (cs2Data.routePathInfo.IsValidRawPosition(cs2Data.beforeSelInfo))
                        {
                            this.flowManager.PushFlow(Cs2FlowManager.Flow.Back);
                        }
                        break;

                    case (int)CommandMessageID.VOICE:
                        ReplayVoice();
                        break;

                    case (int)CommandMessageID.SAVE:
                        this.flowManager.PushFlow(Cs2FlowManager.Flow.OpenSave); // セーブ開く
                        break;

                    case (int)CommandMessageID.LOAD:
                        this.flowManager.PushFlow(Cs2FlowManager.Flow.OpenLoad); // ロード開く
                        break;

                    case (int)CommandMessageID.QSAVE:
                        QuickSave(); // ⇓ クイック保存関数へ
                        break;

                    // The bool results of QuickSave and QuickLoad are dropped here; a quick load
                    // that finds nothing pushes no flow.
                    case (int)CommandMessageID.QLOAD:
                        QuickLoad(); // ⇓ クイック読み込み関数へ
                        break;

                    case (int)CommandMessageID.HIDE:
                        // Toggles against the current display state instead of setting a value, so
                        // two HIDE messages in a row bring the window back.
                        cs2Data.messageWindow.Show(!cs2Data.messageWindow.isDisplay);
                        break;

                    case (int)CommandMessageID.CONFIG:
                        this.flowManager.PushFlow(Cs2FlowManager.Flow.Config);
                        break;

                    case (int)CommandMessageID.EX01:
                        // EX01 to EX04 become indices 0 to 3 into the configured ExtraButton list.
                        BootExtraButtonFes(0);
                        break;

                    case (int)CommandMessageID.EX02:
                        BootExtraButtonFes(1);
                        break;

                    case (int)CommandMessageID.EX03:
                        BootExtraButtonFes(2);
                        break;

                    case (int)CommandMessageID.EX04:
                        BootExtraButtonFes(3);
                        break;
                }
                break;
            }
        }

        /// <summary>
        /// セーブする
        /// </summary>
        /// <param name="no"></param>
        public bool Save(int no)
        {
            // Global data is saved whatever the slot save returns, and only the slot result is
            // reported; no thumbnail is made here, unlike QuickSave.
            bool ret = DalraDor2.SaveData(no);
            // グローバルセーブもする
            DalraDor2.SaveGlobalData();

            return ret;
        }

        // クイックセーブ処理
        private bool QuickSave()
        {
            // セーブ番号を取得
            int saveNo = DalraDor2.saveInformation.nextQuickNo;

            // サムネイル用データを作成
            this.CreateSaveThumbnail();

            // セーブ処理
            bool ret = DalraDor2.SaveData(saveNo);

            // The slot comes from nextQuickNo, and the thumbnail is written into
            // cs2Data.saveThumbnail before SaveData runs. The counter moves on only after a
            // successful save, so after a failure the next quick save uses the same slot.
            if (ret)
            {
                // セーブした次の番号を指定しておく
                DalraDor2.saveInformation.IncrementQuickNo();
            }

            // グローバルセーブもする
            DalraDor2.SaveGlobalData();

            // CheckCanQLoad
            cs2Data.CheckCanQLoad();

            // The global save and the quick-load check run even after a failed save, so the
            // quick-load state is refreshed in either case.
            return ret;
        }

        // クイックロード処理
        private bool QuickLoad()
        {
            // 一番新しいクイックセーブを探し出す
            int saveNo = DalraDor2.saveInformation.NewestQuickSaveNo();
            // A result of -1 ends the quick load at once with false, and no flow is pushed.
            if (saveNo == -1)
            {
                return false;
            }

            // loadDataNo is written before the existence check, so it keeps this number even when
            // the check fails and nothing is pushed.
            cs2Data.loadDataNo = saveNo;
            if (!DalraDor2.SaveManager.IsExistSaveFile(cs2Data.loadDataNo))
            {
                return false;
            }

            // フローを積む。ここでは積むだけ。
            // 最後に積んだLoad処理が実際に動くのを覚えておいて下さい
            // Controller/制御フロー/Cs2controlLoaderを参照
            this.flowManager.PushFlow(Cs2FlowManager.Flow.Load);

            // Only Load is pushed here, with no extra Scene flow under it, unlike LoadData.
            return true;
        }

        /// <summary>
        /// 入力：スキップ
        /// </summary>
        /// <returns><c>true</c>, if is skip was inputed, <c>false</c> otherwise.</returns>
        public bool InputIsSkip()
        {
            // On and Control both read the same skip key state, so this method treats holding and
            // toggling alike; Off always gives false.
            bool input = false;


            switch (cs2Data.KeySkip)
            {
                case KeySkipStatus.On://押している時
                    input = Cs2InputManager.Instance.IsSkip();
                    break;

                case KeySkipStatus.Control://押す切り替え
                    input = Cs2InputManager.Instance.IsSkip();
                    break;

                case KeySkipStatus.Off://使用しない
                    break;
            }

            return input;
        }

        /// <summary>
        /// 入力：キャンセル
        /// </summary>
        /// <returns><c>true</c>, if is cancel was inputed, <c>false</c> otherwise.</returns>
        public bool InputIsCancel()
        {
            return Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.CANCEL);
        }

        /// <summary>
        /// 入力：確定
        /// </summary>
        /// <returns><c>true</c>, if is decide was inputed, <c>false</c> otherwise.</returns>
        public bool InputIsDecide()
        {
            bool input = false;

            // Decide counts only while IsOnSceneButton reports true; otherwise the result is false
            // even when the decide key fires.
            if (Cs2InputManager.Instance.IsOnSceneButton())
            {
                input = Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.DECIDE);
            }

            return input;
        }

        /// <summary>
        /// 入力：を読む
        /// </summary>
        /// <returns><c>true</c>, if is next was inputed, <c>false</c> otherwise.</returns>
        public bool InputIsNext()
        {
            // Checked in order and stopping at the first true: decide, then scroll down, then
            // GetSkipStatus, which also covers read-skip mode.
            return InputIsDecide() || InputIsScrollDown() || GetSkipStatus(); 
        }

        /// <summary>
        /// 入力：上スクロール
        /// </summary>
        /// <returns><c>true</c>, if is next was inputed, <c>false</c> otherwise.</returns>
        public bool InputIsScrollUp()
        {
            return Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.SCROLLUP);
        }

        /// <summary>
        /// 入力：下スクロール
        /// </summary>
        /// <returns><c>true</c>, if is next was inputed, <c>false</c> otherwise.</returns>
        public bool InputIsScrollDown()
        {
            return Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.SCROLLDOWN);
        }

        /// <summary>
        /// 入力：オートの中断
        /// </summary>
        /// <returns><c>true</c>、中断入力, <c>false</c> 入力なし.</returns>
        public bool InputCancelAuto()
        {
            bool ret = false;

            // オートモード中の次へ押した時の挙動の設定
            if (ConfigData.Instance.Text.PressDecideToNextAtAuto)
            {
                // With PressDecideToNextAtAuto on, only cancel stops auto mode and decide is left
                // to PressNext, which records it in preInput; with the setting off, either key
                // stops auto mode.
                ret = InputIsCancel();
            }
            else
            {
                ret = InputIsCancel() || (InputIsDecide());
            }

            return ret;
        }

        /// <summary>
        /// 入力：シーンスキップの中断
        /// </summary>
        /// <returns><c>true</c>、中断入力, <c>false</c> 入力なし.</returns>
        public bool InputCancelSkip()
        {
            // Unlike auto mode, skip mode is always stopped by either cancel or decide, whatever
            // the config says.
            return InputIsCancel() || InputIsDecide();
        }

        /// <summary>
        /// スキップモードの状態を返す
        /// </summary>
        /// <returns></returns>
        public bool GetSkipStatus()
        {
            bool bskip = false;
            // Read-skip mode counts only when key skip is not Off, and a held skip key is ORed in
            // afterward. With Off, InputIsSkip is also false, so the result is false.
            if (cs2Data.KeySkip != KeySkipStatus.Off)//使用するの時は
            {
                bskip = cs2Data.modeReadSkip;
            }

            bskip |= InputIsSkip();//スキップキーが押されていたら

            return bskip;
        }

        /// <summary>
        /// Decides whether a press is stored in preInput instead of being acted on. In auto mode it
        /// is set only when PressDecideToNextAtAuto is on; with the window shown it is set only
        /// when key skip is On; with the window hidden and text still drawing it is cleared and the
        /// window is shown again; with the window hidden and no text drawing it is set unless key
        /// skip is Off. When the first two branches' conditions fail, preInput is left unchanged.
        /// </summary>
        public void PressNext()
        {
            ConfigData config = ConfigData.Instance;

            if (cs2Data.modeAutoNext)
            {
                if (config.Text.PressDecideToNextAtAuto)
                {
                    preInput = true;
                    return;
                }
            }
            else if (cs2Data.messageWindow.isDisplay)
            {
                if (cs2Data.KeySkip == KeySkipStatus.On)
                {
                    preInput = true;
                    return;
                }
            }
            else
            {
                // 非表示中に文字描画しているならウィンドウを戻す
                if (cs2Data.messageWindow.isDrawText)
                {
                    preInput = false;
                    cs2Data.messageWindow.Show(true);
                    return;
                }

                if (cs2Data.KeySkip != KeySkipStatus.Off)
                {
                    preInput = true;
                    return;
                }

                preInput = false;
            }
        }

        /// <summary>
        /// 常にチェックする入力群
        /// </summary>
        public void InputAction()
        {

            // Cancel comes first: when it fires, scroll up is not checked in the same call. Both
            // actions go through ReceiveMessage only when their buttons are enabled, so they
            // follow the same rules CheckMessageWindowButton sets.
            if (InputIsCancel())
            {
                // ForceMesWndDel stops the cancel key from hiding the window even when the HIDE
                // button is enabled.
                if (!cs2Data.ForceMesWndDel)
                {
                    if (cs2Data.messageWindow.IsEnableButton(Cs2MessageWindow.BUTTON.HIDE))
                    {
                        ReceiveMessage(0xFFFF0003u, 0, (int)CommandMessageID.HIDE);
                    }
                }
             
            }
            else if (InputIsScrollUp())
            {
                // ログ
                if (cs2Data.messageWindow.isDisplay
                    && cs2Data.messageWindow.IsEnableButton(Cs2MessageWindow.BUTTON.LOG))
                {
                    // The log opens from scroll up only while the window is shown and the LOG
                    // button is enabled.
                    ReceiveMessage(0xFFFF0003u, 0, (int)CommandMessageID.LOG);
                }
            }
        }

        /// <summary>
        /// 再生モード変更
        /// </summary>
        /// <param name="mode"></param>
        public void ChangePlayMode(PlayMode mode)
        {
            // Auto and skip never stay on together here: each case sets one flag and clears the
            // other, and Normal clears both.
            switch (mode)
            {
                case PlayMode.Normal:
                    cs2Data.modeAutoNext = false;
                    cs2Data.modeReadSkip = false;
                    cs2Data.messageWindow.ChangeMode(Cs2MessageWindow.Mode.Normal);
                    break;

                case PlayMode.Auto:
                    cs2Data.modeAutoNext = true;
                    cs2Data.modeReadSkip = false;

                    // The auto timer restarts from the full length of the current message, so
                    // switching to auto partway through a message times the whole message.
                    CalcAutoModeTime(cs2Data.messageWindow.currentMessage.Length);
                    cs2Data.messageWindow.ChangeMode(Cs2MessageWindow.Mode.Auto);
                    break;

                case PlayMode.Skip:
                    cs2Data.modeAutoNext = false;
                    cs2Data.modeReadSkip = true;
                    cs2Data.messageWindow.ChangeMode(Cs2MessageWindow.Mode.Skip);
                    break;
            }
        }

        /// <summary>
        /// Works on the data passed in, not the static field. If both flags are set, Auto wins;
        /// ChangePlayMode does not set both.
        /// </summary>
        public Cs2MessageWindow.Mode GetCurrentMode(Cs2Data cs2data)
        {
            Cs2MessageWindow.Mode mode = Cs2MessageWindow.Mode.Normal;
            if (cs2data.modeAutoNext)
            { 
                mode = Cs2MessageWindow.Mode.Auto;
            }
            else if (cs2data.modeReadSkip )
            {
                mode = Cs2MessageWindow.Mode.Skip;
            }
            return mode;
        }

        /// <summary>
        /// 自動進行時間の計算
        /// </summary>
        public void CalcAutoModeTime(int messageLength, bool reset = true)
        {
            // With reset false, the time for new text is added to what remains, so a message built
            // up in parts keeps one running total in remainAutoTime and
            // calculatedAutoMessageLength.
            if (reset)
            {
                cs2Data.remainAutoTime = 0.0f;
                cs2Data.calculatedAutoMessageLength = 0;
            }

            // 文字数で100分率に換算
            int calcTime = messageLength * ConfigData.Instance.Text.AutoModeSpeedChar * 60 / 100;

            // 10分率で基本の秒数を足す
            calcTime += ConfigData.Instance.Text.AutoModeSpeedBase*60 / 10;

            // 最小値は1
            if (calcTime <= 0)
            {
                // Each term uses integer division and truncates, and a total of zero or less
                // becomes 1, which adds 1/60 to the remaining time.
                calcTime = 1;
            }

            // Example with 30 characters, AutoModeSpeedChar 10 and AutoModeSpeedBase 15:
            // 30*10*60/100 = 180, plus 15*60/10 = 90, gives 270, and 270/60 = 4.5 is added. A
            // negative remainder is cleared first so that it does not shorten the new time.
            if (cs2Data.remainAutoTime < 0.0f)
            {
                cs2Data.remainAutoTime = 0.0f;
            }
            cs2Data.remainAutoTime += (float)calcTime / 60;

            cs2Data.calculatedAutoMessageLength += messageLength;
        }

        public void PauseEnter()
        {
            Cs2InputManager.Instance.EnableHideCursor(false);

            flowManager.PushFlow(Cs2FlowManager.Flow.Pause);
        }

        public void PauseExit()
        {
            Cs2InputManager.Instance.EnableHideCursor(true);

            flowManager.PopFlow();
        }

        /// <summary>
        /// セーブ用のスクリーンショットを作る
        /// </summary>
        /// <returns></returns>
        public void CreateSaveThumbnail()
        {
            // セーブ用に細工したスクリーンショットを作る
            // 比率保ったままサイズを出したいサイズにしたいので、
            // RenderTextureに画面を焼き付けて縮小したもののセンターをTexture2Dに張る
            int w = 1;
            // w and h become the smallest powers of two at or above the thumbnail size, and
            // captureSize is the larger one; 320x180 gives 512 and 256, so captureSize is 512. A
            // size of 1 or less leaves the value at 1.
            while (w < ConfigData.Instance.SaveInfo.ThumbnailWidth)
            {
                w = w << 1;
            }
            int h = 1;
            while (h < ConfigData.Instance.SaveInfo.ThumbnailHeight)
            {
                h = h << 1;
            }
            int captureSize = (w >= h) ? w : h;
            
            Vector2 seekSize = SystemData.Instance.ScreenResolution;
            
            int wshift = 1;
            // wshift is the smallest power of two at or above the screen width; for a 1280x720
            // screen it is 2048, and with a 180 high thumbnail fov = 360 * 4 * 0.625 = 900.
            while (wshift < seekSize.x)
            {
                wshift = wshift << 1;
            }

            float fov = (seekSize.y / 2.0f) * (seekSize.y / ConfigData.Instance.SaveInfo.ThumbnailHeight) * (seekSize.x / wshift);
            float capturZ = cs2Data.PlanePriorityToZ(45000.0f);

            CsGraphicCaptureTexture renderTex = new CsGraphicCaptureTexture();
            
            renderTex.Capture(capturZ, captureSize, captureSize, fov);

            int size_w = ConfigData.Instance.SaveInfo.ThumbnailWidth;
            int size_h = ConfigData.Instance.SaveInfo.ThumbnailHeight;
            // The read rectangle is centred in the square capture; with captureSize 512 and a
            // 320x180 thumbnail it starts at 96, 166.
            int capturePointW = (captureSize - size_w) / 2;
            int capturePointH = (captureSize - size_h) / 2;

            Texture2D tex = new Texture2D(captureSize, captureSize, TextureFormat.RGBA32, false);

            // 初期化 (透過ピクセルで塗りつぶす)
            Color32[] pixels;
            // Every pixel is first set to Color.clear, so the parts of the square texture outside
            // the read area stay transparent.
            pixels = new Color32[captureSize * captureSize];
            int loopCnt = 0;
            foreach (Color32 pixel in pixels)
            {
                pixels[loopCnt] = Color.clear;
                loopCnt++;
            }
            tex.SetPixels32(pixels);
            tex.Apply();

            RenderTexture beforeTexture;
            beforeTexture = RenderTexture.active;	// カレントのテクスチャを保存

            // テクスチャにRenderTextureの内容を書き込む
            RenderTexture.active = renderTex.renderTexture;
            // ReadPixels reads from RenderTexture.active and writes at 0, 0 of the texture. The
            // active texture is switched to the capture only for this read, and the previous one
            // is restored right after.
            tex.ReadPixels(new Rect(capturePointW, capturePointH, size_w, size_h), 0, 0);	// 読み込みを行う
            tex.Apply();	// 反映

            // 元のテクスチャに戻す
            RenderTexture.active = beforeTexture;

            // The whole captureSize square is encoded, the read area plus its transparent rest,
            // and the PNG bytes are kept in cs2Data.saveThumbnail.
            Byte[] data = tex.EncodeToPNG();

            cs2Data.saveThumbnail = data;

            // テクスチャの破棄もする
            UnityEngine.Object.Destroy(tex);

            // Once the bytes are kept, the temporary Texture2D and the capture are both released.
            renderTex.Dispose();
        }

        /// <summary>
        /// グラフィックを最新情報に更新する処理
        /// </summary>
        public void UpdateGraphic()
        {
            // Only graphics whose status set is a GraphicVisualStatusSet with IsManualUpdate
            // raised are touched. The flag is cleared afterward, so each graphic is skipped on
            // later calls until the flag is raised again.
            foreach (CsGraphic graphic in GraphicManager.Instance.Values)
            {
                Status.GraphicVisualStatusSet vs = graphic.VisualStatusSet as Status.GraphicVisualStatusSet;
                if (vs != null && vs.IsManualUpdate)
                {
                    // 更新
                    graphic.UpdateStatus();

                    // リンクしていたらリンクしているものへのセットを行う
                    // 本来であればSceneグループに対してのセットが望ましい
                    graphic.SetLinkPlane();

                    // 立ち絵に登録されているならば顔立ちを設定する
                    if (graphic.referenceId != -1)
                    {
                        // A referenceId of -1 skips this step; any other id sets the face on the
                        // message window for that id.
                        Debug.Log("Set Face");
                        cs2Data.messageWindow.SetFace(graphic.referenceId, graphic);
                    }


                    vs.IsManualUpdate = false;
                }
            }
        }

        /// <summary>
        /// サウンドを最新情報に更新する処理
        /// </summary>
        public void UpdateSound()
        {
            // それ自体は再生しないので、プリロード指定されているもののみ入れる
            foreach (CsSound sound in SoundManager.Instance.Values)
            {
                // Each preLoad sound is loaded under its KeyName with its file and loop setting,
                // then played at once by that key.
                if (sound.preLoad)
                {
                    SingletonClass<SoundController>.Instance.CommandLoad(sound.KeyName,
                                                                         sound.soundFile,
                                                                         sound.loopSound,
                                                                         true);
                    SingletonClass<SoundController>.Instance.CommandPlay(sound.KeyName);
                }
            }
        }

        /// <summary>
        /// ログボイスの再生処理
        /// </summary>
        /// <param name="index"></param>
        public void PlayLogVoice(int index)
        {
            // 実行時に開いていたら閉じる
            // SoundControllerのものは閉じてもエラーが出ないようになっているハズ
            SingletonClass<SoundController>.Instance.CommandClearAll(SoundType.Pcm);

            // Voices from an earlier log play or repeat are closed first, so only one set is held
            // in logPcmSound at a time.
            this.CloseLogVoice();

            // ボイスを再生する
            AudioManager audio = AudioManager.Instance;
            if (cs2Data.logInfo != null)
            {
                // index counts back from the end of Log: with 10 entries, 0 becomes 9 and 9
                // becomes 0.
                index = cs2Data.logInfo.Log.Count - index - 1;
                Cs2LogInfo.LogNode node = cs2Data.logInfo.GetNode(index);

                if (node != null && node.pcmlist != null)
                {
                    // One CsSound is made for each file in the node, and each file is opened and
                    // played in turn without waiting for the one before it.
                    this.logPcmSound = new CsSound[node.pcmlist.Count];

                    for (int i = 0; i < node.pcmlist.Count; i++)
                    {
                        this.logPcmSound[i] = new CsSound();

                        int pcmId = audio.Open("voice", node.pcmlist[i], "pcm");
                        this.logPcmSound[i].SetLoaded(pcmId, node.pcmlist[i]);

                        // 再生
                        audio.Play(pcmId, true);
                    }
                }
            }
        }

        /// <summary>
        /// ログボイスの終了処理
        /// </summary>
        public void CloseLogVoice()
        {
            // Null entries are skipped, and the array is dropped at the end, so a second call does
            // nothing.
            AudioManager audio = AudioManager.Instance;
            if (this.logPcmSound != null)
            {
                for (int i = 0; i < this.logPcmSound.Length; i++)
                {
                    if (this.logPcmSound[i] != null)
                    {
                        audio.Close(this.logPcmSound[i].soundID);
                        this.logPcmSound[i].Dispose();
                    }
                }

                this.logPcmSound = null;
            }
        }

        /// <summary>
        /// ボイスリピートが可能かを返す
        /// </summary>
        /// <returns></returns>
        public bool CanPlayVoiceRepeat()
        {
            // Needs novelCommand, so Initialize has to run first; CheckMessageWindowButton uses
            // this to enable the VOICE button.
            return (novelCommand.currentVoiceList.Count != 0);
        }

        /// <summary>
        /// 直近ボイスリピート
        /// </summary>
        public void ReplayVoice()
        {
            // Does nothing when there is no current voice. Otherwise it clears PCM sounds and
            // earlier voices the same way PlayLogVoice does and reuses logPcmSound, so
            // CloseLogVoice also stops this replay.
            if (!CanPlayVoiceRepeat())
            {
                return;
            }

            // 実行時に開いていたら閉じる
            // SoundControllerのものは閉じてもエラーが出ないようになっているハズ
            SingletonClass<SoundController>.Instance.CommandClearAll(SoundType.Pcm);

            this.CloseLogVoice();

            // ボイスを再生する
            AudioManager audio = AudioManager.Instance;

            this.logPcmSound = new CsSound[novelCommand.currentVoiceList.Count];

            for (int i = 0; i < novelCommand.currentVoiceList.Count; i++)
            {
                this.logPcmSound[i] = new CsSound();

                int pcmId = audio.Open("pcm", novelCommand.currentVoiceList[i], "voice");
                this.logPcmSound[i].SetLoaded(pcmId, novelCommand.currentVoiceList[i]);

                // 再生
                audio.Play(pcmId, true);
            }

        }

        /// <summary>
        /// ログのメッセージを取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public String GetLogName(Int32 index)
        {
            // Uses the same from-the-end index as PlayLogVoice; with no log, or no node at that
            // index, the result is an empty string.
            string ret = "";
            if (cs2Data.logInfo != null)
            {
                index = cs2Data.logInfo.Log.Count - index - 1;
                Cs2LogInfo.LogNode node = cs2Data.logInfo.GetNode(index);
                if (node != null)
                {
                    ret = node.name;
                }
            }

            return ret;
        }

        /// <summary>
        /// システムボタンの後ろにあるグラフィックの優先度を決める
        /// </summary>
        public void SetParentBgButtonPriority(int pri)
        {
            cs2Data.parentBgButtonPriority = pri;
        }

        /// <summary>
        /// カレントラベルを取得する
        /// </summary>
        /// <returns></returns>
        public string GetCurrentLabel()
        {
            // Returns an empty string when no scene task was given, instead of reading from null.
            if (taskScene == null)
            {
                return "";
            }

            return this.taskScene.LabelName;
        }

        /// <summary>
        /// メッセージウィンドウのボタンのチェック
        /// </summary>
        private void CheckMessageWindowButton()
        {
            // Runs at the start of every Play call and sets button states from the current flow.
            // Flows not listed keep their earlier states, and SetState still applies them at the
            // end.
            Cs2FlowManager.Flow flow = this.flowManager.GetCurrentFlow();
            switch (flow)
            {
                // 呼んでもシーンそのものは止まらないものはボタンを立たせない
                // OpenLog系はsceneNameを差し替えるので、ここで状態を返しても上書きされとしまう
                case Cs2FlowManager.Flow.Sleep:
                case Cs2FlowManager.Flow.Movie:
                case Cs2FlowManager.Flow.FeScript:
                case Cs2FlowManager.Flow.FrameOff:
                case Cs2FlowManager.Flow.FrameOn:
                case Cs2FlowManager.Flow.Config:
                case Cs2FlowManager.Flow.OpenSave:
                case Cs2FlowManager.Flow.OpenLoad:
                case Cs2FlowManager.Flow.OpenLog:
                case Cs2FlowManager.Flow.Load:
                case Cs2FlowManager.Flow.StartLoad:
                case Cs2FlowManager.Flow.LoadNoFade:
                case Cs2FlowManager.Flow.Pause:

                case Cs2FlowManager.Flow.Jump:
                case Cs2FlowManager.Flow.LogRet:
                case Cs2FlowManager.Flow.Back:
                    // Every flow listed above, including Jump, LogRet and Back, turns off each
                    // button the enum defines.
                    foreach (Cs2MessageWindow.BUTTON btn in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
                    {
                        cs2Data.messageWindow.EnableButton(btn, false);
                    }
                    break;

                case Cs2FlowManager.Flow.Select:
                    // During a choice, skip, auto, jump and voice are off, while log, config,
                    // save, load, hide and both quick buttons are on; here QLOAD does not depend
                    // on canQLoad.
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SKIP, false);
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.AUTO, false);
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.LOG, true);
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.JUMP, false);
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.CONFIG, true);
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SAVE, true);
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.LOAD, true);
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.HIDE, true);
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.VOICE, false);
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QSAVE, true);
                    cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QLOAD, true);
                    
                    if (!cs2Data.routePathInfo.IsValidRawPosition(cs2Data.beforeSelInfo))
                    {
                        cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.BACK, false);
                    }
                    else
                    {
                        cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.BACK, false);
                    }
                    break;

                // 通常
                case Cs2FlowManager.Flow.Scene:
                    // スキップ・オート中はボタンを全て無効にする
                    if (cs2Data.modeReadSkip || cs2Data.modeAutoNext || InputIsSkip())
                    {
                        // Read-skip, auto, or a held skip key turns off every button the enum
                        // defines.
                        foreach (Cs2MessageWindow.BUTTON btn in Enum.GetValues(typeof(Cs2MessageWindow.BUTTON)))
                        {
                            cs2Data.messageWindow.EnableButton(btn, false);
                        }
                    }
                    else
                    {
                        bool isRead = cs2Data.novelCommand.IsReadCurrent();
                        // Skip is offered on unread text only when EnableSkipUnreadMessage is on;
                        // otherwise it follows whether the current message has been read. JUMP
                        // always follows the read state.
                        if (!ConfigData.Instance.Text.EnableSkipUnreadMessage)
                        {
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SKIP, isRead);
                        }
                        else
                        {
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SKIP, true);
                        }

                        if (cs2Data.playModeKaisou)
                        {
                            // 回想モード時はセーブ・ロードボタンを非表示にする
                            // 冗長に書いてあるのは毎回書き換えるから
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SAVE, false);
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.LOAD, false);
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QSAVE, false);
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QLOAD, false);
                        }
                        else
                        {
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.SAVE, true);
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.LOAD, true);
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QSAVE, true);
                            // QLOAD also needs cs2Data.canQLoad in the Scene flow, unlike the
                            // Select flow, where it is always on.
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.QLOAD, cs2Data.canQLoad);
                        }

                        cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.AUTO, true);
                        cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.LOG, true);
                        cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.JUMP, isRead);
                        cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.CONFIG, true);

                        cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.HIDE, true);
                        cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.VOICE, CanPlayVoiceRepeat());

                        // BACK uses the same position test as the BACK message, so the button is
                        // enabled exactly when that request would push a flow.
                        if (!cs2Data.routePathInfo.IsValidRawPosition(cs2Data.beforeSelInfo))
                        {
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.BACK, false);
                        }
                        else
                        {
                            cs2Data.messageWindow.EnableButton(Cs2MessageWindow.BUTTON.BACK, true);
                        }
                    }
                    break;
            }

            // 保存しているボタン情報を元に表示を更新する
            cs2Data.messageWindow.SetState();
        }

        /// <summary>
        /// ブラー画像を含んでいるか
        /// </summary>
        public bool IsContainBlurImage()
        {
            foreach (CsGraphic graphic in GraphicManager.Instance.Values)
            {
                // Stops at the first graphic whose blur is above 1.0; a level of exactly 1.0 does
                // not count.
                if (graphic.GetBlurLevel() > 1.0f)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// 拡張ボタンに割り当てられたFesを起動する
        /// </summary>
        /// <param name="index">拡張ボタンの番号</param>
        private void BootExtraButtonFes(int index)
        {
            // エラーにならないように
            if (ConfigData.Instance.systemSetting.ExtraButton == null)
            {
                // A null list, or an index past the end of the list, does nothing, so EX buttons
                // without an entry are ignored.
                return;
            }

            if (ConfigData.Instance.systemSetting.ExtraButton.Count <= index)
            {
                return;
            }

            // PushFlow returns the new flow, and the script is set only when that flow is a
            // Cs2FlowExButton; otherwise the flow stays pushed with no script.
            Cs2FlowExButton flow = this.flowManager.PushFlow(Cs2FlowManager.Flow.ExButton) as Cs2FlowExButton;
            if (flow != null)
            {
                flow.SetScript(ConfigData.Instance.systemSetting.ExtraButton[index]);
            }
        }
    }

    /// <summary>
    /// デシンクFES
    /// </summary>
    public class DesyncFes
    {
        /// <summary>
        /// Each instance holds at most one background script task, and script, save and refVram
        /// record what the last successful Boot started. Initialize has to run before Boot, because
        /// Boot reaches the scene task through the stored cs2Data.
        /// </summary>
        private String script;                          //!< スクリプト ファイル
        private ScriptTask task;                        //!< 起動しているスクリプト
        private bool save;                              //!< Flip保存
        private SystemData.ReferenceVram refVram;       //!< 参照Vram
        private Cs2Data cs2Data;

        // パラメータ
        private int[] prm = new int[16];

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public DesyncFes()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(Cs2Data cs2)
        {
            // デシンクの停止
            this.script = "";
            // Any running task is ended before the fields are reset, so initializing an entry
            // again stops its script; the shared data is stored last.
            if (this.task != null)
            {
                TaskFeScript feTask = this.task as TaskFeScript;
                if (feTask != null)
                {
                    feTask.EndTask();
                }

                this.task = null;
            }

            this.save = false;
            this.refVram = SystemData.ReferenceVram.Game;
            for (int i = 0; i < prm.Length; i++)
            {
                prm[i] = 0;
            }

            this.cs2Data = cs2;
        }

        /// <summary>
        /// バックグラウンドにFesを起動する。スレッドで回すのでtrue後はひたすら動きます。
        /// trueで終わると供に出力したパラメータが割り当てられる
        /// </summary>
        /// <param name="script">起動するFes</param>
        public bool Boot(String script, bool save, SystemData.ReferenceVram vram, int[] prm)
        {
            // 起動しているならスルー
            if (this.task != null)
            {
                // While a task is still held, Boot refuses and returns false; Update clears the
                // task once it exits, and then a new Boot can succeed.
                return false;
            }

            ScriptTask scriptTask = ModuleFeScript.FeScript.LoadScript(script, null);
            if (scriptTask != null)
            {
                // 親に置いておく Cs2Playerに入っているTaskCs2Scene
                scriptTask.SetParent((ScriptTask)cs2Data.cs2Player.GetTask());

                // DesyncFESシーンは世界観共通で使うのでFesSceneTypeは1000バージョンで固定
                TaskFeScript feTask = scriptTask as TaskFeScript;
                if (feTask != null)
                {
                    // Only a TaskFeScript has its player initialized, given the parameters and
                    // started; a ScriptTask of another type is still kept as the running task.
                    feTask.fesPlayer.Initialize(vram, 1000);
                    feTask.fesPlayer.SetInitializeVariable(prm);
                    feTask.fesPlayer.Start();
                }

                this.task = scriptTask;
                this.script = script;
                this.save = save;
                this.refVram = vram;
                return true;
            }

            // A failed load leaves every field as it was and writes an error line with the script
            // name.
            SingletonMonoBehaviour<DalraDor>.Instance.Develop.WriteLine("DesyncFes起動エラー : " + script, LogMessageType.Error);
            return false;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            // 終了していたら破棄する
            if (this.task != null)
            {
                // An exit code of -1 counts as still running; any other code ends the task and
                // frees the slot for the next Boot.
                if (this.task.ExitCode != -1)
                {
                    task.EndTask();
                    task = null;
                }
            }
        }

        /// <summary>
        /// 表示する
        /// </summary>
        /// <param name="show"></param>
        public void Show(bool show)
        {
            if (this.task != null)
            {
                TaskFeScript feTask = this.task as TaskFeScript;
                if (feTask != null)
                {
                    // Only a TaskFeScript gets the request, as a call to the _SYS_SHOW handler
                    // with 1 to show or 0 to hide.
                    feTask.fesPlayer.CallHandler("_SYS_SHOW", null, 0, new int[] { (show) ? 1 : 0 });
                }
            }
        }

    }
}
