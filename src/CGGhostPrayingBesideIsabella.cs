/*
 * Shows a praying ghost CG that has no state changes. Start activates the skeleton, and the first
 * Update attaches a one-time completion handler that starts the looping 01idle animation on track
 * 1.
 */
using UnityEngine;
using Spine;

public class CGGhostPrayingBesideIsabella : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_GhostPraying;

	private bool m_CompleteHandlerAdded;

	// Use this for initialization
	void Start ()
	{
		if (m_GhostPraying != null) {
			m_GhostPraying.gameObject.SetActive (true);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_CompleteHandlerAdded) {
			return;
		}
		m_CompleteHandlerAdded = true;
		m_GhostPraying.state.Complete += delegate(Spine.AnimationState a, int b, int c) {
			m_GhostPraying.state.SetAnimation (1, "01idle", true);
		};
	}
}
