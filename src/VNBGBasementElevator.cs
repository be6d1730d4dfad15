/*
 * Opens or closes two elevator doors with their TweenMove components. action_1 plays both forward,
 * and action_2 plays them with isInverse set.
 */
using UnityEngine;

public class VNBGBasementElevator : VNBackgroundControl {

	[SerializeField]
	TweenMove m_DoorRight;

	[SerializeField]
	TweenMove m_DoorLeft;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {

    }

    public override void changeState(int state)
    {
        if (state != m_state)
        {
            base.changeState(state);
        }

        switch (state)
        {
            case 1: //Open State
                // Both doors get the same settings so they move in step.
                m_DoorRight.enabled = true;
                m_DoorLeft.enabled = true;

                m_DoorRight.isInverse = false;
                m_DoorLeft.isInverse = false;

                m_DoorRight.DoMove(1);
                m_DoorLeft.DoMove(1);
                break;

            // Only the open state enables the tweens; close just flips the direction and calls
            // DoMove.
            case 2: //Close State
                m_DoorRight.isInverse = true;
                m_DoorLeft.isInverse = true;

                m_DoorRight.DoMove(1);
                m_DoorLeft.DoMove(1);
                break;


        }
    }

    public override void action_1()
    {
        changeState(1);
    }

    public override void action_2()
    {
        changeState(2);
    }
}
