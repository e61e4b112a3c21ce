using UnityEngine;

namespace DalraDor.Sound
{
	public abstract class AudioClipLoader
	{
		public AudioClip audioClip { get; protected set; }

		public bool IsLoadedAllData { get; protected set; }

		public virtual bool IsLoop { get; set; }

		public virtual void Dispose()
		{
		}

		public abstract AudioClipLoader Duplicate();
	}
}
