/*
 * Controls a party CG on one Spine skeleton. Awake makes the skeleton active. action_1, through
 * changeState, plays a scene-change animation, then a second intro, then a looping idle, and
 * unlocks the gallery entry.
 */
using UnityEngine;
using Spine;

public class CGChapterTwoHannahRebeccaTalkAtHousewarmingParty : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_HannahRebecca;

	void Awake ()
	{
		if (m_HannahRebecca != null) {
			m_HannahRebecca.gameObject.SetActive (true);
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
			m_HannahRebecca.state.SetAnimation (0, "Scene103ChangeScene", false);
			// Queued entries play in call order, so the looping idle comes last.
			m_HannahRebecca.state.AddAnimation (0, "Scene201Initial", false, 0);
			m_HannahRebecca.state.AddAnimation (0, "Scene202Idle", true, 0);
			
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter2/CGChapterTwoHannahRebeccaTalkAtHousewarmingParty1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter2/CGChapterTwoHannahRebeccaTalkAtHousewarmingParty1");
			}
			break;
		}
	}
	
	public override void action_1 ()
	{
		changeState (1);
	}
}
