using UnityEngine;

/// <summary>
/// Controls a Spine CG in two beats. Start sets an intro and a looping idle. action_1 then triggers
/// a second intro and idle through changeState, which also records the gallery unlock if it is not
/// yet set.
/// </summary>
public class CGChapterFourMarianneTalkingKamHaruna : VNBackgroundControl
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
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public override void changeState (int state)
	{
		if (state != m_state) {
			// Only a new state reaches the base class. The switch always runs, so calling action_1
			// twice restarts the second beat.
			base.changeState (state);
		}
		
		switch (state) {
		case 1:
					
			m_SkeletonAnimation.state.SetAnimation (0, "Scene0201Initial", false);
			m_SkeletonAnimation.state.AddAnimation (0, "Scene0202Idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter4/CGChapterFourMarianneTalkingKamHaruna1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter4/CGChapterFourMarianneTalkingKamHaruna1");
			}
			break;
		}
	}

	public override void action_1 ()
	{
		changeState (1);
	}
}
