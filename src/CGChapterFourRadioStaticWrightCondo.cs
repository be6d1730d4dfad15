/*
 * Runs a two-stage Spine animation and passes the skeleton's animation events on to the handler
 * inherited from the base class. Start plays the intro and idle. action_1 moves to state 1, which
 * plays the second clip and idle and unlocks this scene's gallery key once.
 */
using UnityEngine;
using Spine;
using ObriTro;

public class CGChapterFourRadioStaticWrightCondo : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;
	#region Use this for initialization
	void Start ()
	{
		if(m_SkeletonAnimation != null)
		{
			m_SkeletonAnimation.gameObject.SetActive(true);
			m_SkeletonAnimation.state.SetAnimation(0, "Scene0101Initial", false);
			m_SkeletonAnimation.state.AddAnimation(0, "Scene0102Idle", true, 0f);
			// HandleEvent is not overridden in this class, so these events reach the base-class
			// version. The hook is set only when the skeleton is assigned.
			m_SkeletonAnimation.state.Event += HandleEvent;
		}
	}
	#endregion
	#region Update is called once per frame
	void Update ()
	{
	}
	#endregion
	#region Override function to initialize scene with the root node state.
	public override void changeState(int state)
	{
		// Only a change of state calls the base class, while the switch below runs on every call.
		if(state != m_state)
		{
			base.changeState(state);
		}
		
		switch(state)
		{
			case 1:			
				{
				m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
				m_SkeletonAnimation.state.AddAnimation(0, "Scene0202Idle", true, 0f);
				if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter4/CGChapterFourRadioStaticWrightCondo1"))
				{
					GameUtility.GetGameData().setGalleryUnlocked("CGChapter4/CGChapterFourRadioStaticWrightCondo1");
				}
				}
				break;
		}
	}
	#endregion
	#region Click actions for storyboard animations.
	public override void action_1()
	{
		changeState(1);
	}
	#endregion
}
