/*
 * Shows a Spine CG whose Start plays an intro and a looping idle. Its action_1 path through
 * changeState inserts a one-shot blink before going back to the same idle, and unlocks the gallery
 * entry.
 */
using UnityEngine;

public class CGChapterThreeZachPrisonWithPossessedHannah : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		if (m_SkeletonAnimation != null) {
			m_SkeletonAnimation.gameObject.SetActive (true);
			
			m_SkeletonAnimation.state.SetAnimation (0, "scene0301initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "scene0302idle", true, 0);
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
			// The blink replaces the idle, and the idle is queued again behind it, so each call
			// blinks once and then resumes looping.
			m_SkeletonAnimation.state.SetAnimation (0, "scene0303Blink", false);
			m_SkeletonAnimation.state.AddAnimation (0, "scene0302idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeZachPrisonWithPossesedHannah1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeZachPrisonWithPossesedHannah1");
			}
			break;
		}
	}

	public override void action_1 ()
	{
		changeState (1);
	}
}
