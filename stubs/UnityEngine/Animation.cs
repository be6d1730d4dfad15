// Stand-in for the Unity engine's legacy Animation (with AnimationState and AnimationClip) and the
// Animator. Nothing moves: a playing state's time advances with the stand-in's clock times its speed,
// and a state that does not loop stops (and rewinds) once it passes its clip's length. An Animator
// keeps its parameters; it has no controller, so no states, as in Unity without one.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        /// <summary>A blank clip: it has no curves, so it lasts no time.</summary>
        public float length { get { return 0f; } }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        readonly Animation m_owner;
        bool m_enabled;
        float m_time, m_mark, m_speed = 1f;
        WrapMode m_wrapMode;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_owner = owner; this.clip = clip; this.name = name; m_wrapMode = clip.wrapMode;
        }
        AnimationClip clip { get; }
        string name { get; }
        public float length { get { return clip.length; } }
        public WrapMode wrapMode { get { return m_wrapMode; } set { Sync(); m_wrapMode = value; } }
        public bool enabled { get { Sync(); return m_enabled; } set { Sync(); m_enabled = value; } }
        public float speed { get { return m_speed; } set { Sync(); m_speed = value; } }
        public float time { get { Sync(); return m_time; } set { Sync(); m_time = value; } }

        internal bool Named(string name) { return this.name == name; }
        WrapMode Wrap { get { return m_wrapMode != WrapMode.Default ? m_wrapMode : m_owner.wrapMode; } }

        /// <summary>Advances the time of a playing state; one that does not loop ends at its length.</summary>
        void Sync()
        {
            float now = Time.time;
            float step = (now - m_mark) * m_speed;
            m_mark = now;
            if (!m_enabled || !m_owner.isActiveAndEnabled) return;
            m_time += step;
            WrapMode wrap = Wrap;
            if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong || wrap == WrapMode.ClampForever) return;
            if ((m_speed >= 0 && m_time >= length) || (m_speed < 0 && m_time <= 0f))
            {
                m_enabled = false;
                m_time = 0f;
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Animation;
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
        [SerializeField] WrapMode m_WrapMode;
        [SerializeField] bool m_PlayAutomatically = true;
        List<AnimationState> m_states;

        List<AnimationState> States
        {
            get
            {
                if (m_states != null) return m_states;
                m_states = new List<AnimationState>();
                foreach (AnimationClip c in m_Animations.Concat(new[] { m_Animation }))
                    if (c != null && !m_states.Any(s => s.Named(c.name))) m_states.Add(new AnimationState(this, c, c.name));
                return m_states;
            }
        }

        public AnimationClip clip { get { return m_Animation; } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } }
        public bool isPlaying { get { return isActiveAndEnabled && States.Any(s => s.enabled); } }
        public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.Named(name)); } }
        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        public bool Play() { return m_Animation != null && Play(m_Animation.name); }
        /// <summary>Plays the named state from where it stands, stopping and rewinding the others.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null || !isActiveAndEnabled) return false;
            foreach (AnimationState s in States)
                if (s != state) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            return true;
        }
        public void Stop() { foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; } }

        void OnEnable() { if (m_PlayAutomatically) Play(); }
        void OnDisable() { Stop(); }
    }

    /// <summary>The info of no state (there is no controller): it has no name.</summary>
    public struct AnimatorStateInfo
    {
        public bool IsName(string name) { return false; }
    }

    /// <summary>Keeps its parameters. With no controller there are no states to be in.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { m_parameters[name] = true; }
        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }
}
