/*
 * Drives a ghost Spine CG through three stages. Start plays an intro and a looping idle, and
 * action_1 moves to a second intro and idle. action_2 plays a final one-shot animation. Each
 * changeState stage unlocks its own numbered gallery entry.
 */
using UnityEngine;

public class CGChapterThreeZachAwakeThreeAMGhost : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_ZachGhostAnimation;

	// Use this for initialization
	void Start ()
	{
		// There is no null check here, so the skeleton must be assigned before Start runs.
		m_ZachGhostAnimation.state.SetAnimation (0, "Scene0001Initial", false);
		m_ZachGhostAnimation.state.AddAnimation (0, "Scene0002Idle", true, 0);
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
			m_ZachGhostAnimation.state.SetAnimation (0, "Scene0101initial", false);
			m_ZachGhostAnimation.state.AddAnimation (0, "Scene0102idle", true, 0);
				
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeZachAwakeThreeAMGhost1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeZachAwakeThreeAMGhost1");
			}
			break;
		case 2:
			// No idle is queued, so this last stage holds the animation's final pose.
			m_ZachGhostAnimation.state.SetAnimation (0, "Scene0301initial", false);
			
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeZachAwakeThreeAMGhost2")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeZachAwakeThreeAMGhost2");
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
