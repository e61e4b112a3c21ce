// Stand-in for UnityEngine.Resources: assets built into the Unity project (materials, shaders,
// the audio mixer, the built-in font). Those assets are not written, so a path loads a blank
// placeholder of the asked type, named after the path; the same path gives the same asset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

        /// <summary>A Shader under "Materials/Shader/", otherwise a Material.</summary>
        public static Object Load(string path)
        {
            Type type = path.StartsWith("Materials/Shader/") ? typeof(Shader) : typeof(Material);
            return Placeholder(type, path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Placeholder(typeof(T), path);
        }

        public static Object GetBuiltinResource(Type type, string path)
        {
            return Placeholder(type, path);
        }

        /// <summary>
        /// The host's part of the build: a prefab it made (an add-on dialog) loads under its path.
        /// </summary>
        public static void Register(string path, Object asset)
        {
            loaded[(asset.GetType(), path)] = asset;
        }

        /// <summary>Nothing to unload: the placeholders stay for their paths.</summary>
        public static void UnloadUnusedAssets()
        {
        }

        private static Object Placeholder(Type type, string path)
        {
            if (!loaded.TryGetValue((type, path), out Object asset) || asset == null)
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileNameWithoutExtension(path);
                loaded[(type, path)] = asset;
            }
            return asset;
        }
    }
}
