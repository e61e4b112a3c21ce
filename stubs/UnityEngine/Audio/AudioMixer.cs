// Stand-in for UnityEngine.Audio.AudioMixer. The mixer asset of the Unity project is not written,
// so a mixer answers a group for each name it is asked for, and keeps the exposed values set on it.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        internal AudioMixer()
        {
        }

        /// <summary>The group named subPath (made on first request).</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (!this.groups.TryGetValue(subPath, out AudioMixerGroup group))
            {
                group = new AudioMixerGroup();
                group.name = subPath;
                this.groups[subPath] = group;
            }
            return new AudioMixerGroup[] { group };
        }

        public bool SetFloat(string name, float value)
        {
            this.parameters[name] = value;
            return true;
        }
    }
}
