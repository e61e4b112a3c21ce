/*
 * Holds one sound's clip loaders. Slot 0 is filled by Load from a stream the file manager opens,
 * and Duplicate appends further slots as copies of slot 0. The loop flag is kept locally so that a
 * loader created later by Load starts with it. A reference count starting at 1 is raised and
 * lowered by SoundFileManager, which disposes the file when the count reaches zero.
 */
using UnityEngine;
using System;
using System.IO;

namespace DalraDor.Sound
{
    /// <summary>
    /// サウンド制御クラス.
    /// </summary>
    public class SoundFile
    {
		public AudioClip audioClip
		{
			get
			{
				// The properties read slot 0. With nothing loaded, the clip is null, loop reads
				// false and IsLoadedAllData reads true.
				return (audioClipLoader == null) ? null : (audioClipLoader[0] == null) ? null : audioClipLoader[0].audioClip;
			}
		}
        public string soundLabel { get; private set; }

        public bool IsLoadedAllData
        {
            get
            {
                return (audioClipLoader == null)? true : (audioClipLoader[0] == null) ? true : audioClipLoader[0].IsLoadedAllData;
            }
        }

        public bool IsLoop
        {
            get
            {
                return (audioClipLoader == null) ? false : (audioClipLoader[0] == null) ? false : audioClipLoader[0].IsLoop;
            }
            set
            {
                if (audioClipLoader != null && audioClipLoader[0] != null)
                {
                    audioClipLoader[0].IsLoop = value;
                }
                // Stored even when there is no loader yet, so Load can pass it to the loader it
                // creates.
                isLoop = value;
            }
        }
        private bool isLoop;

        public void AddRef()
        {
            ++refCount;
		}
        public int Release()
        {
			--refCount;
            return refCount;
		}

		#region IDisposable関連

		~SoundFile()
		{
			Dispose();
		}

		public void Dispose()
        {
            // Disposes every slot, duplicates included, and nulls it so a repeated call skips it.
            // The finalizer also ends up here.
            for (int i = 0; i < audioClipLoader.Length; ++i)
            {
                if (audioClipLoader[i] != null)
                {
                    audioClipLoader[i].Dispose();
                    audioClipLoader[i] = null;
                }
            }
        }
        #endregion
        public bool Load(string soundlabel, string name, float intro = -1.0f, float looping = -1.0f, int introsample = -1, int loopingsample = -1)
        {
			// The old loader in slot 0 is disposed before reloading.
			if (audioClipLoader[0] != null)
			{
				audioClipLoader[0].Dispose();
			}
			var manager = SingletonClass<global::DalraDor.Config.ConfigData>.Instance.Sound;
            soundLabel = soundlabel;
            // The file tag comes from the label. A missing stream returns false without creating a
            // loader.
            Stream input = SingletonClass<global::DalraDor.File.FileManager>.Instance.GetStream(SoundLabelToFileTag(soundlabel), name);
			if (input == null)
			{
				return false;
			}
			audioClipLoader[0] = new AudioClipLoaderOggLoop(input, name, intro, looping, introsample, loopingsample, isLoop);
			return (audioClipLoader[0] != null);
        }
        
        public void Duplicate()
        {
            // Grows the array by one: a file with one loader gets slot 1, holding a duplicate of
            // slot 0.
            AudioClipLoader[] newLader = new AudioClipLoader[audioClipLoader.Length + 1];
            for (var n = 0; n < audioClipLoader.Length; ++n)
            {
                newLader[n] = audioClipLoader[n];
            }
            int last = newLader.Length - 1;
            newLader[last] = newLader[0].Duplicate();
            audioClipLoader = newLader;
        }

        public AudioClip GetAudioClip(int index)
        {
			// An index past the last slot returns null rather than throwing.
			if (index >= audioClipLoader.Length)
			{
				return null;
			}

			return (audioClipLoader[index] == null) ? null : audioClipLoader[index].audioClip;
        }

        #region ラベルをサウンドファイルに変換する

        // ラベル名をファイル名に変換する
        // soundlabel:	サウンドラベル

        public string SoundLabelToFileTag(string soundlabel)
        {
            // defaultとしてラベルを大文字にしたものを使う
            string labelTag = soundlabel.ToUpper();

            // ラベルからファイルタグを求める（見つからなかったらdefaultを使う）
			var tag = SingletonClass<global::DalraDor.Config.ConfigData>.Instance.Sound.SearchFileTagFromLabel(soundlabel);
			// A non-empty config tag wins. Otherwise label 'bgm' becomes 'BGM'.
			if (!string.IsNullOrEmpty(tag))
			{
				labelTag = tag;
			}

			return labelTag;
        }
        #endregion

        private AudioClipLoader[] audioClipLoader = new AudioClipLoader[1];
        /// <summary>
        /// Starts at 1, counting the Open call that creates the file.
        /// </summary>
        private int refCount = 1;
    }



}
