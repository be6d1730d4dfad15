/*
 * Animates a CG built from two Spine skeletons, a character layer and a background layer. Start
 * puts both layers into an intro followed by a looping idle. action_1 advances both layers
 * together to their next pair, while action_2 advances only the character layer. Each changeState
 * stage unlocks its own gallery entry.
 */
using UnityEngine;

public class CGChapterThreeZachIsabellaAshEatingPotatoes : VNBackgroundControl
{
	
	[SerializeField]
	private SkeletonAnimation m_CharSkeletonAnimation;

	[SerializeField]
	private SkeletonAnimation m_BGSkeletonAnimation;

	// Use this for initialization
	void Start ()
	{
		// Both layers use the same animation names, so each skeleton must contain Scene0101Initial
		// and Scene0102Idle.
		if (m_CharSkeletonAnimation != null) {
			m_CharSkeletonAnimation.gameObject.SetActive (true);
			m_CharSkeletonAnimation.state.SetAnimation (0, "Scene0101Initial", false);
			m_CharSkeletonAnimation.state.AddAnimation (0, "Scene0102Idle", true, 0);
		}
		
		if (m_BGSkeletonAnimation != null) {
			m_BGSkeletonAnimation.gameObject.SetActive (true);
			m_BGSkeletonAnimation.state.SetAnimation (0, "Scene0101Initial", false);
			m_BGSkeletonAnimation.state.AddAnimation (0, "Scene0102Idle", true, 0);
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
			m_CharSkeletonAnimation.state.SetAnimation (0, "Scene0201Initial", false);
			m_CharSkeletonAnimation.state.AddAnimation (0, "Scene0202Idle", true, 0);
			
			// Switching the background in the same call as the character restarts both layers on
			// the same frame.
			m_BGSkeletonAnimation.state.SetAnimation (0, "Scene0201Initial", false);
			m_BGSkeletonAnimation.state.AddAnimation (0, "Scene0202Idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeZachIsabellaAshEatingPotatoes1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeZachIsabellaAshEatingPotatoes1");
			}
			break;
		case 2:			
			// Only the character moves on here. The background keeps the animation it last had,
			// for example Scene0202Idle looping after state 1, or its Start idle if state 1 never
			// ran.
			m_CharSkeletonAnimation.state.SetAnimation (0, "Scene0301Initial", false);
			m_CharSkeletonAnimation.state.AddAnimation (0, "Scene0302Idle", true, 0);
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter3/CGChapterThreeZachIsabellaAshEatingPotatoes2")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter3/CGChapterThreeZachIsabellaAshEatingPotatoes2");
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
