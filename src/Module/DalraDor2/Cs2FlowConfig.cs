namespace DalraDor.Module.DalraDor2
{
	internal class Cs2FlowConfig : Cs2FlowBase
	{
		public Cs2FlowConfig(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}
	}
}
