/*
 * Shows the CanvasGroup fully opaque and clickable when unlocked, or at quarter opacity ignoring
 * input and raycasts otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockableButtonScript : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup m_CanvasGroup;

	public void CheckToUnlock(bool _ToUnlock)
	{
		if(_ToUnlock)
		{
			m_CanvasGroup.alpha = 1.0f;
			m_CanvasGroup.interactable = true;
			m_CanvasGroup.blocksRaycasts = true;
		}
		else
		{
			m_CanvasGroup.alpha = 0.25f;
			m_CanvasGroup.interactable = false;
			m_CanvasGroup.blocksRaycasts = false;
		}
	}
}
