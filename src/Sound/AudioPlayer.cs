/*
 * Plays one sound channel by pairing a script interpreter with a low-level player on a GameObject
 * that carries an AudioSource. OpenFromScript or OpenFromSound builds the interpreter and a fresh
 * SoundPlayer, and Play starts it. After that, Decode must be called every frame with the elapsed
 * time. It passes the player's playing state to the script, then carries the script's file
 * changes, loop flag, loop points and volume back to the player. The mixer group from
 * SetAudioMixer is applied again to each new SoundPlayer.
 */
using System;
using System.Linq;
using DalraDor;
using DalraDor.Utility;
using UnityEngine;
using UnityEngine.Audio;

namespace DalraDor.Sound
{
	class AudioPlayer
	{
		SoundFileManager soundFileManager;
		AudioScriptPlayer audioScriptPlayer;
		SoundPlayer soundPlayer;

		public bool IsVoice
		{
			get
			{
				bool ret = false;
				if (audioScriptPlayer != null)
				{
					ret = audioScriptPlayer.IsVoice;
				}
				return ret;
			}
		}

		public bool IsPlay { get; private set; }
		public bool IsLoop
		{
			get
			{
				if (soundPlayer == null)
				{
					return false;
				}
				return soundPlayer.IsLoop;
			}
			set
			{
				soundPlayer.IsLoop = value;
			}
		}
		/// <summary>
		/// With no player there is nothing left to load, so this reports true.
		/// </summary>
		public bool IsLoadedAllData
		{
			get
			{
				if (soundPlayer == null)
				{
					return true;
				}
				return soundPlayer.IsLoadedAllData;
			}
		}
		public string soundLabel
		{
			get
			{
				if (soundPlayer != null)
				{
					return soundPlayer.SoundLabel;
				}
				return "";
			}
		}

		float scriptVolume;
		float realVolume;

		AudioMixer audioMixer;
		string mixerID;
		AudioMixerGroup audioMixerGroup;

		string gameObjectName = "audio";
		LoopPointList loopPointList;

		GameObject soundGameObject;
		bool playSound;

		//--------------------------------
		public AudioPlayer(SoundFileManager manager, LoopPointList loopPoint)
		{
			soundFileManager = manager;
			loopPointList = loopPoint;

			soundGameObject = new GameObject("audio");
			soundGameObject.AddComponent<AudioSource>();
		}

		//--------------------------------
		~AudioPlayer()
		{
			Dispose();
		}

		//--------------------------------
		public void Dispose()
		{
			if (soundPlayer != null)
			{
				soundPlayer.Dispose();
				soundPlayer = null;
			}
			if (soundGameObject != null)
			{
				UnityEngine.Object.Destroy(soundGameObject);
				soundGameObject = null;
			}
			audioScriptPlayer = null;
		}

		//--------------------------------
		public void SetParentGameObject(Transform parent)
		{
			if (soundGameObject != null)
			{
				soundGameObject.transform.SetParent(parent);
			}
		}

		//--------------------------------
		public void SetAudioMixer(AudioMixer mixer, string mixerId)
		{
			audioMixer = mixer;
			mixerID = mixerId;

			// The lookup can return several groups. The first whose name is as long as the id is
			// taken; if none is, the previous group stays.
			AudioMixerGroup[] groups = audioMixer.FindMatchingGroups(mixerId);
			if (groups.Length != 0)
			{
				foreach (var group in groups)
				{
					if (group.name.Length == mixerId.Length)
					{
						audioMixerGroup = group;
						break;
					}
				}
			}
			if (soundPlayer != null)
			{
				soundPlayer.SetMixerGroup(audioMixerGroup);
			}
		}

		//--------------------------------
		public void SetObjectName(string name)
		{
			gameObjectName = name;
			if (soundGameObject != null)
			{
				soundGameObject.name = name;
			}
		}

		//--------------------------------
		// オーディオスクリプトからロード
		public bool OpenFromScript(string soundtag, string scriptName)
		{
			audioScriptPlayer = new AudioScriptPlayer();
			audioScriptPlayer.SoundLabel = soundtag;
			audioScriptPlayer.LoadScript(scriptName);

			// A previous player is disposed before a new one takes over the same GameObject.
			if (soundPlayer != null)
			{
				soundPlayer.Dispose();
			}
			soundPlayer = new SoundPlayer(soundFileManager);
			soundPlayer.SetGameObject(soundGameObject);

			// Applies the stored mixer settings again, so the new player routes through the same
			// group.
			SetAudioMixer(audioMixer, mixerID);

			return true;
		}

		//--------------------------------
		public bool OpenFromSound(string soundtag, string soundName, bool loop)
		{
			audioScriptPlayer = new AudioScriptPlayer();
			audioScriptPlayer.SoundLabel = soundtag;
			audioScriptPlayer.CreateOneshot(soundName, loop);

			if (soundPlayer != null)
			{
				soundPlayer.Dispose();
			}
			soundPlayer = new SoundPlayer(soundFileManager);
			soundPlayer.SetGameObject(soundGameObject);

			SetAudioMixer(audioMixer, mixerID);

			return true;
		}

		//--------------------------------
		public bool Play()
		{
			if (audioScriptPlayer == null)
			{
				return false;
			}
			if (soundPlayer == null)
			{
				return false;
			}

			audioScriptPlayer.Play();
			IsPlay = true;
			// Decode(0) runs the script at once, so a leading play statement starts sound on this
			// call rather than on the next frame.
			Decode(0);

			return true;
		}

		//--------------------------------
		public bool Stop()
		{
			// IsPlay is cleared before the checks, so Decode stops working even when there is
			// nothing to stop.
			IsPlay = false;
			if (audioScriptPlayer == null)
			{
				return false;
			}
			if (soundPlayer == null)
			{
				return false;
			}

			soundPlayer.Stop();
			audioScriptPlayer.Stop();

			return true;
		}

		//--------------------------------
		public void PlayedAll()
		{
			// Stops only the sound and leaves the script and IsPlay untouched.
			if (soundPlayer != null)
			{
				soundPlayer.Stop();
			}
		}

		//--------------------------------
		public void Join()
		{
			// 音が終わるまで待つ
			if (audioScriptPlayer != null)
			{
				// Counts one join for the script. A join statement is released once enough of
				// these have arrived.
				audioScriptPlayer.Join();
			}
		}

		//--------------------------------
		public void Decode(float deltaTime)
		{
			if (audioScriptPlayer == null)
			{
				return;
			}
			if (IsPlay == false)
			{
				return;
			}
			// The script sees whether sound is still playing before it runs, so an open-ended wait
			// can finish. If a stop-fade in the script clears IsPlaySound, the player is stopped
			// here.
			audioScriptPlayer.IsPlaySound = soundPlayer.IsPlay;
			audioScriptPlayer.Decode(deltaTime);
			if (audioScriptPlayer.IsPlaySound == false && soundPlayer.IsPlay)
			{
				// 音の終了を検知、再生中の音を停止する
				soundPlayer.Stop();
			}

			if (audioScriptPlayer.IsChangeFileName)
			{
				soundPlayer.Stop();

				// ループポイントリストから、ループ位置を取得
				float timeIntroBoundary = -1.0f;
				// -1 in every field means no loop point. These values are kept when the list has
				// no entry for the file.
				float timeLoopingBoundary = -1.0f;
				int sampleIntroBoundary = -1;
				int sampleLoopingBoundary = -1;

				string currentFileName = audioScriptPlayer.FileName;

				if (loopPointList != null)
				{
					// The lookup ignores case.
					LoopPointList.LoopPoint point = loopPointList.Search(currentFileName);
					if(point != null)
					{
						timeIntroBoundary		= point.timeIntroBoundary;
						timeLoopingBoundary		= point.timeLoopingBoundary;
						sampleIntroBoundary     = point.sampleIntroBoundary;
						sampleLoopingBoundary   = point.sampleLoopingBoundary;
					}
				}

				soundPlayer.IsLoop = audioScriptPlayer.IsLoop;
				// Play follows only when Open succeeds. A failed open leaves the player stopped
				// from the Stop above.
				if (soundPlayer.Open(audioScriptPlayer.SoundLabel, currentFileName, timeIntroBoundary, timeLoopingBoundary, sampleIntroBoundary, sampleLoopingBoundary))
				{
					soundPlayer.Play();
				}
			}
			if (audioScriptPlayer.IsChangeVolume)
			{
				SetVolume(audioScriptPlayer.Volume);
			}
			// When the script runs out of statements its IsPlay drops, and Decode does nothing
			// from the next call on.
			IsPlay = audioScriptPlayer.IsPlay;
		}

		//--------------------------------
		void SetVolume(float vol)
		{
			if (soundPlayer != null)
			{
				soundPlayer.volume = vol;
			}
		}
	}
}
