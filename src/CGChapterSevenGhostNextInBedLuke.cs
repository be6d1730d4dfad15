/*
 * Shows one Spine CG: Start plays the intro once with its idle looping after, and action_1
 * switches to state 1, playing a second intro and idle and marking this CG's gallery key unlocked.
 */
using UnityEngine;

public class CGChapterSevenGhostNextInBedLuke : VNBackgroundControl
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
                m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
                // With a delay of 0, Spine queues the looping idle to begin when the one-shot
                // intro above ends.
                m_SkeletonAnimation.state.AddAnimation(0, "Scene0202Idle", true, 0);
                // The key is set only when it is not already unlocked.
                if (!GameUtility.GetGameData().isGalleryUnlocked("CGChapter7/CGChapterSevenGhostNextInBedLuke1"))
                {
                    GameUtility.GetGameData().setGalleryUnlocked("CGChapter7/CGChapterSevenGhostNextInBedLuke1");
                }
                break;
        }
    }

    public override void action_1()
    {
        changeState(1);
    }
}
