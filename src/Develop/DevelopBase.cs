namespace DalraDor.Develop
{
	public class DevelopBase
	{
	}
}
