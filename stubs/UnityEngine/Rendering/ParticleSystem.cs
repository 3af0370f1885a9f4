// Stand-in for UnityEngine.ParticleSystem (+ its module structs and MinMaxCurve): draws no particles, keeps settings and play state.
using System;

namespace UnityEngine
{
    /// <summary>
    /// No particles are simulated. The system tracks when it plays and emits, so that isPlaying and
    /// IsAlive follow the settings: a non-looping system plays for duration seconds, and particles
    /// (emitted while playing with emission on, or by Emit) live startLifetime seconds.
    /// Play, Stop and IsAlive act on child systems too, as by default in the engine.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            private float m_ConstantMin;
            private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
            }

            public float constantMax
            {
                get { return m_ConstantMax; }
                set { m_ConstantMax = value; }
            }

            public float constantMin
            {
                get { return m_ConstantMin; }
                set { m_ConstantMin = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        /// <summary>A view on the system's emission settings: changing a copy changes the system.</summary>
        public struct EmissionModule
        {
            private ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { m_System.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rate
            {
                get { return m_System.m_EmissionRate; }
                set { m_System.m_EmissionRate = value; }
            }
        }

        public struct CollisionModule
        {
            private ParticleSystem m_System;

            internal CollisionModule(ParticleSystem system)
            {
                m_System = system;
            }

            /// <summary>
            /// Only stored: no particle collides here, while in Unity enabling this makes particles
            /// collide.
            /// </summary>
            public bool enabled
            {
                get { return m_System.m_CollisionEnabled; }
                set { m_System.m_CollisionEnabled = value; }
            }
        }

        public struct VelocityOverLifetimeModule
        {
            private ParticleSystem m_System;

            internal VelocityOverLifetimeModule(ParticleSystem system)
            {
                m_System = system;
            }

            /// <summary>
            /// Only stored; in Unity it moves particles along x over their lifetime.
            /// </summary>
            public MinMaxCurve x
            {
                get { return m_System.m_VelocityX; }
                set { m_System.m_VelocityX = value; }
            }
        }

        private bool m_PlayOnAwake = true;
        private bool m_Loop = true;
        private float m_Duration = 5f;
        private float m_StartLifetime = 5f;
        private float m_StartSpeed = 5f;
        private Color m_StartColor = Color.white;
        private int m_MaxParticles = 1000;
        private bool m_EmissionEnabled = true;
        private MinMaxCurve m_EmissionRate = new MinMaxCurve(10f);
        private bool m_CollisionEnabled;
        private MinMaxCurve m_VelocityX;

        private bool m_Playing;
        private bool m_Stopped;
        private float m_PlayStartTime;
        private float m_StopTime;
        private float m_EmittedAliveUntil = float.NegativeInfinity;

        public CollisionModule collision
        {
            get { return new CollisionModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public VelocityOverLifetimeModule velocityOverLifetime
        {
            get { return new VelocityOverLifetimeModule(this); }
        }

        public bool isPlaying
        {
            get { return m_Playing && !m_Stopped && (m_Loop || Time.time - m_PlayStartTime < m_Duration); }
        }

        public int maxParticles
        {
            get { return m_MaxParticles; }
            set { m_MaxParticles = Math.Max(0, value); }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        /// <summary>Stand-in for the main module's looping flag (set by the host as the scene would).</summary>
        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        /// <summary>Stand-in for the main module's duration in seconds.</summary>
        public float duration
        {
            get { return m_Duration; }
            set { m_Duration = Math.Max(0.05f, value); }
        }

        /// <summary>Stand-in for the main module's start lifetime in seconds.</summary>
        public float startLifetime
        {
            get { return m_StartLifetime; }
            set { m_StartLifetime = value; }
        }

        /// <summary>
        /// Start colour and start speed are only stored, as no particle exists to take them.
        /// </summary>
        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public float startSpeed
        {
            get { return m_StartSpeed; }
            set { m_StartSpeed = value; }
        }

        /// <summary>
        /// Here count only needs to be above zero, and it only moves the time until which the
        /// system counts as alive, whereas Unity's Emit adds count real particles.
        /// </summary>
        public void Emit(int count)
        {
            if (count > 0 && m_MaxParticles > 0)
            {
                m_EmittedAliveUntil = Math.Max(m_EmittedAliveUntil, Time.time + m_StartLifetime);
            }
        }

        public bool IsAlive()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                if (system != null && system.IsAliveSelf())
                {
                    return true;
                }
            }

            return false;
        }

        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                if (system != null)
                {
                    system.PlaySelf();
                }
            }
        }

        /// <summary>Stops emitting; particles already out live on.</summary>
        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                if (system != null)
                {
                    system.StopSelf();
                }
            }
        }

        private void PlaySelf()
        {
            if (isPlaying)
            {
                return;
            }

            m_EmittedAliveUntil = Math.Max(m_EmittedAliveUntil, EmissionAliveUntil());
            m_Playing = true;
            m_Stopped = false;
            m_PlayStartTime = Time.time;
        }

        private void StopSelf()
        {
            if (!m_Playing || m_Stopped)
            {
                return;
            }

            m_StopTime = Time.time;
            m_Stopped = true;
        }

        private bool IsAliveSelf()
        {
            return isPlaying || Time.time < Math.Max(m_EmittedAliveUntil, EmissionAliveUntil());
        }

        /// <summary>Until when particles emitted by the current or last play live.</summary>
        private float EmissionAliveUntil()
        {
            // The rate and maxParticles are checked only against zero; in Unity they set how many
            // particles come out and how many can live at once.
            if (!m_Playing || !m_EmissionEnabled || m_EmissionRate.constantMax <= 0f || m_MaxParticles <= 0)
            {
                return float.NegativeInfinity;
            }

            float end = m_Stopped ? m_StopTime : Time.time;
            if (!m_Loop)
            {
                end = Math.Min(end, m_PlayStartTime + m_Duration);
            }

            return end + m_StartLifetime;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                PlaySelf();
            }
        }

        private void OnDisable()
        {
            m_Playing = false;
            m_Stopped = false;
            m_EmittedAliveUntil = float.NegativeInfinity;
        }
    }
}
