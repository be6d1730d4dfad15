/*
 * Plays a Spine CG that opens with an intro followed by a looping idle. On action_1 it swaps to a
 * second intro-then-idle pair and unlocks its gallery entry through changeState.
 */
using UnityEngine;

public class CGChapterFourMarianneLorraineStudyRoomMirror : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		if (m_SkeletonAnimation != null) {
			m_SkeletonAnimation.gameObject.SetActive (true);
			
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0101Initial", false);
			// Zero delay queues the idle to start as soon as the intro ends.
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0102Idle", true, 0);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public override void changeState (int state)
	{
		// The base call is skipped for a repeated state, but the animations below still restart.
		if (state != m_state) {
			base.changeState (state);
		}
		
		switch (state) {
		case 1:						
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0201Initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0202Idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter4/CGChapterFourMarianneLorraineStudyRoomMirror1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter4/CGChapterFourMarianneLorraineStudyRoomMirror1");
			}
			break;
		}
	}

	public override void action_1 ()
	{
		changeState (1);
	}
}
