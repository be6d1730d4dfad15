/*
 * Animates one Spine skeleton in two stages. Start begins with the Scene02 pair rather than
 * Scene01. action_1 moves to state 1, which plays the Scene03 intro, queues its looping idle and
 * unlocks this scene's gallery key if it is not already set.
 */
using UnityEngine;
using ObriTro;
using Spine;

public class CGChapterFiveRebeccaLukeCar : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	#region Use this for initialization
	void Start ()
	{
		if(m_SkeletonAnimation != null)
		{
			m_SkeletonAnimation.gameObject.SetActive(true);
			m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
			m_SkeletonAnimation.state.AddAnimation(0, "Scene0202Idle", true, 0f);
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
		// Only a change of state reaches the base class, while the switch still restarts the
		// animation on a repeat.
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
				if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter5/CGChapterFiveRebeccaLukeCar1"))
				{
					GameUtility.GetGameData().setGalleryUnlocked("CGChapter5/CGChapterFiveRebeccaLukeCar1");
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
	#endregion
}
