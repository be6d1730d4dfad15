/*
 * Plays an epilogue as a sequence of lines over a background image. Init loads the background
 * sprite by the item's asset name and starts both fade-ins. FinishAnimating, after the first fade,
 * starts entry zero; after a later fade it closes the top popup. Update polls input: a confirm
 * press moves m_currentTextIndex on, and NextCommandReceived types that entry or calls Close once
 * the list is used up. StartSentence resets the shared typing state and restarts the TextScroller
 * coroutine, which reveals text letter by letter, wraps lines by measuring a scratch Text and
 * turns [i]/[b] marker words into rich-text tags. FinishText builds the whole wrapped sentence at
 * once instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityExtensions;

public class EndingVN : MonoBehaviour
{
    /// <summary>
    /// Set by Init; NextCommandReceived indexes its VNEndingsText list with m_currentTextIndex, so
    /// Init must run before any advance.
    /// </summary>
    private VNEndingsItems m_EndingsData;

    [SerializeField]
    private Text m_VNNameTag;

    [SerializeField]
    private Image m_VNEndingBG;

    [SerializeField]
    private Text m_VNTextBox;
    /// <summary>
    /// Scratch Text used only for measuring: candidate text is written here and its preferred width
    /// is compared with m_sentenceTextboxWidth to decide line breaks.
    /// </summary>
    [SerializeField]
    private Text m_VNTextBoxTemporary;

    [SerializeField]
    private RectTransform m_VNScrollRectPosition;

    [SerializeField]
    private GameObject m_VNWholeTextBox;

    [SerializeField]
    private TweenFade m_BGFadeScript;
    [SerializeField]
    private TweenFade m_textBoxFadeScript;


    /// <summary>
    /// Raised with (false, "say") when typing runs out of words, and with (false, "question") from
    /// FinishText.
    /// </summary>
    public static BELRENEXAction FinishSentenceAction;
    

    private int m_currentLetterIndex;
    /// <summary>
    /// Words queued for typing, with "\n" before any word that would overflow; m_currentLetterIndex
    /// counts how many of its characters are already shown.
    /// </summary>
    private string m_sentenceToPrint;
    private int m_currentWordIndex;
    /// <summary>
    /// Count of tag characters before the insertion point; while a style is open, letters go in at
    /// m_tagIndex + m_currentLetterIndex, inside the empty pair. For "[b] hi [i] yo": [b] gives
    /// "&lt;b&gt;&lt;/b&gt;" and 3, "hi " fills to "&lt;b&gt;hi &lt;/b&gt;", [i] inserts
    /// "&lt;i&gt;&lt;/i&gt;" at 6 and makes 6, and "yo" lands at 9, giving "&lt;b&gt;hi
    /// &lt;i&gt;yo&lt;/i&gt;&lt;/b&gt;".
    /// </summary>
    private int m_tagIndex;
    private bool isItalized;
    private bool isBold;

    private string m_currentSentence;
    private string[] words;

    private float m_sentenceTextboxWidth; //Max length of Text Box

    private int m_currentTextIndex;

    private bool isAnimating;
    private bool isOpened;

    // Use this for initialization
    void Start ()
    {

    }

    // Update is called once per frame
    void Update ()
    {
        updateControls();
    }

    void Awake ()
    {

    }

    public void Init (VNEndingsItems epilogueItem)
    {
        m_EndingsData = epilogueItem;
        // Read once here; both wrapping paths compare against this cached width.
        m_sentenceTextboxWidth = m_VNTextBoxTemporary.rectTransform.rect.width;

        string assetName = m_EndingsData.GetAssetName();
        m_VNEndingBG.sprite = ObriTro.Service.Get<ObriTro.AssetService>().GetRegularAsset<Sprite>("cgepilogue", assetName);

        //Start fading open animation
        m_BGFadeScript.isInverse = false;
        m_BGFadeScript.enabled = true;
        m_textBoxFadeScript.isInverse = false;
        m_textBoxFadeScript.enabled = true;
        isAnimating = true;

    }

    public void StartSentence (string sentence, string name)
    {
        ChangeName(name);
        //Letters
        m_currentLetterIndex = 0;
        m_sentenceToPrint = string.Empty;

        //Tag + Words
        m_currentWordIndex = 0;
        m_tagIndex = 0;

        isItalized = false;
        isBold = false;

        m_currentSentence = sentence;
        // Markers are recognised only as whole space-separated words, e.g. "a [i] b [/i]".
        words = m_currentSentence.Split(' ');

        // Started by name so FinishText, and the next StartSentence, can stop it by the same name.
        StopCoroutine("TextScroller");
        StartCoroutine("TextScroller");

        //initialize
        m_VNScrollRectPosition.localPosition = new Vector2(m_VNScrollRectPosition.localPosition.x, 0);
    }

    IEnumerator TextScroller ()
    {
        
        //Show Words in sequence w/animation
        m_VNTextBox.text = m_sentenceToPrint;

        // Each pass waits the text-speed value from PlayerPrefs, read every pass so a changed
        // setting applies mid-line, then runs one or more steps; a step shows the next queued
        // letter or queues the next word.
        while (true)
        {
            float waitTime = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "TextSpeedValue");

            // Extra steps run while the last frame's length still covers waitTime. With a 0.033 s
            // frame and a 0.01 s wait, 0.023, 0.013 and 0.003 remain, giving three steps.
            float frameTime = Time.deltaTime;
            yield return new WaitForSeconds(waitTime);
                       
            do
            {
                if (m_currentLetterIndex < m_sentenceToPrint.Length)
                {
                    if (isItalized || isBold)
                        m_VNTextBox.text = m_VNTextBox.text.Insert(m_tagIndex + m_currentLetterIndex, m_sentenceToPrint[m_currentLetterIndex].ToString());
                    else
                        m_VNTextBox.text += m_sentenceToPrint[m_currentLetterIndex];
                    m_currentLetterIndex++;
                }
                else
                {
                  
                    //Process Words
                    if (m_currentWordIndex >= words.Length)
                    {
                        //Last Word
                        FinishSentenceAction.InvokeEvent(false, "say");
                        yield break;
                    }

                    bool isExcess = false;

                    // ProcessTags consumes a marker and moves m_currentWordIndex past it; the
                    // check below then skips, so the following word is handled on the next step.
                    ProcessTags(words[m_currentWordIndex]);

                    if (m_currentWordIndex < words.Length && words[m_currentWordIndex] != "[b]" && words[m_currentWordIndex] != "[i]" && words[m_currentWordIndex] != "[/b]" && words[m_currentWordIndex] != "[/i]")
                    {
                        m_VNTextBoxTemporary.text = m_VNTextBox.text + words[m_currentWordIndex] + " ";
                        // Measures the shown text plus the candidate word; if that is wider than
                        // the box, a line break is queued before the word.
                        if (LayoutUtility.GetPreferredWidth(m_VNTextBoxTemporary.rectTransform) > m_sentenceTextboxWidth)
                        {
                            isExcess = true;
                        }

                        if (isExcess)
                        {
                            m_sentenceToPrint += "\n";
                        }
                        m_sentenceToPrint += words[m_currentWordIndex];
                        m_sentenceToPrint += " ";
                        m_currentWordIndex++;
                    }                    
                }

                frameTime -= waitTime;
            } while (frameTime >= waitTime);
        }
    }

    /// <summary>
    /// An opening marker adds an empty tag pair, nested at the insertion point when the other style
    /// is open. A closing marker counts only while its style is open and moves m_tagIndex past the
    /// closing tag; 3 and 4 are the lengths of "&lt;i&gt;" and "&lt;/i&gt;".
    /// </summary>
    void ProcessTags (string word)
    {
        if (word == "[i]")
        {
            if (isBold)
                m_VNTextBox.text = m_VNTextBox.text.Insert(m_tagIndex + m_currentLetterIndex, "<i></i>");
            else
                m_VNTextBox.text += "<i></i>";

            isItalized = true;
            m_currentWordIndex++;
            m_tagIndex += 3;
        }

        if (word == "[b]")
        {
            if (isItalized)
                m_VNTextBox.text = m_VNTextBox.text.Insert(m_tagIndex + m_currentLetterIndex, "<b></b>");
            else
                m_VNTextBox.text += "<b></b>";

            isBold = true;
            m_currentWordIndex++;
            m_tagIndex += 3;
        }

        if (isItalized && word == "[/i]")
        {
            isItalized = false;
            m_tagIndex += 4;
            m_currentWordIndex++;
        }

        if (isBold && word == "[/b]")
        {
            isBold = false;
            m_tagIndex += 4;
            m_currentWordIndex++;
        }
    }

    /// <summary>
    /// Skips the typing animation: it stops TextScroller, re-splits the given sentence, resets word
    /// and style state, shows the complete wrapped text and then raises FinishSentenceAction.
    /// </summary>
    public void FinishText (string sentence)
    {
        StopCoroutine("TextScroller");
        m_currentWordIndex = 0;
        words = sentence.Split(' ');
        m_sentenceToPrint = string.Empty;
        isItalized = false;
        isBold = false;

        m_tagIndex = 0;
        m_VNTextBox.text = GetCurrentSentence();
        FinishSentenceAction.InvokeEvent(false, "question");
        return;
    }

    /// <summary>
    /// Builds the full sentence in one pass, writing markers straight as tags and wrapping by
    /// measuring sentenceToCheck, which holds only words and line breaks.
    /// </summary>
    string GetCurrentSentence ()
    {
        string sentenceToCheck = string.Empty;
        string originalText = m_VNTextBox.text;
        string realSentenceToReturn = string.Empty;
        for (int n = 0; n < words.Length; n++)
        {
            bool isExcess = false;
            if (words[n] == "[i]")
            {
                realSentenceToReturn += "<i>";
                // Steps to the word after the marker; if that word is also a marker, the n-- below
                // returns to it so the loop's n++ handles it next.
                n++;
            }
            else if (words[n] == "[/i]")
            {
                realSentenceToReturn += "</i>";
                n++;
            }
            else if (words[n] == "[b]")
            {
                realSentenceToReturn += "<b>";
                n++;
            }
            else if (words[n] == "[/b]")
            {
                realSentenceToReturn += "</b>";
                n++;
            }

            if (n < words.Length)
            {
                if (words[n] != "[b]" && words[n] != "[i]" && words[n] != "[/b]" && words[n] != "[/i]")
                {
                    m_VNTextBoxTemporary.text = sentenceToCheck + words[n] + " ";
                    if (LayoutUtility.GetPreferredWidth(m_VNTextBoxTemporary.rectTransform) > m_sentenceTextboxWidth)
                    {
                        isExcess = true;
                    }

                    if (isExcess)
                    {
                        realSentenceToReturn += "\n";
                        sentenceToCheck += "\n";
                    }
                    realSentenceToReturn += words[n];
                    realSentenceToReturn += " ";

                    sentenceToCheck += words[n];
                    sentenceToCheck += " ";
                }
                else
                {
                    n--;//be called at the next index
                }
            }            
        }
        m_VNTextBox.text = originalText;
        return realSentenceToReturn;
    }

    public void EmptyText ()
    {        
        m_VNTextBox.text = string.Empty;
    }

    public void ToggleUI (bool On)
    {
        if (m_VNWholeTextBox.activeSelf == On)
        {
            return;
        }
        m_VNWholeTextBox.SetActive(On);
    }

    public bool isUIActive ()
    {
        return m_VNWholeTextBox.activeSelf;
    }

    public void ChangeName (string VNName)
    {
        // Leaves the tag alone while it already reads as this object's name in upper case.
        if (gameObject.name.ToUpper() == m_VNNameTag.text)
        {
            return;
        }
        if (VNName == "None")
        {
            m_VNNameTag.text = string.Empty;
        }
        else
        {
            m_VNNameTag.text = VNName.ToUpper();
        }
    }

    public void NextCommandReceived ()
    {


        // Once the index passes the last entry, the ending closes instead of starting a line.
        if (m_currentTextIndex > m_EndingsData.VNEndingsText.Count - 1)
        {
            Close();
            return;
        }

        StartSentence(m_EndingsData.VNEndingsText[m_currentTextIndex].VNText, m_EndingsData.VNEndingsText[m_currentTextIndex].Name);
    }


    public void updateControls()
    {
        // Checks run in order: advance, Escape, hide toggle, reshow. A left click while the box is
        // hidden also passes this first check, so it both advances and reshows.
        if (!isAnimating && (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetMouseButtonDown(0)))
        {
            // Advances to the next entry on every press outside a fade, even while the current
            // line is still typing.
            m_currentTextIndex++;
            NextCommandReceived();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
            return;
        }

        if (Input.GetMouseButtonDown(2) || Input.GetKeyDown(KeyCode.H))
        {
            ToggleUI(!isUIActive());
            return;
        }

        if (!isUIActive() && Input.GetMouseButtonDown(0))
        {
            ToggleUI(true);
            return;
        }
    }

    public void Close()
    {
        //End animation
        StartSentence(string.Empty, string.Empty);

        m_BGFadeScript.isInverse = true;
        m_BGFadeScript.enabled = true;
        m_textBoxFadeScript.isInverse = true;
        m_textBoxFadeScript.enabled = true;
        // Blocks the advance keys until FinishAnimating runs.
        isAnimating = true;
    }

    /// <summary>
    /// Marks the ending opened, so only the first call starts entry zero and every later call
    /// closes the top popup.
    /// </summary>
    public void FinishAnimating ()
    {
        isAnimating = false;

        if (isOpened)
        {
            ObriTro.Service.Get<PopupService>().CloseTopestPopup();
        }
        else
        {
            NextCommandReceived();
        }
        isOpened = true;
    }
}
