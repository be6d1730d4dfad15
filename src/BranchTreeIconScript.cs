using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Icon or path node in a chapter's branch tree; icons light up when unlocked and paths light up
/// when they lead to a lit icon.
/// </summary>
public class BranchTreeIconScript : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    [SerializeField]
    private Image m_ImageComponent;
    [SerializeField]
    private RectTransform m_RectTransform;

    //TO LIGHT UP
    public int m_id;
    private int m_imgID;
    public bool m_isIcon;
    public bool m_isLit;
    /// <summary>
    /// Ids of icons to light this pass; must be set before LightUpRecursively is called, or the
    /// Contains check throws.
    /// </summary>
    public static List<int> TO_LIGHT_UP_OPTIMIZE;

    //PRIVATE SPRITES
    [SerializeField]
    private Sprite m_LockedSprite;
    private Sprite m_UnlockedSprite;

    //DESC
    private string m_DescText;

    //HOVER
    private bool m_CanHover;

    //CONNECTING NODES
    public List<BranchTreeIconScript> m_ConnectingNodes;

    /// <summary>
    /// Resets the connection list, so AddConnectingNodes must run after Init. Non-icon nodes keep
    /// their prefab sprite and get no description.
    /// </summary>
    public void Init(bool isIcon, int id, int imageId, int chapter, Sprite imgSprite = null, Sprite lightupSprite = null, string _iconText = "") {
        m_ConnectingNodes = new List<BranchTreeIconScript>();

        //SETUP VARS
        m_isIcon = isIcon;
        m_id = id;
        m_imgID = imageId;

        //ONLY FOR ICONS
        if (isIcon) {
            // Locked icons ignore the pointer, so no hover description shows for them.
            m_ImageComponent.raycastTarget = false;

            // Image ids above 7 use the separate light-up sprite; ids 7 and below reuse the normal
            // sprite.
            if (imageId > 7) {
                m_UnlockedSprite = lightupSprite;
            } else {
                m_UnlockedSprite = imgSprite;
            }

            //IS UNLOCKED?
            if (GameUtility.GetGameData().isBranchTreeIconUnlocked(chapter.ToString(), id.ToString())) {
                m_CanHover = true;
                m_ImageComponent.raycastTarget = true;
                m_ImageComponent.overrideSprite = imgSprite;
            } else {
                m_ImageComponent.overrideSprite = m_LockedSprite;
                m_ImageComponent.color = new Color(0.4f, 0.4f, 0.4f);
            }

            //SET DESC CONTENT
            m_DescText = _iconText;
        }

    }

    public void AddConnectingNodes(BranchTreeIconScript node) {
        m_ConnectingNodes.Add(node);
    }

    //LIGHT UP RIGHTSIDE NODES DFS, RETURN IF THIS IS LIT UP
    public bool LightUpRecursively() {
        // An icon outside this list stops the walk there, so nothing behind it lights through it.
        bool _toLight = TO_LIGHT_UP_OPTIMIZE.Contains(m_id); //should the node be lit up, for optimization

        //IF ICON AND SHOULD NOT BE LIT IS GIVE UP
        // A node already lit returns true, so a second path that reaches it lights up too.
        if ((m_isIcon && !_toLight) ||
            m_isLit)
            return m_isLit;

        
        // Path nodes start unlit and only light if some node further along returns true.
        bool _isAnyConnectingLit = _toLight;
        //LOOP ALL CONNECTING NODES, LIGHT THEM UP
        for (int i = 0; i < m_ConnectingNodes.Count; i++) {
            // Every branch is visited, not just the first lit one, so all paths to lit icons turn
            // red.
            if(m_ConnectingNodes[i].LightUpRecursively())
                _isAnyConnectingLit = true; //light this up too
        }

        //IF THIS IS A NODE nad ISNT LIT, RETURN GIVE UP
        if (!m_isIcon && !_isAnyConnectingLit)
            return false;


        //LIGHT UP THIS NODE
        if (m_isIcon) {
            m_ImageComponent.raycastTarget = true;
            m_ImageComponent.overrideSprite = m_UnlockedSprite;
            m_ImageComponent.color = new Color(1f, 1f, 1f);
            m_CanHover = true;
        } else {
            m_ImageComponent.color = new Color(1f, 0f, 0f);
        }

        // Marking lit stops a second visit from relighting this node or walking its branches
        // again.
        m_isLit = true;
        return true;
    }

    //ON HOVER SHOW DESC
    public void OnPointerEnter(PointerEventData eventData) {
        // The first argument is false to show the description at this icon and true to hide it.
        BranchTreeController.m_BranchTreeController.IconDescription(false, m_RectTransform, m_DescText);
    }

    //ON HOVER END HIDE DESC
    public void OnPointerExit(PointerEventData eventData) {
        BranchTreeController.m_BranchTreeController.IconDescription(true, null, string.Empty);
    }

}
