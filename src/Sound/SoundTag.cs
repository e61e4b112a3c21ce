/*
 * Loads a table of named lengths from a SOUNDTAG file and looks lengths up by name, falling back
 * to a default when a name is absent.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DalraDor.Sound
{
    /// <summary>
    /// サウンドタグファイルの情報.
    /// </summary>
    public class SoundTag
    {
        public string key { get; private set; }

        public void LoadTag(string key, string fileName)
        {
            this.key = key;
            tagList.Clear();
            var fileBin = SingletonClass<global::DalraDor.File.FileManager>.Instance.ReadBytes("SOUNDTAG", fileName);
            if (fileBin != null)
            {
                var binLength = fileBin.Length;
                // Fixed 24-byte records: a zero-terminated UTF-8 name at the start and a 32-bit
                // unsigned value at offset 20.
                for (int pos = 0; pos < binLength; pos += 24)
                {
                    int nameLength = 0;
                    while (fileBin[pos + nameLength] != 0) { ++nameLength; }
                    string name = Encoding.UTF8.GetString(fileBin, pos, nameLength);

                    // Scaled by 0.001, so a stored 2500 becomes 2.5.
                    float length = (float)BitConverter.ToUInt32(fileBin, pos + 20) * 0.001f;
                    // Add throws if a name appears twice in the file.
                    tagList.Add(name, length);
                }
            }
        }

        public float FindTag(string name, float defaultValue)
        {
            float length;
            if (!tagList.TryGetValue(name, out length))
            {
                length = defaultValue;
            }
            return length;
        }
        public float FindTag(string name, int defaultFrameCount)
        {
            float length;
            if (!tagList.TryGetValue(name, out length))
            {
                // A default given in frames is divided by 60, so 90 gives 1.5.
                length = (float)defaultFrameCount / 60.0f;
            }
            return length;
        }

        private Dictionary<string, float> tagList = new Dictionary<string, float>();
    }

}
