// Stand-ins for the resource holders of the Effekseer plug-in (Effekseer.Internal.Effekseer*Resource
// and Effekseer.EffekseerModelAsset): each keeps a resource's path and its loaded asset.
using UnityEngine;

namespace Effekseer.Internal
{
    public class EffekseerTextureResource
    {
        public string path;
        public Texture2D texture;
    }

    public class EffekseerSoundResource
    {
        public string path;
        public AudioClip clip;
    }

    public class EffekseerModelResource
    {
        public string path;
        public EffekseerModelAsset asset;
    }

    public class EffekseerMaterialResource
    {
        public string path;
    }
}

namespace Effekseer
{
    public class EffekseerModelAsset : ScriptableObject
    {
        public byte[] bytes;
    }
}
