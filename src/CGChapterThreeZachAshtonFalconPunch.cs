/*
 * Steps a Spine CG through three intro-and-idle stages: one from Start, and two more chosen by
 * action_1 and action_2 through changeState. Each stage replaces track 0's animation, queues its
 * looping idle and unlocks its own numbered gallery entry.
 */
using UnityEngine;

public class CGChapterThreeZachAshtonFalconPunch : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		if (m_SkeletonAnimation != null) {
			m_SkeletonAnimation.gameObject.SetActive (true);
			
			m_SkeletonAnimation.state.SetAnimation (0, "scene100initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "scene101idle", true, 0);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public override void changeState (int state)
	{
		if (state != m_state) {
			// The base call is limited to real changes. The switch still runs, so sending the same
			// stage again replays it.
			base.changeState (state);
		}
		
		switch (state) {
		case 1:
			m_SkeletonAnimation.state.SetAnimation (0, "scene200initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "scene201idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeZachAshtonFalconPunch1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeZachAshtonFalconPunch1");
			}
			break;
		// Nothing requires state 1 to come before state 2. If state 2 is requested first, only
		// entry 2 is unlocked.
		case 2:
			m_SkeletonAnimation.state.SetAnimation (0, "scene300initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "scene301idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeZachAshtonFalconPunch2")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeZachAshtonFalconPunch2");
			}
			break;
		}
	}

	public override void action_1 ()
	{
		changeState (1);
	}

	public override void action_2 ()
	{
		changeState (2);
	}
}
