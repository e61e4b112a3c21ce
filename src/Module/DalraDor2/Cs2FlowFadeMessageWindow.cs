/*
 * Fades the window over 0.25 seconds, one step per Exec call, turning the time elapsed into alpha.
 */
namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// Fades the message window in (on) or out over fadeTime, then pops itself.
	/// </summary>
	internal class Cs2FlowFadeMessageWindow : Cs2FlowBase
	{
		private const float fadeTime = 0.25f;
		private readonly bool on;
		private float passTime;

		public Cs2FlowFadeMessageWindow(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task, bool on) : base(manager, flow, task)
		{
			this.on = on;
		}

		public override void Exec(float deltaTime)
		{
			Cs2MessageWindow window = this.cs2Data.messageWindow;
			if (this.passTime == 0f && this.on)
			{
				window.SetAlpha(0);
				window.Show(true);
			}
			this.passTime += deltaTime;
			// Example: 0.1 seconds in, rate is 0.4, so alpha is 102 fading in or 153 fading out.
			float rate = UnityEngine.Mathf.Clamp01(this.passTime / fadeTime);
			window.SetAlpha((int)(255 * (this.on ? rate : 1f - rate)));
			if (rate >= 1f)
			{
				if (!this.on)
				{
					window.Show(false);
				}
				this.flowManager.PopFlow();
			}
		}
	}
}
