// Stand-in for UnityEngine.Video.VideoPlayer. There is no decoder: Play marks it playing and fires
// `started`; after defaultLength seconds (set by the host) it fires `loopPointReached` and stops,
// or starts over when looping. A prepared video reports a 1280 × 720 frame.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        /// <summary>Length of every video in seconds.</summary>
        public static float defaultLength = 2f;

        private float playTime;

        public event EventHandler started;
        public event EventHandler loopPointReached;
#pragma warning disable CS0067 // no decoder, so no decoding error is raised
        public event ErrorEventHandler errorReceived;
#pragma warning restore CS0067

        public string url { get; set; }
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }

        public uint width
        {
            get { return this.isPrepared ? 1280u : 0; }
        }

        public uint height
        {
            get { return this.isPrepared ? 720u : 0; }
        }

        public void Prepare()
        {
            this.isPrepared = true;
        }

        public void Play()
        {
            this.isPrepared = true;
            this.isPlaying = true;
            this.playTime = 0f;
            this.started?.Invoke(this);
        }

        /// <summary>Stops and drops the prepared state, as Unity does.</summary>
        public void Stop()
        {
            this.isPlaying = false;
            this.isPrepared = false;
            this.playTime = 0f;
        }

        /// <summary>No audio device: the volume has nothing to reach.</summary>
        public void SetDirectAudioVolume(ushort trackIndex, float volume)
        {
        }

        private void Update()
        {
            if (!this.isPlaying)
            {
                return;
            }
            this.playTime += Time.deltaTime;
            if (this.playTime >= defaultLength)
            {
                if (this.isLooping)
                {
                    this.playTime -= defaultLength;
                }
                else
                {
                    this.isPlaying = false;
                }
                this.loopPointReached?.Invoke(this);
            }
        }
    }
}
