using System.Collections.Generic;
using DalraDor.Controller;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// A sound the script plays through AudioManager: FILE names the sound and STYPE its kind
	/// (SoundType: 0 BGM, which loops, 1 SE, 2 PCM), which is also its label and mixer group. A
	/// wait on this object lasts while it plays.
	/// </summary>
	public class FeScriptObjectSound : FeScriptObject
	{
		protected string File = "";
		protected SoundType soundType = SoundType.Se;
		/// <summary>
		/// AudioManager's channel; 0 while nothing is open.
		/// </summary>
		protected int soundId = 0;

		public FeScriptObjectSound(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.SOUND;
		}

		public bool isPlay
		{
			get { return soundId != 0 && SingletonMonoBehaviour<AudioManager>.Instance.IsPlay(soundId); }
		}

		public override void Dispose()
		{
			Stop();
			base.Dispose();
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
			for (int i = 0; i < head.Count && i < param.Count; ++i)
			{
				switch (head[i])
				{
					case InitializeHead.FILE:
						File = param[i].paramString;
						break;
					case InitializeHead.STYPE:
						soundType = (SoundType)param[i].paramInt;
						break;
				}
			}
		}

		public override void Initialize()
		{
		}

		/// <summary>
		/// Stops what plays and plays file (the FILE column when null or empty).
		/// </summary>
		public void Play(string file = null)
		{
			Stop();
			if (string.IsNullOrEmpty(file) == false)
			{
				File = file;
			}
			var audio = SingletonMonoBehaviour<AudioManager>.Instance;
			string label = soundType.ToString().ToLower();
			soundId = audio.Open(label, File, label, soundType == SoundType.Bgm);
			if (soundId != 0)
			{
				audio.Play(soundId, false);
			}
		}

		public void Stop()
		{
			if (soundId != 0)
			{
				SingletonMonoBehaviour<AudioManager>.Instance.Close(soundId);
				soundId = 0;
			}
		}
	}
}
