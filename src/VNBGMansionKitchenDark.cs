/*
 * Starts with the ghost, blood vignette and red transition hidden. action_1 enters a scared state:
 * the ghost appears large near the bottom with a looping scare clip, the vignette and red
 * transition show, and the background and window are dimmed.
 */
using UnityEngine;

public class VNBGMansionKitchenDark : VNBackgroundControl {

    [SerializeField]
    GameObject m_Ghost;

    [SerializeField]
    SkeletonAnimation m_ghostAnimation;

    [SerializeField]
    GameObject m_BloodVignette;

    [SerializeField]
    TweenFade m_RedTransition;

    [SerializeField]
    GameObject m_Background;

    [SerializeField]
    GameObject m_Window;

    // Use this for initialization
    void Start () {

        // Each object is null-checked here, so a scene may leave one unassigned; changeState does
        // no such check.
        if (m_Ghost != null)
        {
            m_Ghost.SetActive(false);
        }

        if (m_BloodVignette != null)
        {
            m_BloodVignette.SetActive(false);
        }

        if (m_RedTransition != null)
        {
            m_RedTransition.gameObject.SetActive(false);
        }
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
            case 1: //Scared State
                {
                    m_Ghost.SetActive(true);
                    m_Ghost.transform.localPosition = new Vector2(0.08f, -4.2f);

                    m_Ghost.transform.localScale = new Vector2(0.1221736f, 0.1221736f);
                    // Set directly on track 0 with looping on, replacing whatever was playing.
                    m_ghostAnimation.state.SetAnimation(0, "04Scare", true);
                    m_BloodVignette.SetActive(true);

                    m_RedTransition.gameObject.SetActive(true);
                    m_RedTransition.enabled = true;
                    m_Background.GetComponent<SpriteRenderer>().color = new Color32(40, 40, 40, 255);
                    // The window gets the same 40 of 255 tint, so it matches the dimmed
                    // background.
                    m_Window.GetComponent<SpriteRenderer>().color = new Color32(40, 40, 40, 255);
                }
                break;
        }
    }

    public override void action_1()
    {
        changeState(1);
    }
}
