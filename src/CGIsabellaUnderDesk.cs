/*
 * Controls a desk CG with two actions routed through changeState. action_1 enables a TweenMove,
 * and action_2 sets the Spine skeleton's AnimationName to Idle.
 */
using UnityEngine;

public class CGIsabellaUnderDesk : VNBackgroundControl
{
	
	[SerializeField]
	private TweenMove tweenComponent;
	
	[SerializeField]
	private SkeletonAnimation spineComponent;

	// Use this for initialization
	void Start ()
	{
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
			// Neither state here records a gallery unlock.
			tweenComponent.enabled = true;
			break;
		case 2:
			spineComponent.AnimationName = "Idle";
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
