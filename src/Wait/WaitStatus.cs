namespace DalraDor.Wait
{
	public class WaitStatus
	{
	}
}
