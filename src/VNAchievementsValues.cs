/*
 * Sets up one achievement button: it shows either the given icon or the locked sprite and wires
 * its click to the controller's matching open call for its index.
 */
using UnityEngine;
using UnityEngine.UI;

public class VNAchievementsValues : MonoBehaviour 
{
	[SerializeField]Image m_Image;
	[SerializeField]Sprite m_LockedSprite;
	public int	m_AchievementID;
	VNAchievementScript m_AchievementController;
	[SerializeField]Button m_ButtonComponent;

	public void Init(int _GetID,Sprite _GetSprite, VNAchievementScript _GetController,bool _isLocked)
	{
		m_AchievementID = _GetID;
		m_Image.sprite = _isLocked ? m_LockedSprite:_GetSprite;
		m_AchievementController = _GetController;

		if(!_isLocked)
		{
			// The lambda reads m_AchievementID when the click happens, so a later change to this
			// public field changes which entry opens.
			m_ButtonComponent.onClick.AddListener(() => {_GetController.OpenAchievement(m_AchievementID);});
		}
		else
		{
			m_ButtonComponent.onClick.AddListener(() => {_GetController.OpenLockedAchievement(m_AchievementID);});
		}
	}
}
