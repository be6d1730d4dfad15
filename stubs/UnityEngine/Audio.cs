// Stand-in for the Unity engine's AudioSource and AudioListener. Nothing is heard: a source keeps its
// settings and a play position that advances with the stand-in's clock (unscaled, times the pitch),
// so isPlaying turns false once the clip's length has passed unless it loops. A source plays on
// enable when it has a clip (play on awake) and stops on disable.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] int m_Priority = 128;

        bool m_playing, m_paused;
        float m_position;          // seconds into the clip at m_mark
        float m_mark;              // Time.unscaledTime when m_position was taken
        readonly List<float> m_oneShots = new List<float>();   // seconds left of each PlayOneShot

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { Sync(); m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public int priority { get { return m_Priority; } set { m_Priority = Mathf.Clamp(value, 0, 256); } }

        static float Now { get { return Time.unscaledTime; } }

        /// <summary>Brings the play position up to now and ends what has run its length.</summary>
        void Sync()
        {
            float step = (Now - m_mark) * Mathf.Abs(m_Pitch);
            m_mark = Now;
            if (m_paused) return;
            if (m_playing)
            {
                m_position += step;
                float length = m_Clip == null ? 0f : m_Clip.length;
                if (m_position >= length)
                {
                    if (m_Loop && length > 0f) m_position %= length;
                    else { m_playing = false; m_position = 0f; }
                }
            }
            for (int i = m_oneShots.Count - 1; i >= 0; i--)
                if ((m_oneShots[i] -= step) <= 0f) m_oneShots.RemoveAt(i);
        }

        public bool isPlaying { get { Sync(); return (m_playing && !m_paused) || m_oneShots.Count > 0; } }
        public float time { get { Sync(); return m_position; } }

        /// <summary>Plays the clip from the start, or goes on where a pause held it.</summary>
        public void Play()
        {
            Sync();
            if (m_Clip == null) return;
            if (m_paused && m_playing) { m_paused = false; return; }
            m_playing = true; m_paused = false; m_position = 0f;
        }
        public void Stop() { Sync(); m_playing = m_paused = false; m_position = 0f; m_oneShots.Clear(); }
        public void Pause() { Sync(); if (m_playing) m_paused = true; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            Sync();
            m_oneShots.Add(clip.length);
        }

        void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        void OnDisable() { Stop(); }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
