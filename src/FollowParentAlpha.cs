/*
 * Each frame, copies the parent's alpha onto this object while keeping its own RGB, for either a
 * SpriteRenderer or a UI MaskableGraphic on each side, with the SpriteRenderer read first. A side
 * lacking both counts as opaque white.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowParentAlpha : MonoBehaviour
{
    private SpriteRenderer m_Parent;
    private SpriteRenderer m_Self;
    private MaskableGraphic m_ImgParent;
    private MaskableGraphic m_ImgSelf;

	// Use this for initialization
	void Start () {
        m_Parent = transform.parent.GetComponent<SpriteRenderer>();
        m_Self = GetComponent<SpriteRenderer>();
        m_ImgParent = transform.parent.GetComponent<MaskableGraphic>();
        m_ImgSelf = GetComponent<MaskableGraphic>();
    }
	
	// Update is called once per frame
	void Update () {
        Color l_parentColor = Color.white;
        Color l_selfColor = Color.white;
        if(m_Parent != null)
        {
            l_parentColor = m_Parent.color;
        }
        else if(m_ImgParent != null)
        {
            l_parentColor = m_ImgParent.color;
        }

        if(m_Self != null)
        {
            l_selfColor = m_Self.color;
        }
        else if(m_ImgSelf != null)
        {
            l_selfColor = m_ImgSelf.color;
        }

        // Only exact color equality skips the write; e.g. parent (1,1,1,0.5) and self (1,0,0,1)
        // give self (1,0,0,0.5).
        if(l_selfColor == l_parentColor)
        {
            return;
        }
        
        l_selfColor.a = l_parentColor.a;

        if (m_Self != null)
            m_Self.color = l_selfColor;
        if (m_ImgSelf != null)
            m_ImgSelf.color = l_selfColor;
    }
}
