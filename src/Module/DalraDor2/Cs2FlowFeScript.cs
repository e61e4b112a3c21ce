/*
 * Runs a child script as a nested flow. On the first frame it hides the planes and graphics,
 * starts the script named by cs2Data.playFesFileName and turns off scene buttons. It then waits,
 * one check per frame, until the script reports an exit code other than -1. After that it
 * invalidates the planes, ends the script, restores visibility, scene buttons and the configured
 * volume, and pops itself. Sound is updated on every frame, whatever the state. SetInitParam must
 * be called before the first Exec for its values to reach the script.
 */
using DalraDor;
using DalraDor.Controller;
using DalraDor.Module;
using DalraDor.Module.FeScript;
using DalraDor.Script;

namespace DalraDor.Module.DalraDor2
{
	internal class Cs2FlowFeScript : Cs2FlowBase
	{
		private enum LocalFlow
		{
			Initialize,
			Wait,
			ClearVram,
			Exit,
			Quit
		}

		private LocalFlow localFlow;

		private ScriptTask childScriptTask;

		private int[] initParam;

		public Cs2FlowFeScript(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task)
			: base(manager, flow, task)
		{
			localFlow = LocalFlow.Initialize;
		}

		/// <summary>
		/// Ends a script that is still running if the flow is torn down before Exit ran; Exit nulls
		/// the field, so the task is not ended a second time here.
		/// </summary>
		public override void Dispose()
		{
			if (childScriptTask != null)
			{
				childScriptTask.EndTask();
			}
			childScriptTask = null;
		}

		public override void Exec(float deltaTime)
		{
			switch (localFlow)
			{
			case LocalFlow.Initialize:
				Initialize();
				localFlow = LocalFlow.Wait;
				break;
			case LocalFlow.Wait:
				// A null task means no script was loaded, so the flow moves on at once instead of
				// waiting on it.
				if (childScriptTask == null)
				{
					localFlow = LocalFlow.ClearVram;
				}
				else if (childScriptTask.ExitCode != -1)
				{
					localFlow = LocalFlow.ClearVram;
				}
				break;
			case LocalFlow.ClearVram:
				// Planes are invalidated while everything is still hidden, one frame before Exit
				// makes them visible again.
				ClearVram();
				localFlow = LocalFlow.Exit;
				break;
			case LocalFlow.Exit:
				Exit();
				localFlow = LocalFlow.Quit;
				break;
			case LocalFlow.Quit:
				// Stays in Quit and calls PopFlow on every frame until the manager removes this
				// flow.
				flowManager.PopFlow();
				break;
			}
			CheckSound(deltaTime);
		}

		private void Initialize()
		{
			SingletonClass<PlaneController>.Instance.TemporaryHideAll(true);
			SingletonClass<EplPlaneController>.Instance.TemporaryHideAll(true);
			SingletonClass<GraphicController>.Instance.TemporaryHideAll(true);
			childScriptTask = ModuleFeScript.FeScript.LoadScript(cs2Data.playFesFileName, null);
			TaskFeScript taskFeScript = childScriptTask as TaskFeScript;
			if (taskFeScript != null)
			{
				taskFeScript.fesPlayer.Initialize(SystemData.ReferenceVram.Game, cs2Data.parentBgButtonPriority + 100);
				if (initParam != null)
				{
					// Only applied when SetInitParam supplied values before this first frame ran.
					taskFeScript.fesPlayer.SetInitializeVariable(initParam);
				}
				taskFeScript.fesPlayer.Start();
			}
			SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(enable: false);
		}

		private void ClearVram()
		{
			SingletonClass<PlaneController>.Instance.InvalidateAll();
		}

		private void Exit()
		{
			if (childScriptTask != null)
			{
				childScriptTask.EndTask();
			}
			childScriptTask = null;
			SingletonClass<PlaneController>.Instance.TemporaryHideAll(false);
			SingletonClass<EplPlaneController>.Instance.TemporaryHideAll(false);
			SingletonClass<GraphicController>.Instance.TemporaryHideAll(false);
			SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(enable: true);
			SingletonMonoBehaviour<AudioManager>.Instance.ApplyConfigVolume();
		}

		public void SetInitParam(int[] param)
		{
			initParam = param;
		}

		private void CheckSound(float deltaTime)
		{
			SingletonClass<SoundController>.Instance.Update(deltaTime);
			SingletonClass<SoundController>.Instance.CheckAutoClose();
		}
	}
}
