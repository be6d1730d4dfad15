/*
 * Animates one Spine skeleton in two stages. Start plays the opening one-shot and queues its
 * looping idle. action_1 moves to state 1, which replays the pattern with the second pair of
 * animations and unlocks this scene's gallery key once.
 */
using UnityEngine;
using ObriTro;
using Spine;

public class CGChapterFiveGhostOnCeiling : VNBackgroundControl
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
		// Writes to the Unity console at error level on every call, before the state check, so
		// repeats of the current state are logged too.
		Debug.LogError("ACTIONED");
		if(state != m_state)
		{
			base.changeState(state);
		}
		
		switch(state)
		{
			case 1:
			{
				// SetAnimation on track 0 replaces whatever is playing there, so the first-stage
				// idle stops at once.
				m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
				m_SkeletonAnimation.state.AddAnimation(0, "Scene0202Idle", true, 0f);
				if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter5/CGChapterFiveGhostOnCeiling1"))
				{
					GameUtility.GetGameData().setGalleryUnlocked("CGChapter5/CGChapterFiveGhostOnCeiling1");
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
		// State 2 matches no case below, leaving only the base-class call to handle it.
		changeState(2);
	}
	#endregion
}
