// Stand-in for Effekseer.Internal.EffekseerSoundPlayer (the Effekseer plug-in): plays effect sounds
// through a mixer group. No effect sound is played here, so the group has nothing to reach.
using UnityEngine.Audio;

namespace Effekseer.Internal
{
    public class EffekseerSoundPlayer
    {
        private static EffekseerSoundPlayer instance;

        public static EffekseerSoundPlayer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EffekseerSoundPlayer();
                }
                return instance;
            }
        }

        public void SetMixer(AudioMixerGroup mixerGroup)
        {
        }
    }
}
