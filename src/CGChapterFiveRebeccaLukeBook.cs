/*
 * Steps one Spine skeleton through three stages, each a one-shot clip followed by a looping idle
 * on track 0. Start plays stage one. action_1 and action_2 jump to states 1 and 2, and each of
 * those states unlocks its own numbered gallery key. The states need no fixed order, because every
 * case replaces the track outright.
 */
using UnityEngine;
using ObriTro;
using Spine;

public class CGChapterFiveRebeccaLukeBook : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	#region Use this for initialization
	void Start ()
	{
		if(m_SkeletonAnimation != null)
		{
			m_SkeletonAnimation.gameObject.SetActive(true);
			m_SkeletonAnimation.state.SetAnimation(0, "Scene0101Initial", false);
			m_SkeletonAnimation.state.AddAnimation(0, "Scene0102Idle", true, 0f);

		}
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
			// Repeating the current state skips the base call, but the matching case below still
			// replays its animation.
			base.changeState(state);
		}
		
		switch(state)
		{
			case 1:
			{
				m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
				m_SkeletonAnimation.state.AddAnimation(0, "Scene0202Idle", true, 0f);
				if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter5/CGChapterFiveRebeccaLukeBook1"))
				{
					GameUtility.GetGameData().setGalleryUnlocked("CGChapter5/CGChapterFiveRebeccaLukeBook1");
				}
			}
			break;
		// State 2 uses a separate gallery key ending in 2, so calling action_2 alone unlocks it
		// even if state 1 was never shown.
		case 2:
			{
				m_SkeletonAnimation.state.SetAnimation(0, "Scene0301Initial", false);
				m_SkeletonAnimation.state.AddAnimation(0, "Scene0302Idle", true, 0f);
				if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter5/CGChapterFiveRebeccaLukeBook2"))
				{
					GameUtility.GetGameData().setGalleryUnlocked("CGChapter5/CGChapterFiveRebeccaLukeBook2");
				}
			}
			break;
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
	#endregion
}
