/*
 * Swaps between two background GameObjects instead of animating. State 1, reached through
 * action_1, hides the first background, shows the second and unlocks the scene's gallery key once.
 */
using UnityEngine;

public class CGChapterFourMarianneTelevisionScreen : VNBackgroundControl
{
	[SerializeField]
	private GameObject m_bg1;
	[SerializeField]
	private GameObject m_bg2;
	#region Use this for initialization
	void Start ()
	{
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
				// Nothing here turns m_bg1 back on, so after state 1 the second background stays
				// shown.
				m_bg1.SetActive(false);
				m_bg2.SetActive(true);
				if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter4/CGChapterFourMarianneTelevisionScreen1"))
				{
					GameUtility.GetGameData().setGalleryUnlocked("CGChapter4/CGChapterFourMarianneTelevisionScreen1");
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
