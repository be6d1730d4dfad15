/*
 * Shows the first splash image for its duration, then checks the parent SceneStarter once a second
 * until loading is done. It then fades out the image and then the black background, marks the
 * splash as done on the parent and destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityExtensions;

[System.Serializable]
internal class SplashSequence
{
	public Sprite m_SplashImage;
	public float m_Duration;
}

public class SplashScreenScript : MonoBehaviour 
{
	[SerializeField]
	private SplashSequence[] m_SplashSequence;

	[SerializeField]
	private Image m_SpriteObject;
	[SerializeField]
	private TweenFade m_SpriteObjectFade;
	[SerializeField]
	private TweenFade m_Blackbackground;

	private SceneStarter m_parent;

	private bool isEnding = false;
	private bool goNext = false;

	/// <summary>
	/// Init must be called by the parent to start the sequence, and m_SplashSequence needs at least
	/// one entry.
	/// </summary>
	public void Init(SceneStarter parent)
	{
		m_parent = parent;
		m_SpriteObject.sprite = m_SplashSequence[0].m_SplashImage;

		CoroutineExtensions.StartTask(this, splashScreenSequence());
	}

	private IEnumerator splashScreenSequence()
	{
		// The parent sees false until both fades finish.
		m_parent.m_onSplashDone = false;

		float fadeSpeed = 2f;
		yield return new WaitForSeconds(m_SplashSequence[0].m_Duration);

		while(!m_parent.m_isLoadingDone)
		{
			yield return new WaitForSeconds(1f);
		}

		// fade out splash screen objects
		yield return CoroutineExtensions.StartTask(this, m_SpriteObjectFade.FadeOutCoroutine(fadeSpeed)).UntilDone;
		// Each fade waits UntilDone, so the background starts fading only after the image has
		// finished.
		yield return CoroutineExtensions.StartTask(this, m_Blackbackground.FadeOutCoroutine(fadeSpeed)).UntilDone;

		m_parent.m_onSplashDone = true;
		Object.Destroy(this.gameObject);
	}	
	
	// Update is called once per frame
	void Update () 
	{
		// Escape only sets isEnding once; later presses are ignored.
		if(!isEnding)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				isEnding = true;
			}
		}
	}
}
