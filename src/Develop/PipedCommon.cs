namespace DalraDor.Develop
{
	public class PipedCommon
	{
	}
}
