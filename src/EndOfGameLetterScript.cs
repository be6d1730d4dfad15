/*
 * Shows the end-of-game letter. Opening it records a game variable and a claimed achievement, a
 * click or Escape starts the closing fade, and the end of the second fade destroys the letter or
 * restarts the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndOfGameLetterScript : MonoBehaviour {
    [SerializeField]
    private TweenFade m_fadeScript;

    private bool isAnimating = false;
    private bool isOpened = false;
    private bool m_isFromExtras;

    public void Init(bool isFromExtras)
    {
        isAnimating = true;
        m_isFromExtras = isFromExtras;

        GameUtility.GetGameData().setGameVNVariable("GameLetter", 1);
        if (!GameUtility.GetGameData().isAchivementUnlocked("170"))
        {
            GameUtility.GetGameData().setAchivementClaimed("170");
        }
    }

	// Update is called once per frame
	void Update () 
	{
        // Clicks are ignored while a fade runs; Escape closes at any time.
        if ((Input.GetMouseButtonDown(0) && !isAnimating) || Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
		}
	}
	
	public void Close()
	{
		m_fadeScript.isInverse = true;
		m_fadeScript.enabled = true;
        isAnimating = true;
    }

	/// <summary>
	/// The first call only marks the letter open. A later call, after Close, removes the letter
	/// when it was shown from extras and restarts the scene otherwise.
	/// </summary>
	public void FinishAnimating()
	{

        isAnimating = false;
		if(isOpened)
		{
            if (m_isFromExtras)
            {
                Destroy(gameObject);
            }
            else
            {
                ObriTro.Service.Get<SceneService>().Restart(string.Empty);
            }
		}
        isOpened = true;
	}
}
