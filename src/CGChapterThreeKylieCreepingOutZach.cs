/*
 * Plays a Spine CG that starts with an intro and a looping idle. On action_1 it switches through
 * changeState to a second intro-and-idle pair and unlocks its gallery entry.
 */
using UnityEngine;

public class CGChapterThreeKylieCreepingOutZach : VNBackgroundControl
{

	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		if (m_SkeletonAnimation != null) {
			m_SkeletonAnimation.gameObject.SetActive (true);
			
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0101initial", false);
			// Zero delay makes the looping idle follow the one-shot intro directly.
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0102idle", true, 0);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public override void changeState (int state)
	{
		if (state != m_state) {
			// A repeated state skips the base call but still restarts the animations.
			base.changeState (state);
		}
		
		switch (state) {
		case 1:
					
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0201initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0202Idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeKylieCreepingOutZach1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeKylieCreepingOutZach1");
			}
			break;
		}
	}

	public override void action_1 ()
	{
		changeState (1);
	}
}
