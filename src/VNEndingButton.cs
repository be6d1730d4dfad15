/*
 * Shows one ending slot as locked or unlocked. InitiateEndingButton sets the picture and toggles
 * the title and lock overlays. MouseTrigger shows the replay overlay on hover, but only for slots
 * that were initialised as unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class VNEndingButton : MonoBehaviour {

	[SerializeField] private Image m_EndingImage;
	[SerializeField] private GameObject[] m_LockedObjects;
	[SerializeField] private Text m_SceneTitle;
    [SerializeField] private GameObject m_ReplayObject;

    private bool m_IsUnlocked;
	public void InitiateEndingButton(Sprite _GetSprite, bool _isUnlocked = false)
	{
        // The replay overlay always starts hidden and appears later only through MouseTrigger.
        m_ReplayObject.SetActive(false);
        m_IsUnlocked = _isUnlocked;

        m_EndingImage.sprite = _GetSprite;
        if (_isUnlocked)
		{
			m_SceneTitle.gameObject.SetActive(true);
			foreach (GameObject lockedobj in m_LockedObjects)
			{
				lockedobj.SetActive(false);
			}
		}
		else
		{
			m_SceneTitle.gameObject.SetActive(false);
			foreach (GameObject lockedobj in m_LockedObjects)
			{
				lockedobj.SetActive(true);
			}
		}
	}


    public void MouseTrigger(bool _isEntered)
    {
        if (m_IsUnlocked)
        {
            if (_isEntered)
            {
                m_ReplayObject.SetActive(true);
            }
            else
            {
                m_ReplayObject.SetActive(false);
            }
        }
    }
}
