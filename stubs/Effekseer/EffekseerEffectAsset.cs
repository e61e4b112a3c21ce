// Stand-in for Effekseer.EffekseerEffectAsset (the Effekseer plug-in): an effect's .efk bytes with
// the resources it names. The native runtime is not rebuilt, so loading registers nothing.
using System;
using System.Collections.Generic;
using System.Text;
using Effekseer.Internal;
using UnityEngine;

namespace Effekseer
{
    public class EffekseerEffectAsset : ScriptableObject
    {
        public byte[] efkBytes;
        public EffekseerTextureResource[] textureResources;
        public EffekseerSoundResource[] soundResources;
        public EffekseerModelResource[] modelResources;
        public EffekseerMaterialResource[] materialResources;
        public float Scale = 1.0f;

        /// <summary>Hands the effect to the native runtime in the plug-in; there is none here.</summary>
        public void LoadEffect()
        {
        }

        /// <summary>
        /// Reads the resource paths at the head of .efk data: "SKFE", the format version, then
        /// lists of paths (a count, then per path its UTF-16 length with the terminator and its
        /// characters): colour textures, normal and distortion textures (version 9 on), sounds
        /// (1 on), models (6 on), materials (1500 on), each added to its list in resourcePath.
        /// False when the data is not an effect.
        /// </summary>
        public static bool ReadResourcePath(byte[] data, ref EffekseerResourcePath resourcePath)
        {
            if (data.Length < 8 || data[0] != 'S' || data[1] != 'K' || data[2] != 'F' || data[3] != 'E')
            {
                return false;
            }
            int pos = 4;
            int version = BitConverter.ToInt32(data, pos);
            pos += 4;
            try
            {
                ReadPaths(data, ref pos, resourcePath.TexturePathList);
                if (version >= 9)
                {
                    ReadPaths(data, ref pos, resourcePath.TexturePathList);
                    ReadPaths(data, ref pos, resourcePath.TexturePathList);
                }
                if (version >= 1)
                {
                    ReadPaths(data, ref pos, resourcePath.SoundPathList);
                }
                if (version >= 6)
                {
                    ReadPaths(data, ref pos, resourcePath.ModelPathList);
                }
                if (version >= 1500)
                {
                    ReadPaths(data, ref pos, resourcePath.MaterialPathList);
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
            return true;
        }

        private static void ReadPaths(byte[] data, ref int pos, List<string> paths)
        {
            int count = BitConverter.ToInt32(data, pos);
            pos += 4;
            for (int i = 0; i < count; i++)
            {
                int length = BitConverter.ToInt32(data, pos);
                pos += 4;
                paths.Add(Encoding.Unicode.GetString(data, pos, (length - 1) * 2));
                pos += length * 2;
            }
        }
    }
}
