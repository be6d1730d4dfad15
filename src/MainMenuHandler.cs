/*
 * On Start, clears the attachments of the chandelier skeleton's first five slots and loops its
 * "Chadelier" clip, then hides two slots of this object's own skeleton. StartGhostAppreance plays
 * "Ghost 2" once on track 2.
 */
using UnityEngine;

public class MainMenuHandler : MonoBehaviour
{

    [SerializeField] GameObject m_chandelierBG = null;
    Spine.Slot[] m_chandelierObjects;
    Spine.Slot[] m_spineObjects;

    // Use this for initialization
    void Start()
    {
        m_chandelierObjects = m_chandelierBG.GetComponent<SkeletonAnimation>().skeleton.slots.Items;
        for (int i = 0; i < 5; i++)
        {
            m_chandelierObjects[i].attachment = null;
        }
        m_chandelierBG.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Chadelier", true);

        m_spineObjects = new Spine.Slot[GetComponent<SkeletonAnimation>().skeleton.slots.Count];
        m_spineObjects = GetComponent<SkeletonAnimation>().skeleton.slots.Items;
        // Slot 2 is kept but made fully transparent; slot 5 loses its attachment.
        m_spineObjects[2].A = 0f;
        m_spineObjects[5].attachment = null;
    }

    void StartGhostAppreance()
    {
        GetComponent<SkeletonAnimation>().state.SetAnimation(2, "Ghost 2", false);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
