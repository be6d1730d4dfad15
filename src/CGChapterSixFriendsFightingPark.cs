/*
 * Builds the park scene by revealing character GameObjects one at a time over a background. States
 * 1, 2 and 3 each turn on one character, and state 7 turns on all three at once. Every call shows
 * the background and then checks whether all three characters are visible before unlocking the
 * gallery entry.
 */
using UnityEngine;

public class CGChapterSixFriendsFightingPark : VNBackgroundControl
{
	[SerializeField]
	private GameObject m_BGObject;
	[SerializeField]
	private GameObject m_IsabellaObject;
	[SerializeField]
	private GameObject m_RebeccaObject;
	[SerializeField]
	private GameObject m_ZachObject;
	#region Use this for initialization
	void Start ()
	{
	}
	#endregion
	#region Update is called once per frame
	void Update ()
	{
	}
	#endregion
	#region Override function to initialize scene with the root node state.
	public override void changeState(int state)
	{
		if(state != m_state)
		{
			base.changeState(state);
		}
		
		switch(state)
		{
			// Characters are only ever switched on here, never off, so reveals add up across
			// calls.
			case 1:
			m_IsabellaObject.SetActive(true);
			break;
			case 2:
			m_ZachObject.SetActive(true);
			break;
			case 3:
			m_RebeccaObject.SetActive(true);
			break;
			case 7:
			m_IsabellaObject.SetActive(true);
			m_ZachObject.SetActive(true);
			m_RebeccaObject.SetActive(true);
			break;
		}
		// The background is shown on every call, whatever the state, even one with no case such as
		// 4.
		m_BGObject.gameObject.SetActive(true);
		
		// Example: action_1, action_3 and action_2, in any order, or action_7 alone, leave all
		// three active and unlock the entry. After only action_1 and action_2 nothing is unlocked
		// yet.
		if(m_IsabellaObject.activeSelf && m_ZachObject.activeSelf && m_RebeccaObject.activeSelf)
		{
			if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter6/CGChapterSixParkFight1"))
			{
				GameUtility.GetGameData().setGalleryUnlocked("CGChapter6/CGChapterSixParkFight1");
			}
		}
	}

	#endregion
	#region Click actions for storyboard animations.
	public override void action_1()
	{
		changeState(1);
	}
	public override void action_2()
	{
		changeState(2);
	}
	public override void action_3()
	{
		changeState(3);
	}
	public override void action_7()
	{
		changeState(7);
	}
	#endregion
}
