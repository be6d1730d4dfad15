/*
 * Plays a Spine CG that starts with an intro and a looping idle. On action_1 it switches through
 * changeState to a second intro-and-idle pair and unlocks its gallery entry.
 */
using UnityEngine;

public class CGChapterThreeZachFindsHannahCorpse : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		if (m_SkeletonAnimation != null) {
			m_SkeletonAnimation.gameObject.SetActive (true);
			
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0101initial", false);
			// Zero delay starts the looping idle right after the one-shot intro.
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
			// A repeated state skips the base call but still replays the animations below.
			base.changeState (state);
		}
		
		switch (state) {
		case 1:			
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0201initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0202idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeZachFindsHannahCorpse1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeZachFindsHannahCorpse1");
			}
			break;
		}
	}

	public override void action_1 ()
	{
		changeState (1);
	}
}
