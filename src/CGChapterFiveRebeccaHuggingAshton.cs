/*
 * Plays an opening Spine animation, then switches to a second stage on action_1. Each stage is a
 * one-shot clip on track 0 followed by a queued looping idle. Entering state 1 also unlocks this
 * scene's gallery entry the first time.
 */
using UnityEngine;
using ObriTro;
using Spine;

public class CGChapterFiveRebeccaHuggingAshton : VNBackgroundControl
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
		// The base class hears only about real changes, yet the switch runs every time, so a
		// repeated state 1 restarts the second-stage clip.
		if(state != m_state)
		{
			base.changeState(state);
		}
		
		switch(state)
		{
			case 1:
			{
				m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
				m_SkeletonAnimation.state.AddAnimation(0, "Scene0202Idle", true, 0f);
				// The unlock key follows a chapter folder, then the class name and a stage number.
				if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter5/CGChapterFiveRebeccaHuggingAshton1"))
				{
					GameUtility.GetGameData().setGalleryUnlocked("CGChapter5/CGChapterFiveRebeccaHuggingAshton1");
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
