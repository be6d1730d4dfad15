/*
 * Shows an ending image full screen. Init loads the sprite and starts the fade, and a click or
 * Escape starts the reversed fade through Close. FinishAnimating records its first call as the
 * opening and destroys the object on any later call.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingFullscreenScript : MonoBehaviour
{
	[SerializeField]
    TweenFade m_fadeScript;
    [SerializeField]
    Image m_Image;

    private bool isAnimating = false;
    private bool isOpened = false;

    public EndingFullscreenScript()
    {

    }

    public void Init(
        string resourcePath
        )
    {
        Sprite sprite = ObriTro.Service.Get<ObriTro.AssetService>().GetRegularAsset<Sprite>("endings", resourcePath);

        if (sprite != null)
        {
            m_Image.sprite = sprite;
            isAnimating = true;
            m_fadeScript.enabled = true;
        }
        else
        {
            Debug.LogError("Failed to load Ending CG");
            // A missing sprite logs an error and removes the viewer at once.
            GameObject.Destroy(gameObject);
        }
    }

    public void Update()
    {
        // && binds before ||, so Escape closes even during a fade, while a click closes only when
        // no fade is running.
        if (!isAnimating && Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
    }

	private void Close()
	{
        isAnimating = true;

        // Reversing the fade plays it back from toAlpha to fromAlpha.
        m_fadeScript.isInverse = true;
        m_fadeScript.enabled = true;
	}

    public void FinishAnimating()
    {
        isAnimating = false;

        if (isOpened)
        {
            GameObject.Destroy(gameObject);
        }

        isOpened = true;
    }
}
