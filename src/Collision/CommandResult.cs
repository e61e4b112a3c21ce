namespace DalraDor.Collision
{
	/// <summary>
	/// What parsing a CS2 command line tells the queue: IsEnd stops queuing the rest of the
	/// script (the command ends the scene or leaves it).
	/// </summary>
	public class CommandResult
	{
		public static readonly CommandResult Continue = new CommandResult(false);

		public bool IsEnd { get; private set; }

		public CommandResult(bool isEnd)
		{
			this.IsEnd = isEnd;
		}
	}
}
