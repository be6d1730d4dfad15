/*
 * On action_1, shows the mirror, hides the particle and cobweb objects, and unlocks the wine
 * cellar mirror gallery entry if it is not yet unlocked.
 */
using UnityEngine;

public class VNBGMansionWineCellar : VNBackgroundControl {
    /// <summary>
    /// These three objects are used without null checks in changeState.
    /// </summary>
    [SerializeField]
    GameObject m_mirror;

    [SerializeField]
    GameObject m_particles;

    [SerializeField]
    GameObject m_cobWebs;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void changeState(int state)
    {
        if (state != m_state)
        {
            base.changeState(state);
        }

        switch (state)
        {
            case 1: //Break Mirror State
                {
                    // Unlike the study, this state turns the mirror on rather than off.
                    m_mirror.SetActive(true);
                    m_particles.SetActive(false);
                    m_cobWebs.SetActive(false);
                    if (!GameUtility.GetGameData().isGalleryUnlocked("MansionWineCellarMirror"))
                    {
                        GameUtility.GetGameData().setGalleryUnlocked("MansionWineCellarMirror");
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
