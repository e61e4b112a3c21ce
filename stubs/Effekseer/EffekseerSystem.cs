// Stand-in for Effekseer.EffekseerSystem (the Effekseer plug-in): starts effects. The native
// runtime and its renderer are not rebuilt; a started effect lasts until its handle is stopped.
using UnityEngine;

namespace Effekseer
{
    public static class EffekseerSystem
    {
        public static EffekseerHandle PlayEffect(EffekseerEffectAsset effectAsset, Vector3 location)
        {
            if (effectAsset == null)
            {
                return default(EffekseerHandle);
            }
            return new EffekseerHandle(new EffekseerHandle.Instance());
        }
    }
}
