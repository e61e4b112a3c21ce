namespace DalraDor.Sound
{
	public class SoundStatusSet
	{
	}
}
