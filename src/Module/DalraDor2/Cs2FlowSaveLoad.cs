/*
 * Runs the save or load screen as a child script over the scene; the load flag given at
 * construction picks which. Exec fades in a black top mask, hides the scene's planes, starts the
 * script and waits for its exit code. It then restores the scene behind an opaque mask and fades
 * it back in before popping itself. When the script returns a slot number, this flow instead
 * replaces itself on the stack with a LoadNoFade flow, and exit code -3 quits the application.
 * OpenSaveLoad and CloseSaveLoad are broadcast to all stacked flows around this work.
 */
using DalraDor.Controller;
using DalraDor.Script;
using UnityEngine;

namespace DalraDor.Module.DalraDor2
{
    internal class Cs2FlowSaveLoad : Cs2FlowBase
    {
        private enum LocalFlow
        {
            Initialize,
            StartFadeOut,
            FadeOut,
            BootSaveLoad,
            Wait,
            ClearVram,
            StartFadeIn,
            FadeIn,
            Exit,
            Sleep
        }

        private Cs2FlowSaveLoad.LocalFlow localFlow;
        private ScriptTask childScriptTask;
        /// <summary>
        /// Records whether the message window was shown on entry, so Exit and ExitToLoad restore it
        /// only in that case.
        /// </summary>
        private bool showMessageWindow;
        /// <summary>
        /// Exit code from the script; a value of zero or more is passed on as the slot to load.
        /// </summary>
        private int loadNo = -1;
        private double passTime;
        /// <summary>
        /// Shared mask plane from the scene data, used for both fades.
        /// </summary>
        private CsColorPlane topMask;
        private const double fadeTime = 0.5;
        private bool modeLoad;

        public Cs2FlowSaveLoad(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task, bool load) : base(manager, flow, task)
        {
            this.modeLoad = load;
            this.localFlow = Cs2FlowSaveLoad.LocalFlow.Initialize;
            this.topMask = this.cs2Data.planeTopMask;
        }

        /// <summary>
        /// Called by the manager when this flow is popped; ends the script if one is still
        /// attached.
        /// </summary>
        public override void Dispose()
        {
            if (this.childScriptTask != null)
            {
                this.childScriptTask.EndTask();
            }
            this.childScriptTask = null;
        }

        public override void Exec(float deltaTime)
        {
            switch (this.localFlow)
            {
                case Cs2FlowSaveLoad.LocalFlow.Initialize:
                    this.Initialize();
                    this.localFlow = Cs2FlowSaveLoad.LocalFlow.StartFadeOut;
                    break;
                case Cs2FlowSaveLoad.LocalFlow.StartFadeOut:
                    this.passTime = 0.0;
                    this.topMask.SetStatusDisplay(true);
                    this.topMask.SetStatusColor(new Color32(0, 0, 0, 0));
                    this.localFlow = Cs2FlowSaveLoad.LocalFlow.FadeOut;
                    break;
                case Cs2FlowSaveLoad.LocalFlow.FadeOut:
                    this.passTime += deltaTime;
                    {
                        // Mathf.Lerp clamps its factor to the range 0 to 1, so alpha climbs from 0
                        // to 255 and stays there; for example, at passTime 0.25 it gives 127.5,
                        // which the cast turns into 127.
                        byte b = (byte)Mathf.Lerp(0f, 255f, (float)(this.passTime / fadeTime));
                        this.topMask.SetStatusColor(new Color32(0, 0, 0, b));
                        if (this.passTime >= fadeTime)
                        {
                            // Once the screen is fully black, global motion stops and desynced
                            // tasks are hidden before the script screen is built on the next
                            // frame.
                            this.cs2Data.globalMotionManager.Active(false);
                            this.cs2Player.HideDesyncTask();
                            this.localFlow = Cs2FlowSaveLoad.LocalFlow.BootSaveLoad;
                        }
                        break;
                    }
                case Cs2FlowSaveLoad.LocalFlow.BootSaveLoad:
                    this.BootSaveLoad();
                    this.localFlow = Cs2FlowSaveLoad.LocalFlow.Wait;
                    break;
                case Cs2FlowSaveLoad.LocalFlow.Wait:
                    // With no script, the flow goes straight to the return path, as if the screen
                    // were closed.
                    if (this.childScriptTask == null)
                    {
                        this.localFlow = Cs2FlowSaveLoad.LocalFlow.ClearVram;
                    }
                    else if (this.childScriptTask.ExitCode == -3)
                    {
                        // Exit code -3 ends the script and quits the application; the Sleep state
                        // keeps later frames from doing anything more.
                        this.childScriptTask.EndTask();
                        this.childScriptTask = null;
                        Application.Quit();
                        this.localFlow = Cs2FlowSaveLoad.LocalFlow.Sleep;
                    }
                    else if (this.childScriptTask.ExitCode != -1)
                    {
                        // Any code other than -1 means the script has finished; -1 is read as
                        // still running.
                        this.loadNo = this.childScriptTask.ExitCode;
                        this.childScriptTask.EndTask();
                        this.childScriptTask = null;
                        // A slot number hands over to loading: the mask stays opaque, the slot
                        // goes into the scene data, and this flow is popped with LoadNoFade pushed
                        // in its place. Other negative codes return to the scene.
                        if (this.loadNo >= 0)
                        {
                            this.ExitToLoad();
                            this.cs2Player.GetCs2Data().loadDataNo = this.loadNo;
                            this.flowManager.PopFlow();
                            this.flowManager.PushFlow(Cs2FlowManager.Flow.LoadNoFade);
                        }
                        else
                        {
                            this.localFlow = Cs2FlowSaveLoad.LocalFlow.ClearVram;
                        }
                    }
                    break;
                case Cs2FlowSaveLoad.LocalFlow.ClearVram:
                    this.ClearVram();
                    this.localFlow = Cs2FlowSaveLoad.LocalFlow.StartFadeIn;
                    break;
                case Cs2FlowSaveLoad.LocalFlow.StartFadeIn:
                    this.passTime = 0.0;
                    this.localFlow = Cs2FlowSaveLoad.LocalFlow.FadeIn;
                    break;
                case Cs2FlowSaveLoad.LocalFlow.FadeIn:
                    this.passTime += deltaTime;
                    {
                        // Mirror of the fade out; for example, at passTime 0.25 alpha is 255 minus
                        // 127, or 128, and it reaches 0 at 0.5 s.
                        byte b2 = (byte)(255 - (int)Mathf.Lerp(0f, 255f, (float)(this.passTime / fadeTime)));
                        this.topMask.SetStatusColor(new Color32(0, 0, 0, b2));
                        if (this.passTime >= fadeTime)
                        {
                            this.localFlow = Cs2FlowSaveLoad.LocalFlow.Exit;
                        }
                        break;
                    }
                case Cs2FlowSaveLoad.LocalFlow.Exit:
                    this.Exit();
                    this.flowManager.PopFlow();
                    break;
                case Cs2FlowSaveLoad.LocalFlow.Sleep:
                    break;
            }
        }

        private void Initialize()
        {
            this.cs2Player.CreateSaveThumbnail();
            this.showMessageWindow = this.cs2Data.messageWindow.isDisplay;
            if (this.cs2Data.messageWindow.isDisplay)
            {
                this.cs2Data.messageWindow.Show(false);
            }
            // Tells flows lower on the stack that the save/load screen is opening; for example, a
            // selection script goes to sleep.
            this.flowManager.Message(Cs2FlowManager.FlowMessage.OpenSaveLoad);
            SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(false);
        }

        /// <summary>
        /// Runs once the screen is black: pauses the message window, hides the output of all three
        /// plane controllers and sets the variables the script reads.
        /// </summary>
        private void BootSaveLoad()
        {
            this.cs2Data.messageWindow.Pause(true);
            SingletonClass<Controller.PlaneController>.Instance.TemporaryHideAll(true);
            SingletonClass<Controller.EplPlaneController>.Instance.TemporaryHideAll(true);
            SingletonClass<Controller.GraphicController>.Instance.TemporaryHideAll(true);
            SingletonClass<Controller.PlaneController>.Instance.InvalidateAll();
            Value.Variable<int> variable;
            // Writes go to the parent variable set when one exists, otherwise to the current set.
            // Variable 800 holds 1 for load and 0 for save, and 801 is set to 1.
            if (SingletonClass<Value.VariableData>.Instance.Data.IntVariable.ParentVariable != null)
            {
                variable = SingletonClass<Value.VariableData>.Instance.Data.IntVariable.ParentVariable;
            }
            else
            {
                variable = SingletonClass<Value.VariableData>.Instance.Data.IntVariable;
            }
            variable[800] = (this.modeLoad ? 1 : 0);
            variable[801] = 1;
            this.childScriptTask = Module.ModuleFeScript.FeScript.LoadScript(Cs2Data.scriptSaveLoad, null);
            // The script is parented to the scene player's task and runs on the Game VRAM, with a
            // button priority 100 higher than the scene's background buttons.
            this.childScriptTask.SetParent(this.cs2Player.GetTask());
            Module.FeScript.TaskFeScript taskFeScript = this.childScriptTask as Module.FeScript.TaskFeScript;
            if (taskFeScript != null)
            {
                taskFeScript.fesPlayer.Initialize(SystemData.ReferenceVram.Game, this.cs2Data.parentBgButtonPriority + 100);
                taskFeScript.fesPlayer.Start();
            }
            // The mask is hidden so the script's own screen is visible.
            this.topMask.SetStatusDisplay(false);
        }

        /// <summary>
        /// Brings the hidden planes back while the mask is opaque black, so the restored scene
        /// stays covered until the fade in, and restarts global motion.
        /// </summary>
        private void ClearVram()
        {
            SingletonClass<Controller.PlaneController>.Instance.TemporaryHideAll(false);
            SingletonClass<Controller.EplPlaneController>.Instance.TemporaryHideAll(false);
            SingletonClass<Controller.GraphicController>.Instance.TemporaryHideAll(false);
            this.topMask.SetStatusDisplay(true);
            this.topMask.SetStatusColor(new Color32(0, 0, 0, 255));
            SingletonClass<Controller.PlaneController>.Instance.InvalidateAll();
            this.cs2Data.globalMotionManager.Active(true);
        }

        /// <summary>
        /// Full return to the scene: ends the script, hides the mask, unpauses and restores the
        /// message window, broadcasts CloseSaveLoad, reapplies the configured volume and enables
        /// the scene buttons again.
        /// </summary>
        private void Exit()
        {
            if (this.childScriptTask != null)
            {
                this.childScriptTask.EndTask();
            }
            this.childScriptTask = null;
            this.topMask.SetStatusDisplay(false);
            this.cs2Data.messageWindow.Pause(false);
            if (this.showMessageWindow)
            {
                this.cs2Data.messageWindow.Show(true);
            }
            this.flowManager.Message(Cs2FlowManager.FlowMessage.CloseSaveLoad);
            SingletonMonoBehaviour<AudioManager>.Instance.ApplyConfigVolume();
            SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(true);
        }

        /// <summary>
        /// Return path used before a load. It works like Exit, but leaves the mask opaque black and
        /// does not reapply volume or enable the scene buttons.
        /// </summary>
        private void ExitToLoad()
        {
            this.topMask.SetStatusDisplay(true);
            this.topMask.SetStatusColor(new Color32(0, 0, 0, 255));
            if (this.childScriptTask != null)
            {
                this.childScriptTask.EndTask();
            }
            this.childScriptTask = null;
            this.flowManager.Message(Cs2FlowManager.FlowMessage.CloseSaveLoad);
            this.cs2Data.messageWindow.Pause(false);
            if (this.showMessageWindow)
            {
                this.cs2Data.messageWindow.Show(true);
            }
        }
    }
}
