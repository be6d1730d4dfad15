// Stand-in for the MediaPlayerCtrl video plugin (global MediaPlayerCtrl). Nothing is decoded or shown:
// Load makes a clip ready on the next frame (OnReady), Play runs it in game time, and
// after DefaultLength seconds (a plain clip length) it stops and reports its end (OnEnd). UnLoad
// stops it without an end.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public const float DefaultLength = 3f;

    public delegate void VideoReady();
    public delegate void VideoEnd();

    public VideoReady OnReady;
    public VideoEnd OnEnd;

    bool m_loaded, m_readyPending, m_playing;
    float m_position;

    public void Load(string fileName)
    {
        m_loaded = false;
        m_playing = false;
        m_position = 0f;
        m_readyPending = true;
    }

    public void Play()
    {
        if (!m_loaded) return;
        if (m_position >= DefaultLength) m_position = 0f;
        m_playing = true;
    }

    public void UnLoad()
    {
        m_loaded = m_readyPending = m_playing = false;
        m_position = 0f;
    }

    void Update()
    {
        if (m_readyPending)
        {
            m_readyPending = false;
            m_loaded = true;
            if (OnReady != null) OnReady();
            return;
        }
        if (!m_playing) return;
        m_position += Time.deltaTime;
        if (m_position < DefaultLength) return;
        m_position = DefaultLength;
        m_playing = false;
        if (OnEnd != null) OnEnd();
    }
}
