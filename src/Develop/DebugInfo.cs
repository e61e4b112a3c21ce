namespace DalraDor.Develop
{
	public class DebugInfo
	{
	}
}
