/*
 * Builds a scrolling credits screen from credits data and ends it with a callback. Init starts the
 * theme music and, after an optional fade, OnStart fills the contents between two blank spacers;
 * ScrollPanel then moves the panel for about the clip's length. Either the scroll finishing or a
 * click or Escape after three seconds runs HandleEnd, which fades in once and calls CloseCredits
 * to report whether the scroll completed and close the top popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsController : MonoBehaviour {

    public Transform m_ContentsParent;
    public GameObject m_FullBlankSpace;
    public GameObject m_HalfBlankSpace;
    public GameObject m_QuarterBlankSpace;
    public GameObject m_MainHeader;
    public GameObject m_SubHeader;
    public GameObject m_Format1;
    public GameObject m_Format2;
    public GameObject m_Format3;
    public GameObject m_Format4;
    /// <summary>
    /// Used as a running timer for the skip delay, counting up from its inspector value.
    /// </summary>
    public float m_minimumCreditTime;

    [SerializeField]
    private Image m_backGround;
    [SerializeField]
    public GameObject m_CreditsPanel;
    VNCreditsData m_CreditsData;

    /// <summary>
    /// Spacers placed first and last in the contents; their positions give the scroll distance.
    /// </summary>
    GameObject blank1;
    GameObject blank2;

    Vector3 pos1;
    Vector3 pos2;

    float m_CreditsBGMLength;

    bool fromExtras;

    bool didCompleteCreditsView; //did auto scroll complete

    bool m_isEnding; //closing fade started; ends the credits once

    BELRENEXAction m_OnEnd;
    
    RotationPingPongScript m_RotationPingPongScript;

    /// <summary>
    /// OnEnd receives whether the scroll ran to its end. From extras, the background starts
    /// transparent and the contents are built only once the fade-in finishes; otherwise they are
    /// built at once. The theme starts in both cases.
    /// </summary>
    public void Init(BELRENEXAction OnEnd, bool isFromExtras)
    {
        m_OnEnd = OnEnd;
        if (isFromExtras)
        {
            fromExtras = true;
            m_backGround.color = new Color(255, 255, 255, 0);
            ObriTro.Service.Get<PopupService>().FadeIn(1, new BELRENEXAction(OnStart));
        }
        else
        {
            OnStart(new object[]{});
        }
        ObriTro.Service.Get<SoundService>().playBGM("EDThemeFull");
    }

    private void OnStart(object[] param)
    {
        // Builds in order: top spacer, every header with its content, bottom spacer; the scroll
        // distance depends on the spacers staying first and last.
        m_CreditsData = GameUtility.GetCreditsData();
        m_backGround.color = new Color(255, 255, 255, 255);
        blank1 = Instantiate(m_FullBlankSpace);
        blank1.transform.SetParent(m_ContentsParent, false);
        AddMainHeader();
        blank2 = Instantiate(m_FullBlankSpace);
        blank2.transform.SetParent(m_ContentsParent, false);
        // Scrolling starts only after the fade-out finishes, and the clip length is read at that
        // point.
        ObriTro.Service.Get<PopupService>().FadeOut(1, new BELRENEXAction(ScrollPanel));
    }

    void Update()
    {
        // Until the counter reaches 3, input is ignored; after that a left click or Escape ends
        // the credits.
        if (m_minimumCreditTime < 3)
        {
            m_minimumCreditTime += Time.deltaTime;
            return;
        }
        
        if (Input.GetKeyDown(KeyCode.Escape) ||
            Input.GetMouseButtonDown(0)) {
            HandleEnd ();
        }


    }

    private void ScrollPanel(object[] param)
    {
        // The scroll lasts two seconds less than the playing clip, so for a 180 second track it
        // runs 178 seconds.
        m_CreditsBGMLength = ObriTro.Service.Get<SoundService>().getAudioSource.clip.length - 2.0f;
        
        // With a bottom-center pivot, the position read next is taken at the bottom spacer's
        // pivot.
        blank2.GetComponent<RectTransform>().pivot = new Vector2(.5f, 0f);
        
        pos1 = blank1.GetComponent<RectTransform>().position;
        pos2 = blank2.GetComponent<RectTransform>().position;
        Vector3 _posEnd = pos1;
        // The target y is the vertical distance between the two spacers: with pos1.y 500 and
        // pos2.y -3000 the panel moves to y 3500, keeping pos1's x and z.
        _posEnd.y = (pos1.y - pos2.y) * (1.0f);
        // iTween sends HandleCompleteEnd to this object by name when the move finishes, so that
        // method must keep its name.
        iTween.MoveTo(m_CreditsPanel, iTween.Hash(
                            "position", _posEnd,
                            "time", m_CreditsBGMLength,
                            "easetype", iTween.EaseType.linear,
                            "oncompletetarget", this.gameObject,
                            "oncomplete", "HandleCompleteEnd"
                        ));
    }

    public void HandleCompleteEnd()
    {
        // A scroll that ends after a skip has started the close is still a skip.
        if (m_isEnding) return;
        // Set only when the scroll ran out before any skip, so CloseCredits reports a full view.
        didCompleteCreditsView = true;
        HandleEnd();
    }

    public void HandleEnd() {
        // The guard lets only the first of a skip and the scroll's end start the fade, so
        // CloseCredits runs once.
        if (m_isEnding) return;
        m_isEnding = true;
        ObriTro.Service.Get<PopupService>().FadeIn(1, new BELRENEXAction(CloseCredits));
    }

    public void CloseCredits(object[] param)
    {
        // The callback runs before the popup is closed, and the screen fades back out afterward.
        m_OnEnd(didCompleteCreditsView);
        ObriTro.Service.Get<PopupService>().CloseTopestPopup();
        ObriTro.Service.Get<PopupService>().FadeOut(1, null);

    }

    private void AddMainHeader()
    {
        // creditNum counts main headers from 1 so the last one can be recognised.
        int creditNum = 1;
        foreach (VNCreditsMainHeader mainHeader in m_CreditsData.VNCreditsMainHeader)
        {
            // An empty name adds no header object, but its subheaders are still built.
            if (mainHeader.name != string.Empty)
            {
                GameObject _mainHeader = Instantiate(m_MainHeader);
                _mainHeader.transform.SetParent(m_ContentsParent, false);
                _mainHeader.GetComponentInChildren<Text>().text = mainHeader.name;
            }
            AddSubHeader(mainHeader);
            // Reads the last subheader by index, so each main header needs at least one. A
            // trailing quarter spacer is added unless that subheader is backers, which add their
            // own, or logos.
            if (mainHeader.VNCreditsSubHeader[mainHeader.VNCreditsSubHeader.Count - 1].format != "3" &&
                mainHeader.VNCreditsSubHeader[mainHeader.VNCreditsSubHeader.Count - 1].format != "4")
            {
                if (creditNum == m_CreditsData.VNCreditsMainHeader.Count)
                {
                    GameObject _blankSpace = Instantiate(m_QuarterBlankSpace);
                    _blankSpace.transform.SetParent(m_ContentsParent, false);
                }
                else
                {
                    GameObject _blankSpace = Instantiate(m_QuarterBlankSpace);
                    _blankSpace.transform.SetParent(m_ContentsParent, false);
                }

            }
            creditNum++;
        }
    }

    private void AddSubHeader(VNCreditsMainHeader mainHeader)
    {
        foreach (VNCreditsSubHeader subHeader in mainHeader.VNCreditsSubHeader)
        {
            if (subHeader.name != string.Empty)
            {
                GameObject _subHeader = Instantiate(m_SubHeader);
                _subHeader.transform.SetParent(m_ContentsParent, false);
                _subHeader.GetComponentInChildren<Text>().enabled = true;
                _subHeader.GetComponentInChildren<Text>().text = subHeader.name;
            }
            AddContent(subHeader);
        }

    }

    private void AddContent(VNCreditsSubHeader subHeader)
    {
        switch (subHeader.format)
        {
            case "1":   //TEXTS
                foreach (VNCreditsText text in subHeader.VNCreditsText)
                {
                    GameObject _content = Instantiate(m_Format1);
                    _content.transform.SetParent(m_ContentsParent, false);
                    _content.GetComponentInChildren<Text>().enabled = true;
                    _content.GetComponentInChildren<Text>().text = text.Value;
                }
                break;

            case "2":   //ROLES/NAMES
                // Counts added spacers; one follows a role only while the counter is below the
                // role count. With three left-aligned roles, spacers follow the first two; since
                // the counter rises only when a spacer is added, with roles right, left, left they
                // follow the second and third.
                int _blankSpaceNum = 1;
                foreach (VNCreditsRole role in subHeader.VNCreditsRole)
                {
                    bool _overrideFlag = false;
                    GameObject _content = Instantiate(m_Format2);
                    _content.transform.SetParent(m_ContentsParent, false);
                    _content.GetComponentInChildren<Text>().enabled = true;
                    _content.GetComponent<CreditsRoleContent>().RoleText.text = role.name;

                    // Alignment is set on the layout group of the first Text's parent; a
                    // right-aligned role suppresses its trailing spacer, and other values keep the
                    // prefab's alignment.
                    switch (role.alignment)
                    {
                        //MAKE ROLE LEFT
                        case "right":
                            _content.GetComponentInChildren<Text>().transform.parent.gameObject.GetComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.UpperRight;
                            _overrideFlag = true;
                            break;
                        //MAKE ROLE CENTER
                        case "center":
                            _content.GetComponentInChildren<Text>().transform.parent.gameObject.GetComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.UpperCenter; //center alignment
                            _content.GetComponentInChildren<Text>().transform.parent.gameObject.GetComponent<VerticalLayoutGroup>().padding.right = 0;
                            _overrideFlag = false;
                            break;
                    }

                    foreach (VNCreditsText roleName in role.VNCreditsText)
                    {
                        // Each name clones the entry's name template into its name parent; the
                        // clone is activated explicitly.
                        GameObject _match = Instantiate(_content.GetComponent<CreditsRoleContent>().NameText);
                        _match.gameObject.transform.SetParent(_content.GetComponent<CreditsRoleContent>().NameParent.transform, false);
                        _match.SetActive(true);
                        _match.GetComponentInChildren<Text>().text = roleName.Value;
                    }
                    if (!_overrideFlag && (_blankSpaceNum < subHeader.VNCreditsRole.Count))
                    {
                        GameObject _blankSpace = Instantiate(m_QuarterBlankSpace);
                        _blankSpace.transform.SetParent(m_ContentsParent, false);
                        _blankSpaceNum++;
                    }
                }
                break;

            case "3":   //BACKERS
                // Backer names go round-robin into three columns: entries 1, 2 and 3 fill columns
                // 1, 2 and 3, and entry 4 returns to column 1.
                int _textNum = 1;
                GameObject _holderObject = Instantiate(m_Format3);
                _holderObject.transform.SetParent(m_ContentsParent, false);
                foreach (VNCreditsText text in subHeader.VNCreditsText)
                {
                    GameObject _text = Instantiate(_holderObject.GetComponent<CreditsBackersContents>().TextObject);
                    switch (_textNum)
                    {
                        case 1:
                            _text.transform.SetParent(_holderObject.GetComponent<CreditsBackersContents>().Column1.transform, false);
                            _textNum++;
                            break;
                        case 2:
                            _text.transform.SetParent(_holderObject.GetComponent<CreditsBackersContents>().Column2.transform, false);
                            _textNum++;
                            break;
                        case 3:
                            _text.transform.SetParent(_holderObject.GetComponent<CreditsBackersContents>().Column3.transform, false);
                            _textNum = 1;
                            break;
                    }
                    _text.SetActive(true);
                    _text.GetComponentInChildren<Text>().text = text.Value;
                }
                // Backers always end with a quarter spacer, which is why the main header adds none
                // after them.
                GameObject _backersBlankSpace = Instantiate(m_QuarterBlankSpace);
                _backersBlankSpace.transform.SetParent(m_ContentsParent, false);
                break;

            case "4":   //LOGOS
                GameObject _holderObject2 = Instantiate(m_Format4);
                _holderObject2.transform.SetParent(m_ContentsParent, false);
                foreach (VNCreditsRow row in subHeader.VNCreditsRow)
                {
                    GameObject _row = Instantiate(_holderObject2.GetComponent<CreditsImages>().Row);
                    _row.SetActive(true);
                    _row.transform.SetParent(_holderObject2.transform, false);
                    foreach (VNCreditsText logo in row.VNCreditsText)
                    {
                        GameObject _logo = Instantiate(_holderObject2.GetComponent<CreditsImages>().Logo);
                        _logo.SetActive(true);
                        _logo.transform.SetParent(_row.transform, false);
                        // Each logo's sprite is looked up by its text value as a shared asset
                        // name.
                        _logo.GetComponent<Image>().sprite = ObriTro.Service.Get<ObriTro.AssetService>().GetSharedAsset(logo.Value);
                    }
                }
                break;
        }
    }
}
