/*
 * Shares loaded SoundFile objects by a key built from the lowercased file name and an ID.
 * References are counted, so a file is disposed only when every Open has been matched by a Close.
 */
using System.Collections.Generic;

namespace DalraDor.Sound
{
    /// <summary>
    /// サウンドファイルのロードを行う.
    /// </summary>
    public class SoundFileManager
    {
        #region ファイルのオープンクローズ

        // ファイルをオープンする
        // name:	開くファイルのファイル名
        // return:	成功したらtrue、失敗したらfalse
        public bool Open(string soundtag, string name, int id, float intro = -1.0f, float looping = -1.0f, int introsample = -1, int loopingsample = -1, bool loop = false)
        {
			// Names are lowercased, so 'Title' and 'title' with the same id share one entry:
			// ('Title', 3) gives the key 'title-3'.
			var low = name.ToLower();
            string soundName = MakeSoundName(low, id);
			if(soundList.ContainsKey(soundName))
			{
				// An existing entry is reused and its count raised. The loop and timing arguments
				// are ignored in that case.
				soundList[soundName].AddRef();
				return true;
			}

            SoundFile soundFile = new SoundFile();
            // Loop is set before Load so the new loader is created with it. A failed load is not
            // added to the list.
            soundFile.IsLoop = loop;
            if (!soundFile.Load(soundtag, low, intro, looping, introsample, loopingsample))
            {
				return false;
            }

            soundList.Add(soundName, soundFile);

            return true;
        }
        #endregion
		#region サウンドファイルを閉じる.
		/// <summary>
        /// 指定された名前のサウンドを閉じる.
        /// </summary>
		public void Close(string name, int id)
		{
			var low = name.ToLower();
            string soundName = MakeSoundName(low, id);
			if(soundList.ContainsKey(soundName))
			{
				// Disposed and removed only when the count falls to zero. Unknown names are
				// ignored.
				if(soundList[soundName].Release() <= 0)
				{
					soundList[soundName].Dispose();
					soundList.Remove(soundName);
				}
			}
        }
		#endregion
		#region ファイルを探す

		/// <summary>
		/// サウンドファイルを列挙したリストの中から特定の名前のファイルを探し出す.
		/// </summary>
		public SoundFile GetSound( string name, int id )
		{
			var low = name.ToLower();
            string soundName = MakeSoundName(low, id);
            SoundFile sound = null;
            if (soundList.ContainsKey(soundName))
            {
                sound = soundList[soundName];
            }
            return sound;
        }

        public bool IsLoadedAllData(string name, int id)
        {
            var sound = GetSound(name, id);
            // A sound that is not open counts as fully loaded.
            if (sound == null) { return true; }
            return sound.IsLoadedAllData;
        }
        #endregion
        private string MakeSoundName(string name, int id)
        {
            return string.Format("{0}-{1}", name, id);
        }

        private Dictionary<string, SoundFile> soundList = new Dictionary<string, SoundFile>();
    }


}
