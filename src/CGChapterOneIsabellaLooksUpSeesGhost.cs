/*
 * Makes the ghost skeleton active at start. On the first Update, hooks Complete once so that each
 * finished animation switches track 0 to a looping idle clip.
 */
using UnityEngine;

public class CGChapterOneIsabellaLooksUpSeesGhost : VNBackgroundControl
{
    [SerializeField]
    SkeletonAnimation m_ghostAnimation;

    bool m_isCompleteHooked = false;

    void Start()
    {
        if (m_ghostAnimation != null)
        {
            m_ghostAnimation.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (m_isCompleteHooked)
            return;

        m_ghostAnimation.state.Complete += delegate(Spine.AnimationState a, int b, int c)
        {
            m_ghostAnimation.state.SetAnimation(0, "Animation02Idle", true);
        };
        m_isCompleteHooked = true;
    }
}
