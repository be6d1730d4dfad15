/*
 * Plays a video through m_objVideo. Init loads the file, and playback starts when the player
 * reports ready. When the video ends or any key is pressed, the callback runs, the video unloads
 * and this object is destroyed.
 */
using UnityEngine;

public class VideoPlayer : MonoBehaviour
{
    public MediaPlayerCtrl m_objVideo;

    private BELRENEXAction m_callback = null;

    public void Init(string filePath, BELRENEXAction callback)
    {
        m_callback = callback;

        m_objVideo.Load(filePath);
    }

    void Awake()
    {
        m_objVideo.OnEnd += OnEnd;
        m_objVideo.OnReady += OnReady;
    }

    void Update()
    {
        if (Input.anyKeyDown == true)
        {
            OnEnd();
        }
    }

    void OnEnd()
    {
        m_callback();
        m_objVideo.UnLoad();
        Destroy(this.gameObject);
    }

    void OnReady()
    {
        m_objVideo.Play();
    }
}
