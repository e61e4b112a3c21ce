namespace DalraDor.Collision
{
	public class CommandResult
	{
	}
}
