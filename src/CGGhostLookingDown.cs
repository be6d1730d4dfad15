/*
 * Plays a ghost CG on a Spine skeleton until action_1 reaches changeState. changeState then plays
 * a one-shot grumble, registers a completion handler that switches to a looping smile, and unlocks
 * a chapter one gallery entry.
 */
using UnityEngine;

public class CGGhostLookingDown : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation spineComponent;

	// Use this for initialization
	void Start ()
	{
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
			spineComponent.state.SetAnimation (0, "01GhostSmileGrumble", false);
			// The handler sets track 0 whenever an animation completes. For example, when the
			// grumble ends, the looping smile starts.
			spineComponent.state.Complete += delegate(Spine.AnimationState a, int b, int c) {
				spineComponent.state.SetAnimation (0, "02GhostSmile", true);
			};
				
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter1/CGChapterOneGhostSmilingIsabella1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter1/CGChapterOneGhostSmilingIsabella1");
			}
			break;
		}
	}
	
	public override void action_1 ()
	{
		changeState (1);
	}
}
