/*
 * Only connects the skeleton's animation events to the inherited HandleEvent in Start. Animation
 * playback and state changes are left to the base class.
 */
using UnityEngine;
using ObriTro;
using Spine;

public class CGChapterSixAshtonJudoThrow : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;

	#region Use this for initialization
	void Start ()
	{
		if(m_SkeletonAnimation != null)
		{
			m_SkeletonAnimation.state.Event += HandleEvent;
		}
	}
	#endregion
	#region Update is called once per frame
	void Update ()
	{
	}
	#endregion
}
