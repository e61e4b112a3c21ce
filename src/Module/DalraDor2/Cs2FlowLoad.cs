/*
 * Loads a saved game behind a black mask. It fades the mask to opaque over half a second and loads
 * the slot number read at construction. It then unhides planes and graphics and reapplies the
 * volume. Finally it fades the mask out over half a second and pops itself. With skipfade the mask
 * starts opaque and the fade-out states are skipped. If a Select flow lies underneath, it is
 * popped too, so play resumes in the loaded scene.
 */
using DalraDor;
using DalraDor.Controller;
using DalraDor.Module;
using DalraDor.Module.Setting;
using UnityEngine;

namespace DalraDor.Module.DalraDor2
{
	internal class Cs2FlowLoad : Cs2FlowBase
	{
		private enum LocalFlow
		{
			Initialize,
			StartFadeOut,
			FadeOut,
			LoadDelay,
			Load,
			StartFadeIn,
			FadeIn,
			Exit
		}

		private LocalFlow localFlow;

		private double passTime;

		private CsColorPlane topMask;

		private const double fadeTime = 0.5;

		private int dataNo;

		public Cs2FlowLoad(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task, bool skipfade)
			: base(manager, flow, task)
		{
			topMask = cs2Data.planeTopMask;
			// Read once here, so later changes to loadDataNo do not affect this load.
			dataNo = cs2Player.GetCs2Data().loadDataNo;
			if (!skipfade)
			{
				localFlow = LocalFlow.Initialize;
			}
			else
			{
				topMask.SetStatusDisplay(display: true);
				topMask.SetStatusColor(new Color32(0, 0, 0, byte.MaxValue));
				// LoadDelay only lets one Exec call pass before Load runs.
				localFlow = LocalFlow.LoadDelay;
			}
			// The window and the current voice list are cleared on both paths, before any fading
			// starts.
			cs2Data.messageWindow.Clear();
			cs2Data.messageWindow.Show(display: false);
			cs2Data.novelCommand.currentVoiceList.Clear();
		}

		public override void Exec(float deltaTime)
		{
			switch (localFlow)
			{
			case LocalFlow.Initialize:
				Initialize();
				localFlow = LocalFlow.StartFadeOut;
				break;
			case LocalFlow.StartFadeOut:
				passTime = 0.0;
				topMask.SetStatusDisplay(display: true);
				topMask.SetStatusColor(new Color32(0, 0, 0, 0));
				localFlow = LocalFlow.FadeOut;
				break;
			case LocalFlow.FadeOut:
				passTime += deltaTime;
				if (passTime >= fadeTime)
				{
					topMask.SetStatusColor(new Color32(0, 0, 0, byte.MaxValue));
					// Global motion is switched off once the screen is fully covered, before the
					// load.
					cs2Data.globalMotionManager.Active(enable: false);
					localFlow = LocalFlow.Load;
				}
				else
				{
					// Example: at passTime 0.25 of 0.5 the lerp gives 127.5, which truncates to
					// alpha 127; FadeIn at the same point gives 255 - 127 = 128.
					int alpha = (int)Mathf.Lerp(0f, 255f, (float)(passTime / fadeTime));
					topMask.SetStatusColor(new Color32(0, 0, 0, (byte)alpha));
				}
				break;
			case LocalFlow.LoadDelay:
				localFlow = LocalFlow.Load;
				break;
			case LocalFlow.Load:
				Load();
				localFlow = LocalFlow.StartFadeIn;
				break;
			case LocalFlow.StartFadeIn:
				passTime = 0.0;
				localFlow = LocalFlow.FadeIn;
				break;
			case LocalFlow.FadeIn:
				passTime += deltaTime;
				if (passTime >= fadeTime)
				{
					topMask.SetStatusColor(new Color32(0, 0, 0, 0));
					topMask.SetStatusDisplay(display: false);
					localFlow = LocalFlow.Exit;
				}
				else
				{
					int alpha = 255 - (int)Mathf.Lerp(0f, 255f, (float)(passTime / fadeTime));
					topMask.SetStatusColor(new Color32(0, 0, 0, (byte)alpha));
				}
				break;
			case LocalFlow.Exit:
				Exit();
				flowManager.PopFlow();
				// After this flow is popped, a Select flow beneath it is popped too.
				if (flowManager.GetCurrentFlow() == Cs2FlowManager.Flow.Select)
				{
					flowManager.PopFlow();
				}
				break;
			}
		}

		private void Initialize()
		{
			if (cs2Data.messageWindow.isDisplay)
			{
				cs2Data.messageWindow.Show(display: false);
			}
		}

		private void Exit()
		{
			topMask.SetStatusDisplay(display: false);
			SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableSceneButton(enable: true);
		}

		private void Load()
		{
			Module.ModuleDalraDor2.DalraDor2.LoadData(dataNo);
			cs2Data.OnAfterLoad();
			// Sets the mask to opaque black again after LoadData, so the fade-in always starts
			// from full cover.
			topMask.SetStatusDisplay(display: true);
			topMask.SetStatusColor(new Color32(0, 0, 0, byte.MaxValue));
			SingletonClass<PlaneController>.Instance.TemporaryHideAll(false);
			SingletonClass<EplPlaneController>.Instance.TemporaryHideAll(false);
			SingletonClass<GraphicController>.Instance.TemporaryHideAll(false);
			SingletonMonoBehaviour<AudioManager>.Instance.ApplyConfigVolume();
			// Clears automatic faces only when the loaded data has autoFace set.
			if (cs2Data.autoFace)
			{
				cs2Data.novelCommand.ClearAutoFace();
			}
			cs2Data.messageWindow.LoadData();
		}
	}
}
