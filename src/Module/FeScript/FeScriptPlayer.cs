/*
 * Runs a line-based script stored in LabelBlocks, one frame at a time. Each Play call advances the
 * frame timers and copies input and child-task state into the player's private variables. It then
 * executes lines until a command sets a wait or the block runs out. Each line is split on spaces
 * and tabs. The first token selects a main command, an object (followed by an object command), or
 * else the whole line is evaluated as an expression. Calls and event handlers save positions on
 * separate stacks, and if/else skipping asks FeScriptIfElseStateManager for branch targets.
 * BoolChildFeScript shows the expected order for a child's player: Initialize (VRAM, DEFINE and
 * OBJECT blocks) and then Start.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using DalraDor;
using DalraDor.AddOn;
using DalraDor.Config;
using DalraDor.File;
using DalraDor.Script;
using DalraDor.Utility;
using DalraDor.Value;
using DalraDor.Define;
using DalraDor.Platform;

namespace DalraDor.Module.FeScript
{
    public class FeScriptPlayer
    {
        public CsVram CurrentVram { get; private set; }
        public SystemData.ReferenceVram referenceVram { get; private set; }

        public FeScriptObjectManager objectManager { get; private set; }

        /// <summary>
        /// Shared cursor over the script's label blocks; every jump, call, step and read in this
        /// class moves or reads it.
        /// </summary>
        private LabelBlocks labelBlocks = null;
        /// <summary>
        /// Saved return positions. PushCurrent and PopCurrent use handlerStack while
        /// isInterruptHandler is set, and callStack otherwise, so handler returns never mix with
        /// ordinary calls.
        /// </summary>
        private Stack<LabelBlocks.CurrentStock> callStack = new Stack<LabelBlocks.CurrentStock>();
        private Stack<LabelBlocks.CurrentStock> handlerStack = new Stack<LabelBlocks.CurrentStock>();

        /// <summary>
        /// Replaced by the return value of every main command in PlayCommand. IsPlayWait reads it
        /// and clears it once the wait is over.
        /// </summary>
        public WaitStatus WaitStatus { get; set; } = new WaitStatus();
        public ExitStatus ExitStatus { get; set; } = new ExitStatus();
        public KeySkipStatus KeySkipStatus       { get; } = new KeySkipStatus();

        FeScriptIfElseStateManager stateManager = null;
        /// <summary>
        /// True only for the duration of CallHandler.
        /// </summary>
        bool isInterruptHandler = false;

        /// <summary>
        /// Elapsed time of the current Play call in 60 fps frames, e.g. deltaTime 0.5 gives 30.
        /// WaitTime waits count down by this amount.
        /// </summary>
        public float deltaFrameCount = 0;

        string currentLabel; 

        /// <summary>
        /// Set by jumps and seeks that already placed the cursor on the line to run next, so that
        /// Play does not step past it.
        /// </summary>
        bool dontStepLine = false;
        ImageFileManager imageFileManager = null;
        public FesLayerSet fesLayerSet { get; private set; }
        public FeScriptButtonManager fesButtonManager { get; private set; }
        /// <summary>
        /// The object that "@" resolves to in FindObjects; non-null only while CallHandler runs a
        /// handler.
        /// </summary>
        FeScriptObject currentAtObject = null;
        public ScriptTask childScriptTask = null;
        public AddOnGameObject childGameObject = null;
        /// <summary>
        /// Remembers the last SeekIf condition, so SeekElse knows whether an earlier branch already
        /// ran and the else part must be skipped.
        /// </summary>
        bool ifelseCondition = true;
        /// <summary>
        /// Seconds accumulated since start or since the last ResetFrameCounter; frameCounter is
        /// derived from it at 60 per second.
        /// </summary>
        double stillTime = 0.0f;
        uint frameCounter = 0;
        /// <summary>
        /// Cleared at the start of each pass in Play; anything that sets it during a pass makes
        /// Play run another pass within the same call.
        /// </summary>
        public bool playOneMore { get; set; }
        Vector2 backupCursorPosition = Vector2.zero;
        bool execMessageBox = false;
        int resultMessageBox = 0;
        public string nameBackGroundButton { get; } = "_BGBUTTON_";

        /// <summary>
        /// Separators for command tokens; RemoveEmptyEntries makes runs of spaces or tabs act as
        /// one separator.
        /// </summary>
        static char[] spritParamSeparator  = new char[]{ ' ', '\t' };
        /// <summary>
        /// Splits an indexed object reference, e.g. "BTN[2]" becomes "BTN" and "2".
        /// </summary>
        static char[] spritObjectSeparator = new char[]{ '[', ']' };

        /// <summary>
        /// The owning task's VariableSet, holding this script's local variables. SetupSystemValue
        /// installs it as the current set in VariableData, with the global set as its parent.
        /// </summary>
        VariableSet privateVariableSet = null;

        /// <summary>
        /// labelBlocks must be assigned before the if/else state manager is built from it. The
        /// background button object is created here, before any DEFINE or OBJECT block is
        /// processed. The task's local variables are zeroed.
        /// </summary>
        public FeScriptPlayer(LabelBlocks blocks, ScriptTask task)
        {
            labelBlocks = blocks;
            scriptTask = task;
            stateManager = new FeScriptIfElseStateManager(labelBlocks);
            imageFileManager = new ImageFileManager();

            objectManager = new FeScriptObjectManager(this);

            fesLayerSet = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultFesLayerSet;
            fesButtonManager = new FeScriptButtonManager(fesLayerSet);

            objectManager.CreateObject(FeScriptObject.ObjectType._BGBUTTON_, nameBackGroundButton, 1);

            CreatePrivateVariable(task.Variable);

            referenceGraphic = new Dictionary<int, CsGraphic>();
        }

        bool isPlaying = false;

        public ScriptTask scriptTask { get; private set; }

        /// <summary>
        /// A getter with side effects: it returns true while a wait still holds, and clears
        /// WaitStatus once the wait is over. For WaitTime it subtracts the frame count of each
        /// call, e.g. wait 10 with 4 frames per call leaves 6, then 2, then 2 &lt;= 4 clears it.
        /// Key skipping ends Effect and Object waits by terminating motions, and ends WaitTime
        /// waits at once.
        /// </summary>
        public bool IsPlayWait
        {
            get
            {
                switch (WaitStatus.Status)
                {
                    case WaitStatus.StatusType.Effect:
                        if(KeySkipStatus.IsSkipping())
                        {
                            objectManager.TerminateMotion();
                        }

                        if (objectManager.IsExecMotion() == true)
                        {
                            return true;
                        }
                        WaitStatus.Clear();
                        break;

                    case WaitStatus.StatusType.WaitTime:
                        if (KeySkipStatus.IsSkipping())
                        {
                            WaitStatus.Clear();
                        }
                        else if (WaitStatus.WaitTime <= this.deltaFrameCount)
                        {
                            WaitStatus.Clear();
                        }
                        else
                        {
                            WaitStatus.SetTime(WaitStatus.WaitTime - this.deltaFrameCount);
                            return true;
                        }
                        break;

                    case WaitStatus.StatusType.Object:
                        if(KeySkipStatus.IsSkipping())
                        {
                            objectManager.TerminateMotion(WaitStatus.objectList);
                        }

                        // A playing sound keeps an Object wait going. While skipping, the loop
                        // stops at the first sound object it meets, so the objects after it are
                        // not checked.
                        foreach (FeScriptObject obj in WaitStatus.objectList)
                        {
                            if (obj.IsExecMotion() == true)
                            {
                                return true;
                            }

                            if(obj.objectType == FeScriptObject.ObjectType.SOUND)
                            {
                                if (KeySkipStatus.IsSkipping()) break;
                                if ((obj as FeScriptObjectSound).isPlay) return true;
                            }
                        }
                        WaitStatus.Clear();
                        break;

                    // A Break wait holds for exactly one check: it clears itself but still returns
                    // true, so the current pass stops and the next Play call continues.
                    case WaitStatus.StatusType.Break:
                        WaitStatus.Clear();
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only the first call has an effect. Start jumps to "START.0" and runs Play(0), so lines
        /// up to the first wait execute at once, without a button update, skip check or motion
        /// step.
        /// </summary>
        public void Start()
        {
            if (isPlaying == false)
            {
                isPlaying = true;
                JumpCurrentTag("START");
                Play(0);
            }
        }

        bool pausePlayer = false;
        bool updateConfig = false;
        public bool updateSoundConfig = false;

        /// <summary>
        /// Per-frame entry point, returning at once while not started or paused. For example,
        /// deltaTime 1/60 gives deltaFrameCount 1, and frameCounter is the truncated total of
        /// stillTime*60. Buttons, skip state, motions and objects only advance when deltaTime is
        /// nonzero, so Play(0) from Start or CallHandler only runs script lines.
        /// </summary>
        public void Play(float deltaTime)
        {
            if (isPlaying == false) return;
            if (pausePlayer == true) return;

            stillTime += deltaTime;
            deltaFrameCount = deltaTime * 60.0f;
            frameCounter = (uint)(stillTime * 60.0f);

            SetupSystemValue();

            if (deltaTime != 0)
            {
                fesButtonManager.Update();
                KeySkipStatus.CheckSkip();
            }

            do
            {
                playOneMore = false;
                while (IsPlayWait == false)
                {
                    if (labelBlocks.IsEnd)
                    {
                        if (PopCurrent() == false)
                        {
                            if(isInterruptHandler)
                            {
                                break;
                            }
                            labelBlocks.Seek(0);
                            break;
                        }
                    }

                    dontStepLine = false;
                    PlayStep();
                    if(dontStepLine == false)
                    {
                        labelBlocks.StepLine(1);
                    }

                    // Any command that sets a wait ends the line loop, even if that wait would
                    // already be over. IsPlayWait evaluates it on the next pass or the next Play
                    // call.
                    if(WaitStatus.Status != WaitStatus.StatusType.None)
                    {
                        break;
                    }
                }

                if (deltaTime != 0.0f)
                {
                    //ローカルタスクのプロセス
                    PlayMotion(deltaTime);

                    //オブジェクトリソースマネージャの処理
                    objectManager.Update(deltaTime);
                }

            } while (playOneMore == true);

            // Volume changes are applied once here, and updateConfig is marked so that Dispose
            // saves the configuration.
            if(updateSoundConfig == true)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.ApplyConfigVolume();
                this.updateConfig = true;
                this.updateSoundConfig = false;
            }
        }

        /// <summary>
        /// Runs the line under the cursor and ignores blank lines; Play advances the cursor
        /// afterwards unless dontStepLine was set.
        /// </summary>
        public void PlayStep()
        {
            string command = labelBlocks.GetLine();
            if (string.IsNullOrWhiteSpace(command))
            {
                return;
            }
            PlayCommand(command);
        }

        public void PlayCommand(string command)
        {
            // Dispatch order is main command, then object name, then expression. An object name
            // followed by no token, or by a token that is not an object command, does nothing.
            var param = command.Split(spritParamSeparator, System.StringSplitOptions.RemoveEmptyEntries);
            if (param.Length == 0)
            {
                return;
            }

            List<FeScriptObject> objs = null;

            if (FeScriptCommandTable<FeScriptMainCommand>.Instance.TryGetCommand(param[0]))
            {
                WaitStatus = FeScriptCommandTable<FeScriptMainCommand>.Instance.PlayCommand(this, param);
            }
            else if (null != (objs = FindObjects(param[0])))
            {
                if (param.Length > 1 && FeScriptCommandTable<FeScriptObjectCommand>.Instance.TryGetCommand(param[1]))
                {
                    // The object command receives the tokens from its own name onward, e.g.
                    // "BTN[0] move 10 20" passes "move 10 20".
                    FeScriptCommandTable<FeScriptObjectCommand>.Instance.PlayCommand(this, objs, param.Skip(1).ToArray());
                }
            }
            else
            {
                string s;
                // Neither a command nor an object: the whole line is evaluated, e.g. as an
                // assignment, and the result string is discarded.
                SingletonClass<VariableData>.Instance.CalcExpression(command, out s);
            }
        }

        private void PlayMotion(float deltaTime)
        {
            // Motions advance first; while skipping, they are then terminated so that they finish
            // within this frame.
            objectManager.PlayMotion(deltaTime);
            if (KeySkipStatus.IsSkipping())
            {
                objectManager.TerminateMotion();
            }
        }

        /// <summary>
        /// Unlike CallTag, a jump clears the call stack, so no return to the caller is possible.
        /// The label is tag + ".0", e.g. "START" gives "START.0". If the label is missing, nothing
        /// changes and the script continues after the jump line.
        /// </summary>
        public void JumpCurrentTag(string tag)
        {
            callStack.Clear();

            string name = tag + ".0";
            if (labelBlocks.SetCurrentBlock(name))
            {
                labelBlocks.Seek(0);
                currentLabel = name;
                dontStepLine = true;
            }
        }

        /// <summary>
        /// On a false condition, the cursor moves to the next branch position that the state
        /// manager gives for the current line. A result of -1 leaves the cursor alone, so the
        /// following line runs.
        /// </summary>
        public void SeekIf(bool condition)
        {
            ifelseCondition = condition;
            if (condition==false)
            {
                string now = labelBlocks.CurrentBlockName;
                int seek = stateManager.GetNext(now, labelBlocks.CurrentLine);
                if (seek!= -1)
                {
                    labelBlocks.Seek(seek);
                    dontStepLine = true;
                }
            }
        }

        /// <summary>
        /// When an earlier branch was taken, the else part is skipped. The method returns true only
        /// when it moved the cursor. The condition is reset to true in every case, so the next if
        /// chain starts fresh.
        /// </summary>
        public bool SeekElse()
        {
            bool result = false;
            if (ifelseCondition)
            {
                string now = labelBlocks.CurrentBlockName;
                int seek = stateManager.GetNext(now, labelBlocks.CurrentLine);
                if (seek != -1)
                {
                    labelBlocks.Seek(seek);
                    result = true;
                    dontStepLine = true;
                }
            }
            ifelseCondition = true;
            return result;
        }

        public void ResetIfElseCondition()
        {
            ifelseCondition = true;
        }

        /// <summary>
        /// step=true saves the line after the calling command, so the return resumes past it.
        /// CallHandler passes false, saving the interrupted line itself.
        /// </summary>
        public void PushCurrent(bool step)
        {
            if (step)
            {
                labelBlocks.StepLine(1);
            }
            if (isInterruptHandler)
            {
                handlerStack.Push(labelBlocks.ExportCurrent());
            }
            else
            {
                callStack.Push(labelBlocks.ExportCurrent());
            }
        }

        /// <summary>
        /// Returns false when there is nothing to pop. Inside a handler it also returns false after
        /// popping the last entry, which is the handler's origin. Play then ends the handler pass
        /// with the cursor back at its caller.
        /// </summary>
        public bool PopCurrent()
        {
            if (isInterruptHandler)
            {
                if (handlerStack.Count == 0)
                {
                    return false;
                }

                LabelBlocks.CurrentStock CurrentStock = handlerStack.Pop();
                labelBlocks.ImportCurrent(CurrentStock);
                if (handlerStack.Count == 0) return false;
            }
            else
            {
                if (callStack.Count == 0)
                {
                    return false;
                }

                LabelBlocks.CurrentStock CurrentStock = callStack.Pop();
                labelBlocks.ImportCurrent(CurrentStock);
            }
            return true;
        }

        /// <summary>
        /// A pending wait is saved and cleared so that the call starts fresh, then restored
        /// afterwards. Parameters fill local variables from 0, e.g. {5,7} sets locals 0=5 and 1=7;
        /// this happens even when the label does not exist and the saved position is popped
        /// straight back.
        /// </summary>
        public void CallTag(string tag, int[] param = null)
        {
            WaitStatus backup = WaitStatus.Backup();
            WaitStatus.Clear();

            PushCurrent(true);
            if (param != null)
            {
                for (int n = 0; n < param.Length; n++)
                {
                    SetLocalVariable(n, param[n]);
                }
            }

            string name = tag + ".0";
            if (labelBlocks.SetCurrentBlock(name) == false)
            {
                PopCurrent();
            }
            else
            {
                labelBlocks.Seek(0);
                dontStepLine = true;
            }

            if (backup.Status != WaitStatus.StatusType.None)
            {
                WaitStatus.Restore(backup);
            }
        }

        /// <summary>
        /// Runs a handler label synchronously, up to its first wait or its end, inside this call.
        /// The installed variable set, the pending wait and VariableData's default value are saved
        /// beforehand and restored afterwards. atObj becomes "@" and atNum becomes the default
        /// value while the handler runs.
        /// </summary>
        public void CallHandler(string tag, FeScriptObject atObj = null, int atNum = 0, int[] param = null)
        {
            WaitStatus backup = WaitStatus.Backup();
            WaitStatus.Clear();

            VariableSet tempSet = SingletonClass<VariableData>.Instance.Data.GetVariable();
            SetupSystemValue();

            isInterruptHandler = true;

            PushCurrent(false);

            string name = tag + ".0";
            if (labelBlocks.SetCurrentBlock(name) == false)
            {
                // PopCurrent restores the line the handler was called from, where the caller
                // goes on, as after a handler that ran.
                PopCurrent();
            }
            else
            {
                labelBlocks.Seek(0);
                dontStepLine = true;

                currentAtObject = atObj;
                ValueBase vb = SingletonClass<VariableData>.Instance.Data.DefaultValue;
                SingletonClass<VariableData>.Instance.Data.SetDefault(atNum);

                if(param != null)
                {
                    for (int n = 0; n < param.Length; n++)
                    {
                        SetLocalVariable(n, param[n]);
                    }
                }

                Play(0);
                // A handler stopped at a wait still holds its origin at the bottom of the stack;
                // return there so the caller resumes where the handler was called from.
                if (handlerStack.Count > 0)
                {
                    // Stack enumerates from the top, so Last() is the oldest entry, the position
                    // pushed by PushCurrent(false) above.
                    labelBlocks.ImportCurrent(handlerStack.Last());
                }
                currentAtObject = null;

                if(vb != null)
                {
                    vb.GetInt(out int n);
                    SingletonClass<VariableData>.Instance.Data.SetDefault(n);
                }
            }
            SingletonClass<VariableData>.Instance.Data.SetVariable(tempSet);

            if (backup.Status != WaitStatus.StatusType.None)
            {
                WaitStatus.Restore(backup);
            }

            isInterruptHandler = false;
            // Handler state is discarded, so any part of a handler that stopped at a wait is
            // dropped rather than resumed later.
            handlerStack.Clear();
        }

        /// <summary>
        /// True only while a handler started with a non-null atObj is running.
        /// </summary>
        public bool InHandler()
        {
            return currentAtObject != null;
        }

        /// <summary>
        /// Reads DEFINE.0, DEFINE.1 and so on until one is missing; the loop condition never fails,
        /// so only the break ends it. Each line with at least two tokens creates an object from its
        /// first two tokens; shorter lines are ignored.
        /// </summary>
        private void CreateObject()
        {
            string name;
            for (int b = 0; (name = $"DEFINE.{b}") != null; b++)
            {
                if (!labelBlocks.SetCurrentBlock(name))
                {
                    break;
                }
                labelBlocks.Seek(0);

                do
                {
                    string line = labelBlocks.GetLine();
                    if (line == null)
                    {
                        break;
                    }
                    var param = line.Split(spritParamSeparator, System.StringSplitOptions.RemoveEmptyEntries);
                    if (param.Length >= 2)
                    {
                        objectManager.CreateObject(param[0], param[1]);
                    }
                } while (labelBlocks.StepLine(1));
            }
        }

        /// <summary>
        /// "@" gives the current handler object, or null outside a handler. "NAME" gives every
        /// object of that name, and "NAME[expr]" evaluates expr as the index. Null is returned when
        /// the name has a dimension of 0 or less, which makes PlayCommand evaluate the line as an
        /// expression.
        /// </summary>
        public List<FeScriptObject> FindObjects(string param)
        {
            List<FeScriptObject> objs = null;

            if (param == "@")
            {
                if(currentAtObject != null)
                {
                    objs = new List<FeScriptObject>();
                    objs.Add(currentAtObject);
                }
            }
            else
            {
                var list = param.Split(spritObjectSeparator, StringSplitOptions.RemoveEmptyEntries);
                if (list.Length == 0)
                {
                    return null;
                }

                int _dim = objectManager.GetDimention(list[0]);
                if (_dim <= 0)
                {
                    return null;
                }

                if (list.Length == 1)
                {
                    objs = objectManager.GetObjects(list[0]);
                }
                else
                {
                    SingletonClass<VariableData>.Instance.CalcExpression(list[1], out string ret);
                    _dim = -1;
                    SingletonClass<VariableData>.Instance.ResultValue.GetInt(out _dim);
                    if (_dim != -1)
                    {
                        FeScriptObject obj = objectManager.GetObject(list[0], _dim);
                        objs = new List<FeScriptObject>();
                        objs.Add(obj);
                    }
                }
            }
            return objs;
        }

        /// <summary>
        /// For each OBJECT.n block that carries an AttributeFeScript, the attribute's fixStatement
        /// starts an initialization group. Each following "name params..." line feeds that group.
        /// Processing stops at the first missing OBJECT.n, and the collected settings are applied
        /// at the end.
        /// </summary>
        private void InitializeObject()
        {
            for (int b = 0; labelBlocks.SetCurrentBlock($"OBJECT.{b}"); b++)
            {
                var block = labelBlocks.CurrentBlock;
                if (block == null)
                {
                    continue;
                }
                var attr = block.Attribute as AttributeFeScript;
                if (attr == null)
                {
                    continue;
                }

                objectManager.SetInitializeObjectHead(attr.fixStatement);
                labelBlocks.Seek(0);

                do
                {
                    string line = labelBlocks.GetLine();
                    if (line == null)
                    {
                        break;
                    }
                    var param = line.Split(spritParamSeparator, System.StringSplitOptions.RemoveEmptyEntries);
                    if (param.Length >= 2)
                    {
                        objectManager.SetInitializeParam(param[0], param.Skip(1).ToArray());
                    }
                } while (labelBlocks.StepLine(1));
            }
            objectManager.InitializeObject();
        }

        private void InitializeVram(SystemData.ReferenceVram vram)
        {
            referenceVram = vram;
            if (vram == SystemData.ReferenceVram.System)
            {
                CurrentVram = SingletonMonoBehaviour<DalraDor>.Instance.SystemData.SystemVram;
            }
            else
            {
                CurrentVram = SingletonMonoBehaviour<DalraDor>.Instance.SystemData.CurrentVram;
            }
        }

        public AtxImage GetImage(string filename)
        {
            return imageFileManager.ReadAtxImage(filename);
        }

        /// <summary>
        /// Returns a zero vector when the image or block is missing, so callers cannot tell that
        /// case from a real zero offset or size.
        /// </summary>
        public Vector2 GetImagePos(string filename, int id)
        {
            AtxImage atxImage = GetImage(filename);
            if (atxImage != null)
            {
                LayoutInfo.BlockInfo block = atxImage.GetBlockInfo(filename, id);
                if (block != null)
                {
                    return new Vector2(block.offsetX, block.offsetY);
                }
            }
            return Vector2.zero;
        }

        public Vector2 GetImageSize(string filename, int id)
        {
            AtxImage atxImage = GetImage(filename);
            if (atxImage != null)
            {
                LayoutInfo.BlockInfo block = atxImage.GetBlockInfo(filename, id);
                if (block != null)
                {
                    return new Vector2(block.width, block.height);
                }
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Flips the y axis only, e.g. (10,20) becomes (10,-20).
        /// </summary>
        public Vector2 ToLeftTopMap(Vector2 pos)
        {
            pos.y = -pos.y;
            return pos;
        }

        /// <summary>
        /// Moves the origin to the screen centre with y pointing up, e.g. at 1280x720 the point
        /// (0,0) becomes (-640,360).
        /// </summary>
        public Vector2 ToCenterMap(Vector2 pos)
        {
            pos -= SingletonClass<SystemData>.Instance.ScreenResolution * 0.5f;
            pos.y = -pos.y;
            return pos;
        }

        public void ResetFrameCounter()
        {
            stillTime = 0;
            frameCounter = 0;
            // _FRAME_ is published at once, so scripts see 0 before the next SetupSystemValue.
            privateVariableSet.IntVariable.SetValue<int>("_FRAME_", (int)frameCounter);
        }

        /// <summary>
        /// The current position is saved first so that RestoreCursorPosition can return to it. Each
        /// call creates a new GameObject carrying the movement component.
        /// </summary>
        public void MoveCursor(Vector2 pos)
        {
            backupCursorPosition = MoveCursorGameObject.GetCurrentPosition();
            GameObject obj = new GameObject("MoveCursor");
            MoveCursorGameObject comp = obj.AddComponent<MoveCursorGameObject>();
            comp.ToPosition(pos);
        }

        public void RestoreCursorPosition()
        {
            GameObject obj = new GameObject("MoveCursor");
            MoveCursorGameObject comp = obj.AddComponent<MoveCursorGameObject>();
            comp.ToPosition(backupCursorPosition);
        }

        public void MessageBox(int variable, int type, string title, string message)
        {
            resultMessageBox = variable;
        }

        void CreatePrivateVariable(VariableSet vs)
        {
            privateVariableSet = vs;
            // Zeroes the first ScriptTask.LocalVariableCount integers of the task's variable set.
            for (int n = 0; n < ScriptTask.LocalVariableCount; n++)
            {
                privateVariableSet.IntVariable[n] = 0;
            }
        }

        /// <summary>
        /// Runs on every Play call. It chains the private set to the global set, makes it the
        /// current set in VariableData, and refreshes the system variables, so expressions
        /// evaluated afterwards see this player's locals, the globals and the current input.
        /// </summary>
        void SetupSystemValue()
        {
            privateVariableSet.SetParent(SingletonClass<GlobalData>.Instance.globalVariableSet);
            SingletonClass<VariableData>.Instance.Data.SetVariable(privateVariableSet);
            SingletonClass<VariableData>.Instance.Data.SetVariableFormatChars(global::Value.VariableFormatChar.GetFesList());

            // _EXITCODE_ is -1 with no child; when both a child task and a child game object
            // exist, the game object's code is used.
            int exitcode = -1;
            if (childScriptTask != null)
            {
                exitcode = childScriptTask.ExitCode;
            }
            if (childGameObject != null)
            {
                exitcode = childGameObject.GetExitCode();
            }
            privateVariableSet.IntVariable.SetValue<int>("_EXITCODE_", exitcode);

            var pos = fesButtonManager.GetMousePos();
            // int.MinValue in _MOUSE_X_ and _MOUSE_Y_ marks that no mouse position is available.
            if (pos == fesButtonManager.emptyMousePosition)
            {
                int empty = int.MinValue;
                privateVariableSet.IntVariable.SetValue<int>("_MOUSE_X_", empty);
                privateVariableSet.IntVariable.SetValue<int>("_MOUSE_Y_", empty);
            }
            else
            {
                privateVariableSet.IntVariable.SetValue<int>("_MOUSE_X_", (int)pos.x);
                privateVariableSet.IntVariable.SetValue<int>("_MOUSE_Y_", (int)pos.y);
            }

            // _CLICK_L_ reports the pushed object's ID only on the call where the pushed object
            // changes, and 0 on later calls while it stays the same, so each press is seen once.
            // The background button reports -1.
            if (clickLObject != fesButtonManager.currentPushLObject)
            {
                if (fesButtonManager.currentPushLObject == null)
                {
                    privateVariableSet.IntVariable.SetValue<int>("_CLICK_L_", 0);
                }
                else
                {
                    int clickNum = fesButtonManager.currentPushLObject.objectID;
                    if (fesButtonManager.currentPushLObject.objectType == FeScriptObject.ObjectType._BGBUTTON_)
                    {
                        // 背景ボタンの場合は-1を渡す
                        clickNum = -1;
                    }
                    privateVariableSet.IntVariable.SetValue<int>("_CLICK_L_", clickNum);
                }
                clickLObject = fesButtonManager.currentPushLObject;
            }
            else
            {
                privateVariableSet.IntVariable.SetValue<int>("_CLICK_L_", 0);
            }

            // Same rule as the left button, for _CLICK_R_.
            if (clickRObject != fesButtonManager.currentPushRObject)
            {
                if (fesButtonManager.currentPushRObject == null)
                {
                    privateVariableSet.IntVariable.SetValue<int>("_CLICK_R_", 0);
                }
                else
                {
                    int clickNum = fesButtonManager.currentPushRObject.objectID;
                    if (fesButtonManager.currentPushRObject.objectType == FeScriptObject.ObjectType._BGBUTTON_)
                    {
                        // 背景ボタンの場合は-1を渡す
                        clickNum = -1;
                    }
                    privateVariableSet.IntVariable.SetValue<int>("_CLICK_R_", clickNum);
                }
                clickRObject = fesButtonManager.currentPushRObject;
            }
            else
            {
                privateVariableSet.IntVariable.SetValue<int>("_CLICK_R_", 0);
            }

            if (fesButtonManager.IsScrollUp())
            {
                privateVariableSet.IntVariable.SetValue<int>("_SCRL_U_", 1);
            }
            else
            {
                privateVariableSet.IntVariable.SetValue<int>("_SCRL_U_", 0);
            }
            if (fesButtonManager.IsScrollDown())
            {
                privateVariableSet.IntVariable.SetValue<int>("_SCRL_D_", 1);
            }
            else
            {
                privateVariableSet.IntVariable.SetValue<int>("_SCRL_D_", 0);
            }

            privateVariableSet.IntVariable.SetValue<int>("_FRAME_", (int)frameCounter);
        }

        #region SYSTEM_VALUE
        /// <summary>
        /// Last pushed objects seen by SetupSystemValue, used to detect a change of press.
        /// </summary>
        FeScriptObject clickLObject = null;
        FeScriptObject clickRObject = null;
        #endregion

        public ImageRegistTable imageRegistTable = new ImageRegistTable();

        /// <summary>
        /// Only one child task is allowed; the method returns false while one exists or when
        /// loading fails, with the failure written to the develop log. A script child gets the same
        /// VRAM reference and a background button priority 100 above this one's (e.g. 1000 gives
        /// 1100), then starts. SetupSystemValue afterwards reinstalls this player's variables and
        /// _EXITCODE_, because the child's Start installed its own.
        /// </summary>
        public bool BoolChildFeScript(string script, int[] initparam)
        {
            if (childScriptTask != null)
            {
                return false;
            }

            childScriptTask = ModuleFeScript.FeScript.LoadScript(script, initparam);
            if (childScriptTask != null)
            {
                if (childScriptTask is TaskFeScript task)
                {
                    task.fesPlayer.Initialize(referenceVram, GetBGButtonPriority() + 100);
                    task.fesPlayer.Start();
                }
            }
            else
            {
                SingletonMonoBehaviour<DalraDor>.Instance.Develop.WriteLine("execfesエラー : " + script);
                return false;
            }

            SetupSystemValue();
            return true;
        }

        /// <summary>
        /// Each of the two methods acts only on its own task type, drops the child and resets
        /// _EXITCODE_ to -1.
        /// </summary>
        public void ExitChildTask()
        {
            ExitChildFesTask();
            ExitChildKcsTask();
        }
        public void ExitChildFesTask()
        {
            if (childScriptTask != null)
            {
                if (childScriptTask is TaskFeScript task)
                {
                    task.EndTask();
                    childScriptTask = null;
                    privateVariableSet.IntVariable.SetValue<int>("_EXITCODE_", -1);
                }
            }
        }
        public void ExitChildKcsTask()
        {
            if (childScriptTask != null)
            {
                if (childScriptTask is DalraDor2.TaskCs2Scene task)
                {
                    var player = task.GetPlayer();
                    if (player != null)
                    {
                        player.Quit();
                        player.Dispose();
                    }

                    childScriptTask = null;
                    privateVariableSet.IntVariable.SetValue<int>("_EXITCODE_", -1);
                }
            }
        }

        /// <summary>
        /// Writes straight into the private set, starting at local variable 0.
        /// </summary>
        public void SetInitializeVariable(int[] prm)
        {
            for (int n = 0; n < prm.Length; n++)
            {
                privateVariableSet.IntVariable.SetValue(n, prm[n]);
            }
        }

        /// <summary>
        /// Keyed by referenceId. The first graphic registered under an id stays and later
        /// duplicates are ignored; atlas textures get SetStencil(10) only when first registered.
        /// </summary>
        Dictionary<int, CsGraphic> referenceGraphic = null;
        public void AddReferenceGraphic(CsGraphic cg)
        {
            if (referenceGraphic.ContainsKey(cg.referenceId) == false)
            {
                if (cg is CsGraphicAtrasTexture graphic)
                {
                    graphic.SetStencil(10);
                }
                referenceGraphic.Add(cg.referenceId, cg);
            }
        }

        public void ClearReferenceGraphic()
        {
            referenceGraphic.Clear();
        }

        public void ReleaseReferenceGraphic(int id)
        {
            if (referenceGraphic.ContainsKey(id))
            {
                referenceGraphic.Remove(id);
            }
        }

        public CsGraphic GetReferenceGraphic(int id)
        {
            if (referenceGraphic.ContainsKey(id))
            {
                return referenceGraphic[id];
            }
            return null;
        }

        /// <summary>
        /// Reads the parent of whatever set VariableData currently holds, which is the global set
        /// after SetupSystemValue.
        /// </summary>
        public int GetGlobalVariable(int no)
        {
            return SingletonClass<VariableData>.Instance.Data.IntVariable.ParentVariable[no];
        }

        /// <summary>
        /// Temporarily installs the private set to read one local, then puts back the previously
        /// installed set, so the read works whichever player's set is current.
        /// </summary>
        public int GetLocalVariable(int no)
        {
            VariableSet vsTemp = SingletonClass<VariableData>.Instance.Data.GetVariable();
            SingletonClass<VariableData>.Instance.Data.SetVariable(privateVariableSet);
            SingletonClass<VariableData>.Instance.Data.SetVariableFormatChars(global::Value.VariableFormatChar.GetFesList());
            int value = SingletonClass<VariableData>.Instance.Data.IntVariable[no];
            SingletonClass<VariableData>.Instance.Data.SetVariable(vsTemp);
            return value;
        }

        public void SetGlobalVariable(int no, int val)
        {
            SingletonClass<VariableData>.Instance.Data.IntVariable.ParentVariable[no] = val;
        }

        public void SetLocalVariable(int no, int val)
        {
            VariableSet vsTemp = SingletonClass<VariableData>.Instance.Data.GetVariable();
            SingletonClass<VariableData>.Instance.Data.SetVariable(privateVariableSet);
            SingletonClass<VariableData>.Instance.Data.SetVariableFormatChars(global::Value.VariableFormatChar.GetFesList());
            SingletonClass<VariableData>.Instance.Data.IntVariable[no] = val;
            SingletonClass<VariableData>.Instance.Data.SetVariable(vsTemp);
        }

        /// <summary>
        /// While paused, Play returns at once, so neither time nor script advances.
        /// </summary>
        public void Pause(bool pause)
        {
            pausePlayer = pause;
        }

        public void UpdateConfig()
        {
            updateConfig = true;
        }

        public int GetBGButtonPriority()
        {
            // 1000 is used when no background button object of the expected type exists.
            int pri = 1000;

            FeScriptObject obj = objectManager.GetObject(nameBackGroundButton, 0);
            if (obj != null)
            {
                var self = obj as FeScriptObjectBgButton;
                if (self != null)
                {
                    pri = (int)self.Priority;
                }
            }

            return pri;
        }

        public void SetBGButtonPriority(int pri)
        {
            FeScriptObject obj = objectManager.GetObject(nameBackGroundButton, 0);
            if (obj != null)
            {
                var self = obj as FeScriptObjectBgButton;
                if (self != null)
                {
                    self.ChangePriority(pri);
                }
            }
        }

        public void Sleep()
        {
            if (objectManager != null)
            {
                objectManager.Sleep();
            }
        }

        public void Resume()
        {
            if (objectManager != null)
            {
                objectManager.Resume();
            }
        }

        /// <summary>
        /// Stores the task as the child, so _EXITCODE_ and ExitChildTask refer to it.
        /// </summary>
        public void ChangeSceneTask(ScriptTask task)
        {
            childScriptTask = task;
        }

        /// <summary>
        /// The order matters: the VRAM is chosen first, objects from the DEFINE blocks must exist
        /// before OBJECT blocks initialize them, and the background priority is applied last.
        /// </summary>
        public void Initialize(SystemData.ReferenceVram vram, int bgbtnpri = 1000)
        {
            pausePlayer = false;
            InitializeVram(vram);
            CreateObject();
            InitializeObject();
            SetBGButtonPriority(bgbtnpri);
        }

        /// <summary>
        /// Ends any child, deletes objects, drops graphics and images, and saves the configuration
        /// only if a config or volume change marked it.
        /// </summary>
        public void Dispose()
        {
            ExitChildTask();

            if (objectManager != null)
            {
                objectManager.DeleteAllObject();
            }

            referenceGraphic.Clear();

            imageFileManager.ReleaseAll();

            if (updateConfig)
            {
                SingletonClass<ConfigData>.Instance.Save();
                updateConfig = false;
            }
        }

        public Stopwatch DebugTime = new Stopwatch();
    }
}
