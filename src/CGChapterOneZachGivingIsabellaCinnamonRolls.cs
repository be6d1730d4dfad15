/*
 * Animates a cinnamon-roll CG that has no state changes. Start shows the Spine skeleton and begins
 * a short sideways TweenMove. The first Update then hooks a completion handler that switches track
 * 0 to a looping second animation.
 */
using UnityEngine;
using Spine;

public class CGChapterOneZachGivingIsabellaCinnamonRolls : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_CinnamonAnimation;

	[SerializeField]
	private TweenMove m_CinnamonRayTween;

	private bool m_CompleteHandlerAdded;

	// Use this for initialization
	void Start ()
	{
		if (m_CinnamonAnimation != null) {
			m_CinnamonAnimation.gameObject.SetActive (true);
		}
		
		CinnamonMove ();
	}
	
	// Update is called once per frame
	void Update ()
	{			
		if (m_CompleteHandlerAdded) {
			return;
		}
		// The flag is set before subscribing, so the handler is attached once, on the first frame,
		// and not again on later frames.
		m_CompleteHandlerAdded = true;
		m_CinnamonAnimation.state.Complete += delegate(Spine.AnimationState a, int b, int c) {
			m_CinnamonAnimation.state.SetAnimation (0, "animation2", true);
		};
	}
	
	private void CinnamonMove ()
	{
		Vector3 currentPosition = m_CinnamonRayTween.gameObject.transform.position;
		
		m_CinnamonRayTween.fromPosition = currentPosition;
		// The target is 0.1 units to the right of wherever the object sits when Start runs. For
		// example, an object at x 2.0 tweens to x 2.1.
		m_CinnamonRayTween.toPosition = currentPosition + new Vector3 (0.1f, 0f, 0f);
		m_CinnamonRayTween.GetComponent<TweenMove> ().enabled = true;
	}
}
