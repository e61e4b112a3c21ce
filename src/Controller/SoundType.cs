namespace DalraDor.Controller
{
	/// <summary>
	/// The kinds of sound slot a scene has; each is also the config label of its sounds
	/// (SoundTypeExtend.NameString).
	/// </summary>
	public enum SoundType
	{
		Bgm,
		Se,
		Pcm,
	}
}
