// Stand-in for SALSA lip sync (CrazyMinnow.SALSA): Salsa2D and the SalsaStatus it sends. Nothing is
// heard or analysed: Play plays the clip on the AudioSource, which keeps its place in game time, and
// Salsa2D talks while that clip plays. On each change it broadcasts Salsa_OnTalkStatusChanged with a
// SalsaStatus to its own object and the objects under it. sayIndex is the mouth shape (0 closed,
// 1-3 small to wide); with no samples to read it steps 1, 2, 3, 2 every 0.08 s of the clip.
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    public class SalsaStatus
    {
        public bool isTalking;
        public SalsaStatus(bool isTalking) { this.isTalking = isTalking; }
    }

    public class Salsa2D : MonoBehaviour
    {
        static readonly int[] s_shapes = { 1, 2, 3, 2 };
        const float UpdateDelay = 0.08f;

        public AudioSource audioSrc;
        public AudioClip audioClip;
        public int sayIndex;
        bool m_talking;

        void Awake() { FindSource(); }

        void FindSource()
        {
            if (audioSrc != null) return;
            audioSrc = GetComponent<AudioSource>();
            if (audioSrc == null) audioSrc = gameObject.AddComponent<AudioSource>();
        }

        public void SetAudioClip(AudioClip clip)
        {
            FindSource();
            audioClip = clip;
            audioSrc.clip = clip;
        }

        public void Play()
        {
            FindSource();
            if (audioClip == null) return;
            audioSrc.clip = audioClip;
            audioSrc.Play();
            SetTalking(true);
        }

        public void Stop()
        {
            FindSource();
            audioSrc.Stop();
            SetTalking(false);
        }

        void Update()
        {
            if (!m_talking) return;
            if (!audioSrc.isPlaying) { SetTalking(false); return; }
            sayIndex = s_shapes[(int)(audioSrc.time / UpdateDelay) % s_shapes.Length];
        }

        void SetTalking(bool talking)
        {
            if (m_talking == talking) return;
            m_talking = talking;
            if (!talking) sayIndex = 0;
            gameObject.BroadcastMessage("Salsa_OnTalkStatusChanged", new SalsaStatus(talking), SendMessageOptions.DontRequireReceiver);
        }
    }
}
