// Stand-in for Effekseer.Internal.EffekseerResourcePath (the Effekseer plug-in): the resource
// paths read from an effect's data by EffekseerEffectAsset.ReadResourcePath.
using System.Collections.Generic;

namespace Effekseer.Internal
{
    public class EffekseerResourcePath
    {
        public List<string> TexturePathList = new List<string>();
        public List<string> SoundPathList = new List<string>();
        public List<string> ModelPathList = new List<string>();
        public List<string> MaterialPathList = new List<string>();
    }
}
