/*
 * Shows a store-window CG with two skeletons, one named Isabella and one named ghost. Start
 * activates both. The first Update adds a one-time completion handler that loops an idle on the
 * Isabella skeleton's track 1. action_1, through changeState, swaps the ghost's animation by name.
 */
using UnityEngine;
using Spine;

public class CGGhostAtTheStoreWindowIsabella : VNBackgroundControl
{
	[SerializeField]
	private SkeletonAnimation m_IsabellaAnim;

	[SerializeField]
	private SkeletonAnimation m_GhostAnimation;

	private bool m_CompleteHandlerAdded;

	// Use this for initialization
	void Start ()
	{
			// Set enable ghost
		if (m_IsabellaAnim != null) {
			m_IsabellaAnim.gameObject.SetActive (true);
		}
		
		if (m_GhostAnimation != null) {
			m_GhostAnimation.gameObject.SetActive (true);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_CompleteHandlerAdded) {
			return;
		}
		m_CompleteHandlerAdded = true;
		m_IsabellaAnim.state.Complete += delegate(Spine.AnimationState a, int b, int c) {
			m_IsabellaAnim.state.SetAnimation (1, "animation02idle", true);
		};
	}

	public override void changeState (int state)
	{
		if (state != m_state) {
			base.changeState (state);
		}
		
		switch (state) {
		case 1:
			m_GhostAnimation.AnimationName = "Ghost02OpenMouth";
			// Reset is called after AnimationName changes to reinitialize the skeleton. This state
			// records no gallery unlock.
			m_GhostAnimation.Reset ();
			break;
		}
	}

	public override void action_1 ()
	{
		changeState (1);
	}
}
