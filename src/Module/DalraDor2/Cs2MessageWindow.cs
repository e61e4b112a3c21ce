/*
 * Runs a message window whose drawing and behaviour live in a loaded FeScript. Almost every public
 * call forwards to a named handler through fesPlayer.CallHandler, passing int arguments or strings
 * in global string variables 1000 and 1001, and reads results back from the script's local
 * variables. ChangeWindow builds the window: it releases the old task, loads the current set's
 * script, reparents it under the player's task, publishes image names, starts it in a mode, and
 * re-registers kept reference graphics. Button flags are buffered here and only sent to the script
 * by SetState after a change.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor;
using DalraDor.Module.FeScript;
using static DalraDor.Module.Setting.WndInfo;
using DalraDor.Develop;

namespace DalraDor.Module.DalraDor2
{
    /// <summary>
    /// DalraDor2のメッセージウィンドウレンダラ
    /// </summary>
    public class Cs2MessageWindow
    {
        /// <summary>
        /// Each member's ordinal is its index into buttonState, so the array the script receives in
        /// MES_SETSTATE is laid out in this order; there are twelve members for twelve slots.
        /// </summary>
        public enum BUTTON
        {
            SKIP,
            AUTO,
            LOG,
            JUMP,
            BACK,
            CONFIG,
            SAVE,
            LOAD,
            HIDE,
            VOICE,
            QSAVE,
            QLOAD,
        }

        /// <summary>
        /// ChangeWindow maps these to 0, 1 and 2 explicitly, while ChangeMode casts them directly,
        /// which gives the same numbers because the members use default ordinals.
        /// </summary>
        public enum Mode
        {
            Normal,
            Auto,
            Skip
        }

        /// <summary>
        /// Null before the first load, after ReleaseWindow, and when the loaded script is not a
        /// TaskFeScript.
        /// </summary>
        private TaskFeScript taskMessageWindow;

        private FeScriptPlayer fesPlayer;
        private Cs2Player cs2Player;
        private Cs2Data cs2Data;

        /// <summary>
        /// Kept here as well as in the script player so that the same graphics can be registered
        /// again with each new window in ResetReferenceGraphic.
        /// </summary>
        private List<CsGraphic> referenceGraphicList = new List<CsGraphic>();

        public bool isDisplay { get; private set; }
        /// <summary>
        /// Set by WaitInput and cleared by Clear; the script is not read back, so this only
        /// reflects the last request made through this class.
        /// </summary>
        public bool dispInputWait = false;
        public bool isDrawText { get; private set; }

        /// <summary>
        /// Grows with each SetString call until Clear empties it; before the first Clear it starts
        /// as null, and appending to null yields just the text.
        /// </summary>
        public string currentMessage { get; private set; }
        public string currentName { get; private set; }

        /// <summary>
        /// One entry per BUTTON, 1 for enabled and 0 for disabled; the array itself is passed as
        /// the handler arguments.
        /// </summary>
        private int[] buttonState = new int[12];
        /// <summary>
        /// Dirty flag: true when the script has not yet seen the current buttonState.
        /// </summary>
        private bool updateButtonState = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Cs2MessageWindow(Cs2Player player, Cs2Data data)
        {
            // ポインタを保存しておく
            cs2Player = player;
            cs2Data = data;

            // All buttons start enabled.
            for(int i = 0; i < buttonState.Length; i++)
            {
                buttonState[i] = 1;
            }

            // The window is built at once, in whatever mode the player currently reports.
            ChangeWindow(cs2Player.GetCurrentMode(cs2Data));
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        public void Dispose()
        {
            ReleaseWindow();
        }

        private void ReleaseWindow()
        {
            if (taskMessageWindow != null)
            {
                // The reference graphics leave the window's plane, hidden, before it goes, so that
                // their objects outlive it; the next window shows them again.
                foreach (CsGraphic cg in referenceGraphicList)
                {
                    // Moved to the default 2D root layer so the graphics no longer hang under the
                    // window that is about to end.
                    cg.SetLinkLayer(KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer);
                    cg.SetStatusDisplay(false);
                    cg.UpdateStatus();
                }
                taskMessageWindow.EndTask();
                taskMessageWindow = null;
            }
        }

        public void PreChangeWindow(Mode mode)
        {

        }

        public void ChangeWindow(Mode mode)
        {
            // Releasing first keeps at most one window task alive at a time.
            ReleaseWindow();

            WndSet set = cs2Data.wndInfo.GetCurrentSet();
            // With no current window set, no window exists afterwards and taskMessageWindow stays
            // null.
            if(set == null)
            {
                return;
            }

            WndSet.Info info = set.Mes;
            isDisplay = false;
            // The as-cast gives null for any other script type, and then none of the setup below
            // runs; isDisplay has already been reset to false.
            taskMessageWindow = ModuleFeScript.FeScript.LoadScript(info.script, null) as TaskFeScript;
            if(taskMessageWindow != null)
            {
                // Must run before Start; it also refreshes cs2Player and cs2Data from the parent
                // task.
                ResetParentTask(cs2Player.GetTask());

                StringVariable stringVariable = GlobalData.Instance.stringVariable;
                for(int i = 0; i < info.img.Count; i++)
                {
                    // Image names go into string variables from 900 upward, so a set with three
                    // images fills 900, 901 and 902.
                    stringVariable.SetVariable(900 + i, info.img[i]);
                }

                fesPlayer = taskMessageWindow.fesPlayer;
                fesPlayer.Initialize(SystemData.ReferenceVram.System, 1000);

                //モード設定
                int[] args = new int[1];
                // The default branch is reached only by values outside the enum, which fall back
                // to Normal.
                switch(mode)
                {
                    case Mode.Normal:
                        args[0] = 0;
                        break;

                    case Mode.Auto:
                        args[0] = 1;
                        break;

                    case Mode.Skip:
                        args[0] = 2;
                        break;

                    default:
                        args[0] = 0;
                        break;
                }
                // Handed over before Start so that the script begins in the chosen mode.
                fesPlayer.SetInitializeVariable(args);

                Debug.Log("ChangeWindow");
                fesPlayer.Start();

                // Every new window begins with its shift reset to 0.
                ScreenShift(true);

                // Graphics registered with the previous window are attached to the new script
                // player here.
                ResetReferenceGraphic();

                // Forces the next SetState to send the full button array even if nothing changed,
                // since the new script has not received it yet.
                updateButtonState = true; //更新させる
            }
        }

        /// <summary>
        /// Requires a loaded window, since taskMessageWindow is dereferenced without a check.
        /// </summary>
        public void ResetParentTask(TaskCs2Scene parent)
        {
            taskMessageWindow.SetParent(parent);
            cs2Player = parent.GetPlayer();
            cs2Data = cs2Player.GetCs2Data();
        }

        public void SetString(string text)
        {
            DevelopManager.Instance.DebugInfo?.AddMessageText(text);
            if (fesPlayer != null)
            {
                // The text reaches the script through string variable 1000, which MES_SETSTRING is
                // expected to read; SetName uses 1001 the same way.
                GlobalData.Instance.stringVariable.SetVariable(1000, text);
                fesPlayer.CallHandler("MES_SETSTRING");
            }

            // Appended even when no script is loaded, so currentMessage still records the text.
            currentMessage += text;
        }

        public void SetName(string text, int id = 0)
        {
            DevelopManager.Instance.DebugInfo?.AddMessageText(text);
            if (fesPlayer != null)
            {
                GlobalData.Instance.stringVariable.SetVariable(1001, text);
                int[] args = new int[] { id };
                fesPlayer.CallHandler("MES_SETNAME");
            }

            currentName += text;
        }

        public void Draw(int mark = -1)
        {
            if (fesPlayer != null)
            {
                int[] args = new int[] { mark };
                // The mark value defaults to -1 and is passed as the handler's only argument.
                fesPlayer.CallHandler("MES_DRAW", null, 0, args);
            }
            isDrawText = true;
        }

        public void Clear()
        {
            DevelopManager.Instance.DebugInfo?.ClearMessageText();
            if (fesPlayer != null)
            {
                fesPlayer.CallHandler("MES_CLEAR");
            }

            // Clear resets the C# copies and also empties string variables 1000 and 1001 that
            // SetString and SetName filled.
            isDrawText = false;
            dispInputWait = false;

            currentMessage = "";
            currentName = "";

            StringVariable stringVariable = GlobalData.Instance.stringVariable;
            stringVariable.SetVariable(1000, "");
            stringVariable.SetVariable(1001, "");
        }

        public void SetMark()
        {
            if(fesPlayer != null)
            {
                fesPlayer.CallHandler("MES_SETMARK");
            }
        }

        public bool IsDraw()
        {
            bool isDraw = false;
            if (fesPlayer != null)
            {
                fesPlayer.CallHandler("MES_ISDRAW");
                // The handler leaves its answer in local variable 0, and any non-zero value means
                // text is still drawing; with no script this returns false.
                isDraw = (fesPlayer.GetLocalVariable(0) != 0);
            }
            return isDraw;
        }

        public void Skip()
        {
            if (fesPlayer != null)
            {
                fesPlayer.CallHandler("MES_SKIP");
            }
        }

        public void Show(bool display)
        {
            if (fesPlayer != null)
            {
                int[] args = new int[1];

                // ForceMesWndDel keeps the box hidden in the script even when display is true, while
                // isDisplay and the flow message still follow the requested value.
                if(cs2Data.ForceMesWndDel)
                {
                    args[0] = 0;
                }
                else
                {
                    args[0] = display ? 1 : 0;
                }

                fesPlayer.CallHandler("MES_SHOW", null, 0, args);

                if (display)
                {
                    cs2Player.flowManager.Message(Cs2FlowManager.FlowMessage.ShowWindow);
                }
                else
                {
                    cs2Player.flowManager.Message(Cs2FlowManager.FlowMessage.HideWindow);
                }
            }
            // Updated whether or not a script is loaded.
            isDisplay = display;
        }

        /// <summary>
        /// Sets only the flag, without calling the script or messaging the flow manager.
        /// </summary>
        public void PreShow(bool show)
        {
            isDisplay = show;
        }

        public void WaitInput(bool show)
        {
            if (fesPlayer != null)
            {
                int[] args = new int[] { show ? 1 : 0 };
                fesPlayer.CallHandler("MES_WAITINPUT", null,0, args);
            }
            dispInputWait = show;
        }

        public void EnableButton(BUTTON button, bool enable)
        {
            int type = (int)button;
            // Only an actual change marks the array dirty, so disabling a button that is already
            // disabled leaves updateButtonState unchanged.
            if ((buttonState[type] == 0 && enable) || (buttonState[type] != 0 && !enable))
            {
                updateButtonState = true;
                buttonState[type] = enable ? 1 : 0;
            }
        }

        public bool IsEnableButton(BUTTON button)
        {
            int type = (int)button;
            return (buttonState[type] != 0);
        }

        public void SetState()
        {
            // Cheap to call repeatedly: the script is contacted only when a change is pending, and
            // the flag is cleared after the full twelve-entry array has been sent.
            if (fesPlayer != null && updateButtonState)
            {
                fesPlayer.CallHandler("MES_SETSTATE", null, 0, buttonState);
                updateButtonState = false;
            }
        }

        public void ChangeConfig()
        {
            if (fesPlayer != null)
            {
                fesPlayer.CallHandler("MES_CHANGECONFIG");
            }
        }

        public void SetAlpha(int alpha)
        {
            if (fesPlayer != null)
            {
                int[] args = new int[] { alpha };
                fesPlayer.CallHandler("MES_ALPHA", null, 0, args);
            }
        }

        public void CompQSave()
        {
            if (fesPlayer != null)
            {
                fesPlayer.CallHandler("MES_COMP_QSAVE");
            }
        }

        public void PushButton(int button, bool push)
        {
            if (fesPlayer != null)
            {
                // Arguments are the button number followed by 1 for pressed or 0 for released.
                int[] args = new int[] { button, push ? 1 : 0 };
                fesPlayer.CallHandler("MES_PUSH", null, 0, args);
            }
        }

        public void SetScrollSpeed(int speed)
        {
            if (fesPlayer != null)
            {
                int[] args = new int[] { speed };
                fesPlayer.CallHandler("MES_SCROLLSPD", null, 0, args);
            }
        }

        public void SetFace(int bank, CsGraphic image)
        {
            if (fesPlayer != null)
            {
                image.GetUpdatePosition(out Vector3 position);
                image.GetUpdateColor(out Color32 color);

                // The argument layout is bank, the image's referenceId, two zero slots, then the
                // alpha of the image's current colour.
                int[] args = new int[]
                {
                    bank,
                    image.referenceId,
                    0,
                    0,
                    color.a,
                };
                fesPlayer.CallHandler("MES_SETFACE", null, 0, args);
            }
        }

        public void SetNamePos(int pos)
        {
            if(fesPlayer != null)
            {
                int[] args = new int[] { pos };
                fesPlayer.CallHandler("MES_NAMEPOS", null, 0, args);
            }
        }

        public void ChangeMode(Mode mode)
        {
            if(fesPlayer != null)
            {
                // Relies on the enum ordinals matching the 0, 1, 2 codes that ChangeWindow passes
                // at start.
                int[] args = new int[] { (int)mode };
                fesPlayer.CallHandler("MES_MODE", null, 0, args);
            }
        }

        public void SelectMode(bool select)
        {
            if (fesPlayer != null)
            {
                int[] args = new int[] { select ? 1 : 0 };
                fesPlayer.CallHandler("MES_SELECT", null, 0, args);
            }
        }

        public void DragRelease()
        {
            if (fesPlayer != null)
            {
                fesPlayer.CallHandler("MES_DRAGRELEASE");
            }
        }

        public void SetPosition(int x, int y)
        {
            if (fesPlayer != null)
            {
                int[] args = new int[] { x, y };
                fesPlayer.CallHandler("MES_POS", null, 0, args);
            }
        }

        public Vector2Int GetPosition()
        {
            Vector2Int position = Vector2Int.zero;
            if (fesPlayer != null)
            {
                // After the handler runs, x is in local variable 0 and y in local variable 1; with
                // no script the result is (0, 0).
                fesPlayer.CallHandler("MES_GETPOS");
                position.x = fesPlayer.GetLocalVariable(0);
                position.y = fesPlayer.GetLocalVariable(1);
            }

            return position;
        }

        public void ScreenShift(bool reset)
        {
            if (fesPlayer != null)
            {
                // Only a reset sends anything, and it always sends a shift of 0; calling with
                // false does nothing.
                if (reset)
                {
                    int[] args = new int[] { 0 };
                    fesPlayer.CallHandler("MES_SHIFT", null, 0, args);
                }
            }
        }

        public void SetNameColor(Color32 col)
        {
            if (fesPlayer != null)
            {
                // Only red, green and blue are sent; the alpha component is dropped.
                int[] args = new int[] { col.r, col.g, col.b };
                fesPlayer.CallHandler("MES_SETNAMECOLOR", null, 0, args);
            }
        }

        public int GetLineCount()
        {
            int count = 0;
            if(fesPlayer != null)
            {
                fesPlayer.CallHandler("MES_LINECOUNT");
                // The handler leaves the count in local variable 0; with no script the count is 0.
                count = fesPlayer.GetLocalVariable(0);
            }

            return count;
        }

        public void EnterLog()
        {
            if(fesPlayer != null)
            {
                fesPlayer.CallHandler("MES_ENTER_HIST");
            }
        }

        public void LoadData()
        {
            if(fesPlayer != null)
            {
                fesPlayer.CallHandler("MES_LOADDATA");
            }
        }

        public void SetReferenceGraphic(CsGraphic cg)
        {
            // Unlike most methods this has no null check, so a window must have been loaded at
            // least once; the list copy lets later windows get the graphic again.
            fesPlayer.AddReferenceGraphic(cg);
            referenceGraphicList.Add(cg);
        }

        public void ClearReferenceGraphic()
        {
            fesPlayer.ClearReferenceGraphic();
            referenceGraphicList.Clear();
        }

        /// <summary>
        /// 参照設定をリセットする
        /// </summary>
        private void ResetReferenceGraphic()
        {
            // Clearing first keeps the graphics from being registered twice on the same player.
            fesPlayer.ClearReferenceGraphic();
            foreach(CsGraphic cg in referenceGraphicList)
            {
                fesPlayer.AddReferenceGraphic(cg);
            }
        }

        public void Pause(bool enable)
        {
            // Also unguarded, so it needs fesPlayer to be set.
            fesPlayer.Pause(enable);
        }
    }
}
