namespace DalraDor.Controller
{
	public enum SoundType
	{
		Bgm,
		Se,
		Pcm,
	}
}
