// Stand-in for UnityEngine.Audio.AudioMixerGroup: a named group of an AudioMixer.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }
    }
}
