/*
 * Plays a security camera CG on one Spine skeleton in three stages. Start enables it, plays the
 * Scene02 intro with its idle, and subscribes the inherited HandleEvent to the skeleton's
 * animation events. action_1 chains two one-shot clips and an idle, and unlocks one of two gallery
 * keys chosen by m_NoIsabella. action_2 chains the next two clips and an idle, and unlocks a third
 * key.
 */
using UnityEngine;

public class CGChapterSixSecurityCamera : VNBackgroundControl
{
    [SerializeField] private SkeletonAnimation m_SkeletonAnimation = null;
    /// <summary>
    /// Set in the inspector; only state 1 reads it, picking the "NoIsabella" key instead of the
    /// plain one.
    /// </summary>
    [SerializeField] private bool m_NoIsabella = false;

    // Use this for initialization
    void Start()
    {
        if (m_SkeletonAnimation != null)
        {
            m_SkeletonAnimation.gameObject.SetActive(true);
            m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
            m_SkeletonAnimation.state.AddAnimation(0, "Scene0202Idle", true, 0F);
            // The subscription happens only when a skeleton is assigned, once per Start.
            m_SkeletonAnimation.state.Event += HandleEvent;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void changeState(int state)
    {
        if(state != m_state)
        {
            base.changeState(state);
        }

        switch (state)
        {
            case 1:
                m_SkeletonAnimation.state.SetAnimation(0, "Scene0301Initial", false);
                // Each delay-0 AddAnimation waits for the entry before it, giving Scene0301 then
                // Scene0401 once, then Scene0402 looping.
                m_SkeletonAnimation.state.AddAnimation(0, "Scene0401Initial", false, 0);
                m_SkeletonAnimation.state.AddAnimation(0, "Scene0402Idle", true, 0);
                if (m_NoIsabella)
                {
                    if(!GameUtility.GetGameData().isGalleryUnlocked("CGChapter6/CGChapterSixSecurityCameraNoIsabella2"))
                    {
                        GameUtility.GetGameData().setGalleryUnlocked("CGChapter6/CGChapterSixSecurityCameraNoIsabella2");
                    }
                }
                else if (!GameUtility.GetGameData().isGalleryUnlocked("CGChapter6/CGChapterSixSecurityCamera2"))
                {
                    GameUtility.GetGameData().setGalleryUnlocked("CGChapter6/CGChapterSixSecurityCamera2");
                }
                break;
            case 2:
                m_SkeletonAnimation.state.SetAnimation(0, "Scene0501Initial", false);
                m_SkeletonAnimation.state.AddAnimation(0, "Scene0601Initial", false, 0);
                m_SkeletonAnimation.state.AddAnimation(0, "Scene0602Idle", true, 0);

                if (!GameUtility.GetGameData().isGalleryUnlocked("CGChapter6/CGChapterSixSecurityCamera3"))
                {
                    GameUtility.GetGameData().setGalleryUnlocked("CGChapter6/CGChapterSixSecurityCamera3");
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
}
