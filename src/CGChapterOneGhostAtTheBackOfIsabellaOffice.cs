/*
 * On action_1 this backdrop enters state 1. That state plays a one-shot head-turn clip on the
 * skeleton, shakes this object with iTween and plays its Animation component, all in the same
 * call.
 */
using UnityEngine;

public class CGChapterOneGhostAtTheBackOfIsabellaOffice : VNBackgroundControl {
    [SerializeField]
    SkeletonAnimation m_GhostAnimation;

    /// <summary>
    /// Shake strength on x and y, and iTween's shake time in seconds; the int type limits it to
    /// whole seconds.
    /// </summary>
    public float shakeAmount;
    public int shakeDuration;

    void Start()
    {
        if (m_GhostAnimation != null)
        {
            m_GhostAnimation.gameObject.SetActive(true);
        }
    }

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
            case 1: //GM shaking
                m_GhostAnimation.state.SetAnimation(0, "00HeadTurn", false);
                iTween.ShakePosition(gameObject, new Vector3(shakeAmount, shakeAmount, 0), shakeDuration);
                gameObject.GetComponent<Animation>().Play();
                break;
        }
    }

    public override void action_1()
    {
        changeState(1);
    }
}
