/*
 * Builds a scene of six survivors over a shared background skeleton. Each of action_1 to action_6
 * calls changeState with its number, which activates one survivor's skeleton and plays its intro
 * with a looping idle after; state 2 also switches the background to its "GHOST" skin. Every call
 * replays the background's intro and idle. Once all six survivor objects are active, the scene's
 * gallery key is unlocked.
 */
using UnityEngine;

public class CGChapterSevenSurvivorsNightmareRealmGhost : VNBackgroundControl
{
    [SerializeField] private SkeletonAnimation m_BGObject = null;
    [SerializeField] private SkeletonAnimation m_IsabellaObject = null;
    [SerializeField] private SkeletonAnimation m_ZachObject = null;
    [SerializeField] private SkeletonAnimation m_RebeccaObject = null;
    [SerializeField] private SkeletonAnimation m_MarianneObject = null;
    [SerializeField] private SkeletonAnimation m_AshtonObject = null;
    [SerializeField] private SkeletonAnimation m_HannahObject = null;
    // Use this for initialization
    void Start()
    {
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

        // Holds the one survivor chosen by the state: 1 Isabella, 2 Hannah, 3 Zach, 4 Marianne, 5
        // Rebecca, 6 Ashton.
        SkeletonAnimation anim = null;

        switch (state)
        {
            case 1:
                anim = m_IsabellaObject;
                break;
            case 2:
                anim = m_HannahObject;
                // Nothing here resets the skin, so after state 2 the background keeps "GHOST" for
                // later calls.
                m_BGObject.skeleton.SetSkin("GHOST");
                break;
            case 3:
                anim = m_ZachObject;
                break;
            case 4:
                anim = m_MarianneObject;
                break;
            case 5:
                anim = m_RebeccaObject;
                break;
            case 6:
                anim = m_AshtonObject;
                break;
        }
        // anim is left null for any state outside 1 to 6, such as 7, so only the background
        // below is refreshed.
        if (anim != null)
        {
            anim.gameObject.SetActive(true);
            anim.state.SetAnimation(0, "Scene0101Initial", false);
            anim.state.AddAnimation(0, "Scene0102Idle", true, 0);
        }

        // The background replays its intro on every call, state 7 included.
        m_BGObject.gameObject.SetActive(true);
        m_BGObject.state.SetAnimation(0, "Scene0101Initial", false);
        m_BGObject.state.AddAnimation(0, "Scene0102Idle", true, 0);

        // Uses activeSelf, so the order of reveals does not matter: after states 3, 1, 6, 2, 5, 4
        // the sixth call passes, and repeating a state adds nothing.
        if (m_IsabellaObject.gameObject.activeSelf && m_ZachObject.gameObject.activeSelf &&
            m_RebeccaObject.gameObject.activeSelf && m_AshtonObject.gameObject.activeSelf &&
            m_MarianneObject.gameObject.activeSelf && m_HannahObject.gameObject.activeSelf)
        {
            // Logged on every call once all six are active, including later repeats.
            Debug.Log("Enter");
            if (!GameUtility.GetGameData().isGalleryUnlocked("CGChapter7/CGChapterSevenSurvivorsNightmareRealmGhost1"))
            {
                GameUtility.GetGameData().setGalleryUnlocked("CGChapter7/CGChapterSevenSurvivorsNightmareRealmGhost1");
            }
            else
            {
                // Reached when the key was already unlocked, such as on a repeated action after
                // all six are shown.
                Debug.Log("CGChapter7/CGChapterSevenSurvivorsNightmareRealmGhost1");
            }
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

    public override void action_3()
    {
        changeState(3);
    }

    public override void action_4()
    {
        changeState(4);
    }

    public override void action_5()
    {
        changeState(5);
    }

    public override void action_6()
    {
        changeState(6);
    }

    /// <summary>
    /// State 7 has no case in changeState, so it reveals no survivor.
    /// </summary>
    public override void action_7()
    {
        changeState(7);
    }
}
