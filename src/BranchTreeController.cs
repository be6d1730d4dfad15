/*
 * Drives the branch tree popup. Awake builds one hidden BranchTreeChapterScript per chapter found
 * in the branch tree data, then hides its own canvas. OpenBranchTreeChapter maps a chapter name to
 * a list index, updates the glow, lock buttons and avatar, shows that chapter's tree, generates it
 * on first use and lights the player's saved path. Showing and hiding toggle the Canvas and
 * GraphicRaycaster, not the GameObject. A static field holds the last instance awakened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

public class BranchTreeController : MonoBehaviour {

    public static BranchTreeController m_BranchTreeController;

    /// <summary>
    /// Several names share a value, e.g. Prologue and Isabella both parse to 0 and Luke and
    /// Epilogue to 6, so either name opens the same tree.
    /// </summary>
    public enum ChapterName { Prologue = 0, Isabella = 0, Hannah = 1, Zachary = 2, Marianne = 3, Rebecca = 4, Ashton = 5, Luke = 6, Epilogue = 6 }

    [SerializeField]
    private GameObject m_ChapterTreeTemplate;

    [SerializeField]
    private Sprite[] m_AvatarSheet;

    [SerializeField]
    private UnityEngine.UI.Image m_CharacterImage;

    private List<BranchTreeChapterScript> m_ChapterObjects;
    private VNManager m_CurrentChapter = new VNManager();
    [SerializeField]
    private UnlockableButtonScript[] m_Buttons;
    

    [SerializeField]
    private Text m_IconText;
    [SerializeField]
    private Image m_IconBG;

    [SerializeField]
    private Image[] m_glowImages;

    private Transform m_CurrentBranchTree;
    private Canvas m_canvas;
    private GraphicRaycaster m_raycaster;

    public string m_lastOpenedBranchTree = string.Empty;

    private bool bypassSound = true;

    public void OpenBranchTreeChapter (string chapterName) {
        Debug.Log("Opening Branch Tree Chapter " + chapterName);
        // A null or unparsable name logs an error and keeps index 1, leaving the glow as it was.
        int chapterIndex = 1;      
        try
        {
            ChapterName cn = (ChapterName)System.Enum.Parse(typeof(ChapterName), chapterName);
            chapterIndex = (int) cn;

            ResetGlow();
            m_glowImages[chapterIndex].enabled = true;
        }
        catch (ArgumentException) {
            Debug.LogError(chapterName + " is not a a valid ChapterName.");
        }

        // All buttons are locked first, then the first getUnlockedBranchTree() of them are
        // unlocked, so that count must not exceed the array length.
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            m_Buttons[i].CheckToUnlock(false);
        }

        for (int i = 0; i < GameUtility.GetGamePlayer().getUnlockedBranchTree(); i++)
        {
            m_Buttons[i].CheckToUnlock(true);
        }

        // The first open after start-up or after CloseBranchingTree stays silent, since the close
        // already played the click.
        if (bypassSound) { bypassSound = false; }
        else { Service.Get<SoundService>().PlayOneShot("MouseButtonClick"); }

        if (chapterIndex > -1)
        {
            m_CharacterImage.gameObject.SetActive(true);
            m_CharacterImage.sprite = m_AvatarSheet[chapterIndex];
        }
        else { m_CharacterImage.gameObject.SetActive(false); }
        
        if (chapterIndex >= m_ChapterObjects.Count) { return; } //Preventing index out of bounds (in case epilogue arrays do not exist)

        if (m_lastOpenedBranchTree != chapterName) //Preventing the same reference from being turned off over and over again
        {
            foreach (BranchTreeChapterScript btcs in m_ChapterObjects)
            {
                btcs.SetActive(false);
            }
            m_lastOpenedBranchTree = chapterName; //Assign to this string to be recognized as "!="
            m_ChapterObjects[chapterIndex].SetActive(true);
        }

        m_ChapterObjects[chapterIndex].StartGeneratingBranchTree();
        // Saved paths are keyed by the one-based chapter number as a string, e.g. index 2 reads
        // "3".
        m_ChapterObjects[chapterIndex].LightUpCurrentPath(GameUtility.GetGamePlayer().getPlayerBranchTreeList((chapterIndex + 1).ToString()));
    }

    public void SetActive(bool active) {
        m_canvas.enabled = active;
        m_raycaster.enabled = active;
    }

    void Awake () {
        m_raycaster = GetComponent<GraphicRaycaster>();
        m_canvas = GetComponent<Canvas>();
        m_BranchTreeController = this;
        m_ChapterObjects = new List<BranchTreeChapterScript>();
        PopulateBranchTrees();
        SetActive(false);
    }

    private void PopulateBranchTrees () {

        Debug.Log("Initializing branch trees...");

        // Chapter data is read from 1 upward until one is missing or has at most one node, so list
        // index i holds chapter i + 1 and a gap ends the scan.
        int count = 1;
        while (true) {
           VNBranchTreeData branchTreeData = GameUtility.GetBranchTreeData(count);
            if (branchTreeData == null || branchTreeData.nodes == null || branchTreeData.nodes.Length <= 1) { break; }
            BranchTreeChapterScript branchTreeChapterScript = Instantiate(m_ChapterTreeTemplate).GetComponent<BranchTreeChapterScript>();
            branchTreeChapterScript.transform.SetParent(transform, false);
            branchTreeChapterScript.transform.localScale = Vector3.one;
            branchTreeChapterScript.transform.localPosition = Vector3.one;

            branchTreeChapterScript.Init(branchTreeData.nodes);

            m_ChapterObjects.Add(branchTreeChapterScript);
            m_CurrentBranchTree = branchTreeChapterScript.transform;

            count++;
        }
    }

    /// <summary>
    /// Shows the tooltip 45 units above the given icon: parenting it to the icon places it relative
    /// to that icon, and moving it to the icon's parent as the last sibling, world position kept,
    /// draws it above the other icons. Hiding needs no icon, but showing needs a non-null one.
    /// </summary>
    public void IconDescription(bool _ToDisappear, RectTransform _GetIcon = null, string _WhatText = "")
    {
        if (_ToDisappear)
        {
            m_IconText.gameObject.SetActive(false);
            m_IconBG.gameObject.SetActive(false);
        }

        else
        {
            m_IconText.gameObject.SetActive(true);
            m_IconBG.gameObject.SetActive(true);
            m_IconBG.transform.SetParent(_GetIcon);
            m_IconText.text = _WhatText;
            m_IconBG.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 45f);
            m_IconBG.transform.SetAsLastSibling();
            m_IconBG.transform.SetParent(_GetIcon.parent);
            m_IconBG.transform.SetAsLastSibling();
        }
    }

    public void CloseBranchingTree()
    {
        // Set before the popup closes so the next open does not play a second click.
        bypassSound = true;
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        VNManager.Instance.ChangePopup(VNUIManager.VNPopupScreen.NONE);
    }

    public void CloseBranchingTreeFromVNManager()
    {
        SetActive(false);
    }

    private void ResetGlow()
    {
        foreach (Image glow in m_glowImages)
        {
            glow.enabled = false;
        }
    }

}
