namespace DalraDor.Module.DalraDor2
{
	internal class Cs2FlowBack : Cs2FlowBase
	{
		public Cs2FlowBack(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}
	}
}
