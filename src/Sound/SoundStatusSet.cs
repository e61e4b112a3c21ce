using DalraDor.Status;

namespace DalraDor.Sound
{
	/// <summary>
	/// 音の状態のセット: newSoundStatus is the state the script sets, oldSoundStatus the state last
	/// handed to AudioManager (CsSound.UpdateStatus compares and copies them).
	/// </summary>
	public class SoundStatusSet
	{
		public SoundStatus newSoundStatus { get; private set; } = new SoundStatus();
		public SoundStatus oldSoundStatus { get; private set; } = new SoundStatus();

		/// <summary>
		/// The sound whose state this is.
		/// </summary>
		public CsObject OwnerObject { get; set; }
	}
}
