using UnityEngine;

/// <summary>
/// Reveals four animated characters over an animated background, one per state. States 1 to 4 each
/// pick one character's skeleton, switch it on and play its intro and idle. Every call also
/// restarts the background's intro and idle. Once all four characters are visible, the scene's
/// gallery entry unlocks.
/// </summary>
public class CGChapterSixLukeGunpointSurvivors : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_BGObject;
	[SerializeField]
	private SkeletonAnimation m_IsabellaObject;
	[SerializeField]
	private SkeletonAnimation m_ZachObject;
	[SerializeField]
	private SkeletonAnimation m_RebeccaObject;
	[SerializeField]
	private SkeletonAnimation m_MarianneObject;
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
		// Stays null for any state without a case, such as 7, so that call only affects the
		// background.
		SkeletonAnimation character = null;
		
		switch(state)
		{
			case 1:
				character = m_IsabellaObject;
				break;
			case 2:
				character = m_ZachObject;
				break;
			case 3:
				character = m_RebeccaObject;
				break;
			case 4:
				character = m_MarianneObject;
				break;
		}
		if(character != null)
		{
			// Characters are never switched off here, so they accumulate, and a repeated state
			// restarts that character's intro.
			character.gameObject.SetActive(true);
			character.state.SetAnimation(0, "Scene0101Initial", false);
			character.state.AddAnimation(0, "Scene0102Idle", true, 0f);
		}
		
		// The background intro is replayed on each call, including calls that reveal no character.
		m_BGObject.gameObject.SetActive(true);
		m_BGObject.state.SetAnimation(0, "Scene0101Initial", false);
		m_BGObject.state.AddAnimation(0, "Scene0102Idle", true, 0f);
		
		// Example: action_2, action_4, action_1 and action_3, in any order, activate all four and
		// unlock the key. Stopping after three leaves it locked.
		if(m_IsabellaObject.gameObject.activeSelf && m_ZachObject.gameObject.activeSelf && m_RebeccaObject.gameObject.activeSelf && m_MarianneObject.gameObject.activeSelf)
		{
			if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter6/CGChapterSixLukeGunpointSurvivors1"))
			{
				GameUtility.GetGameData().setGalleryUnlocked("CGChapter6/CGChapterSixLukeGunpointSurvivors1");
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
	public override void action_4()
	{
		changeState(4);
	}
	public override void action_7()
	{
		// State 7 has no case in changeState here, so it only restarts the background.
		changeState(7);
	}
	#endregion
}
