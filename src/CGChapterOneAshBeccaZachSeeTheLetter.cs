/*
 * Hides an overlay object at start; action_1 enters state 1, which shows it and enables its
 * TweenFade with isInverse false.
 */
using UnityEngine;

public class CGChapterOneAshBeccaZachSeeTheLetter : VNBackgroundControl
{
    [SerializeField]
    GameObject m_LookAtIsabella;

    void Start()
    {
        if (m_LookAtIsabella != null)
        {
            m_LookAtIsabella.SetActive(false);
        }
    }

    void Update()
    {

    }

    public override void changeState(int state)
    {
        // Only a new state reaches the base class, but the switch runs every time, so repeating
        // action_1 restarts the fade.
        if (state != m_state)
        {
            base.changeState(state);
        }

        switch (state)
        {
            case 1: //Gallery
                m_LookAtIsabella.SetActive(true);
                m_LookAtIsabella.GetComponent<TweenFade>().isInverse = false;
                m_LookAtIsabella.GetComponent<TweenFade>().enabled = true;
                break;
        }
    }

    public override void action_1()
    {
        changeState(1);
    }
}
