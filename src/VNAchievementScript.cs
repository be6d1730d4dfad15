/*
 * Builds the achievements panel once. Init caches the achievement data, hides the template button
 * and clones it once per achievement; each clone receives its index, its icon and whether the
 * saved game data marks it unlocked. A click on a clone calls OpenAchievement or
 * OpenLockedAchievement, which fill the shared name, description and icon fields. Both skip the
 * work when that index is already shown, and the first entry is displayed after loading.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using ObriTro;

public class VNAchievementScript : MonoBehaviour 
{
	[SerializeField]RectTransform m_AchievementsPanel;
	[SerializeField]GameObject m_AchievementButton;
	VNAchievementsData m_achievementsData;
	bool m_initialized;
	
	[SerializeField]Text m_AchievementName;
	[SerializeField]Text m_AchievementDesc;
	[SerializeField]Image m_AchievementIcon;
	[SerializeField]Sprite m_LockedAchievementIcon;
	List<bool>	m_LockedAchievements = new List<bool>();
	/// <summary>
	/// Starting at -1 ensures the first open call, which uses index 0, is not skipped.
	/// </summary>
	[SerializeField]int m_CurrentAchievementIndex = -1;

	public void Init()
	{
		if(!m_initialized)
		{
			m_AchievementButton.SetActive(false);
			m_achievementsData = GameUtility.GetAchivementsData();
			LoadAchievements();
			m_initialized = true;
		}
	}

	void LoadAchievements()
	{
		for(int i=0; i<m_achievementsData.achievements.Length; i++)
		{
			GameObject newButton = GameObject.Instantiate(m_AchievementButton);
			newButton.SetActive(true);
			newButton.transform.SetParent (m_AchievementsPanel, false);

			bool isLocked = true;
			if(GameUtility.GetGameData().isAchivementUnlocked(m_achievementsData.achievements[i].id))
			{
				isLocked = false;
			}
			// Icons are looked up by list position rather than by achievement id, for example
			// "AchievementsImage/0" for the first entry.
			Sprite newSprite = Service.Get<AssetService>().GetSharedAsset("AchievementsImage/"+i);
			newButton.GetComponent<VNAchievementsValues>().Init(i,newSprite,this,isLocked);
			m_LockedAchievements.Add(isLocked);
		}
		// Indexing [0] needs at least one achievement; with an empty list this line throws.
		if(m_LockedAchievements[0])
		{
			OpenLockedAchievement(0);
		}
		else
		{
			OpenAchievement(0);
		}
	}

	public void OpenAchievement(int _AchievementIndex)
	{
		if(_AchievementIndex != m_CurrentAchievementIndex)
		{
			Debug.Log("Check Achievement");
			m_CurrentAchievementIndex = _AchievementIndex;
			VNAchievements achievement = m_achievementsData.achievements[_AchievementIndex];
			m_AchievementName.text = achievement.name;
			// Each " | " in the description becomes a blank line, so "A | B" is shown as "A", an
			// empty line, then "B".
			m_AchievementDesc.text = achievement.description.Replace(" | ","\n\n");
			
			m_AchievementIcon.sprite = Service.Get<AssetService>().GetSharedAsset("AchievementsImage/"+_AchievementIndex);
		}
	}

	public void OpenLockedAchievement(int _AchievementIndex)
	{
		if(_AchievementIndex != m_CurrentAchievementIndex)
		{
			m_CurrentAchievementIndex = _AchievementIndex;
			m_AchievementIcon.sprite = m_LockedAchievementIcon;
			m_AchievementName.text = "???";
			m_AchievementDesc.text = string.Empty;
		}
	}
}
