/*
 * Runs a short fade-in once loading is done. The constructor shows an opaque black top mask. Exec,
 * called each frame, moves through the local states: it resets the timer, then lowers the mask
 * alpha from 255 to 0 over fadeTime seconds. Finally it hides the mask, turns scene buttons back
 * on and pops this flow off the manager.
 */
using UnityEngine;
using DalraDor;
using UnityEngine.Events;
using DalraDor.Module.DalraDor2;

namespace DalraDor.Module.DalraDor2
{
	internal class Cs2FlowStartLoad : Cs2FlowBase
	{
		enum LocalFlow
		{
			Load,
			StartFadeIn,
			FadeIn,
			Exit
		}

		private LocalFlow localFlow;
		private System.Double passTime;
		private CsColorPlane topMask;
		private const double fadeTime = 0.5; //< フェードイン,アウト時間
		private int dataNo;

		public Cs2FlowStartLoad(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task)
		: base(manager, flow, task)
		{
			dataNo = cs2Player.GetCs2Data().loadDataNo;
			localFlow = LocalFlow.Load;
			topMask = cs2Data.planeTopMask;
			topMask.SetStatusColor(new Color32(0,0,0,255));
			topMask.SetStatusDisplay(true);
		}

		/* ------------------------------------- */

		public override void Exec(float deltaTime)
		{
			switch (localFlow)
			{
					case LocalFlow.Load:
						{
							localFlow = LocalFlow.StartFadeIn;
						}
						break;
					case LocalFlow.StartFadeIn:
						{
							// The timer is reset here rather than in the constructor, so the Load
							// state can later take several frames without eating into the fade.
							passTime = 0;

							localFlow = LocalFlow.FadeIn;
						}

						break;

					case LocalFlow.FadeIn:
						{
							passTime += deltaTime;

							// Worked example: at passTime 0.25 the lerp gives 127.5, truncated to
							// 127, so alpha is 128. Mathf.Lerp clamps t, so any overshoot past
							// fadeTime still yields alpha 0.
							int alpha = 255 - (int)(Mathf.Lerp(0, 255, (float)(passTime/fadeTime)));

							topMask.SetStatusColor(new Color32(0,0,0,(byte)alpha));

							if(passTime >= fadeTime)
							{
								localFlow = LocalFlow.Exit;
							}
						}
						break;

					case LocalFlow.Exit:
						{
							// The mask is hidden and input restored before the flow is removed
							// from the manager's stack.
							Exit();
							flowManager.PopFlow();
						}
						break;
			}
		}

		/* --[ 終了処理 ]-------------------- */
		private void Exit()
		{
			topMask.SetStatusDisplay(false);
			SingletonMonoBehaviour<global::DalraDor.Cs2InputManager>.Instance.EnableSceneButton(true);
		}
	}
}
