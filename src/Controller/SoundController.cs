namespace DalraDor.Controller
{
	public class SoundController : SingletonClass<SoundController>
	{
	}
}
