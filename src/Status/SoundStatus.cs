namespace DalraDor.Status
{
	public class SoundStatus
	{
	}
}
