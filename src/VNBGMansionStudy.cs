/*
 * On action_1, hides the study mirror and unlocks its gallery entry. The check before unlocking
 * leaves an already unlocked entry alone.
 */
using UnityEngine;

public class VNBGMansionStudy : VNBackgroundControl {

    [SerializeField]
    GameObject m_mirror;

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void changeState(int state)
    {
        // The switch runs even when the state is unchanged, so a second action_1 hides the mirror
        // again.
        if (state != m_state)
        {
            base.changeState(state);
        }

        switch (state)
        {
            // Day Time States
            case 1: //Break Mirror State
                {
                    m_mirror.SetActive(false);
                    if (!GameUtility.GetGameData().isGalleryUnlocked("MansionStudyDayNoMirror"))
                    {
                        GameUtility.GetGameData().setGalleryUnlocked("MansionStudyDayNoMirror");
                    }
                }
                break;
        }
    }

    public override void action_1()
    {
        changeState(1);
    }
}
