/*
 * Shows a Spine skeleton with an opening clip and looping idle. action_1 moves it to state 1,
 * which plays one final clip and unlocks the scene's gallery key the first time.
 */
using UnityEngine;

public class CGChapterFourMarianneTrappedJailCell : VNBackgroundControl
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
		if(state != m_state)
		{
			base.changeState(state);
		}
		
		switch(state)
		{
			case 1:
				// Nothing is queued after this non-looping clip, so track 0 is left on it once it
				// ends instead of returning to an idle.
				m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
				if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter4/CGChapterFourMarianneTrappedJailCell1"))
				{
					GameUtility.GetGameData().setGalleryUnlocked("CGChapter4/CGChapterFourMarianneTrappedJailCell1");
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
