/*
 * Shows an item sprite full screen. Init loads the sprite from "itemsprites" by path, hands it to
 * the focus-object script and starts the fade. A left-button release after the fade-in, or Escape
 * at any time, reverses the fade, and FinishAnimating destroys the object when that fade ends.
 */
using UnityEngine;
using ObriTro;

public class GalleryFocusObjectFullScreen : MonoBehaviour
{
    [SerializeField]
    private VNFocusObjectScript m_FocusObjectScript;

    [SerializeField]
    private TweenFade m_TweenFade;

    private bool isAnimating;
    private bool isOpened;
    public GalleryFocusObjectFullScreen()
    {

    }

    public void Init(string resourcePath)
    {
        var sprite = Service.Get<AssetService>().GetRegularAsset<Sprite>("itemsprites", resourcePath);
        m_FocusObjectScript.ShowItem(sprite);

        isAnimating = true;
        m_TweenFade.enabled = true;
    }

    public void Update()
    {
        // Escape is not gated by isAnimating, so it can reverse the fade while it is still
        // opening.
        if ((!isAnimating && Input.GetMouseButtonUp(0)) || Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
    }

    private void Close()
    {
        // FinishAnimating checks isInverse, so a reversal started during the fade-in still ends in
        // Destroy.
        m_TweenFade.isInverse = true;
        m_TweenFade.enabled = true;
    }

    /// <summary>
    /// The first call ends the fade-in; the next one, or one after Close, ends the fade-out and
    /// destroys the object.
    /// </summary>
    public void FinishAnimating()
    {
        isAnimating = false;

        if (isOpened || m_TweenFade.isInverse)
        {
            Destroy(gameObject);
        }

        isOpened = true;
    }
}
