// Stand-in for UnityEngine.AudioClip: a sound asset reduced to its sample count and frequency (a blank clip lasts 1 s).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int m_Samples = 44100;
        private int m_Frequency = 44100;

        internal AudioClip()
        {
        }

        /// <summary>Length in seconds: samples / frequency.</summary>
        public float length
        {
            get { return m_Frequency > 0 ? m_Samples / (float)m_Frequency : 0f; }
        }

        public int samples
        {
            get { return m_Samples; }
        }

        internal int frequency
        {
            get { return m_Frequency; }
        }

        /// <summary>Makes a silent clip of the given length in samples (for the host and tests).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Frequency = frequency;
            return clip;
        }
    }
}
