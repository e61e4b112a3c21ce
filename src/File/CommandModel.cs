namespace DalraDor.File
{
	public class CommandModel
	{
	}
}
