// Stand-in for the Unity engine's AudioSource and AudioListener. Nothing is heard: a source keeps its
// settings and a play position that advances with the stand-in's clock (unscaled, times the pitch),
// so isPlaying turns false once the clip's length has passed unless it loops. AudioListener.pause
// holds every source that does not ignore it.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_live = new List<AudioSource>();

        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] int m_Priority = 128;
        [SerializeField] float m_PanStereo;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] bool m_IgnoreListenerPause;
        [SerializeField] bool m_IgnoreListenerVolume;
        [SerializeField] bool m_BypassEffects;

        bool m_playing, m_paused;
        float m_position;          // seconds into the clip at m_mark
        float m_mark;              // Time.unscaledTime when m_position was taken
        readonly List<float> m_oneShots = new List<float>();   // seconds left of each PlayOneShot

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { Sync(); m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public int priority { get { return m_Priority; } set { m_Priority = Mathf.Clamp(value, 0, 256); } }
        public float panStereo { get { return m_PanStereo; } set { m_PanStereo = Mathf.Clamp(value, -1f, 1f); } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }
        public bool ignoreListenerPause { get { return m_IgnoreListenerPause; } set { Sync(); m_IgnoreListenerPause = value; } }
        public bool ignoreListenerVolume { get { return m_IgnoreListenerVolume; } set { m_IgnoreListenerVolume = value; } }
        public bool bypassEffects { get { return m_BypassEffects; } set { m_BypassEffects = value; } }

        static float Now { get { return Time.unscaledTime; } }

        /// <summary>Brings the play position up to now and ends what has run its length.</summary>
        void Sync()
        {
            float step = (Now - m_mark) * Mathf.Abs(m_Pitch);
            m_mark = Now;
            if (m_paused || (AudioListener.s_pause && !m_IgnoreListenerPause)) return;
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
        public float time
        {
            get { Sync(); return Mathf.Max(0f, m_position); }
            set { Sync(); m_position = Mathf.Clamp(value, 0f, m_Clip == null ? 0f : m_Clip.length); }
        }
        public int timeSamples
        {
            get { return m_Clip == null ? 0 : (int)(time * m_Clip.frequency); }
            set { if (m_Clip != null) time = value / (float)m_Clip.frequency; }
        }

        public void Play()
        {
            Sync();
            if (m_Clip == null) return;
            if (m_paused && m_playing) { m_paused = false; return; }
            m_playing = true; m_paused = false; m_position = 0f;
            if (!s_live.Contains(this)) s_live.Add(this);
        }
        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }
        public void PlayDelayed(float delay) { Play(); if (m_playing) m_position = -delay; }
        public void Stop() { Sync(); m_playing = m_paused = false; m_position = 0f; m_oneShots.Clear(); s_live.Remove(this); }
        public void Pause() { Sync(); if (m_playing) m_paused = true; }
        public void UnPause() { Sync(); m_paused = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            Sync();
            m_oneShots.Add(clip.length);
            if (!s_live.Contains(this)) s_live.Add(this);
        }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip; source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }

        /// <summary>AudioListener.pause is about to change: positions are taken at the old state.</summary>
        internal static void SyncAll()
        {
            s_live.RemoveAll(s => s == null);
            foreach (AudioSource s in s_live.ToArray()) s.Sync();
        }

        void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        void OnDisable() { Stop(); }
        void OnDestroy() { s_live.Remove(this); }
    }

    public sealed class AudioListener : Behaviour
    {
        static float s_volume = 1f;
        internal static bool s_pause;

        public static float volume { get { return s_volume; } set { s_volume = Mathf.Max(0f, value); } }
        public static bool pause
        {
            get { return s_pause; }
            set
            {
                if (s_pause == value) return;
                AudioSource.SyncAll();
                s_pause = value;
            }
        }
    }
}
