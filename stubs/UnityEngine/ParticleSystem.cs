// Stand-in for the Unity engine's ParticleSystem. No particle is made: the system keeps its settings
// and a play time that advances with the stand-in's clock (scaled time, times the simulation speed);
// one that does not loop stops playing once its duration has passed. The module struct is a handle
// into the system, as in Unity, so setting a value on it changes the system.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            float m_ConstantMax;
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem m_ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_ps = ps; }
            public MinMaxCurve z { get { return m_ps.m_VelocityZ; } set { m_ps.m_VelocityZ = value; } }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] bool m_UseUnscaledTime;
        [SerializeField] MinMaxCurve m_VelocityZ;

        enum State { Untouched, Playing, Paused, Stopped }
        State m_state;
        float m_time, m_mark;

        public ParticleSystem() { m_mark = Now; }
        float Now { get { return m_UseUnscaledTime ? Time.unscaledTime : Time.time; } }

        /// <summary>Advances the play time; a system that does not loop stops at its duration.</summary>
        void Sync()
        {
            if (m_state == State.Untouched && m_PlayOnAwake) m_state = State.Playing;
            float step = (Now - m_mark) * m_SimulationSpeed;
            m_mark = Now;
            if (m_state != State.Playing || !gameObject.activeInHierarchy) return;
            m_time += step;
            if (m_time >= m_Duration)
            {
                if (m_Looping) m_time %= m_Duration;
                else { m_state = State.Stopped; m_time = 0f; }
            }
        }

        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        [Obsolete("duration property is deprecated.")]
        public float duration { get { return m_Duration; } }
        [Obsolete("loop property is deprecated.")]
        public bool loop { get { return m_Looping; } set { Sync(); m_Looping = value; } }

        public bool isPaused { get { Sync(); return m_state == State.Paused; } }

        public void Play() { Play(true); }
        void Play(bool withChildren)
        {
            Sync();
            if (m_state != State.Paused) m_time = 0f;
            m_state = State.Playing;
            if (withChildren) foreach (ParticleSystem child in Children()) child.Play(false);
        }
        public void Pause() { Pause(true); }
        void Pause(bool withChildren)
        {
            Sync();
            if (m_state == State.Playing) m_state = State.Paused;
            if (withChildren) foreach (ParticleSystem child in Children()) child.Pause(false);
        }

        ParticleSystem[] Children()
        {
            return Array.FindAll(GetComponentsInChildren<ParticleSystem>(true), p => p != this);
        }
    }
}
