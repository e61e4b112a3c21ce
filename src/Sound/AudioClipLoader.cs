using UnityEngine;

namespace DalraDor.Sound
{
	/// <summary>
	/// Base of the loaders that turn a sound file into an AudioClip. A loader owns its decoder and
	/// the clip it feeds.
	/// </summary>
	public abstract class AudioClipLoader
	{
		public AudioClip audioClip { get; protected set; }

		/// <summary>
		/// True once every sample has been handed to the clip; SoundPlayer counts its stop delay
		/// from then.
		/// </summary>
		public bool IsLoadedAllData { get; protected set; }

		public virtual bool IsLoop { get; set; }

		/// <summary>
		/// Releases the decoder and the data it reads.
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// A second loader of the same sound with its own play position, or null when the loader
		/// cannot be copied.
		/// </summary>
		public abstract AudioClipLoader Duplicate();
	}
}
