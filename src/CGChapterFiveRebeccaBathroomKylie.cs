/*
 * Runs a two-stage Spine animation with a gallery unlock. Start plays the first one-shot animation
 * and queues a looping idle behind it. action_1 moves to state 1, which plays a second pair and
 * records this scene's gallery key if it is still locked.
 */
using UnityEngine;
using ObriTro;
using Spine;

public class CGChapterFiveRebeccaBathroomKylie : VNBackgroundControl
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
			base.changeState(state);
		}
		
		switch(state)
		{
			case 1:
			{
				// This first clip is played once, without looping, and the looping idle queued
				// with delay 0 follows when it ends.
				m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Idle", false);
				m_SkeletonAnimation.state.AddAnimation(0, "Scene0202Idle", true, 0f);
				// The check before setting means that revisiting state 1 never rewrites an unlock
				// that is already stored.
				if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter5/CGChapterFiveRebeccaBathroomKylie1"))
				{
					GameUtility.GetGameData().setGalleryUnlocked("CGChapter5/CGChapterFiveRebeccaBathroomKylie1");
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
