namespace DalraDor.Develop
{
	public class PipedData
	{
	}
}
