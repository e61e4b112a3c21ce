namespace DalraDor.Status
{
	/// <summary>
	/// 音の状態: the script volume of a sound (1 = as loud as its config allows). AudioManager
	/// multiplies it by the config volume of the sound's label.
	/// </summary>
	public class SoundStatus
	{
		public float Volume { get; set; }

		public SoundStatus()
		{
			Initialize();
		}

		/// <summary>
		/// Back to full volume, the state of a closed sound.
		/// </summary>
		public void Initialize()
		{
			Volume = 1.0f;
		}

		public void Copy(SoundStatus src)
		{
			Volume = src.Volume;
		}
	}
}
