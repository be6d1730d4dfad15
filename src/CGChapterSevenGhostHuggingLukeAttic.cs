/*
 * Drives one Spine skeleton for a CG. Start plays a one-shot intro and then queues a looping idle.
 * action_1 moves to state 1, which swaps in a second looping idle and records a gallery unlock
 * key.
 */
using UnityEngine;

public class CGChapterSevenGhostHuggingLukeAttic : VNBackgroundControl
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

    /// <summary>
    /// The base call runs only on a real state change, but the switch runs every time, so repeating
    /// state 1 restarts the idle.
    /// </summary>
    public override void changeState(int state)
    {
        if (state != m_state)
        {
            base.changeState(state);
        }

        switch (state)
        {
            case 1:
                // The idle clip loops, as the other idle clips do.
                m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Idle", true);
                if (!GameUtility.GetGameData().isGalleryUnlocked("CGChapter7/CGChapterSevenGhostHuggingLukeAttic1"))
                {
                    GameUtility.GetGameData().setGalleryUnlocked("CGChapter7/CGChapterSevenGhostHuggingLukeAttic1");
                }
                break;
        }
    }

    public override void action_1()
    {
        changeState(1);
    }
}
