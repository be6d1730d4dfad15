/*
 * Runs a particle system as a task: unless a coroutine is given, its coroutine plays the system
 * once, restarts every Animation under the system's parent, and ends after the system's duration.
 * Pause and UnPause pause and resume the system along with the coroutine.
 */
using UnityEngine;
using System.Collections;
using ObriTro;
using UnityExtensions;

public class ParticleTask : Task {

	private ParticleSystem m_particleSystem;

	public ParticleTask(MonoBehaviour monoClass, ParticleSystem particleSystem, IEnumerator coroutine = null): base(monoClass, coroutine, false){
		m_particleSystem = particleSystem;

		if (coroutine == null) {
			m_coroutine = taskFlow ();
		} else {
			m_coroutine = coroutine;
		}
	}

	public ParticleSystem particleSystem
	{
		get { return m_particleSystem; }
		set{ m_particleSystem = value;}
	}

	public ParticleTask(MonoBehaviour monoClass) : base(monoClass)
	{
	}

	public ParticleTask(MonoBehaviour monoClass, IEnumerator coroutine) : base(monoClass, coroutine, false)
	{
	}
    
    IEnumerator taskFlow ()
    {
        float duration = m_particleSystem.duration;
        // Looping is turned off so the system stops once its duration has run.
        m_particleSystem.loop = false;
        m_particleSystem.Play();
        if (m_particleSystem.transform.parent != null)
        {
			// Passing true includes inactive children; each animation is reset and played from the
			// start.
			Animation[] animes = m_particleSystem.transform.parent.GetComponentsInChildren <Animation>(true);
			foreach(Animation anime in animes){
                anime.playAutomatically = false;
                anime.Reset ();
                anime.Play ();
            }
        }

		// Adds up frame time until it reaches duration, so the task ends on the first frame at or
		// past it.
		float time = 0;
		while(time < duration){
			time += Time.deltaTime;
			yield return null;
		}
    }
    
    public override void Pause()
    {
        if (m_particleSystem != null && !m_particleSystem.isPaused)
        {
            m_particleSystem.Pause();
        }
        base.Pause();
    }

    public override void UnPause()
    {
        if (m_particleSystem != null && m_particleSystem.isPaused)
        {
            m_particleSystem.Play();
        }
        base.UnPause();
    }
}
