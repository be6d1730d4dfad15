/*
 * Drives a three-step Spine animated CG. Start loops an opening idle on track 0. action_1 to
 * action_3 each go through changeState, which plays a one-shot intro, queues a looping idle behind
 * it and marks a matching gallery entry unlocked.
 */
using UnityEngine;

public class CGChapterFourHannahLorraineConjoined : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		if (m_SkeletonAnimation != null) {
			m_SkeletonAnimation.gameObject.SetActive (true);
			
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0101Idle", true);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public override void changeState (int state)
	{
		// The base call runs only on a real change, but the switch below runs either way, so
		// asking for the current state again restarts its animations.
		if (state != m_state) {
			base.changeState (state);
		}
		
		switch (state) {
		case 1:
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0201Initial", false);
			// This is queued with zero delay, so the looping idle takes over once the one-shot
			// intro ends. The SetAnimation call above replaces whatever the track was playing.
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0202Idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter4/CGChapterFourHannahLorraineConjoined1")) {
				// The setter runs only when the entry is not yet unlocked, so repeat visits skip
				// it.
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter4/CGChapterFourHannahLorraineConjoined1");
			}
			break;
		case 2:
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0301Initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0302Idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter4/CGChapterFourHannahLorraineConjoined2")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter4/CGChapterFourHannahLorraineConjoined2");
			}
			break;
		case 3:
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0401Initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0402Idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter4/CGChapterFourHannahLorraineConjoined3")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter4/CGChapterFourHannahLorraineConjoined3");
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

	public override void action_3 ()
	{
		changeState (3);
	}
}
