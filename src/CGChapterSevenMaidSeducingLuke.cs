using UnityEngine;

/// <summary>
/// Controls a one-skeleton CG in two states: Start enables the skeleton and plays the first intro
/// with a queued looping idle, and action_1 enters state 1 to play the second pair and save its
/// gallery unlock.
/// </summary>
public class CGChapterSevenMaidSeducingLuke : VNBackgroundControl
{
    [SerializeField] private SkeletonAnimation m_SkeletonAnimation = null;
    // Use this for initialization
    void Start()
    {
        if (m_SkeletonAnimation != null)
        {
            m_SkeletonAnimation.gameObject.SetActive(true);
            m_SkeletonAnimation.state.SetAnimation(0, "Scene0101Initial", false);
            m_SkeletonAnimation.state.AddAnimation(0, "Scene0102Idle", true, 0);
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
            case 1:
                // Track 0 runs the one-shot intro, then the idle queued with delay 0 loops once
                // the intro finishes.
                m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
                m_SkeletonAnimation.state.AddAnimation(0, "Scene0202Idle", true, 0);
                if (!GameUtility.GetGameData().isGalleryUnlocked("CGChapter7/CGChapterSevenMaidSeducingLuke1"))
                {
                    GameUtility.GetGameData().setGalleryUnlocked("CGChapter7/CGChapterSevenMaidSeducingLuke1");
                }
                break;
        }
    }

    public override void action_1()
    {
        changeState(1);
    }
}
