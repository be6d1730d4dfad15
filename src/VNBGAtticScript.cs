/*
 * Background controller with three states set by action_1 to action_3. State 1 is a close-up
 * scare, state 2 a small distant idle ghost, and state 3 hides the ghost and vignette. Start hides
 * the ghost and the red transition, so they appear only when a state turns them on.
 */
using UnityEngine;

public class VNBGAtticScript : VNBackgroundControl
{
    [SerializeField]
    GameObject m_ghostSteady;

    [SerializeField]
    SkeletonAnimation m_ghostAnimation;

    [SerializeField]
    GameObject m_BloodVignette;

    [SerializeField]
    TweenFade m_RedTransition;

    [SerializeField]
    GameObject m_Background;


    // Use this for initialization
    void Start()
    {
        if (m_ghostSteady != null)
        {
            m_ghostSteady.SetActive(false);
        }

        if (m_RedTransition != null)
        {
            m_RedTransition.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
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
            case 1: //Scare State
                {
                    m_ghostSteady.SetActive(true);
                    // The scare puts the ghost large near the bottom. The idle state puts it
                    // higher at 0.028 scale, about a quarter of the 0.1221736 scare scale.
                    m_ghostSteady.transform.localPosition = new Vector2(0.08f, -4.2f);

                    
                    m_ghostSteady.transform.localScale = new Vector2(0.1221736f, 0.1221736f);
                    m_ghostAnimation.AnimationName = "04Scare";
                    m_BloodVignette.SetActive(true);

                    m_RedTransition.gameObject.SetActive(true);
                    m_RedTransition.enabled = true;
                    // Dims the background to 40 of 255 on each colour channel. No state here sets
                    // it back, so it stays dark after state 3.
                    m_Background.GetComponent<SpriteRenderer>().color = new Color32(40, 40, 40, 255);
                }

                break;
            case 2: //Idle State
                {
                    m_ghostSteady.SetActive(true);
                    m_ghostSteady.transform.localPosition = new Vector2(0.08f, -0.49f);
                    m_ghostSteady.transform.localScale = new Vector2(0.028f, 0.028f);
                    m_ghostAnimation.AnimationName = "00Idle";
                    m_BloodVignette.SetActive(false);
                }
                break;


            case 3: //Restore State
                {
                    // Leaves the red transition object as it is.
                    m_ghostSteady.SetActive(false);
                    m_BloodVignette.SetActive(false);
                }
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
    public override void action_3()
    {
        changeState(3);

    }
}
