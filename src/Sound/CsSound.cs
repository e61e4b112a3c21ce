/*
 * Holds the state of one sound slot: the id and file of what is loaded, its volume status, loop
 * and preload flags, and a pending end fade. Volume lives in a pair of new and old SoundStatus
 * objects, and UpdateStatus reports a change once by copying new over old. Saving writes the file,
 * the volume and a fade time, where -1 means no end fade. Only looping sounds that are playing or
 * preloaded count as worth saving.
 */
using System.Collections.Generic;
using System.Text;
using DalraDor.Status;
using DalraDor.File;

namespace DalraDor.Sound
{
	public class CsSound : CsObject, IKeyName
	{
		public string KeyName { get; private set; }

		public SoundStatusSet SoundStatusSet
		{
			get
			{
				return _SoundStatusSet;
			}
			protected set
			{
				// The set is told its owner before it is stored.
				value.OwnerObject = this;

				_SoundStatusSet = value;
			}
		}
		private SoundStatusSet _SoundStatusSet = null;

		public SoundStatus Status
		{
			get
			{
				return SoundStatusSet.newSoundStatus;
			}
		}
		public SoundStatus OldStatus
		{
			get
			{
				return SoundStatusSet.oldSoundStatus;
			}
		}

		protected SoundStatus oldSoundStatus
		{
			get
			{
				return SoundStatusSet.oldSoundStatus;
			}
		}
		protected SoundStatus newSoundStatus
		{
			get
			{
				return SoundStatusSet.newSoundStatus;
			}
		}

		// 音ID（MODとか）
		public int soundID { get; private set; }
		public string soundFile { get; private set; }
		public CsSound defaultStatus { get; protected set; }
		public bool endFlag { get; private set; }
		public float endFadeTime { get; private set; }

		public bool loopSound { get; set; }		// ループのかかっている音声かどうか
		public bool preLoad { get; private set; }			// プリロードされてるかどうか

		protected bool IsFirstSoundStatus = true;

		//------------------------------------------------------------------
		public CsSound()
		{
			// The property setter links the new set to this object.
			SoundStatusSet = new SoundStatusSet();
		}

		public void UpdateKeyName(string keyName)
		{
			KeyName = keyName;
		}

		public void Initialize()
		{
			SetClosed();
		}

		public override bool SetMotion(string[] param)
		{
			return MotionPlayer.SetSoundMotion(SoundStatusSet, param);
		}

		public void SetLoaded(int id, string filename)
		{
			// A loaded sound has a real id, which IsPlay checks. Loading clears the preload mark.
			soundID = id;
			soundFile = filename;
			preLoad = false;
		}
		//------------------------------------------------------------------
		public void PreLoad(string filename)
		{
			// Preloading records the file without an id, so IsPlay stays false, but IsSave can
			// still keep a looping sound.
			soundFile = filename;
			preLoad = true;
		}

		//------------------------------------------------------------------
		public void SetClosed()
		{
			// An id of -1 marks the slot as empty for IsPlay. The motion, status and end fade are
			// reset with it.
			soundID = -1;
			soundFile = "";
			loopSound = false;
			MotionPlayer.Terminate();
			MotionPlayer.Clear();
			this.Status.Initialize();
			preLoad = false;
			endFlag = false;
			endFadeTime = 0;
		}

		//------------------------------------------------------------------
		public void CopyStatus(CsSound srcStatus)
		{
			this.Status.Copy(srcStatus.Status);
		}

		public void SetVolume(float volume)
		{
			this.Status.Volume = volume;
		}

		//------------------------------------------------------------------
		public void SetEndFlag(float time)
		{
			endFlag = true;
			endFadeTime = time;
		}

		//------------------------------------------------------------------
		// Defaultならステータスをコピーする
		public void SetStatusDefault()
		{
			// Copies this sound's status into defaultStatus, which must already be set.
			defaultStatus.CopyStatus(this);
		}

		//------------------------------------------------------------------
		// ステータス変更したらtrue
		public bool UpdateStatus()
		{
			// Only volume is compared. After a change, old takes the new value, so the next call
			// returns false until the volume changes again.
			bool updateFlag = false;

			// 音量
			if (newSoundStatus.Volume != oldSoundStatus.Volume)
			{
				updateFlag = true;
			}

			if (updateFlag)
			{
				oldSoundStatus.Volume = newSoundStatus.Volume;
			}
			return updateFlag;
		}
		//------------------------------------------------------------------
		public bool IsPlay()
		{
			if (soundID == -1)
			{
				return false;
			}

			return true;
		}

		//------------------------------------------------------------------
		// 保存対象となる音かどうか
		public bool IsSave()
		{
			// For example, a looping sound that is only preloaded is saved, but a playing sound
			// that does not loop is not.
			if ((IsPlay() || preLoad) && loopSound)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		#region Save and Load

		const string strFile = "file";
		const string strVolume = "volume";
		const string strFade = "fade";

		//------------------------------------------------------------------
		// オブジェクトを保存可能な形に変換する
		public override void OnSaveData(SaveBuffer saveBuffer)
		{
			base.OnSaveData(saveBuffer);

			saveBuffer.SetString(strFile, soundFile);
			saveBuffer.SetFloat(strVolume, Status.Volume);
			// -1 marks that no end fade is pending; OnLoadData reads any negative value as none.
			if (endFlag)
			{
				saveBuffer.SetFloat(strFade, endFadeTime);
			}
			else
			{
				saveBuffer.SetFloat(strFade, -1);
			}
		}

		//------------------------------------------------------------------
		// オブジェクトをセーブデータから復帰させる
		public override bool OnLoadData(SaveBuffer saveBuffer)
		{
			bool ret = base.OnLoadData(saveBuffer);
			soundFile = saveBuffer.GetString(strFile);
			Status.Volume = saveBuffer.GetFloat(strVolume);
			float fadeEndTime = saveBuffer.GetFloat(strFade);
			// A negative saved fade time means none, and the end flag is cleared.
			if (fadeEndTime < 0)
			{
				endFlag = false;
				endFadeTime = 0;
			}
			else
			{
				endFlag = true;
				endFadeTime = fadeEndTime;
			}

			return ret;
		}


		// デバッグ表示用
		public override void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			base.OnDebugData(saveBuffer, text);

			// The text is read back from the save buffer rather than from live fields, so it shows
			// what was saved.
			text.Add("[CsSound]");
			text.Add("file : " + saveBuffer.GetString(strFile));
			text.Add(string.Format("{0} : {1}", strVolume, saveBuffer.GetFloat(strVolume)));
			float fadeEndTime = saveBuffer.GetFloat(strFade);
			if (fadeEndTime < 0)
			{
				text.Add("fade : None");
			}
			else
			{
				text.Add(string.Format("{0} : {1}", strFade, fadeEndTime));
			}
		}

		//------------------------------------------------------------------
		//	データ読み込み用のキーを返す。
		public override List<string> GetSavePackKeys()
		{
			// These keys must match the ones written in OnSaveData.
			List<string> keyList = base.GetSavePackKeys();
			keyList.Add(strFile);
			keyList.Add(strVolume);
			keyList.Add(strFade);

			return keyList;
		}
		#endregion
	}
}
