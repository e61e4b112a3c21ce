/*
 * Plays one sound through a Unity AudioSource, taking its SoundFile from a shared SoundFileManager
 * by name and a per-open ID. The AudioSource lives either on a GameObject the player creates
 * itself or on one passed to SetGameObject. That call must come before Open, and the player never
 * destroys a GameObject given to it. IsPlay is meant to be polled every frame: once the file
 * reports all data loaded, it stops the source after a one-second countdown that Play resets.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace DalraDor.Sound
{
    /// <summary>
    /// プレイヤ.
    /// </summary>
    class SoundPlayer
    {
        SoundFileManager soundFileManager;

        string soundName;
        /// <summary>
        /// ID from the last successful Open. Together with the name it forms the file manager key.
        /// </summary>
        int soundID;

        SoundFile soundFile;

        /// <summary>
        /// True when the GameObject came from SetGameObject; Dispose then leaves it alive.
        /// </summary>
        bool referenceGameObject;
        GameObject audioGameObject;
        AudioSource audioSource;
        UnityEngine.Audio.AudioMixerGroup mixerGroup;

        /// <summary>
        /// Loop flag handed to the file at Open. The AudioSource itself always loops.
        /// </summary>
        bool isLoop;
        /// <summary>
        /// Seconds left, once the data is fully loaded, before IsPlay stops the source.
        /// </summary>
        float stopDelay;

        public bool IsLoadedAllData
        {
            get
            {
                return (soundFile == null) ? true : soundFile.IsLoadedAllData;
            }
        }

        public SoundPlayer(SoundFileManager manager)
        {
            soundFileManager = manager;
        }

        ~SoundPlayer()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (soundFile != null)
            {
                // The file manager disposes the file and drops its entry.
                soundFileManager.Close(soundName, soundID);
                soundFile = null;
            }
            if (audioGameObject != null)
            {
                if(!referenceGameObject)
                {
                    GameObject.Destroy(audioGameObject);
                }
                audioGameObject = null;
            }
            referenceGameObject = false;
            audioSource = null;
        }

        public void SetGameObject(GameObject obj)
        {
            referenceGameObject = true;
            audioGameObject = obj;
            audioSource = audioGameObject.GetComponent<AudioSource>();
        }
        #region ファイルのオープン、クローズ
        /// <summary>
        /// Shared by all players, so each successful Open gets a distinct ID and its own file entry
        /// rather than sharing another player's.
        /// </summary>
        static int nextID = 1;

        public bool Open(string soundlabel, string name, float intro, float looping, int introsample, int loopingsample)
        {
            // A file this player opened before is closed in the file manager first.
            if (soundFile != null)
            {
                soundFileManager.Close(soundName, soundID);
                soundFile = null;
            }
            // オープンする.
            soundID = nextID;
            if (!soundFileManager.Open(soundlabel, name, soundID, intro, looping, introsample, loopingsample, isLoop))
            {
				return false;
            }
            // Advanced only after a successful open, so the ID of a failed attempt is used again
            // by the next one.
            nextID++;
            soundName = name;
            // ゲームオブジェクトを作る.
            if (!referenceGameObject)
            {
                audioGameObject = new GameObject();
                audioSource = audioGameObject.AddComponent<AudioSource>();
            }
            else
            {
                // A borrowed GameObject must already carry an AudioSource, or Open returns false.
                if (audioGameObject == null) { return false; }
                if (audioSource == null) { audioSource = audioGameObject.GetComponent<AudioSource>(); }
                if (audioSource == null) { return false; }
            }

            soundFile = soundFileManager.GetSound(name, soundID);
            soundFile.IsLoop = isLoop;
            audioSource.clip = soundFile.audioClip;
            audioSource.volume = 1.0f;
            // The source always loops and plays fully 2D (spatialBlend 0). Looping of the sound
            // itself follows the isLoop flag passed to the file.
            audioSource.loop = true;
            audioSource.spatialBlend = 0.0f;
            return true;
        }
        #endregion

        public void SetGameObjectName(string name)
		{
            if(audioGameObject != null)
			{
				audioGameObject.name = name;
			}
		}

        public void SetParent(UnityEngine.Transform parent)
        {
            if (audioGameObject != null)
            {
                audioGameObject.transform.SetParent(parent);
            }
        }

        public void SetMixerGroup(UnityEngine.Audio.AudioMixerGroup mixer)
        {
            if (audioSource != null)
            {
                audioSource.outputAudioMixerGroup = mixer;
            }
            // Remembered even when there is no source yet.
            mixerGroup = mixer;
        }

		public bool IsLoop
		{
			get
			{
				return (soundFile == null) ? isLoop : soundFile.IsLoop;
			}
			set
			{
				if (soundFile != null)
				{
					soundFile.IsLoop = value;
				}
				isLoop = value;
			}
		}

        public void Play()
        {
            if (audioSource != null)
			{
                audioSource.Play();
            }
            // Resets the countdown used by IsPlay to one second.
            stopDelay = 1.0f;
        }
		public void Pause()
		{
            if (audioSource != null)
			{
                audioSource.Pause();
            }
        }
		public void Stop()
		{
            if (audioSource != null)
			{
                audioSource.Stop();
            }
        }
        public bool IsPlay
		{
			get
			{
                if (audioSource != null && audioSource.isPlaying)
				{
					// Once all data is loaded, each query subtracts the frame time. At 60 fps
					// about 60 polls reach zero, after which the source is stopped and false is
					// returned.
					if (soundFile.IsLoadedAllData && stopDelay > 0.0f)
					{
						stopDelay -= Time.deltaTime;
						if (stopDelay <= 0.0f)
						{
                            audioSource.Stop();
							return false;
						}
					}
					return true;
				}
				return false;
			}
		}

		public string SoundLabel
		{
			get
			{
                return (soundFile == null) ? null : soundFile.soundLabel;
            }
		}

        float _volume = 1.0f;
        public float volume
        {
            get
            {
                return _volume;
            }
            set
            {
                // Cached so the getter still works when there is no source.
                _volume = value;
                if(audioSource != null)
                {
                    audioSource.volume = _volume;
                }
            }
        }
    }


}
