// Stand-in for UnityEngine.AudioSource: plays nothing, but keeps its settings and reports isPlaying for the clip's length.
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private bool m_Loop;
        private float m_Volume = 1f;
        private float m_Pitch = 1f;
        private float m_SpatialBlend;
        private AudioMixerGroup m_OutputAudioMixerGroup;
        private bool m_Playing;
        private float m_PlayedSeconds;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        /// <summary>
        /// True from Play until Stop, or until the clip's length (divided by pitch) has passed in
        /// unscaled time for a clip that does not loop.
        /// </summary>
        public bool isPlaying
        {
            get { return m_Playing && m_Clip != null && (m_Loop || ClipPosition() < m_Clip.length); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get { return m_OutputAudioMixerGroup; }
            set { m_OutputAudioMixerGroup = value; }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public float spatialBlend
        {
            get { return m_SpatialBlend; }
            set { m_SpatialBlend = Mathf.Clamp01(value); }
        }

        /// <summary>Playback position in samples.</summary>
        public int timeSamples
        {
            get
            {
                if (!isPlaying)
                {
                    return 0;
                }

                float position = ClipPosition();
                if (m_Clip.length > 0f)
                {
                    position %= m_Clip.length;
                }

                return (int)(position * m_Clip.frequency);
            }
            set
            {
                if (m_Clip != null && m_Clip.frequency > 0 && m_Pitch != 0f)
                {
                    m_PlayedSeconds = value / (float)m_Clip.frequency / Mathf.Abs(m_Pitch);
                }
            }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public void Play()
        {
            m_Playing = true;
            m_PlayedSeconds = 0f;
        }

        public void Stop()
        {
            m_Playing = false;
            m_PlayedSeconds = 0f;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            PlayClipAtPoint(clip, position, 1f);
        }

        /// <summary>Plays the clip from a temporary "One shot audio" object that is destroyed after the clip's length.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null)
            {
                return;
            }

            GameObject gameObject = new GameObject("One shot audio");
            gameObject.transform.position = position;
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.volume = volume;
            source.Play();
            Destroy(gameObject, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        private float ClipPosition()
        {
            return m_PlayedSeconds * Mathf.Abs(m_Pitch);
        }

        // Audio runs in unscaled time: it goes on while the game is paused with timeScale 0.
        private void Update()
        {
            if (m_Playing)
            {
                m_PlayedSeconds += Time.unscaledDeltaTime;
            }
        }

        private void OnDisable()
        {
            m_Playing = false;
        }
    }
}
