// Stand-in for UnityEngine.AudioClip: a streamed clip whose samples come from the PCM reader
// callback given to Create. An AudioSource pulls them as it plays; there is no sound device.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        private PCMReaderCallback reader;
        private PCMSetPositionCallback setPosition;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        private AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.reader = pcmreadercallback;
            clip.setPosition = pcmsetpositioncallback;
            return clip;
        }

        /// <summary>Reads the next frames (frames × channels floats) through the reader callback.</summary>
        internal void Read(int frames)
        {
            this.reader?.Invoke(new float[frames * this.channels]);
        }

        internal void SetPosition(int position)
        {
            this.setPosition?.Invoke(position);
        }
    }
}
