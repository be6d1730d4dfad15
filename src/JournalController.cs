/*
 * Drives an in-game journal with three sections (timeline, EMansion and profiles), building each
 * two-page spread by cloning hidden template objects onto left and right page containers and
 * destroying them again on every redraw. Journal text and images come from the data loaded in
 * Awake; which entries are unlocked and which are still new comes from the game player object.
 * Opening a section resets to spread 1 and goes through an Open*Tab method into
 * OpenJournalPackage, which loads the unlocked ids, and then OpenJournalPage, which refreshes the
 * "new" markers and renders the spread. Page turns run as a coroutine that fades out, plays a page
 * flip, rebuilds the spread from the updated page indices and fades back in, with
 * m_isTransitioning making section and tab changes do nothing meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ObriTro;

public class JournalController : MonoBehaviour {
    #region Singleton
    public static JournalController m_JournalController;
    #endregion
    #region Serialized Fields
    [SerializeField]
    private CanvasGroup m_CanvasGroup;
    [SerializeField]
    private float m_FadeTime;
    [SerializeField]
    private GameObject[] m_JournalSectionControls;
    [SerializeField]
    private GameObject[] m_JournalSequenceButtons;
    [SerializeField]
    private RectTransform[] m_JournalSides;
    [SerializeField]
    private GameObject[] m_JournalContents;
    [SerializeField]
    private GameObject m_JournalImage;
    [SerializeField]
    private GameObject m_EMansionContainer;
    [SerializeField]
    private GameObject m_EMansionImage;
    [SerializeField]
    private GameObject m_EMansionText;
    [SerializeField]
    private GameObject m_ProfilePortrait;
    [SerializeField]
    private GameObject m_ProfileName;
    [SerializeField]
    private GameObject m_ProfileBio;
    [SerializeField]
    private GameObject m_ProfileDesc;
    [SerializeField]
    private GameObject m_ProfileFoot;
    [SerializeField]
    private GameObject m_PageFlip;
    [SerializeField]
    private GameObject m_BookMark;

    [SerializeField]
    private GameObject m_TimelineHeaderNewText;
    [SerializeField]
    private GameObject[] m_SectionNewTexts;
    [SerializeField]
    private GameObject[] m_TimelineNewTexts;
    [SerializeField]
    private GameObject[] m_ProfileNewTexts;
    #endregion

    #region Private Variables
    /// <summary>
    /// Every clone placed on the current spread, so ClearJournalSpread can destroy them. EMansion
    /// text and image clones are not listed here, because they are parented to a listed container
    /// and go with it.
    /// </summary>
    private List<GameObject> m_CurrentSpreadContents = new List<GameObject>();
    /// <summary>
    /// Unlocked ids for the current tab, narrowed to the open day's pages on the timeline.
    /// leftPage, rightPage and sets hold positions in this list, not ids.
    /// </summary>
    private IList<int> m_UnlockedPages;
    /// <summary>
    /// Page id to whether DisplayJournalPageContent has rendered it. OpenJournalPackage adds each
    /// unlocked id as false without overwriting an existing entry.
    /// </summary>
    private Dictionary<int, bool> m_TimelineUnlocked = new Dictionary<int, bool>();
    /// <summary>
    /// One-based spread number; every Open* method resets it to 1.
    /// </summary>
    private int m_CurrentSpread = 0;
    /// <summary>
    /// TotalSections stands for "no section", so the first LoadJournalSection call always passes
    /// its "different section" check.
    /// </summary>
    private JournalSections m_CurrentSection = JournalSections.TotalSections;
    private int m_CurrentProfile = 0;
    /// <summary>
    /// -1 means no day is open, so any index reopens. -2 makes OpenTimeline return at once.
    /// </summary>
    private int m_CurrentTimeline = -1;
    /// <summary>
    /// Holds the JournalSections value of the open tab (0 timeline, 1 EMansion, 2 profiles).
    /// ControlFade and SetControlsVisibility read it after the spread changes.
    /// </summary>
    private int m_CurrentTab = 0;
    private int m_CurrentPackage = 0;
    /// <summary>
    /// Positions in m_UnlockedPages shown on a timeline spread: spread n shows 2n-2 and 2n-1.
    /// </summary>
    private int leftPage = 0;
    private int rightPage = 1;
    /// <summary>
    /// Six positions in m_UnlockedPages for an EMansion spread: the first three go on the left page
    /// and the last three on the right.
    /// </summary>
    private int[] sets = { 0, 1, 2, 3, 4, 5 };
    /// <summary>
    /// Header text reused for every header on the current timeline spread, placeholder pages
    /// included.
    /// </summary>
    private string headerString;
    private bool m_isInitiated = false;
    private bool m_isTransitioning = false;
    /// <summary>
    /// When set, the next OpenTimeline skips its click sound and clears the flag, so opening the
    /// journal is silent.
    /// </summary>
    private bool m_bypassSound = false;
    private Dictionary<int, string> m_TimelineContents = new Dictionary<int, string>();
    private VNJournalData m_journalData;
    #endregion

    // Use this for initialization
    void Start () {
        // Must run before LoadJournalSection, because OpenTimeline reads the day headers from
        // m_TimelineContents.
        InitiateTimelineContents();
        foreach (GameObject _Content in m_JournalContents)
        {
            _Content.SetActive(false);
        }
        m_bypassSound = true;
        LoadJournalSection((int)JournalSections.Timeline);
        m_CanvasGroup.GetComponent<TweenFade>().fadeTime = m_FadeTime;
        m_CanvasGroup.GetComponent<TweenFade>().defaultFadeTime = m_FadeTime;
        m_isInitiated = true;
    }

    /// <summary>
    /// Awake runs before OnEnable and Start, so the journal data is ready before any section loads.
    /// </summary>
    void Awake()
    {
        m_journalData = GameUtility.GetJournalData();
    }

    private void OnEnable()
    {
        // On the first enable this runs before Start; the flag skips it then, and Start does the
        // first load.
        if(m_isInitiated)
        {
            m_bypassSound = true;
            // Resets the remembered section, so reopening the journal always reloads the timeline
            // instead of matching the old section and doing nothing.
            m_CurrentSection = JournalSections.TotalSections;
            LoadJournalSection((int)JournalSections.Timeline);
        }
    }

    /// <summary>
    /// Rebuilds every "new" marker from scratch: it hides each marker and then shows it again if
    /// the player still reports the entry as new. Profiles are checked per package id, while the
    /// timeline and EMansion are checked per page id. The entry kind passed is the tab index plus
    /// one, the same value used when marking entries seen.
    /// </summary>
    private void SetNewIndicators()
    {
        for (int i = 0; i < m_journalData.VNJournalTabs.Count; i++)
        {
            m_SectionNewTexts[i].SetActive(false);
            for (int j = 0; j < m_journalData.VNJournalTabs[i].VNJournalPackages.Count; j++)
            {
                if (i == 0)
                    m_TimelineNewTexts[j].SetActive(false);
                else if (i == 2)
                {
                    m_ProfileNewTexts[j].SetActive(false);
                    if (GameUtility.GetGamePlayer().IsJournalEntryNew(m_journalData.VNJournalTabs[i].VNJournalPackages[j].id, i + 1))
                    {
                        m_ProfileNewTexts[j].SetActive(true);
                        m_SectionNewTexts[i].SetActive(true);
                    }
                        
                }

                for (int k = 0; k < m_journalData.VNJournalTabs[i].VNJournalPackages[j].VNJournalPages.Count; k++)
                {
                    // Profiles are handled per package above, so their pages are skipped.
                    if (i == 2) break;

                    if (GameUtility.GetGamePlayer().IsJournalEntryNew(m_journalData.VNJournalTabs[i].VNJournalPackages[j].VNJournalPages[k].id, i + 1))
                    {
                        if (i == 0)
                        {
                            m_TimelineNewTexts[j].SetActive(true);
                            m_SectionNewTexts[i].SetActive(true);
                        }
                        else if (i == 1)
                        {
                            m_SectionNewTexts[i].SetActive(true);
                        }
                    }
                       
                }
            }
        }
    }

    public void LoadJournalSection(int _WhichSection)
    {
        // Reselecting the open section, or any click during a page-turn transition, is ignored.
        if (_WhichSection != (int)m_CurrentSection && !m_isTransitioning)
        {
            ClearJournalSpread();
            switch ((JournalSections)_WhichSection)
            {
                case JournalSections.Timeline:
                    // -2 makes any OpenTimeline call during ToggleDefault return at once. Then -1
                    // matches no day, so OpenTimeline(0) renders the first day.
                    m_CurrentTimeline = -2;
                    m_JournalSectionControls[_WhichSection].GetComponent<JournalDefaultButtonScript>().ToggleDefault();
                    m_CurrentTimeline = -1;
                    OpenTimeline(0);
                    break;
                case JournalSections.EMansion:
                    // Only this case plays its own click; the timeline and profiles play theirs
                    // inside OpenTimeline and OpenProfile.
                    Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
                    OpenEMansion(0);
                    break;
                case JournalSections.Profiles:
                    // -1 matches no profile, so OpenProfile(0) renders the first one.
                    m_CurrentProfile = -1;
                    m_JournalSectionControls[_WhichSection].GetComponent<JournalDefaultButtonScript>().ToggleDefault();
                    OpenProfile(0);
                    break;
            }
            // Recorded only after the switch, so the Open* calls above still run while the old
            // section is current.
            m_CurrentSection = (JournalSections)_WhichSection;
            foreach (GameObject _Controls in m_JournalSectionControls)
            {
                _Controls.SetActive(false);
            }
            m_JournalSectionControls[_WhichSection].SetActive(true);
        }
    }

    /// <summary>
    /// Fades out, waits for the fade to finish, flips the page, waits 0.5 s, runs _Action to
    /// rebuild the spread, then fades back in. With m_FadeTime 0.3 the whole turn takes about 0.35
    /// + 0.5 + 0.35 = 1.2 s.
    /// </summary>
    IEnumerator TransitionContent(UnityEngine.Events.UnityAction _Action, bool isReverse)
    {
        // Blocks clicks on the journal and sets the transitioning flag, which the Open* methods
        // and LoadJournalSection check.
        m_CanvasGroup.blocksRaycasts = false;
        m_isTransitioning = true;
        ControlFade(false);
        yield return new WaitForSeconds(m_FadeTime + 0.05f);

        Service.Get<SoundService>().PlayOneShot("PageFlipSFX");
        PageFlipControl(isReverse);

        yield return new WaitForSeconds(0.5f);
        // The spread is rebuilt only here, while the journal is faded out, even though ChangePage
        // has already moved the page indices.
        _Action();
        ControlFade(true);
        yield return new WaitForSeconds(m_FadeTime + 0.05f);
        // Cleared only after the fade-in wait, so input stays blocked until the new spread is
        // fully visible.
        m_isTransitioning = false;
        m_CanvasGroup.blocksRaycasts = true;

        yield return null;
    }

    public void OnMouseEnter()
    {
        Service.Get<SoundService>().PlayOneShot("MouseHoverButton", null, 0.35f);
    }

    public void CloseJournal()
    {
        VNManager.Instance.ChangePopup(VNUIManager.VNPopupScreen.NONE);
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
    }

    private void CreateHeader(string headerContent, JournalSides journalSide, bool isNew)
    {
        // Clones the header template onto the chosen page and tracks the clone for the next
        // ClearJournalSpread.
        GameObject _NewHeader = GameObject.Instantiate(m_JournalContents[1]);
        _NewHeader.SetActive(true);
        if (journalSide == JournalSides.Left)
        {
            // Passing false keeps the template's local layout values instead of its world
            // position.
            _NewHeader.transform.SetParent(m_JournalSides[0], false);
        }
        else
        {
            _NewHeader.transform.SetParent(m_JournalSides[1], false);
        }
        JournalTimelineHeader _Header = _NewHeader.GetComponent<JournalTimelineHeader>();
        _Header.WriteNewDate(headerContent);
        _Header.SetNewIndicatorActive(isNew);
        m_CurrentSpreadContents.Add(_NewHeader);
    }

    /// <summary>
    /// Sets the navigation buttons for a first spread: previous is always hidden, and next is shown
    /// only when more entries remain. Two fit on a timeline spread and six on an EMansion spread,
    /// while profiles never page. With no data both buttons are hidden.
    /// </summary>
    private void MinUnlockedChecker()
    {
        if (m_UnlockedPages == null)
        {
            SetControlsVisibility(false, false, false);
        }
        else if (m_CurrentSpread == 1 && m_UnlockedPages.Count <= 2)
        {
            SetControlsVisibility(false, false, false);
        }
        else if (m_CurrentSpread == 1 && m_CurrentTab == 1 && m_UnlockedPages.Count <= 6)
        {
            SetControlsVisibility(false, false, false);
        }
        else if (m_CurrentTab == 2)
        {
            SetControlsVisibility(false, false, false);
        }
        else
        {
            // Falls through here when there are more unlocked entries than the first spread holds.
            SetControlsVisibility(true, false, false);
        }
    }

    public void OpenTimeline(int _index)
    {
        // The content rect is resized even when the -2 guard below returns early.
        ResizeJournalContentRect(0f);

        if (m_CurrentTimeline == -2) return;

        if (_index != m_CurrentTimeline && !m_isTransitioning)
        {
            m_CurrentSpread = 1;
            leftPage = 0;
            rightPage = 1;

            // This checks the previous tab's list; OpenJournalPackage checks again once the day's
            // list is loaded.
            MinUnlockedChecker();

            if (!m_bypassSound)
            {
                Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
            }
            else
            {
                m_bypassSound = false;
            }
            m_CurrentTimeline = _index;
            ClearJournalSpread();
            // Throws KeyNotFoundException for any index outside the 17 keys added in
            // InitiateTimelineContents.
            headerString = m_TimelineContents[_index];
            OpenTimelineTab(m_CurrentTimeline);
        }
    }

    public void OpenEMansion(int _GetSpread)
    {
        // Moves the top edge of the content area by 50 units, which OpenTimeline and OpenProfile
        // set back to 0.
        ResizeJournalContentRect(50f);

        m_CurrentSpread = 1;
        leftPage = 0;
        rightPage = 1;
        // Goes back to the first six entries, because ChangePage shifts this array in place.
        sets = new int[] { 0, 1, 2, 3, 4, 5 };

        MinUnlockedChecker();

        ClearJournalSpread();
        // Both headers are added after the clear and stay until the next ClearJournalSpread.
        CreateHeader("Ermengarde Mansion", JournalSides.Left, false);
        CreateHeader("Ermengarde Mansion", JournalSides.Right, false);
        headerString = "Ermengarde Mansion";
        OpenEMansionTab(0);
    }

    public void OpenProfile(int _WhoseProfile)
    {
        ResizeJournalContentRect(0f);
        
        m_CurrentSpread = 1;
        leftPage = 0;
        rightPage = 1;

        MinUnlockedChecker();

        // Reopening the profile already shown does nothing. LoadJournalSection sets
        // m_CurrentProfile to -1 first, so OpenProfile(0) from there renders.
        if (_WhoseProfile != m_CurrentProfile && !m_isTransitioning)
        {
            m_CurrentProfile = _WhoseProfile;
            Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
            ClearJournalSpread();
            OpenProfileTab(m_CurrentProfile);
        }
    }

    public void ChangePage(bool _isNext)
    {
		// Timeline spreads hold two pages, so this rounds count/2 up: 5 pages give 2.5 and then 3
		// spreads, and 4 pages give 2.
		float spreadCount = (float)(m_UnlockedPages.Count) / 2f;

        if ((spreadCount % 1f) > 0f)
        {
            spreadCount = spreadCount + .5f;
        }

        if (m_CurrentTab == 1)
        {
            // EMansion spreads hold six entries, so this rounds count/6 up: 7 entries give 1.17,
            // plus 0.83, which makes 2 spreads.
            spreadCount = ( (float)(m_UnlockedPages.Count) / 6f );

            if ((spreadCount % 1f) > 0f)
            {
                spreadCount = spreadCount + (1 - (spreadCount % 1f));
            }
        }

        if (_isNext)
        {
            if (m_CurrentTab == 1)
            {
                m_CurrentSpread++;
                for (int i = 0; i < sets.Length; i++)
                {
                    // Spread 2 gives positions 6 to 11.
                    sets[i] = ((m_CurrentSpread - 1) * 6) + i;

                }
            }
            else
            {
                m_CurrentSpread++;
                // Spread 3 gives positions 4 and 5.
                leftPage = (m_CurrentSpread - 1) * 2;
                rightPage = ((m_CurrentSpread - 1) * 2) + 1;
            }
            // Chooses the buttons for the new spread: on the first spread only next is shown, on
            // the last only previous, and otherwise both. The lambdas run inside the coroutine
            // after the fade-out.
            if (m_CurrentSpread == 1 && m_UnlockedPages.Count > 1) StartCoroutine(TransitionContent(() =>
            {
                SetControlsVisibility(true, false, true);
            }, false));
            else if (m_CurrentSpread == spreadCount) StartCoroutine(TransitionContent(() =>
            {
                SetControlsVisibility(false, true, true);
            }, false));
            else StartCoroutine(TransitionContent(() =>
            {
                SetControlsVisibility(true, true, true);
            }, false));

        }
        else
        {
            if (m_CurrentTab == 1)
            {
                m_CurrentSpread--;
                for (int i = 0; i < sets.Length; i++)
                {
                    sets[i] = ((m_CurrentSpread - 1) * 6) + i;

                }
            }
            else
            {
                m_CurrentSpread--;
                leftPage = (m_CurrentSpread - 1) * 2;
                rightPage = ((m_CurrentSpread - 1) * 2) + 1;
            }
            // The same choice as for a forward turn, with the flip animation played in reverse.
            if (m_CurrentSpread == 1 && m_UnlockedPages.Count > 1) StartCoroutine(TransitionContent(() =>
            {
                SetControlsVisibility(true, false, true);
            }, true));
            else if (m_CurrentSpread == spreadCount) StartCoroutine(TransitionContent(() =>
            {
                SetControlsVisibility(false, true, true);
            }, true));
            else StartCoroutine(TransitionContent(() =>
            {
                SetControlsVisibility(true, true, true);
            }, true));
        }
    }

    void SetControlsVisibility(bool _NextVisible, bool _PrevVisible, bool flag)
    {
        // With flag set, the spread is rebuilt first. The button states are applied after
        // OpenJournalPackage, because its MinUnlockedChecker call sets first-spread defaults that
        // these values must override.
        if (flag)
        {
            ClearJournalSpread();
            OpenJournalPackage((JournalSections)m_CurrentTab, m_CurrentPackage);
            m_JournalSequenceButtons[1].SetActive(_NextVisible);
            m_JournalSequenceButtons[0].SetActive(_PrevVisible);
        }
        else
        {
            m_JournalSequenceButtons[1].SetActive(_NextVisible);
            m_JournalSequenceButtons[0].SetActive(_PrevVisible);
        }
    }

    void InitiateTimelineContents()
    {
		// Day headers keyed by timeline index 0 to 16. Add throws on a repeated key, so this is
		// only called once, from Start.
		m_TimelineContents.Add(0, "Monday, October 17");
		m_TimelineContents.Add(1, "Tuesday, October 18");
		m_TimelineContents.Add(2, "Wednesday, October 19");
		m_TimelineContents.Add(3, "Thursday, October 20");
		m_TimelineContents.Add(4, "Friday, October 21");
		m_TimelineContents.Add(5, "Saturday, October 22");
		m_TimelineContents.Add(6, "Sunday, October 23");
		m_TimelineContents.Add(7, "Monday, October 24");
		m_TimelineContents.Add(8, "Tuesday, October 25");
		m_TimelineContents.Add(9, "Wednesday, October 26");
		m_TimelineContents.Add(10, "Thursday, October 27");
		m_TimelineContents.Add(11, "Friday, October 28");
		m_TimelineContents.Add(12, "Saturday, October 29");
		m_TimelineContents.Add(13, "Sunday, October 30");
		m_TimelineContents.Add(14, "Monday, October 31");
		m_TimelineContents.Add(15, "Tuesday, November 1");
		m_TimelineContents.Add(16, "Wednesday, November 2");
    }

    void ClearJournalSpread()
    {
        foreach (GameObject _item in m_CurrentSpreadContents)
        {
            // Destroy takes effect at the end of the frame; the list is cleared at once so no
            // clone is destroyed twice.
            Object.Destroy(_item);
        }
        m_CurrentSpreadContents.Clear();
    }

    /// <summary>
    /// Called with false before the page flip and with true after it. The bookmark and the whole
    /// journal always fade. The timeline controls also fade and stop taking clicks while hidden,
    /// and the profile controls fade only. EMansion controls are left as they are.
    /// </summary>
    void ControlFade(bool isInverse)
    {
        TweenFade _Fade = m_CanvasGroup.GetComponent<TweenFade>();
        TweenFade _BookMarkFade = m_BookMark.GetComponent<TweenFade>();
        if (m_CurrentTab == 0)
        {
            TweenFade _ControlsFade = m_JournalSectionControls[m_CurrentTab].GetComponent<TweenFade>();
            CanvasGroup _HeaderCG = m_JournalSectionControls[m_CurrentTab].GetComponent<CanvasGroup>();
            _ControlsFade.isInverse = isInverse;
            _ControlsFade.enabled = true;
            _HeaderCG.blocksRaycasts = isInverse;
        }
        else if (m_CurrentTab == 2)
        {
            TweenFade _ControlsFade = m_JournalSectionControls[m_CurrentTab].GetComponent<TweenFade>();
            _ControlsFade.isInverse = isInverse;
            _ControlsFade.enabled = true;
        }
        _BookMarkFade.isInverse = isInverse;
        _BookMarkFade.enabled = true;
        _Fade.isInverse = isInverse;
        _Fade.enabled = true;
    }

    public void OpenTimelineTab(int package)
    {
        // m_CurrentTab and m_CurrentPackage are stored so a later page turn can rebuild the same
        // package.
        m_CurrentTab = 0;
        m_CurrentPackage = package;
        OpenJournalPackage(JournalSections.Timeline, package);
    }

    public void OpenProfileTab(int package)
    {
        m_CurrentTab = 2;
        m_CurrentPackage = package;
        OpenJournalPackage(JournalSections.Profiles, package);
    }

    public void OpenEMansionTab(int package)
    {
        m_CurrentTab = 1;
        m_CurrentPackage = package;
        // Stores the argument as the current package but always opens package 0.
        OpenJournalPackage(JournalSections.EMansion, 0);
    }

    public void OpenJournalPackage(JournalSections tab, int package)
    {
        // Reloads the unlocked ids on every open and page turn, so the spread reflects entries
        // unlocked since the last one.
        m_UnlockedPages = GameUtility.GetGamePlayer().getUnlockedJournalData(tab);
        foreach(int key in m_UnlockedPages)
        {
            if (!m_TimelineUnlocked.ContainsKey(key))
                m_TimelineUnlocked.Add(key, false);
        }

        List<int> dayUnlockedPages = new List<int>();

        if (tab == JournalSections.Timeline)
        {

            // Keeps only the ids that belong to this day, in the data's page order. For example,
            // unlocked ids {3, 7, 12} and day pages 7, 8, 12 give {7, 12}.
            foreach (VNJournalPage _Pages in m_journalData.VNJournalTabs[(int)tab].VNJournalPackages[package].VNJournalPages)
            {
                if (m_UnlockedPages.Contains(_Pages.id))
                {
                    dayUnlockedPages.Add(_Pages.id);
                }
            }

            m_UnlockedPages = dayUnlockedPages;
        }
        // Runs again with the narrowed list, so the first-spread buttons match the day's own page
        // count.
        MinUnlockedChecker();

        OpenJournalPage(tab, package);
    }

    public void OpenJournalPage(JournalSections tab, int package)
    {

        // Runs before the display methods mark entries seen, so the markers show the state from
        // before this spread was drawn.
        SetNewIndicators();

        if (tab == JournalSections.EMansion)
        {
            bool _DisplayLeftPage = false;
            bool _DisplayRightPage = false;
            // With 4 unlocked entries and sets 0 to 5, positions 0 to 2 fill the left page and 3
            // fills the right. Positions 4 and 5 return false, but the right page flag stays true
            // because it is only assigned while still false.
            for (int i = 0; i < sets.Length; i++)
            {
                if (i > 2)
                {
                    if (_DisplayRightPage)
                        DisplayEMansionPageContent(JournalSides.Right, tab, package, sets[i]);
                    else
                        _DisplayRightPage = DisplayEMansionPageContent(JournalSides.Right, tab, package, sets[i]);
                }
                else
                {
                    if (_DisplayLeftPage)
                        DisplayEMansionPageContent(JournalSides.Left, tab, package, sets[i]);
                    else
                        _DisplayLeftPage = DisplayEMansionPageContent(JournalSides.Left, tab, package, sets[i]);
                }
            }
            // A page that got no entry shows the undiscovered text instead of staying blank.
            if(!_DisplayLeftPage)
                DisplayUndiscoveredEntry(JournalSides.Left);
            if (!_DisplayRightPage)
                DisplayUndiscoveredEntry(JournalSides.Right);
        }
        else if (tab == JournalSections.Profiles)
        {
            DisplayProfilePageContent(tab, package);
        }
        else
        {
            DisplayJournalPageContent(JournalSides.Left, tab, package, leftPage);
            DisplayJournalPageContent(JournalSides.Right, tab, package, rightPage);
        }
    }

    public void DisplayProfilePageContent(JournalSections tab, int package)
    {
        bool hasDisplayed = false;
        if (m_UnlockedPages.Count != 0)
        {    
            // Profiles are unlocked by package id, and the profile index passed in is compared
            // directly with those ids.
            if (m_UnlockedPages.Contains(package))
            {
                hasDisplayed = true;
                foreach (VNJournalPackage _Package in m_journalData.VNJournalTabs[(int)tab].VNJournalPackages)
                {
                    if (package == _Package.id)
                    {
                        // The profile is marked seen as a whole package, matching how
                        // SetNewIndicators checks profiles.
                        GameUtility.GetGamePlayer().SetNewJournalEntryAsSeen(package, (int)tab + 1);
                        foreach (VNJournalPage _Page in _Package.VNJournalPages)
                        {

                            switch (_Page.id)
                            {
                                // Page 1 fills the left page (portrait from item 1, name from the
                                // package, bio from item 0). Page 2 fills the right page
                                // (description from item 0, footprint image from item 1). Any
                                // other page id is ignored.
                                case 1:
                                    GameObject _Portrait = GameObject.Instantiate(m_ProfilePortrait);
                                    _Portrait.SetActive(true);
                                    _Portrait.transform.SetParent(m_JournalSides[0], false);
                                    _Portrait.GetComponent<Image>().sprite = Service.Get<AssetService>().GetSharedAsset(_Page.VNJournalItems[1].Value);
                                    m_CurrentSpreadContents.Add(_Portrait);

                                    GameObject _Name = GameObject.Instantiate(m_ProfileName);
                                    _Name.SetActive(true);
                                    _Name.transform.SetParent(m_JournalSides[0], false);
                                    _Name.GetComponent<Text>().text = _Package.name;
                                    m_CurrentSpreadContents.Add(_Name);

                                    GameObject _Bio = GameObject.Instantiate(m_ProfileBio);
                                    _Bio.SetActive(true);
                                    _Bio.transform.SetParent(m_JournalSides[0], false);
                                    _Bio.GetComponent<Text>().text = _Page.VNJournalItems[0].Value;
                                    m_CurrentSpreadContents.Add(_Bio);
                                    break;
                                case 2:
                                    GameObject _Desc = GameObject.Instantiate(m_ProfileDesc);
                                    _Desc.SetActive(true);
                                    _Desc.transform.SetParent(m_JournalSides[1], false);
                                    _Desc.GetComponent<Text>().text = _Page.VNJournalItems[0].Value;
                                    m_CurrentSpreadContents.Add(_Desc);

                                    GameObject _Footprint = GameObject.Instantiate(m_ProfileFoot);
                                    _Footprint.SetActive(true);
                                    _Footprint.transform.SetParent(m_JournalSides[1], false);
                                    _Footprint.GetComponent<Image>().sprite = Service.Get<AssetService>().GetSharedAsset(_Page.VNJournalItems[1].Value);
                                    m_CurrentSpreadContents.Add(_Footprint);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    }
                    
                }
            }
            // Only the left page gets the placeholder; the right page stays empty.
            if (hasDisplayed == false)
            {
                DisplayUndiscoveredEntry(JournalSides.Left);
            }
        }
        else
        {
            DisplayUndiscoveredEntry(JournalSides.Left);
        }
    }

    public bool DisplayEMansionPageContent(JournalSides position, JournalSections tab, int package, int page)
    {
        // Returns false when the position lies beyond the unlocked entries, so OpenJournalPage can
        // tell whether that side showed anything.
        if(page >= m_UnlockedPages.Count)
        {
            return false;
        }
        else
        foreach (VNJournalPage _Page in m_journalData.VNJournalTabs[(int)tab].VNJournalPackages[package].VNJournalPages)
        {
            if (m_UnlockedPages.Count != 0)
            {
                if (_Page.id == m_UnlockedPages[page])
                {
                    // Marking the entry seen here means it loses its "new" marker at the next
                    // SetNewIndicators call.
                    GameUtility.GetGamePlayer().SetNewJournalEntryAsSeen(_Page.id, (int)tab + 1);
                    // Instantiate container
                    GameObject _EmansContainer = GameObject.Instantiate(m_EMansionContainer);
                    _EmansContainer.SetActive(true);
                    _EmansContainer.transform.SetParent(m_JournalSides[(int)position], false);
                    m_CurrentSpreadContents.Add(_EmansContainer);
                    // Put in the item components
                    foreach (VNJournalItem _Item in _Page.VNJournalItems)
                    {
                        switch (_Item.type)
                        {
                            case 1:
                                GameObject _Text = GameObject.Instantiate(m_EMansionText);
                                _Text.SetActive(true);
                                // Items go inside the container rather than onto the page, so
                                // destroying the tracked container removes them too.
                                _Text.transform.SetParent(_EmansContainer.transform, false);
                                _Text.GetComponent<Text>().text = _Item.Value;
                                break;
                            case 2:
                                GameObject _Image = GameObject.Instantiate(m_EMansionImage);
                                _Image.SetActive(true);
                                _Image.transform.SetParent(_EmansContainer.transform, false);
                                _Image.GetComponent<Image>().sprite = Service.Get<AssetService>().GetSharedAsset(_Item.Value);
                                break;
                        }
                    }
                    break;
                }
            }
        }
        // Returns true whenever the position is in range, even if no page in the package had the
        // matching id.
        return true;
    }

    public void DisplayJournalPageContent(JournalSides position, JournalSections tab, int package, int page)
    {
        // For a position past the unlocked list, a header is added only when some of the day's
        // pages are still locked, and then the placeholder text. For example, with 3 of 4 pages
        // unlocked, spread 2 shows position 2 on the left, and position 3 on the right gets a
        // header and the placeholder.
        if(page == m_UnlockedPages.Count || page >= m_UnlockedPages.Count)
        {
            if (m_UnlockedPages.Count == m_journalData.VNJournalTabs[(int)tab].VNJournalPackages[package].VNJournalPages.Count)
            {
            }
            else
                CreateHeader(headerString, position, false);
            DisplayUndiscoveredEntry(position);
        }
        else
        foreach (VNJournalPage _Page in m_journalData.VNJournalTabs[(int)tab].VNJournalPackages[package].VNJournalPages)
        {
            if (m_UnlockedPages.Count != 0)
            {
                if (_Page.id == m_UnlockedPages[page])
                {

                    // The "new" flag is read before the next line marks the page seen, so the
                    // header marker still shows on this first viewing.
                    CreateHeader(headerString, position, GameUtility.GetGamePlayer().IsJournalEntryNew(_Page.id, (int)tab + 1));
                    GameUtility.GetGamePlayer().SetNewJournalEntryAsSeen(_Page.id, (int)tab + 1);
                    // The key always exists, because OpenJournalPackage added every unlocked id
                    // before this list was narrowed.
                    if (!m_TimelineUnlocked[_Page.id])
                    {
                        m_TimelineUnlocked[_Page.id] = true;
                    }
                    foreach (VNJournalItem _Item in _Page.VNJournalItems)
                    {
                        switch (_Item.type)
                        {
                            case 1:
                                GameObject _Text = GameObject.Instantiate(m_JournalContents[0]);
                                _Text.SetActive(true);
                                _Text.transform.SetParent(m_JournalSides[(int)position], false);
                                _Text.GetComponent<Text>().text = _Item.Value;
                                m_CurrentSpreadContents.Add(_Text);
                                break;
                            case 2:
                                GameObject _Image = GameObject.Instantiate(m_JournalImage);
                                _Image.SetActive(true);
                                // The sprite goes on the first Image found in the clone or its
                                // children, which can be a child of the root.
                                _Image.GetComponentInChildren<Image>().sprite = Service.Get<AssetService>().GetSharedAsset(_Item.Value);
                                _Image.transform.SetParent(m_JournalSides[(int)position], false);
                                m_CurrentSpreadContents.Add(_Image);
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                }
            }
        }
    }

	public void ResizeJournalContentRect(float adjustVal){
		// GetComponentsInChildren also returns the canvas group's own transform and deeper
		// descendants, and by default skips inactive objects; only direct children are changed.
		RectTransform[] _Rect = m_CanvasGroup.gameObject.GetComponentsInChildren<RectTransform> ();
		foreach (RectTransform _R in _Rect) {
			if (_R.gameObject.transform.parent == m_CanvasGroup.gameObject.transform) {
				// Sets the top edge offset from its anchor to adjustVal and keeps the right edge
				// unchanged.
				_R.offsetMax = new Vector2 (_R.offsetMax.x,  adjustVal);
				_R.offsetMax = new Vector2 (_R.offsetMax.x, adjustVal);
			}
		}
	}

    public void PageFlipControl(bool isInverse)
    {
        // Enabling the component starts the flip; reverse is used for turns back to an earlier
        // spread.
        m_PageFlip.GetComponent<UIFrameByFrameAnimation>().m_isReverse = isInverse;
        m_PageFlip.GetComponent<UIFrameByFrameAnimation>().enabled = true;
    }

    void DisplayUndiscoveredEntry(JournalSides position)
    {
        // Placeholder for a page position with no unlocked entry, tracked like every other clone
        // so the next redraw removes it.
        GameObject _Text = GameObject.Instantiate(m_JournalContents[0]);
        _Text.SetActive(true);
        _Text.transform.SetParent(m_JournalSides[(int)position], false);
        _Text.GetComponent<Text>().text = "Undiscovered journal entry...";
        m_CurrentSpreadContents.Add(_Text);
    }
}
