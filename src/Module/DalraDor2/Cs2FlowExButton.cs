/*
 * Runs one screen script as a stacked flow, one step per Exec call. The first call hides the
 * message window if it was shown, sends openMessage to the stacked flows, turns scene buttons off
 * and loads the script as a child task. Later calls poll the task's exit code. The call after an
 * exit is seen runs Exit, which undoes those steps in reverse and pops the flow. Subclasses swap
 * the script and the two messages in their constructors.
 */
using DalraDor.Controller;
using DalraDor.Module.FeScript;
using DalraDor.Script;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// Runs a screen script over the scene (an extra button's script) on the system VRAM, with
	/// the message window hidden and the flows below told, and pops itself when the script exits.
	/// </summary>
	internal class Cs2FlowExButton : Cs2FlowBase
	{
		/// <summary>
		/// Each Exec call advances at most one step, so the pop comes at least one frame after the
		/// script's exit is seen.
		/// </summary>
		private enum LocalFlow
		{
			Initialize,
			Wait,
			Exit
		}

		private LocalFlow localFlow = LocalFlow.Initialize;
		private ScriptTask childScriptTask;
		/// <summary>
		/// Whether the window was shown when the script started; Exit shows it again only in that
		/// case.
		/// </summary>
		private bool showMessageWindow;
		private string script;

		protected Cs2FlowManager.FlowMessage openMessage = Cs2FlowManager.FlowMessage.OpenExScript;
		protected Cs2FlowManager.FlowMessage closeMessage = Cs2FlowManager.FlowMessage.CloseExScript;

		public Cs2FlowExButton(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}

		public void SetScript(string script)
		{
			this.script = script;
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
				case LocalFlow.Initialize:
					this.Initialize();
					this.localFlow = LocalFlow.Wait;
					break;
				case LocalFlow.Wait:
					// ExitCode -1 means the script still runs; a null task, when LoadScript gave
					// none, ends the flow on the next call.
					if (this.childScriptTask == null || this.childScriptTask.ExitCode != -1)
					{
						this.localFlow = LocalFlow.Exit;
					}
					break;
				case LocalFlow.Exit:
					this.Exit();
					this.flowManager.PopFlow();
					break;
			}
		}

		private void Initialize()
		{
			this.showMessageWindow = this.cs2Data.messageWindow.isDisplay;
			if (this.showMessageWindow)
			{
				this.cs2Data.messageWindow.Show(false);
			}
			this.flowManager.Message(this.openMessage);
			SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(false);
			this.childScriptTask = Module.ModuleFeScript.FeScript.LoadScript(this.script, null);
			TaskFeScript taskFeScript = this.childScriptTask as TaskFeScript;
			if (taskFeScript != null)
			{
				taskFeScript.SetParent(this.cs2Player.GetTask());
				// Only a TaskFeScript is parented and started; it draws on the system VRAM at the
				// scene's background button priority plus 100 (1100 by default).
				taskFeScript.fesPlayer.Initialize(SystemData.ReferenceVram.System, this.cs2Data.parentBgButtonPriority + 100);
				taskFeScript.fesPlayer.Start();
			}
		}

		private void Exit()
		{
			// Dispose is virtual, so a subclass's own Dispose runs here as well, before the window
			// returns and the close message goes out.
			this.Dispose();
			if (this.showMessageWindow)
			{
				this.cs2Data.messageWindow.Show(true);
			}
			this.flowManager.Message(this.closeMessage);
			SingletonMonoBehaviour<AudioManager>.Instance.ApplyConfigVolume();
			SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(true);
		}
	}
}
