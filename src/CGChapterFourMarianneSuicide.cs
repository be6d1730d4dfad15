/*
 * Runs a Spine CG whose Start plays a single one-shot intro with nothing queued after it.
 * action_1, through changeState, plays a new intro followed by a looping idle and unlocks the
 * gallery entry.
 */
using UnityEngine;

public class CGChapterFourMarianneSuicide : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		if (m_SkeletonAnimation != null) {
			m_SkeletonAnimation.gameObject.SetActive (true);
			
			// No idle is queued here, so the skeleton holds the intro's final pose until
			// changeState replaces it.
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0101Initial", false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public override void changeState (int state)
	{
		if (state != m_state) {
			base.changeState (state);
		}
		
		switch (state) {
		case 1:		
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0201Initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0202Idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter4/CGChapterFourMarianneSuicide1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter4/CGChapterFourMarianneSuicide1");
			}
			break;
		}
	}

	public override void action_1 ()
	{
		changeState (1);
	}
}
