namespace DalraDor.Develop
{
	public class DevelopEventArgs
	{
	}
}
