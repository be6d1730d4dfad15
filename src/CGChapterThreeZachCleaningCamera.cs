/*
 * Runs a camera-cleaning Spine CG. Start plays an intro and a looping idle and subscribes
 * HandleEvent to the state's Event callback. action_1, through changeState, chains two one-shot
 * animations before a looping idle and unlocks the gallery entry.
 */
using UnityEngine;
using Spine;

public class CGChapterThreeZachCleaningCamera : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		if (m_SkeletonAnimation != null) {
			m_SkeletonAnimation.gameObject.SetActive (true);
			
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0101Initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0102Idle", true, 0);
			
			m_SkeletonAnimation.state.Event += HandleEvent;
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
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0201initial", false);					
			// Each AddAnimation appends to the queue, so the order is Scene0201initial, then
			// Scene0301initial, then the looping Scene0302idle.
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0301initial", false, 0);
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0302idle", true, 0);		
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeZachCleaningCamera1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeZachCleaningCamera1");
			}
			break;
		}
	}
	
	public override void action_1 ()
	{
		changeState (1);
	}
}
