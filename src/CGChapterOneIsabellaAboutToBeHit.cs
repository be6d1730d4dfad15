/*
 * Makes the skeleton active at start. On the first Update, hooks its Complete event so that each
 * finished animation switches track 0 to a looping idle clip.
 */
using UnityEngine;

public class CGChapterOneIsabellaAboutToBeHit : VNBackgroundControl
{
    [SerializeField]
    SkeletonAnimation m_IsabellaIdleAnimation;

    /// <summary>
    /// Set after the first hook, so the Complete handler is added only once.
    /// </summary>
    bool m_isCompleteHooked = false;

    void Start()
    {
        if (m_IsabellaIdleAnimation != null)
        {
            m_IsabellaIdleAnimation.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (m_isCompleteHooked)
            return;

        m_IsabellaIdleAnimation.state.Complete += delegate(Spine.AnimationState a, int b, int c)
        {
            m_IsabellaIdleAnimation.state.SetAnimation(0, "animation02idle", true);
        };
        m_isCompleteHooked = true;
    }
}
