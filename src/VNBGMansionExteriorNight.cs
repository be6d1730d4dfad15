/*
 * On action_1, switches the night exterior to its scared look by activating the rain and fog
 * objects; nothing here deactivates them.
 */
using UnityEngine;

public class VNBGMansionExteriorNight : VNBackgroundControl {

    [SerializeField]
    GameObject m_RainObject;

    [SerializeField]
    GameObject m_FogObject;

    void Awake()
    {
    }

    // Update is called once per frame
    void Update ()
    {
	
	}

    public override void changeState(int state)
    {
        // The base call is skipped for an unchanged state, but the objects are still set active.
        if (state != m_state)
        {
            base.changeState(state);
        }

        switch (state)
        {
            case 1: //Scared State
                m_RainObject.SetActive(true);
                m_FogObject.SetActive(true);
                break;
        }
    }

    public override void action_1()
    {
        changeState(1);
    }
}
