// Stand-in for the Unity engine's legacy Animation (with AnimationState and AnimationClip) and the
// Animator. Nothing moves: a playing state's time advances with the stand-in's clock times its speed,
// and a state that does not loop stops (and rewinds) once it passes its clip's length. An Animator
// keeps its parameters; with no controller given it has no states, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public sealed class AnimationClip : Object
    {
        float m_length;
        public float length { get { return m_length; } }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public bool empty { get { return m_length <= 0f; } }
        /// <summary>The clip lasts as long as its longest curve.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve != null && curve.length > 0) m_length = Mathf.Max(m_length, curve[curve.length - 1].time);
        }
        public void ClearCurves() { m_length = 0f; }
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
        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float length { get { return clip.length; } }
        public int layer { get; set; }
        public float weight { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public WrapMode wrapMode { get { return m_wrapMode; } set { Sync(); m_wrapMode = value; } }
        public bool enabled { get { Sync(); return m_enabled; } set { Sync(); m_enabled = value; } }
        public float speed { get { return m_speed; } set { Sync(); m_speed = value; } }
        public float normalizedSpeed { get { return length > 0 ? speed / length : 0f; } set { speed = value * length; } }
        public float time { get { Sync(); return m_time; } set { Sync(); m_time = value; } }
        public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }

        WrapMode Wrap { get { return m_wrapMode != WrapMode.Default ? m_wrapMode : m_owner.wrapMode; } }

        /// <summary>Advances the time of a playing state; one that does not loop ends at its length.</summary>
        internal void Sync()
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
        [SerializeField] bool m_AnimatePhysics;
        [SerializeField] AnimationCullingType m_CullingType;
        List<AnimationState> m_states;

        List<AnimationState> States
        {
            get
            {
                if (m_states != null) return m_states;
                m_states = new List<AnimationState>();
                foreach (AnimationClip c in m_Animations.Concat(new[] { m_Animation }))
                    if (c != null && !m_states.Any(s => s.name == c.name)) m_states.Add(new AnimationState(this, c, c.name));
                return m_states;
            }
        }

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; if (value != null && this[value.name] == null) AddClip(value, value.name); } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public bool animatePhysics { get { return m_AnimatePhysics; } set { m_AnimatePhysics = value; } }
        public AnimationCullingType cullingType { get { return m_CullingType; } set { m_CullingType = value; } }
        public bool isPlaying { get { return isActiveAndEnabled && States.Any(s => s.enabled); } }
        public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }
        public int GetClipCount() { return States.Count; }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && isActiveAndEnabled && s.enabled; }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return m_Animation != null && Play(m_Animation.name, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null || !isActiveAndEnabled) return false;
            foreach (AnimationState s in States)
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            state.weight = 1f;
            return true;
        }
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers)
        {
            AnimationState state = this[animation];
            if (state != null && (queue == QueueMode.PlayNow || !isPlaying)) Play(animation);
            return state;
        }
        public void Stop() { foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        public void Sample() { }
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            States.RemoveAll(s => s.name == newName);
            States.Add(new AnimationState(this, clip, newName));
        }
        public void RemoveClip(string clipName) { States.RemoveAll(s => s.name == clipName); }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }

        void OnEnable() { if (m_PlayAutomatically) Play(); }
        void OnDisable() { Stop(); }
    }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_time, m_length;
        public bool IsName(string name) { return m_name != null && (m_name == name || m_name.EndsWith("." + name)); }
        public int fullPathHash { get { return m_name == null ? 0 : Animator.StringToHash(m_name); } }
        public int shortNameHash { get { return m_name == null ? 0 : Animator.StringToHash(m_name.Substring(m_name.LastIndexOf('.') + 1)); } }
        public float normalizedTime { get { return m_length > 0 ? m_time / m_length : 0f; } }
        public float length { get { return m_length; } }
        public float speed { get { return 1f; } }
        public bool loop { get { return false; } }
        public bool IsTag(string tag) { return false; }
    }

    /// <summary>Keeps its parameters. With no controller there are no states to be in.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] bool m_ApplyRootMotion;

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get { return m_ApplyRootMotion; } set { m_ApplyRootMotion = value; } }
        public bool isInitialized { get { return isActiveAndEnabled && m_Controller != null; } }
        public int layerCount { get { return m_Controller == null ? 0 : 1; } }

        public void SetTrigger(string name) { m_parameters[name] = true; }
        public void SetTrigger(int id) { m_parameters[id.ToString()] = true; }
        public void ResetTrigger(string name) { m_parameters.Remove(name); }
        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public bool GetBool(string name) { return m_parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { m_parameters[name] = value; }
        public float GetFloat(string name) { return m_parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetInteger(string name, int value) { m_parameters[name] = value; }
        public int GetInteger(string name) { return m_parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
        public void Rebind() { m_parameters.Clear(); }
        public static int StringToHash(string name)
        {
            unchecked { int h = 0; foreach (char c in name) h = h * 31 + c; return h; }
        }
    }
}
