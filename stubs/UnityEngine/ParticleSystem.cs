// Stand-in for the Unity engine's ParticleSystem. No particle is made: the system keeps its modules'
// settings and a play time that advances with the stand-in's clock (scaled time, times the
// simulation speed); one that does not loop stops playing once its duration has passed. The module
// structs are handles into the system, as in Unity, so setting a value on one changes the system.
using System;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            ParticleSystemCurveMode m_Mode;
            float m_ConstantMin, m_ConstantMax, m_CurveMultiplier;
            AnimationCurve m_CurveMin, m_CurveMax;

            public MinMaxCurve(float constant) : this() { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { m_Mode = ParticleSystemCurveMode.Curve; m_CurveMultiplier = multiplier; m_CurveMax = curve; }
            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public AnimationCurve curveMin { get { return m_CurveMin; } set { m_CurveMin = value; } }
            public AnimationCurve curveMax { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public float Evaluate(float time, float lerpFactor = 1f)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return m_CurveMax == null ? 0f : m_CurveMax.Evaluate(time) * m_CurveMultiplier;
                    case ParticleSystemCurveMode.TwoCurves:
                        return Mathf.Lerp(m_CurveMin == null ? 0f : m_CurveMin.Evaluate(time), m_CurveMax == null ? 0f : m_CurveMax.Evaluate(time), lerpFactor) * m_CurveMultiplier;
                    default: return m_ConstantMax;
                }
            }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_ps;
            internal MainModule(ParticleSystem ps) { m_ps = ps; }
            public float duration { get { return m_ps.m_Duration; } set { m_ps.m_Duration = Mathf.Max(0.05f, value); } }
            public bool loop { get { return m_ps.m_Looping; } set { m_ps.Sync(); m_ps.m_Looping = value; } }
            public bool playOnAwake { get { return m_ps.m_PlayOnAwake; } set { m_ps.m_PlayOnAwake = value; } }
            public float simulationSpeed { get { return m_ps.m_SimulationSpeed; } set { m_ps.Sync(); m_ps.m_SimulationSpeed = value; } }
            public bool useUnscaledTime { get { return m_ps.m_UseUnscaledTime; } set { m_ps.Sync(); m_ps.m_UseUnscaledTime = value; } }
            public MinMaxCurve startDelay { get { return m_ps.m_StartDelay; } set { m_ps.m_StartDelay = value; } }
            public MinMaxCurve startLifetime { get { return m_ps.m_StartLifetime; } set { m_ps.m_StartLifetime = value; } }
            public MinMaxCurve startSpeed { get { return m_ps.m_StartSpeed; } set { m_ps.m_StartSpeed = value; } }
            public MinMaxCurve startSize { get { return m_ps.m_StartSize; } set { m_ps.m_StartSize = value; } }
            public int maxParticles { get { return m_ps.m_MaxParticles; } set { m_ps.m_MaxParticles = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return m_ps.m_SimulationSpace; } set { m_ps.m_SimulationSpace = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_ps;
            internal EmissionModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.m_EmissionEnabled; } set { m_ps.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_ps.m_RateOverTime; } set { m_ps.m_RateOverTime = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem m_ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.m_VelocityEnabled; } set { m_ps.m_VelocityEnabled = value; } }
            public MinMaxCurve x { get { return m_ps.m_VelocityX; } set { m_ps.m_VelocityX = value; } }
            public MinMaxCurve y { get { return m_ps.m_VelocityY; } set { m_ps.m_VelocityY = value; } }
            public MinMaxCurve z { get { return m_ps.m_VelocityZ; } set { m_ps.m_VelocityZ = value; } }
            public ParticleSystemSimulationSpace space { get { return m_ps.m_VelocitySpace; } set { m_ps.m_VelocitySpace = value; } }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] bool m_UseUnscaledTime;
        [SerializeField] MinMaxCurve m_StartDelay = 0f, m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] ParticleSystemSimulationSpace m_SimulationSpace;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] bool m_VelocityEnabled;
        [SerializeField] MinMaxCurve m_VelocityX, m_VelocityY, m_VelocityZ;
        [SerializeField] ParticleSystemSimulationSpace m_VelocitySpace;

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
            if (m_time >= m_Duration + m_StartDelay.constantMax)
            {
                if (m_Looping) m_time %= m_Duration;
                else { m_state = State.Stopped; m_time = 0f; }
            }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        [Obsolete("duration property is deprecated. Use main.duration instead.")]
        public float duration { get { return m_Duration; } }
        [Obsolete("loop property is deprecated. Use main.loop instead.")]
        public bool loop { get { return m_Looping; } set { Sync(); m_Looping = value; } }
        [Obsolete("playOnAwake property is deprecated. Use main.playOnAwake instead.")]
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public bool isPlaying { get { Sync(); return m_state == State.Playing; } }
        public bool isPaused { get { Sync(); return m_state == State.Paused; } }
        public bool isStopped { get { Sync(); return m_state == State.Stopped || m_state == State.Untouched; } }
        public bool isEmitting { get { return isPlaying && m_EmissionEnabled; } }
        public float time { get { Sync(); return m_time; } set { Sync(); m_time = Mathf.Max(0f, value); } }
        public int particleCount { get { return 0; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            Sync();
            if (m_state != State.Paused) m_time = 0f;
            m_state = State.Playing;
            if (withChildren) foreach (ParticleSystem child in Children()) child.Play(false);
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            Sync();
            if (m_state == State.Playing) m_state = State.Paused;
            if (withChildren) foreach (ParticleSystem child in Children()) child.Pause(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            Sync();
            m_state = State.Stopped; m_time = 0f;
            if (withChildren) foreach (ParticleSystem child in Children()) child.Stop(false, stopBehavior);
        }
        public void Clear(bool withChildren = true) { }
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            Sync();
            if (restart) m_time = 0f;
            m_time += t;
            m_state = State.Paused;
        }
        public bool IsAlive(bool withChildren = true) { return isPlaying; }
        public void Emit(int count) { }

        ParticleSystem[] Children()
        {
            return Array.FindAll(GetComponentsInChildren<ParticleSystem>(true), p => p != this);
        }
    }
}
