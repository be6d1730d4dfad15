/*
 * Shows a two-state Spine CG. Start loops one scene animation on track 0, and action_1 goes
 * through changeState to switch it to a single one-shot animation and unlock this CG's gallery
 * entry.
 */
using UnityEngine;

public class CGChapterFourMarianneLorraineChildhood : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		if (m_SkeletonAnimation != null) {
			m_SkeletonAnimation.gameObject.SetActive (true);
			
			m_SkeletonAnimation.state.SetAnimation (0, "Scene01", true);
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
			// Nothing is queued after it and loop is false, so the skeleton stays on the last
			// frame once it finishes.
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0201Initial", false);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter4/CGChapterFourMarianneLorraineChildhood1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter4/CGChapterFourMarianneLorraineChildhood1");
			}
			break;
		}
	}

	public override void action_1 ()
	{
		changeState (1);
	}
}
