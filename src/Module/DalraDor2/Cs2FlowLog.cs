/*
 * Opens the backlog. It hides the message window and records whether it was shown, tells the flow
 * manager the log is open, builds a fresh Cs2LogInfo and starts the log script as a child of the
 * scene task. Each frame it checks the script's exit code. An exit code of -2 stores the chosen
 * log entry's route, initial node and step on cs2Data and replaces this flow with a LogRet flow.
 * Any other code except -1 closes the log and restores the window. Both exits dispose logInfo and
 * set it to null.
 */
using DalraDor;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.Module;
using DalraDor.Module.FeScript;
using DalraDor.Script;
using DalraDor.Value;

namespace DalraDor.Module.DalraDor2
{
	internal class Cs2FlowLog : Cs2FlowBase
	{
		private enum LocalFlow
		{
			Initialize,
			BootLog,
			Wait,
			Exit,
			ExitRet
		}

		private LocalFlow localFlow;

		private ScriptTask childScriptTask;

		private bool showMessageWindow;

		/// <summary>
		/// Used when no window set is current; otherwise the constructor replaces it with the set's
		/// log script.
		/// </summary>
		private string scriptName = "hist_b";

		public Cs2FlowLog(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task)
			: base(manager, flow, task)
		{
			localFlow = LocalFlow.Initialize;
			StringVariable stringVariable = SingletonClass<GlobalData>.Instance.stringVariable;
			Module.Setting.WndInfo.WndSet currentSet = cs2Data.wndInfo.GetCurrentSet();
			if (currentSet != null)
			{
				Module.Setting.WndInfo.WndSet.Info log = currentSet.Log;
				scriptName = log.script;
				int i = 0;
				for (int count = log.img.Count; i < count; i++)
				{
					// Stores each log image name in consecutive string variables starting at 910;
					// for example, three images go to 910, 911 and 912.
					stringVariable.SetVariable(910 + i, log.img[i]);
				}
			}
		}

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
				localFlow = LocalFlow.BootLog;
				break;
			case LocalFlow.BootLog:
				BootLog();
				localFlow = LocalFlow.Wait;
				break;
			case LocalFlow.Wait:
				if (childScriptTask == null)
				{
					localFlow = LocalFlow.Exit;
					break;
				}
				if (childScriptTask.ExitCode != -1)
				{
					if (childScriptTask.ExitCode == -2)
					{
						int index = SingletonClass<ConfigData>.Instance.systemSetting.LogReturnVarIndex;
						VariableSet globalVariableSet = SingletonClass<GlobalData>.Instance.globalVariableSet;
						_ = globalVariableSet.intVariable[index];
						// Counts back from the newest log node: with 10 nodes, a stored value of 0
						// gives index 9 and a value of 2 gives index 7.
						index = cs2Data.logInfo.Log.Count - globalVariableSet.intVariable[index] - 1;
						Cs2LogInfo.LogNode node = cs2Data.logInfo.GetNode(index);
						SceneRoutePathInformation.InitializeNode initializeNode = cs2Data.routePathInfo.SearchInitNode(node.routeIndex, node.step);
						SceneRoutePathInformation.RouteNode route = cs2Data.routePathInfo.GetRoute(node.routeIndex);
						// Cs2FlowJump's LogRet1 and LogRet2 read these values to replay the scene
						// up to the chosen step.
						cs2Data.logReturnCurrentIndex = cs2Data.routePathInfo.GetInitNodeIndex(node.routeIndex, node.step);
						cs2Data.logReturnTargetIndex = node.routeIndex;
						cs2Data.logReturnInitializeNode = initializeNode;
						cs2Data.logReturnRouteFile = route.sceneName;
						cs2Data.logReturnStep = node.step;
						localFlow = LocalFlow.ExitRet;
					}
					else
					{
						localFlow = LocalFlow.Exit;
					}
					// The script is ended here on both exit paths, so Exit and ExitRet find the
					// field already null.
					childScriptTask.EndTask();
					childScriptTask = null;
				}
				break;
			case LocalFlow.Exit:
				Exit();
				flowManager.PopFlow();
				break;
			case LocalFlow.ExitRet:
				ExitRet();
				flowManager.PopFlow();
				// A Select flow beneath the log is popped too before LogRet is pushed, so the
				// replay replaces both.
				if (flowManager.GetCurrentFlow() == Cs2FlowManager.Flow.Select)
				{
					flowManager.PopFlow();
				}
				flowManager.PushFlow(Cs2FlowManager.Flow.LogRet);
				break;
			}
		}

		private void Initialize()
		{
			// Recorded so that Exit reshows the window only if it was visible before the log
			// opened.
			showMessageWindow = cs2Data.messageWindow.isDisplay;
			if (cs2Data.messageWindow.isDisplay)
			{
				cs2Data.messageWindow.Show(display: false);
			}
			flowManager.Message(Cs2FlowManager.FlowMessage.OpenLog);
			cs2Data.messageWindow.EnterLog();
			SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(enable: false);
		}

		private void BootLog()
		{
			// The window stays paused while the log script runs; both exit paths unpause it.
			cs2Data.messageWindow.Pause(enable: true);
			cs2Data.logInfo = new Cs2LogInfo(cs2Player, SingletonClass<ConfigData>.Instance.systemSetting.LogLineLimit);
			childScriptTask = ModuleFeScript.FeScript.LoadScript(scriptName, null);
			TaskFeScript taskFeScript = childScriptTask as TaskFeScript;
			if (taskFeScript != null)
			{
				taskFeScript.SetParent(cs2Player.GetTask());
				taskFeScript.fesPlayer.Initialize(SystemData.ReferenceVram.System, cs2Data.parentBgButtonPriority + 100);
				taskFeScript.fesPlayer.Start();
			}
		}

		private void Exit()
		{
			if (childScriptTask != null)
			{
				childScriptTask.EndTask();
			}
			childScriptTask = null;
			cs2Data.messageWindow.Pause(enable: false);
			if (showMessageWindow)
			{
				cs2Data.messageWindow.Show(display: true);
			}
			flowManager.Message(Cs2FlowManager.FlowMessage.CloseLog);
			cs2Player.CloseLogVoice();
			cs2Data.logInfo.Dispose();
			cs2Data.logInfo = null;
			SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(enable: true);
		}

		private void ExitRet()
		{
			if (childScriptTask != null)
			{
				childScriptTask.EndTask();
			}
			childScriptTask = null;
			cs2Data.messageWindow.Pause(enable: false);
			cs2Player.CloseLogVoice();
			// Unlike Exit, this leaves the message window hidden. It wipes relative status, the
			// graphic layers, the planes and the BGM, SE and PCM sound, so the log return can
			// rebuild the scene.
			SingletonClass<RelativeStatusController>.Instance.CommandClearAll();
			SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Bg);
			SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Cg);
			SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Eg);
			SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Fg);
			SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Fw);
			cs2Data.ResetPlane();
			SingletonClass<SoundController>.Instance.CommandClearAll(SoundType.Bgm);
			SingletonClass<SoundController>.Instance.CommandClearAll(SoundType.Se);
			SingletonClass<SoundController>.Instance.CommandClearAll(SoundType.Pcm);
			cs2Data.logInfo.Dispose();
			cs2Data.logInfo = null;
		}
	}
}
