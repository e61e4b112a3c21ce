namespace DalraDor.Command
{
	public class CommandQueue
	{
	}
}
