/*
 * action_1 plays a one-shot smile clip. Later, when the skeleton raises a Spine event whose string
 * trims to "anim", playback switches to looping an animation named after that event.
 */
using UnityEngine;

public class CGChapterOneGhostSmilingIsabellaAction : VNBackgroundControl
{
    [SerializeField]
    SkeletonAnimation m_ghostAnimation;

    // Use this for initialization
    void Start()
    {
        m_ghostAnimation.state.Event += CharacterEvent;
    }

    public override void action_1()
    {
        m_ghostAnimation.loop = false;
        m_ghostAnimation.AnimationName = "01GhostSmileCroak";
    }

    void CharacterEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.String != null && e.String.Trim() == "anim")
        {
            m_ghostAnimation.loop = true;
            m_ghostAnimation.AnimationName = e.Data.Name;
        }
    }
}
