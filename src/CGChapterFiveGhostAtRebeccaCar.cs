/*
 * Drives one Spine skeleton for this scene. Start loops an idle at once, with no intro. action_1
 * moves to state 1, which plays a one-shot intro, queues a looping idle on track 0 and unlocks the
 * matching gallery entry if it is not yet set.
 */
using UnityEngine;
using ObriTro;
using Spine;

public class CGChapterFiveGhostAtRebeccaCar : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	#region Use this for initialization
	void Start ()
	{
		if(m_SkeletonAnimation != null)
		{
			m_SkeletonAnimation.gameObject.SetActive(true);
			m_SkeletonAnimation.state.SetAnimation(0, "Scene0202Idle", true);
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
		// Only a real change of state reaches the base class, while the animation switch below
		// runs on every call.
		if(state != m_state)
		{
			base.changeState(state);
		}
		
		switch(state)
		{
			case 1:
			{
				m_SkeletonAnimation.state.SetAnimation(0, "Scene0301Initial", false);
				m_SkeletonAnimation.state.AddAnimation(0, "Scene0302Idle", true, 0f);
				if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter5/CGChapterFiveGhostAtRebeccaCar1"))
				{
					GameUtility.GetGameData().setGalleryUnlocked("CGChapter5/CGChapterFiveGhostAtRebeccaCar1");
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
		// State 2 has no case in the switch here, so for it only the base-class step can run.
		changeState(2);
	}
	#endregion
}
