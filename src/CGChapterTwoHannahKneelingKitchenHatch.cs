/*
 * Plays a kitchen-hatch CG built from a main Spine skeleton and a speed-line overlay. Start shows
 * the main skeleton on a one-shot Idle00 and hides the overlay. action_1, through changeState,
 * plays the main animation, reveals the overlay with its Lighting animation and unlocks the
 * gallery entry.
 */
using UnityEngine;
using Spine;

public class CGChapterTwoHannahKneelingKitchenHatch : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_GhostAndHannah;

	[SerializeField]
	private SkeletonAnimation m_Speedline;

	// Use this for initialization
	void Start ()
	{
		if (m_GhostAndHannah != null) {
			m_GhostAndHannah.gameObject.SetActive (true);
			
			m_GhostAndHannah.state.SetAnimation (0, "Idle00", false);
		}
		
		if (m_Speedline != null) {
			m_Speedline.gameObject.SetActive (false);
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
			m_GhostAndHannah.state.SetAnimation (0, "Animation01", false);
		
			// The overlay was hidden in Start, so it is activated here before its animation is
			// set.
			m_Speedline.gameObject.SetActive (true);
			m_Speedline.state.SetAnimation (0, "Lighting", false);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter2/CGChapterTwoHannahKneelingKitchenHatch1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter2/CGChapterTwoHannahKneelingKitchenHatch1");
			}
			break;
		}
	}

	public override void action_1 ()
	{		
		changeState (1);
	}
}
