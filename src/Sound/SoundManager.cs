/*
 * Keeps the CsSound objects keyed by type name plus key, and saves and restores them. When a key
 * is replaced, the new sound takes over the old one's status and the old one is disposed. Saving
 * writes each sound that asks to be saved as a nested buffer under its key. Loading clears all
 * sounds through SoundController, restores each saved status, then reloads, sets the volume and
 * replays through controller commands.
 */
using System.Collections.Generic;
using DalraDor.File;
using DalraDor.Controller;

namespace DalraDor.Sound
{
    class SoundManager : KeyManager<SoundManager, CsSound>, global::DalraDor.File.ISaveData
    {
        public override void BeforeOverWrite(string key, CsSound newSound)
		{
            var oldObj = this[key];
            // Writing the same object again does nothing, so a sound is never disposed in place of
            // itself.
            if (oldObj == newSound) { return; }

            if (oldObj != null)
            {
                newSound.CopyStatus(oldObj);
                oldObj.Dispose();
            }
        }

        public string GetKeyString(SoundType type, string key)
        {
            // A null key yields the type name plus a trailing space, which is the prefix
            // GetTypeKeys matches.
            return (key == null) ?
                 type.NameString() + " " :
                 type.NameString() + " " + key;
        }

        public string GetKeyString(SoundType type, int index = -1)
        {
            // A negative index means no key, so GetKeyString(type) returns just the prefix.
            string key = (index < 0) ?
                null : index.ToString();
            return GetKeyString(type, key);
        }

        public IReadOnlyList<string> GetTypeKeys(SoundType type)
        {
            var list = new List<string>();
            var prefix = GetKeyString(type);
            var prefixLength = prefix.Length;
            foreach (var k in Keys)
            {
                // Compares only the first prefixLength characters. The trailing space in the
                // prefix stops a type whose name merely starts with this one from matching.
                if (string.Compare(k, 0, prefix, 0, prefixLength) == 0)
                {
                    list.Add(k);
                }
            }
            return list;
        }

        #region セーブ／ロード

        // セーブデータ処理
        public void OnSaveData(global::DalraDor.File.SaveBuffer saveBuffer)
        {
            foreach (var key in Keys)
            {
                var snd = this[key];
                // Sounds that decline saving are left out of the buffer.
                if(snd.IsSave())
                {
                    var savebuf = new global::DalraDor.File.SaveBuffer();
                    savebuf.OnSaveDataProcess(snd);
                    saveBuffer[key] = savebuf.ToByteArray();
                }
            }
        }

        // セーブデータ再生処理
        public bool OnLoadData(global::DalraDor.File.SaveBuffer saveBuffer)
        {
            // Clears every sound first. The loop then restores only the keys that still resolve to
            // a sound in this manager.
            SingletonClass<SoundController>.Instance.CommandClearAll();
            bool ret = true;
            foreach (var pair in saveBuffer.DataBuffer)
            {
                var key = pair.Key;
                var snd = this[key];
                if (snd != null)
                {
                    var savebuf = SaveBuffer.FromByteArray(pair.Value);
                    if (savebuf != null)
                    {
                        if (!savebuf.OnLoadDataProcess(snd))
                        {
                            // A failed entry marks the whole load as failed, but the remaining
                            // entries are still restored.
                            ret = false;
                            continue;
                        }
                        else
                        {
                            // サウンド用のサウンド復元処理.
                            var file = snd.soundFile;
                            // Restored sounds are always reloaded with loop set to true.
                            bool loop = true;
                            float vol = snd.Status.Volume;

                            bool endflag = snd.endFlag;
                            float fade = snd.endFadeTime;

                            var controller = SingletonClass<SoundController>.Instance;
                            controller.CommandLoad(key, file, loop);
                            controller.CommandVol(key, vol);
                            controller.CommandPlay(key);
                            // A sound that was fading out when saved starts its fade again with
                            // the saved fade time.
                            if (endflag)
                            {
                                controller.CommandFade(key, fade);
                            }
                        }
                    }
                }
            }
			return ret;
        }

        // デバッグ表示用データ処理
        public void OnDebugData(global::DalraDor.File.SaveBuffer saveBuffer, global::DalraDor.File.SaveDebugText text)
        {
            var sorted = new List<string>(saveBuffer.DataBuffer.Keys);
            sorted.Sort();
            text.Add("[SoundManager]");
            foreach (var pair in saveBuffer.DataBuffer)
            {
                var key = pair.Key;
                var snd = this[key];
                if (snd != null)
                {
                    var savebuf = SaveBuffer.FromByteArray(pair.Value);
                    if (savebuf != null)
                    {
                        // Each entry that still resolves to a sound is listed under its key,
                        // followed by its debug fields.
                        text.Add(key);
                        savebuf.OnDebugDataProcess(snd, text);
                    }
                }
            }
        }

        #endregion
        #region v3compatible

        /// <summary>
        /// Fixed results: no pack keys, and the after-load step always reports success.
        /// </summary>
        public List<string> GetSavePackKeys() { return null; }
        public bool OnAfterLoad() { return true; }

        #endregion
    }

}
