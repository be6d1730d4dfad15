/*
 * Plays a cat sound, shows the cat after 0.425 seconds, moves it sideways each frame and starts a
 * new game once it passes x = ±0.3.
 */
using UnityEngine;
using ObriTro;

public class RunningCatScript : MonoBehaviour
{
	[SerializeField]
	float m_MoveSpeed;

	SceneStarter m_SceneStarter;

	bool m_StartActivated;
	bool m_GoLeft;
	bool m_Run;

	[SerializeField]
	MeshRenderer m_MeshRenderer;

	public void InitiateCat  ()
	{
		// Resets the one-shot guard so each call can start a game once.
		m_StartActivated = false;

		m_GoLeft = true;

		m_Run = false;

		ObriTro.Service.Get<SoundService>().PlayOneShot ("gimmickcatSFX", null, 1, 1, 128);

		m_MeshRenderer.enabled = false;

		Invoke ("RunCat", 0.425f);
	}

	void RunCat ()
	{
		m_MeshRenderer.enabled = true;
		m_Run = true;
	}

	void Update()
	{
		if (m_Run)
			transform.Translate (new Vector2 (m_GoLeft ? -m_MoveSpeed * Time.deltaTime : m_MoveSpeed * Time.deltaTime, 0));
		
		// The threshold check runs even before the cat moves, so a cat already past -0.3 starts
		// the game on the next frame.
		if (!m_StartActivated) 
		{
			if (m_GoLeft && transform.position.x < -0.3f) 
			{
				StartFunction ();
			}
			else if (!m_GoLeft && transform.position.x > 0.3f) 
			{
				StartFunction ();
			}
		}
	}

	void StartFunction ()
	{
		m_StartActivated = true;

		SceneStarter.Instance.ForceStartNewGame ();
	}
}
