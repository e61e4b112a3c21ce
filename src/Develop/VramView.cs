namespace DalraDor.Develop
{
	public class VramView
	{
	}
}
