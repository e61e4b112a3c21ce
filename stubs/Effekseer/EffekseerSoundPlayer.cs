// Stand-in for Effekseer.Internal.EffekseerSoundPlayer (the Effekseer plug-in): plays effect sounds
// through a mixer group. No effect sound is played here; it keeps the group.
using UnityEngine.Audio;

namespace Effekseer.Internal
{
    public class EffekseerSoundPlayer
    {
        private static EffekseerSoundPlayer instance;

        private AudioMixerGroup mixerGroup;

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
            this.mixerGroup = mixerGroup;
        }
    }
}
