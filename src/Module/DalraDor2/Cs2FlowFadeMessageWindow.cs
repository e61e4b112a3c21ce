namespace DalraDor.Module.DalraDor2
{
	internal class Cs2FlowFadeMessageWindow : Cs2FlowBase
	{
		public Cs2FlowFadeMessageWindow(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task, bool on) : base(manager, flow, task)
		{
		}
	}
}
