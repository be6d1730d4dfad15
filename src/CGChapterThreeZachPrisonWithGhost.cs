/*
 * Plays a prison-scene Spine CG that starts with an intro and a looping idle. On action_1 it moves
 * through changeState to a second intro and idle and unlocks its gallery entry.
 */
using UnityEngine;

public class CGChapterThreeZachPrisonWithGhost : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		if (m_SkeletonAnimation != null) {
			m_SkeletonAnimation.gameObject.SetActive (true);
			
			m_SkeletonAnimation.state.SetAnimation (0, "scene0101initial", false);
			// Zero delay queues the idle to follow the intro directly.
			m_SkeletonAnimation.state.AddAnimation (0, "scene0102idle", true, 0);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public override void changeState (int state)
	{
		if (state != m_state) {
			// The base class sees only new states, but the switch below runs on every call.
			base.changeState (state);
		}
		
		switch (state) {
		case 1:
			m_SkeletonAnimation.state.SetAnimation (0, "scene0201initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "scene0202idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeZachPrisonWithGhost1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeZachPrisonWithGhost1");
			}
			break;
		}
	}

	public override void action_1 ()
	{
		changeState (1);
	}
}
