// Stand-in for UnityEngine.AudioSource: plays a clip with no sound device. Each frame a playing
// source pulls frequency × deltaTime frames through the clip's reader callback and advances its
// time; at the clip's end it wraps when looping, else stops.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private int position;
        private bool paused;

        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Resumes a paused source, otherwise starts the clip from its beginning.</summary>
        public void Play()
        {
            if (this.clip == null)
            {
                return;
            }
            if (!this.paused)
            {
                this.position = 0;
                this.clip.SetPosition(0);
            }
            this.paused = false;
            this.isPlaying = true;
        }

        public void Pause()
        {
            if (this.isPlaying)
            {
                this.isPlaying = false;
                this.paused = true;
            }
        }

        public void Stop()
        {
            this.isPlaying = false;
            this.paused = false;
            this.position = 0;
        }

        private void Update()
        {
            if (!this.isPlaying || this.clip == null)
            {
                return;
            }
            if (this.clip.samples <= 0)
            {
                this.Stop();
                return;
            }
            int frames = (int)(this.clip.frequency * Time.deltaTime);
            while (frames > 0 && this.isPlaying)
            {
                int count = System.Math.Min(frames, this.clip.samples - this.position);
                this.clip.Read(count);
                this.position += count;
                frames -= count;
                if (this.position >= this.clip.samples)
                {
                    if (this.loop)
                    {
                        this.position = 0;
                        this.clip.SetPosition(0);
                    }
                    else
                    {
                        this.Stop();
                    }
                }
            }
        }
    }
}
