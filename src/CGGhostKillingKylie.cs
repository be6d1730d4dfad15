/*
 * Plays a two-part skeleton animation. Start plays the first part's opening clip and queues its
 * looping idle after it. action_1 moves to state 1, which plays the second part's opening clip and
 * unlocks a gallery entry. The serialized variation decides which entry that is.
 */
using UnityEngine;

public class CGGhostKillingKylie : VNBackgroundControl
{
    [SerializeField]
    SkeletonAnimation m_SkeletonAnimation;

    /// <summary>
    /// Picks only which gallery key state 1 unlocks; the same clips play for both values.
    /// </summary>
    enum Variation
    {
        Ghost,
        PossessedHannah
    }

    [SerializeField]
    Variation variation;

    void Start()
    {
        if (m_SkeletonAnimation != null)
        {
            m_SkeletonAnimation.gameObject.SetActive(true);
            m_SkeletonAnimation.state.SetAnimation(0, "Scene0101Initial", false);
            // Queued with a zero delay on track 0, so the idle takes over as soon as the opening
            // clip ends.
            m_SkeletonAnimation.state.AddAnimation(0, "Scene0102Idle", true, 0f);
            m_SkeletonAnimation.state.Event += HandleEvent;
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
            case 1: //Gallery
                // SetAnimation replaces the track at once and clears the queued idle; nothing is
                // queued after this clip.
                m_SkeletonAnimation.state.SetAnimation(0, "Scene0201Initial", false);
                {
                    switch (variation)
                    {
                        case Variation.Ghost:
                            // Checking first means setGalleryUnlocked runs only for an entry that
                            // is not yet unlocked.
                            if (!GameUtility.GetGameData().isGalleryUnlocked("CGEpilogue/CGGhostKillingKylie1"))
                            {
                                GameUtility.GetGameData().setGalleryUnlocked("CGEpilogue/CGGhostKillingKylie1");
                            }
                            break;

                        case Variation.PossessedHannah:
                            if (!GameUtility.GetGameData().isGalleryUnlocked("CGEpilogue/CGHannahKillingKylie1"))
                            {
                                GameUtility.GetGameData().setGalleryUnlocked("CGEpilogue/CGHannahKillingKylie1");
                            }
                            break;
                    }
                }
                break;
        }
    }

    public override void action_1()
    {
        changeState(1);
    }

}
