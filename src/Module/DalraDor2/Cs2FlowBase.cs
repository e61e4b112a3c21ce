namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// One state of the scene's flow stack (Cs2FlowManager): the top flow's Exec runs each frame,
	/// every stacked flow gets the messages.
	/// </summary>
	public class Cs2FlowBase
	{
		public Cs2FlowManager flowManager { get; private set; }

		public Cs2FlowManager.Flow Flow { get; private set; }

		protected TaskCs2Scene cs2Task;

		public Cs2FlowBase(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task)
		{
			this.flowManager = manager;
			this.Flow = flow;
			this.cs2Task = task;
		}

		public Cs2Player cs2Player
		{
			get { return this.cs2Task.GetPlayer(); }
		}

		public Cs2Data cs2Data
		{
			get { return this.cs2Player.GetCs2Data(); }
		}

		public void ChangeTask(TaskCs2Scene task)
		{
			this.cs2Task = task;
		}

		public virtual void Exec(float deltaTime)
		{
		}

		public virtual void Message(Cs2FlowManager.FlowMessage mes)
		{
		}

		public virtual void Dispose()
		{
		}
	}
}
