namespace DalraDor.Sound
{
	public class AudioClipLoaderOgg : AudioClipLoader
	{
		public AudioClipLoaderOgg(byte[] data, string name)
		{
		}

		public override AudioClipLoader Duplicate()
		{
			return null;
		}
	}
}
