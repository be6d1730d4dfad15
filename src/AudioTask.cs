using UnityEngine;
using System.Collections;
using ObriTro;

public class AudioTask : Task {

	private AudioSource m_audioSource;
	private bool m_pausedSource;

	/// <summary>
	/// With no coroutine given, the task plays the source and ends when it stops playing.
	/// </summary>
	public AudioTask(MonoBehaviour monoClass, AudioSource audioSource, IEnumerator coroutine = null): base(monoClass, coroutine, false){
		m_audioSource = audioSource;

		if (coroutine == null) {
			m_coroutine = taskFlow ();
		} else {
			m_coroutine = coroutine;
		}
	}

    public AudioSource audioSource
	{
		get { return m_audioSource; }
		set{ m_audioSource = value;}
	}

	public AudioTask(MonoBehaviour monoClass) : base(monoClass)
	{
	}

	public void setCoroutine(IEnumerator coroutine){
		m_coroutine = coroutine;
	}
    
    IEnumerator taskFlow ()
    {
        m_audioSource.Play();
        while (m_audioSource.isPlaying)
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// Pause and UnPause keep the source in step with the coroutine, so a paused task doesn't keep
    /// sounding; UnPause plays the source again only if Pause paused it.
    /// </summary>
    public override void Pause()
    {
        if (m_audioSource != null && m_audioSource.isPlaying)
        {
            m_audioSource.Pause();
            m_pausedSource = true;
        }
        base.Pause();
    }

    public override void UnPause()
    {
        if (m_audioSource != null && m_pausedSource)
        {
            m_audioSource.Play();
            m_pausedSource = false;
        }
        base.UnPause();
    }
}
