/*
 * Shows a sprite over an activated black backdrop, sized to the sprite's native pixel dimensions.
 * HideItem deactivates both again.
 */
using UnityEngine;
using UnityEngine.UI;

public class VNFocusObjectScript : MonoBehaviour 
{
	[SerializeField]
	private Image m_BlackScreen;

	[SerializeField]
	private Image m_FocusObject;

	public void ShowItem(Sprite _GetImage)
	{
		m_BlackScreen.gameObject.SetActive (true);
		m_FocusObject.gameObject.SetActive (true);
		m_FocusObject.sprite = _GetImage;
		m_FocusObject.SetNativeSize ();
	}

	public void HideItem()
	{
		m_BlackScreen.gameObject.SetActive (false);
		m_FocusObject.gameObject.SetActive (false);
	}
}
