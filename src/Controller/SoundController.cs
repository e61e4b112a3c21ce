using System.Collections.Generic;
using DalraDor.Config;
using DalraDor.Sound;

namespace DalraDor.Controller
{
	/// <summary>
	/// サウンドのコントローラ: the scene's sound slots ("bgm 0", "se 1", "pcm 0", as many of each
	/// type as SoundTypeExtend.MaxCount gives) kept as CsSound in SoundManager, each playing through
	/// one AudioManager channel.
	/// </summary>
	public class SoundController : SingletonClass<SoundController>
	{
		private SoundManager soundManager = KeyManager<SoundManager, CsSound>.Instance;

		/// <summary>
		/// Channels that were played: only these are closed once they end, so a sound loaded for
		/// a later play stays open.
		/// </summary>
		private HashSet<int> playedIds = new HashSet<int>();

		/// <summary>
		/// Makes every slot, closed. A save restores only the slots that exist.
		/// </summary>
		protected override void _Initialize()
		{
			foreach (SoundType type in new SoundType[] { SoundType.Bgm, SoundType.Se, SoundType.Pcm })
			{
				for (int i = 0; i < type.MaxCount(); ++i)
				{
					string key = this.soundManager.GetKeyString(type, i);
					if (this.soundManager[key] == null)
					{
						CsSound sound = new CsSound();
						sound.Initialize();
						this.soundManager.Add(key, sound);
					}
				}
			}
		}

		#region Sound 汎用

		/// <summary>
		/// Stops and closes the slot's channel.
		/// </summary>
		private void CloseChannel(CsSound sound)
		{
			if (sound.IsPlay())
			{
				SingletonMonoBehaviour<AudioManager>.Instance.Close(sound.soundID);
				this.playedIds.Remove(sound.soundID);
			}
		}

		/// <summary>
		/// Closes the slot's channel; the slot keeps no file and goes back to full volume.
		/// </summary>
		private void CloseSound(CsSound sound)
		{
			this.CloseChannel(sound);
			sound.SetClosed();
		}

		/// <summary>
		/// Hands a changed volume of a loaded slot to its channel.
		/// </summary>
		private void ApplyStatus(CsSound sound)
		{
			if (sound.IsPlay() && sound.UpdateStatus())
			{
				SingletonMonoBehaviour<AudioManager>.Instance.ApplyStatus(sound.soundID, sound.Status);
			}
		}

		/// <summary>
		/// The config label of a key: its type name ("bgm 0" gives "bgm").
		/// </summary>
		private string GetLabel(string key)
		{
			int space = key.IndexOf(' ');
			return (space < 0) ? key : key.Substring(0, space);
		}

		/// <summary>
		/// 継続動作以外の動作を終了させる: a jump ends at once what the lines it passed started, so
		/// the slots that fade out are closed.
		/// </summary>
		public void TerminateOneshotMotion()
		{
			foreach (CsSound sound in this.soundManager.Values)
			{
				if (sound.IsPlay() && sound.endFlag)
				{
					this.CloseSound(sound);
				}
			}
		}

		/// <summary>
		/// 更新処理: runs the end fades and hands changed volumes to the channels.
		/// </summary>
		/// <param name="deltaTime">経過秒数</param>
		public void Update(float deltaTime)
		{
			foreach (CsSound sound in this.soundManager.Values)
			{
				if (!sound.IsPlay())
				{
					continue;
				}
				if (sound.endFlag)
				{
					// A linear fade to silence: the volume shrinks with the time left, and the time
					// left is what a save keeps.
					float remain = sound.endFadeTime - deltaTime;
					if (remain <= 0.0f)
					{
						this.CloseSound(sound);
						continue;
					}
					sound.SetVolume(sound.Status.Volume * remain / sound.endFadeTime);
					sound.SetEndFlag(remain);
				}
				this.ApplyStatus(sound);
			}
		}

		/// <summary>
		/// 再生の終わったサウンドを閉じる: a played slot whose channel has ended (AudioManager closes
		/// it) is closed too.
		/// </summary>
		public void CheckAutoClose()
		{
			var audio = SingletonMonoBehaviour<AudioManager>.Instance;
			foreach (CsSound sound in this.soundManager.Values)
			{
				if (sound.IsPlay() && this.playedIds.Contains(sound.soundID) && !audio.IsPlay(sound.soundID))
				{
					this.CloseSound(sound);
				}
			}
		}

		/// <summary>
		/// 再生経過時間: the longest time any PCM slot has played, 0 when no voice plays. The tag
		/// wait of a voice line compares with it.
		/// </summary>
		public float GetElapsedTime()
		{
			var audio = SingletonMonoBehaviour<AudioManager>.Instance;
			float time = 0.0f;
			foreach (string key in this.soundManager.GetTypeKeys(SoundType.Pcm))
			{
				CsSound sound = this.soundManager[key];
				if (sound.IsPlay() && audio.IsPlay(sound.soundID))
				{
					time = System.Math.Max(time, audio.GetElapsedTime(sound.soundID));
				}
			}
			return time;
		}
		#endregion

		#region Sound Command

		/// <summary>
		/// 全てのサウンドを閉じる.
		/// </summary>
		public void CommandClearAll()
		{
			foreach (CsSound sound in this.soundManager.Values)
			{
				this.CloseSound(sound);
			}
		}

		/// <summary>
		/// 種類を指定してサウンドを閉じる.
		/// </summary>
		/// <param name="type">閉じるサウンドの種類</param>
		public void CommandClearAll(SoundType type)
		{
			foreach (string key in this.soundManager.GetTypeKeys(type))
			{
				this.CloseSound(this.soundManager[key]);
			}
		}

		/// <summary>
		/// サウンドを閉じる.
		/// </summary>
		/// <param name="key">閉じるサウンドのキー</param>
		public void CommandClear(string key)
		{
			CsSound sound = this.soundManager[key];
			if (sound != null)
			{
				this.CloseSound(sound);
			}
		}

		/// <summary>
		/// サウンドを読み込む: the slot's channel is closed and a channel of the file is opened in a
		/// new CsSound, which takes over the slot's volume (SoundManager.BeforeOverWrite). A name
		/// starting with '%' opens a sound script.
		/// </summary>
		/// <param name="key">読み込むサウンドのキー</param>
		/// <param name="fileName">ファイル名</param>
		/// <param name="loop">ループ再生する場合はtrue</param>
		/// <param name="keepSame">true keeps a slot that already plays this file playing (a jump's
		/// preload of the music that plays on does not restart it)</param>
		public void CommandLoad(string key, string fileName, bool loop, bool keepSame = false)
		{
			CsSound old = this.soundManager[key];
			if (old == null || string.IsNullOrEmpty(fileName))
			{
				return;
			}
			var audio = SingletonMonoBehaviour<AudioManager>.Instance;
			if (keepSame && old.IsPlay() && old.soundFile == fileName && !old.endFlag && audio.IsPlay(old.soundID))
			{
				old.SetLoaded(old.soundID, fileName);
				old.loopSound = loop;
				audio.Loop(old.soundID, loop);
				return;
			}
			this.CloseChannel(old);

			string label = this.GetLabel(key);
			string mixer = SingletonClass<ConfigData>.Instance.Sound.SearchMixerFromFilename(label, fileName);
			if (string.IsNullOrEmpty(mixer))
			{
				mixer = label;
			}
			int id = audio.Open(label, fileName, mixer, loop);

			CsSound sound = new CsSound();
			this.soundManager.Add(key, sound);
			if (id == 0)
			{
				sound.Initialize();
				return;
			}
			sound.SetLoaded(id, fileName);
			sound.loopSound = loop;
			// The channel opens at full volume, as the new sound's old status is.
			this.ApplyStatus(sound);
		}

		/// <summary>
		/// サウンドを予約する: while a jump passes the lines, the file is only noted (and saved when
		/// it loops); Cs2Player.UpdateSound loads and plays it at the jump's end. A slot that plays
		/// another file is closed.
		/// </summary>
		/// <param name="key">予約するサウンドのキー</param>
		/// <param name="fileName">ファイル名</param>
		/// <param name="loop">ループ再生する場合はtrue</param>
		public void CommandPreLoad(string key, string fileName, bool loop)
		{
			CsSound sound = this.soundManager[key];
			if (sound == null || string.IsNullOrEmpty(fileName))
			{
				return;
			}
			if (!(sound.IsPlay() && sound.soundFile == fileName && !sound.endFlag))
			{
				this.CloseSound(sound);
			}
			sound.PreLoad(fileName);
			sound.loopSound = loop;
		}

		/// <summary>
		/// サウンドを再生する. A channel that ends is closed.
		/// </summary>
		/// <param name="key">再生するサウンドのキー</param>
		public void CommandPlay(string key)
		{
			CsSound sound = this.soundManager[key];
			if (sound != null && sound.IsPlay())
			{
				this.ApplyStatus(sound);
				if (SingletonMonoBehaviour<AudioManager>.Instance.Play(sound.soundID, true))
				{
					this.playedIds.Add(sound.soundID);
				}
			}
		}

		/// <summary>
		/// サウンドを停止して閉じる; with a time, it fades out first.
		/// </summary>
		/// <param name="key">停止するサウンドのキー</param>
		/// <param name="second">フェードアウトの秒数</param>
		public void CommandStop(string key, float second = 0.0f)
		{
			if (second > 0.0f)
			{
				this.CommandFade(key, second);
			}
			else
			{
				this.CommandClear(key);
			}
		}

		/// <summary>
		/// サウンドをフェードアウトして閉じる.
		/// </summary>
		/// <param name="key">フェードアウトするサウンドのキー</param>
		/// <param name="second">フェードアウトの秒数</param>
		public void CommandFade(string key, float second)
		{
			CsSound sound = this.soundManager[key];
			if (sound == null || !sound.IsPlay())
			{
				return;
			}
			if (second <= 0.0f)
			{
				this.CloseSound(sound);
				return;
			}
			sound.SetEndFlag(second);
		}

		/// <summary>
		/// サウンドの音量を設定する.
		/// </summary>
		/// <param name="key">設定を行うサウンドのキー</param>
		/// <param name="volume">音量 (1 = 100%)</param>
		public void CommandVol(string key, float volume)
		{
			CsSound sound = this.soundManager[key];
			if (sound != null)
			{
				sound.SetVolume(volume);
				this.ApplyStatus(sound);
			}
		}

		/// <summary>
		/// サウンドのループを設定する.
		/// </summary>
		/// <param name="key">設定を行うサウンドのキー</param>
		/// <param name="loop">ループ再生する場合はtrue</param>
		public void CommandLoop(string key, bool loop)
		{
			CsSound sound = this.soundManager[key];
			if (sound != null && sound.IsPlay())
			{
				sound.loopSound = loop;
				SingletonMonoBehaviour<AudioManager>.Instance.Loop(sound.soundID, loop);
			}
		}

		/// <summary>
		/// 種類を指定して再生中か調べる.
		/// </summary>
		/// <param name="type">調べるサウンドの種類</param>
		/// <returns>その種類のサウンドが一つでも再生中ならtrue</returns>
		public bool CommandIsPlay(SoundType type)
		{
			foreach (string key in this.soundManager.GetTypeKeys(type))
			{
				if (this.CommandIsPlay(key))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// サウンドが再生中か調べる.
		/// </summary>
		/// <param name="key">調べるサウンドのキー</param>
		public bool CommandIsPlay(string key)
		{
			CsSound sound = this.soundManager[key];
			return sound != null && sound.IsPlay() && SingletonMonoBehaviour<AudioManager>.Instance.IsPlay(sound.soundID);
		}
		#endregion
	}
}
