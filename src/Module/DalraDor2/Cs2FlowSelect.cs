/*
 * Shows a list of choices through a child script and loads the scene linked to the chosen entry.
 * The constructor records auto and skip play and then turns both off. Initialize fills string
 * variables with the choice texts and window images before starting the script, and Wait polls the
 * script's exit code while passing other input to the player. Exit loads the next scene, brings
 * back auto or skip when the config allows it and pops this flow. Message sleeps or resumes the
 * script while other screens or a hidden window cover it.
 */
using DalraDor.Config;
using DalraDor.Module.Setting;

namespace DalraDor.Module.DalraDor2
{
    internal class Cs2FlowSelect : Cs2FlowBase
    {
        private enum LocalFlow
        {
            Initialize,
            Wait,
            Exit,
            Sleep
        }

        private Cs2FlowSelect.LocalFlow localFlow;
        private Script.ScriptTask childScriptTask;
        /// <summary>
        /// Stays -1 if the script task vanishes, and Exit then loads no scene.
        /// </summary>
        private int selectNo = -1;
        /// <summary>
        /// Auto and skip states at construction; Exit restores each only if the matching config
        /// option allows it.
        /// </summary>
        private bool statusAuto;
        private bool statusSkip;

        public Cs2FlowSelect(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
        {
            this.localFlow = Cs2FlowSelect.LocalFlow.Initialize;
            this.statusAuto = this.cs2Data.modeAutoNext;
            this.statusSkip = this.cs2Data.modeReadSkip;
            // Play mode is forced to Normal for the whole choice.
            this.cs2Data.cs2Player.ChangePlayMode(Cs2Player.PlayMode.Normal);
        }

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
                case Cs2FlowSelect.LocalFlow.Initialize:
                    this.Initialize();
                    this.localFlow = Cs2FlowSelect.LocalFlow.Wait;
                    break;
                case Cs2FlowSelect.LocalFlow.Wait:
                    if (this.childScriptTask == null)
                    {
                        this.localFlow = Cs2FlowSelect.LocalFlow.Exit;
                    }
                    else if (this.childScriptTask.ExitCode != -1)
                    {
                        // Any exit code other than -1 is taken as the chosen index into
                        // selectParam.
                        this.selectNo = this.childScriptTask.ExitCode;
                        this.localFlow = Cs2FlowSelect.LocalFlow.Exit;
                    }
                    else
                    {
                        // While the script runs, other player input is still handled.
                        this.cs2Player.InputAction();
                    }
                    break;
                case Cs2FlowSelect.LocalFlow.Exit:
                    this.Exit();
                    this.flowManager.PopFlow();
                    // The Sleep state after the pop keeps Exit from running twice if Exec is
                    // called again.
                    this.localFlow = Cs2FlowSelect.LocalFlow.Sleep;
                    break;
                case Cs2FlowSelect.LocalFlow.Sleep:
                    break;
            }
        }

        private void Initialize()
        {
            this.cs2Data.messageWindow.SelectMode(true);
            this.cs2Data.messageWindow.Show(true);
            StringVariable stringVariable = SingletonClass<GlobalData>.Instance.stringVariable;
            // Choice texts go into string variables from 700 upward, one per entry; for example,
            // three choices fill 700, 701 and 702.
            for (int i = 0; i < this.cs2Data.selectParam.Count; i++)
            {
                stringVariable.SetVariable(700 + i, this.cs2Data.selectParam[i].str);
            }
            WndInfo.WndSet currentSet = this.cs2Data.wndInfo.GetCurrentSet();
            if (currentSet != null)
            {
                WndInfo.WndSet.Info fselect = currentSet.Fselect;
                // Image names from the current window set's select info fill variables from 920
                // upward.
                for (int i = 0; i < fselect.img.Count; i++)
                {
                    stringVariable.SetVariable(920 + i, fselect.img[i]);
                }
            }
            // Written after the loop, so variable 920 always ends up as sys_select even if the
            // window set supplied an image for it.
            stringVariable.SetVariable(920, "sys_select");
            this.childScriptTask = Module.ModuleFeScript.FeScript.LoadScript(this.cs2Data.playFesFileName, null);
            Module.FeScript.TaskFeScript taskFeScript = this.childScriptTask as Module.FeScript.TaskFeScript;
            if (taskFeScript != null)
            {
                // The script gets the System VRAM, a button priority 100 higher than the scene's
                // background buttons, and the choice count as its initial variable.
                taskFeScript.fesPlayer.Initialize(SystemData.ReferenceVram.System, this.cs2Data.parentBgButtonPriority + 100);
                taskFeScript.fesPlayer.SetInitializeVariable(new int[]
                {
                    this.cs2Data.selectParam.Count
                });
                taskFeScript.fesPlayer.Start();
            }
            SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(false);
        }

        private void Exit()
        {
            // The route position is stored before the next scene loads, so it records where the
            // choice was made.
            this.cs2Data.beforeSelInfo = this.cs2Data.routePathInfo.GetCurrentRawPosition();
            if (this.childScriptTask != null)
            {
                this.childScriptTask.EndTask();
            }
            this.childScriptTask = null;
            this.cs2Player.novelCommand.IncrementReadInformation();
            // If no choice was made or the next scene fails to load, the global mode is set to Wait.
            if (this.selectNo < 0 || !this.cs2Player.novelCommand.LoadScene(this.cs2Data.selectParam[this.selectNo].next))
            {
                this.cs2Data.GlobalMode.Set(GlobalMode.StatusType.Wait);
            }
            this.cs2Data.messageWindow.SelectMode(false);
            // Auto is restored before skip, so when both apply the final mode is Skip.
            if (this.statusAuto && SingletonClass<ConfigData>.Instance.Text.ContinueAutoAfterSelected)
            {
                this.cs2Data.cs2Player.ChangePlayMode(Cs2Player.PlayMode.Auto);
            }
            if (this.statusSkip && SingletonClass<ConfigData>.Instance.Text.ContinueSkipAfterSelected)
            {
                this.cs2Data.cs2Player.ChangePlayMode(Cs2Player.PlayMode.Skip);
            }
            SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(true);
        }

        public override void Message(Cs2FlowManager.FlowMessage mes)
        {
            // Reacts only while the script is running; messages that arrive before Initialize or
            // after Exit are ignored.
            if (this.localFlow == Cs2FlowSelect.LocalFlow.Wait && this.childScriptTask != null)
            {
                switch (mes)
                {
                    // Each Open message and HideWindow put the script to sleep, and each Close
                    // message and ShowWindow resume it.
                    case Cs2FlowManager.FlowMessage.OpenConfig:
                    case Cs2FlowManager.FlowMessage.OpenSaveLoad:
                    case Cs2FlowManager.FlowMessage.OpenLog:
                    case Cs2FlowManager.FlowMessage.OpenExScript:
                        this.childScriptTask.Sleep();
                        break;
                    case Cs2FlowManager.FlowMessage.CloseConfig:
                    case Cs2FlowManager.FlowMessage.CloseSaveLoad:
                    case Cs2FlowManager.FlowMessage.CloseLog:
                    case Cs2FlowManager.FlowMessage.CloseExScript:
                        this.childScriptTask.Resume();
                        break;
                    case Cs2FlowManager.FlowMessage.HideWindow:
                        this.childScriptTask.Sleep();
                        break;
                    case Cs2FlowManager.FlowMessage.ShowWindow:
                        this.childScriptTask.Resume();
                        break;
                }
            }
        }
    }
}
