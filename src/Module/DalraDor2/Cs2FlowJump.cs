/*
 * Fast-forwards the scene behind a black mask. In normal mode it skips through lines already read;
 * in log-return mode it replays from a saved starting node up to a chosen step. Exec advances one
 * state per frame: it fades the top mask to black and fades in a centered message image. It then
 * runs the skip or the replay in batches of up to 50 steps per frame. Finally it fades the message
 * and then the mask back out, disposes the temporary plane and image, and pops the flow. The
 * log-return values it reads from cs2Data are the ones Cs2FlowLog stores when its script exits
 * with -2. GraphicController.StayUpdateStatus is switched on at construction and switched off once
 * the batches end, followed by a graphic refresh.
 */
using System.Diagnostics;
using DalraDor;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.Module.Setting;
using UnityEngine;

namespace DalraDor.Module.DalraDor2
{
	internal class Cs2FlowJump : Cs2FlowBase
	{
		private enum LocalFlow
		{
			Initialize,
			FadeOut1,
			FadeOut2,
			Step1,
			Step2,
			LogRet1,
			LogRet2,
			FadeIn1,
			FadeIn2,
			Exit
		}

		private LocalFlow localFlow;

		private CsColorPlane topMask;

		private CsPlane mesPlane;

		private CsGraphicAtrasTexture mesImage;

		private Color fadeColor = Color.clear;

		private Color fadeMesColor = Color.clear;

		private float fadePass;

		/// <summary>
		/// Length in seconds of each of the four fade phases, so the fades take one second in all.
		/// </summary>
		private float fadeTime = 0.25f;

		private string wndSetName;

		private bool modeLogRet;

		private Stopwatch sw = new Stopwatch();

		public Cs2FlowJump(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task, bool logret)
			: base(manager, flow, task)
		{
			modeLogRet = logret;
			localFlow = LocalFlow.Initialize;
			// Builds the plane and image once, at construction; the Initialize state in Exec is a
			// separate reset done on the first frame.
			Initialize();
		}

		public override void Exec(float deltaTime)
		{
			switch (localFlow)
			{
			case LocalFlow.Initialize:
				sw.Reset();
				cs2Data.messageWindow.Clear();
				if (topMask != null)
				{
					topMask.SetStatusDisplay(display: true);
					topMask.SetStatusColor(fadeColor);
				}
				// Color.clear is black at zero alpha, so raising only its alpha darkens the mask
				// toward opaque black.
				fadeColor = Color.clear;
				fadePass = 0f;
				localFlow = LocalFlow.FadeOut1;
				break;
			case LocalFlow.FadeOut1:
				// Example with deltaTime 0.1: fadePass goes 0.1, 0.2, then clamps at 0.25, giving
				// alpha 0.4, 0.8 and 1.0; the clamp stops alpha from passing 1.
				fadePass += deltaTime;
				if (fadePass >= fadeTime)
				{
					fadePass = fadeTime;
				}
				fadeColor.a = fadePass / fadeTime;
				topMask.SetStatusColor(fadeColor);
				if (fadePass >= fadeTime)
				{
					// The mask is fully black at this point; the message plane starts as
					// transparent white and is faded in during FadeOut2.
					fadeColor = Color.black;
					fadeColor.a = 0f;
					fadeMesColor = Color.white;
					fadeMesColor.a = 0f;
					if (mesPlane != null)
					{
						mesPlane.SetStatusDisplay(display: true);
						mesPlane.SetStatusColor(fadeMesColor);
					}
					fadePass = 0f;
					cs2Player.HideDesyncTask();
					localFlow = LocalFlow.FadeOut2;
				}
				break;
			case LocalFlow.FadeOut2:
				fadePass += deltaTime;
				if (fadePass >= fadeTime)
				{
					fadePass = fadeTime;
				}
				fadeColor.a = fadePass / fadeTime;
				fadeMesColor.a = fadePass / fadeTime;
				if (mesPlane != null)
				{
					mesPlane.SetStatusColor(fadeMesColor);
				}
				if (fadePass >= fadeTime)
				{
					// Log-return mode takes the replay branch instead of the read-line skip.
					if (!modeLogRet)
					{
						localFlow = LocalFlow.Step1;
					}
					else
					{
						localFlow = LocalFlow.LogRet1;
					}
				}
				break;
			case LocalFlow.Step1:
				Step1();
				break;
			case LocalFlow.Step2:
				Step2();
				break;
			case LocalFlow.LogRet1:
				LogRet1();
				break;
			case LocalFlow.LogRet2:
				LogRet2();
				break;
			case LocalFlow.FadeIn1:
				fadePass += deltaTime;
				if (fadePass >= fadeTime)
				{
					fadePass = fadeTime;
				}
				// Mirrors the fade-out: the message fades first here, and the mask follows in
				// FadeIn2, each over fadeTime.
				fadeColor.a = 1f - fadePass / fadeTime;
				fadeMesColor.a = 1f - fadePass / fadeTime;
				if (mesPlane != null)
				{
					mesPlane.SetStatusColor(fadeMesColor);
				}
				if (fadePass >= fadeTime)
				{
					fadePass = 0f;
					localFlow = LocalFlow.FadeIn2;
				}
				break;
			case LocalFlow.FadeIn2:
				fadePass += deltaTime;
				if (fadePass >= fadeTime)
				{
					fadePass = fadeTime;
				}
				fadeColor.a = 1f - fadePass / fadeTime;
				topMask.SetStatusColor(fadeColor);
				if (fadePass >= fadeTime)
				{
					localFlow = LocalFlow.Exit;
				}
				break;
			case LocalFlow.Exit:
				Exit();
				// Exit runs once in this state, and the flow is popped in the same frame.
				flowManager.PopFlow();
				break;
			}
		}

		private void Initialize()
		{
			topMask = cs2Data.planeTopMask;
			topMask.GetUpdatePosition(out var position);
			Vector2 screenResolution = SingletonMonoBehaviour<global::DalraDor.DalraDor>.Instance.SystemData.ScreenResolution;
			VramInfo vramInfo = Module.ModuleDalraDor2.DalraDor2.vramInfo;
			// The message plane exists only when the vram layout has a "jump" entry; without it,
			// every later use of the plane and image is skipped by its null check.
			if (vramInfo.vramPos.ContainsKey("jump"))
			{
				Vector2Int point = vramInfo.vramPos["jump"];
				Vector2Int resolution = new Vector2Int((int)screenResolution.x, (int)screenResolution.y);
				mesPlane = new CsPlane();
				mesPlane.SetVram(SingletonMonoBehaviour<global::DalraDor.DalraDor>.Instance.SystemData.SystemVram, point, resolution);
				Vector3 mesPlanePosition = new Vector3(0f, 0f, position.z - 5f);
				mesPlane.SetStatusPosition(mesPlanePosition);
				mesPlane.SetStatusDisplay(display: false);
				CsLayer rootLayer = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer;
				mesPlane.SetParentLayer(rootLayer);
			}
			if (mesPlane != null)
			{
				mesImage = new CsGraphicAtrasTexture();
				mesImage.ReadFile(SingletonClass<global::DalraDor.Config.ConfigData>.Instance.systemSetting.JumpMessage);
				mesImage.SetLinkPlane(mesPlane);
				// The plane shows and hides the message; the picture on it is always displayed.
				mesImage.SetStatusDisplay(true);
				Rect boundingBox = mesImage.GetBoundingBox();
				// Centers the image on screen. For example, a 1280x720 screen and a 400x100 box
				// give the position (440, 310).
				Vector3 mesImagePosition = new Vector3((screenResolution.x - boundingBox.width) * 0.5f, (screenResolution.y - boundingBox.height) * 0.5f, 100f);
				mesImage.SetStatusPosition(mesImagePosition);
				mesImage.Invalidate();
			}
			SingletonClass<GraphicController>.Instance.StayUpdateStatus(stay: true);
			// Remembered so Step2 and LogRet2 can reset the window mode if the skip moved into
			// another window set.
			wndSetName = cs2Data.wndInfo.currentSetName;
			cs2Data.ForceMesWndDel = false;
		}

		private void Exit()
		{
			if (mesImage != null)
			{
				mesImage.Dispose();
			}
			if (mesPlane != null)
			{
				mesPlane.Dispose();
			}
			if (topMask != null)
			{
				topMask.SetStatusDisplay(display: false);
			}
			SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(enable: true);
			cs2Player.GetTask().OnLabelChanged();
			// Logs the time between the stopwatch restart in Step1 and its stop in Step2.
			UnityEngine.Debug.Log(string.Format("Jump time : {0}", sw.Elapsed));
		}

		private void Step1()
		{
			if (modeLogRet)
			{
				SingletonClass<PlaneController>.Instance.CommandClearAll();
				SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Bg);
				SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Cg);
				SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Eg);
				SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Fg);
				SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Fw);
				SingletonClass<EplPlaneController>.Instance.CommandClearAll();
				SingletonClass<SoundController>.Instance.CommandClearAll();
			}
			// Advances before the timer starts, so the batch loop begins on the next frame.
			localFlow = LocalFlow.Step2;
			sw.Restart();
		}

		private void Step2()
		{
			// Processes at most 50 steps per frame. For example, 120 steps before a stop point
			// take three frames (50, 50, then 20), with localFlow left at Step2 in between.
			int num = 0;
			do
			{
				// Stops at the first line not yet read, at a jump stop, or when a step can't be
				// played.
				if (!cs2Data.novelCommand.IsReadCurrent())
				{
					localFlow = LocalFlow.FadeIn1;
					break;
				}
				if (cs2Data.novelCommand.CheckJumpStop())
				{
					localFlow = LocalFlow.FadeIn1;
					break;
				}
				if (!cs2Data.novelCommand.PlayJumpStep2())
				{
					localFlow = LocalFlow.FadeIn1;
					break;
				}
				num++;
			}
			while (num < 50);
			// Runs only when a stop condition set FadeIn1; a full batch of 50 leaves the state at
			// Step2, and this cleanup waits for a later frame.
			if (localFlow != LocalFlow.Step2)
			{
				sw.Stop();
				if (wndSetName != cs2Data.wndInfo.currentSetName)
				{
					cs2Data.messageWindow.ChangeWindow(Cs2MessageWindow.Mode.Normal);
				}
				cs2Data.messageWindow.Show(cs2Data.messageWindow.isDisplay);
				// Releases the hold set in Initialize, then pushes the final state to graphics and
				// sound once.
				SingletonClass<GraphicController>.Instance.StayUpdateStatus(stay: false);
				cs2Player.UpdateGraphic();
				cs2Player.UpdateSound();
				cs2Data.novelCommand.ClearAutoFace();
				cs2Data.novelCommand.ResetLine();
			}
		}

		private void LogRet1()
		{
			// Clears every plane, graphic layer and sound, so the replay rebuilds the scene from
			// the saved starting node.
			SingletonClass<PlaneController>.Instance.CommandClearAll();
			SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Bg);
			SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Cg);
			SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Eg);
			SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Fg);
			SingletonClass<GraphicController>.Instance.CommandClearAll(GraphicType.Fw);
			SingletonClass<EplPlaneController>.Instance.CommandClearAll();
			SingletonClass<SoundController>.Instance.CommandClearAll();
			// If the starting scene can't be loaded, the graphic hold is released and the flow
			// fades straight back in.
			if (!cs2Data.novelCommand.LoadScene(cs2Data.logReturnInitializeNode.sceneName))
			{
				SingletonClass<GraphicController>.Instance.StayUpdateStatus(stay: false);
				cs2Player.UpdateGraphic();
				localFlow = LocalFlow.FadeIn1;
				return;
			}
			cs2Data.novelCommand.SeekStep(cs2Data.logReturnInitializeNode.step);
			localFlow = LocalFlow.LogRet2;
		}

		private void LogRet2()
		{
			int num = 0;
			int _step;
			string _scene;
			do
			{
				cs2Data.novelCommand.GetCurrentScene(out _scene, out _step);
				// Replays until the stored current index equals the target route index and the
				// current step equals the step chosen in the log. It runs up to 50 steps per frame
				// and refreshes graphics after each one.
				if (cs2Data.logReturnCurrentIndex == cs2Data.logReturnTargetIndex && cs2Data.logReturnStep == _step)
				{
					localFlow = LocalFlow.FadeIn1;
					break;
				}
				cs2Data.novelCommand.PlayJumpStep2();
				cs2Player.UpdateGraphic();
				num++;
			}
			while (num < 50);
			if (localFlow != LocalFlow.LogRet2)
			{
				cs2Data.routePathInfo.EraseInitNode(cs2Data.logReturnCurrentIndex, _step);
				cs2Data.routePathInfo.EraseRoute(cs2Data.logReturnCurrentIndex, _step);
				if (wndSetName != cs2Data.wndInfo.currentSetName)
				{
					cs2Data.messageWindow.ChangeWindow(Cs2MessageWindow.Mode.Normal);
				}
				cs2Data.messageWindow.Show(cs2Data.messageWindow.isDisplay);
				SingletonClass<GraphicController>.Instance.StayUpdateStatus(stay: false);
				cs2Player.UpdateGraphic();
				cs2Player.UpdateSound();
				cs2Data.novelCommand.ClearAutoFace();
				cs2Data.novelCommand.ResetLine();
			}
		}
	}
}
