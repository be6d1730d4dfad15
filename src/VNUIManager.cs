/*
 * Runs the visual-novel screen. It types dialogue into the text box one letter at a time, with
 * inline [i]/[b] markup, and keeps the background and a keyed set of character objects on screen.
 * Script commands arrive through the public methods. StartSentence feeds the TextScroller
 * coroutine; the line then either finishes on its own or FinishText completes it early, and both
 * paths signal the static FinishSentenceAction. Init must run before characters are added, and
 * m_currentPopupScreen is the single state that changePopupScreen reads and guards so that only
 * one menu is open. The opening credits, video and promo banner return control through callbacks
 * that restore the UI and start the chapter fade, or leave the game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityStandardAssets.ImageEffects;
using UnityExtensions;
using ObriTro;
using System.IO;

public class VNUIManager : MonoBehaviour
{
    /// <summary>
    /// Which menu popup is open. NONE means no popup is open, and changePopupScreen lets only one
    /// be open at a time.
    /// </summary>
    public enum VNPopupScreen
    {
        NONE,
        SAVE,
        LOAD,
        OPTIONS,
        BRANCH_TREE,
        JOURNAL,
        EXIT_GAME,
        RELATIONSHIP,
        CONTROLS,
        BACKLOG
    }

    [SerializeField]
    private GameObject m_VNJournal;
    [SerializeField]
    private BranchTreeController m_VNBranchTree;
    [SerializeField]
    private VNBacklogText m_backlog;
    [SerializeField]
    private VNFocusObjectScript m_VNFocusObject;
    [SerializeField]
    private BlurOptimized m_cameraBlurScript;

    //sentence printing
    private int m_currentLetterIndex;
    /// <summary>
    /// Number of tag characters in TextBox.text that sit before the current insertion point. Each
    /// letter shown while a tag is open is inserted at m_tagIndex + m_currentLetterIndex.
    /// </summary>
    private int m_tagIndex;
    /// <summary>
    /// Set while an [i] pair is open. While this or isBold is set, letters are inserted inside the
    /// already written empty tag pair instead of appended to the end.
    /// </summary>
    private bool isItalized;
    private bool isBold;
    /// <summary>
    /// The sentence split on single spaces, with each tag as its own entry. A tag joined to a word,
    /// such as "[i]word", matches no tag and is printed as plain text.
    /// </summary>
    private string[] words;
    private float m_sentenceTextboxWidth;
    private string m_currentSentence;
    private string m_sentenceToPrint; // output from setting the sentence to the current box width
    private int m_currentWordIndex; // current word index vs current sentence

    //to instantiate character clones
    public Dictionary<string, VNCharacterControl> m_CharDictionary;
    private Dictionary<string, string> m_CharPortrait;//store name and emotion name for backlogging
    private int m_charAddCounter = 1; // to prevent full block effect (50% block to blur when adding character)

    //current on screen objects
    private VNBackgroundControl m_VNSpriteBG;
    private GameObject m_VNQuestionCanvas;
    private GameObject m_EndChapterShopObject;

    /// <summary>
    /// Static, so it is shared by all instances. It is invoked when a line finishes typing, is
    /// completed early, or the visual cue ends, with "say", "question" or "visualcues" as its
    /// second argument.
    /// </summary>
    public static BELRENEXAction FinishSentenceAction;

    private string m_currentSpeaker;
    private string m_portraitName;
    private string m_portraitEmotion;
    /// <summary>
    /// Character whose mouth animation is running, kept so StopTalking can halt it. It is set only
    /// when charTalkInternal finds the key.
    /// </summary>
    private VNCharacterControl m_currentTalkingChar;
    /// <summary>
    /// Handle returned by PopupService for the current quick-time event, used by SkipQuickTime to
    /// end it.
    /// </summary>
    private VNQuicktimeEventControl m_quickTimeObject;

    [DllImport("__Internal")]
    private static extern void CustomScreenshotCall(string url);

    /// <summary>
    /// Public, but changes should go through changePopupScreen so the matching open and close code
    /// runs.
    /// </summary>
    public VNPopupScreen m_currentPopupScreen;

    public static GameObject m_CurrentQuestionCanvas;

    public void Init()
    {
        // Must run before CharAdd, which adds to this dictionary. DestroyAllCharacters tolerates a
        // null dictionary, but the Char* commands call ContainsKey on it directly.
        m_CharDictionary = new Dictionary<string, VNCharacterControl>();
        m_sentenceTextboxWidth = VNManager.Instance.vnDialogController.TextBoxTemporary.rectTransform.rect.width;
    }


    void Update()
    {
    }

    void Awake()
    {
        // Registers this manager with the game player as soon as the object wakes. The next-line
        // cue starts hidden until a sentence finishes.
        GameUtility.GetGamePlayer().m_vnuiManager = this;
        VNManager.Instance.vnSideBarScript.NextLineQue.SetActive(false);
    }

    public void StartSentence(string sentence, string name)
    {
        ChangeName(name);
        // Resets all typing state so a new sentence never inherits the letter position, tag offset
        // or open-tag flags of the previous one.
        m_currentLetterIndex = 0;
        m_sentenceToPrint = string.Empty;
        m_currentWordIndex = 0;
        m_tagIndex = 0;
        isItalized = false;
        isBold = false;

        m_currentSentence = sentence;
        words = m_currentSentence.Split(' ');

        // Started by name so FinishText can stop it with StopCoroutine("TextScroller"). A
        // coroutine started from a string can only be stopped by the string overload.
        StartCoroutine("TextScroller");
        VNManager.Instance.vnSideBarScript.NextLineQue.SetActive(false);
        // Scrolls the dialogue back to the top for the new line.
        VNManager.Instance.vnDialogController.ScrollRect.localPosition = new Vector2(VNManager.Instance.vnDialogController.ScrollRect.localPosition.x, 0);
    }

    IEnumerator TextScroller()
    {
        // The box starts empty because StartSentence has just cleared m_sentenceToPrint.
        VNManager.Instance.vnDialogController.TextBox.text = m_sentenceToPrint;

        while (true)
        {
            // Read on every cycle, so changing the text speed option takes effect mid-sentence.
            // PlayerPrefs.GetFloat returns 0 when the key is missing.
            float waitTime = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "TextSpeedValue");
            // Taken before the wait. The do-while then spends this frame time in waitTime slices
            // so slow frames keep pace. Example: deltaTime 0.016 and waitTime 0.005 run three
            // steps, since 0.016, 0.011 and 0.006 are all at least 0.005 and 0.001 stops the loop.
            // With waitTime 0 the frame time never shrinks, so the whole sentence prints in one
            // pass.
            float frameTime = Time.deltaTime;

            yield return new WaitForSeconds(waitTime);

            do
            {
                // Each step either reveals one letter of the text already queued in
                // m_sentenceToPrint or, once caught up, queues the next word.
                if (m_currentLetterIndex < m_sentenceToPrint.Length)
                {
                    // Inside an open tag pair the box ends with closing tags, so the letter goes
                    // before them. Example: after "Hi " and [i] the box holds "Hi <i></i>" with
                    // m_tagIndex 3 and letter index 3, so the next letter lands at 6, between
                    // "<i>" and "</i>".
                    if (isItalized || isBold)
                    {
                        VNManager.Instance.vnDialogController.TextBox.text = VNManager.Instance.vnDialogController.TextBox.text.Insert(m_tagIndex + m_currentLetterIndex, m_sentenceToPrint[m_currentLetterIndex] + "");
                    }
                    else
                    {
                        VNManager.Instance.vnDialogController.TextBox.text += m_sentenceToPrint[m_currentLetterIndex];
                    }
                    m_currentLetterIndex++;
                }
                else
                {
                    // Every word is queued and shown, so the coroutine reports completion, shows
                    // the next-line cue and stops.
                    if (m_currentWordIndex >= words.Length)
                    {
                        FinishSentenceAction.InvokeEvent(false,"say");
                        VNManager.Instance.vnSideBarScript.NextLineQue.SetActive(true);
                        yield break;
                    }

                    // A tag word writes its markup and advances m_currentWordIndex itself, so the
                    // check below sees the word after the tag.
                    ProcessTags(words[m_currentWordIndex]);

                    // Checked again because ProcessTags may have moved past the last word or onto
                    // another tag. A following tag is left for the next step, while a tag and the
                    // plain word after it are handled in the same step.
                    if (m_currentWordIndex < words.Length && words[m_currentWordIndex] != "[b]" && words[m_currentWordIndex] != "[i]" && words[m_currentWordIndex] != "[/b]" && words[m_currentWordIndex] != "[/i]")
                    {
                        // The measuring text box receives the shown text plus the next word.
                        VNManager.Instance.vnDialogController.TextBoxTemporary.text = VNManager.Instance.vnDialogController.TextBox.text + words[m_currentWordIndex] + " ";

                        
                        // Only plain words are added here. Letters are copied from this string one
                        // at a time, so it never holds markup and its indices match
                        // m_currentLetterIndex.
                        m_sentenceToPrint += words[m_currentWordIndex];
                        m_sentenceToPrint += " ";

                        m_currentWordIndex++;
                    }
                }
                // Spends one waitTime slice of this frame's time; the loop continues while at
                // least one more slice fits.
                frameTime -= waitTime;
            }
            while (frameTime >= waitTime);
        }
    }

    /*
     * Process Tags for Italic and Bold
     * [i] or [/i] to open and close italic tag on a sentence
     * [b] or [/b] to open and close bold tag on the sentence
     * but to print lines character to character, we remove these stands alone tags. 
     * 
     * As a result, we introduced a tag offset, which is number of inserted characters in textbox.text line
     * [i] + [/i] = 3 + 4 --> +7
     * [b] + [/b] = 3 + 4 --> +7
     * 
     * When we add characters to the gameobject, the tag offset will help us by moving us to the correct position in character to character textbox addition
     * As a result of this even on a half printed textbox sentence, if there is an error caused by tags being left opened, the error will be 
     * carried out to the end of the sentence once the correct tags are closed. Thus, this is not fatal for the player
     */ 
    void ProcessTags(string word)
    {
        // Only exact tag words count. An empty word, which doubled spaces produce, or any word not
        // starting with '[' is left as plain text.
        if (string.IsNullOrEmpty(word) || word[0] != '[')
            return;

        if (word == "[i]")
        {
            // While bold is open the box ends with "</b>". The italic pair is therefore inserted
            // at the insertion point, inside the bold pair, rather than appended after it.
            if (isBold)
            {
                VNManager.Instance.vnDialogController.TextBox.text = VNManager.Instance.vnDialogController.TextBox.text.Insert(m_tagIndex + m_currentLetterIndex, "<i></i>");
            }
            else
            {
                VNManager.Instance.vnDialogController.TextBox.text += "<i></i>";
            }
            isItalized = true;
            m_currentWordIndex++;
            // Moves the insertion point past "<i>", so later letters land between the new pair.
            m_tagIndex += 3;
        }
        else if (word == "[b]")
        {
            // As for "[i]", with the bold pair going inside an open italic pair.
            if (isItalized)
            {
                VNManager.Instance.vnDialogController.TextBox.text = VNManager.Instance.vnDialogController.TextBox.text.Insert(m_tagIndex + m_currentLetterIndex, "<b></b>");
            }
            else
            {
                VNManager.Instance.vnDialogController.TextBox.text += "<b></b>";
            }
            isBold = true;
            m_currentWordIndex++;
            m_tagIndex += 3;
        }
        else if (word == "[/i]")
        {
            // A close without a matching open is only logged. The flag is still cleared and the
            // offset still moves past the "</i>" that the opening tag already wrote.
            if (!isItalized)
                D.Error("ERROR TRYING TO CLOSE AN ITALIZED LINE WITHOUT STARTING IT");

            isItalized = false;

            m_tagIndex += 4;
            m_currentWordIndex++;
        }
        else if (word == "[/b]")
        {
            // Handled like "[/i]", but for the bold flag.
            if (!isBold)
                D.Error("ERROR TRYING TO CLOSE AN BOLD LINE WITHOUT STARTING IT");
            isBold = false;
            m_tagIndex += 4;
            m_currentWordIndex++;
        }
    }

    public void FinishText(string sentence){
        // Shows the whole line at once. The typing coroutine is stopped, the tag state is reset,
        // and the full sentence is rebuilt with markup from the new word list.
        StopCoroutine("TextScroller");
        m_currentWordIndex = 0;
        words = sentence.Split(' ');
        m_sentenceToPrint = string.Empty;
        isItalized = false;
        isBold = false;
        m_tagIndex = 0;

        VNManager.Instance.vnDialogController.TextBox.text = GetCurrentSentence();
        // Reported with "question", whereas TextScroller reports its own ending with "say".
        FinishSentenceAction.InvokeEvent(false,"question");
        VNManager.Instance.vnSideBarScript.NextLineQue.SetActive(true);
    }

    private string GetCurrentSentence()
    {
        // Converts the word list to rich text: each tag word becomes its angle-bracket tag and
        // every other word is followed by a space. After a tag the index steps to the next word,
        // and if that word is also a tag, i-- lets the loop's i++ revisit it. Example: ["[i]",
        // "[b]", "Hi"] gives "<i><b>Hi ".
        string plainText = string.Empty;
        // Saved and written back at the end, so TextBox is left as it was on entry. Only
        // TextBoxTemporary changes here.
        string shownText = VNManager.Instance.vnDialogController.TextBox.text;
        string markedUpSentence = string.Empty;
        for (int i = 0; i < words.Length; i++)
        {
            if (words[i] == "[i]")
            {
                markedUpSentence += "<i>";
                i++;
            }
            else if (words[i] == "[/i]")
            {
                markedUpSentence += "</i>";
                i++;
            }
            else if (words[i] == "[b]")
            {
                markedUpSentence += "<b>";
                i++;
            }
            else if (words[i] == "[/b]")
            {
                markedUpSentence += "</b>";
                i++;
            }
            if (i < words.Length)
            {
                if (words[i] != "[b]" && words[i] != "[i]" && words[i] != "[/b]" && words[i] != "[/i]")
                {
                    // The measuring box holds the plain sentence built so far.
                    VNManager.Instance.vnDialogController.TextBoxTemporary.text = plainText + words[i] + " ";
                    markedUpSentence += words[i];
                    markedUpSentence += " ";
                    plainText += words[i];
                    plainText += " ";
                }
                else
                {
                    i--;
                }
            }
        }
        VNManager.Instance.vnDialogController.TextBox.text = shownText;
        return markedUpSentence;

    }

    public void QuestionPopup(VNQuestion question, bool isLoad = false)
    {
        // The canvas comes from the "mobileuilayers" bundle. If instantiation fails,
        // m_VNQuestionCanvas keeps its old value, but the question text still prints.
        GameObject questionInstance = Instantiate(Service.Get<AssetService>().GetRegularAsset<Object>("mobileuilayers", "MobileQuestionCanvas")) as GameObject;
        if (questionInstance)
        {
            questionInstance.GetComponent<VNQuestionDisplay>().Init(question);
            m_VNQuestionCanvas = questionInstance;
        }

        // "None" makes ChangeName clear the name tag, unless its early return applies.
        StartSentence(question.questionText, "None");
    }

    public bool isQuestionPopupExisting()
    {
        bool popupExisting = false;
        // Unity's overloaded null check also treats a destroyed canvas as absent.
        if (m_VNQuestionCanvas != null)
        {
            popupExisting = true;
        }
        return popupExisting;
    }

    public void EndChapterShopPopup(string chapterId)
    {
        // Follows the QuestionPopup pattern with the end-of-chapter shop prefab from
        // "demoresources". The instance is kept so DestroyChapterShopPopup can remove it.
        GameObject questionInstance = Instantiate(Service.Get<AssetService>().GetRegularAsset<Object>("demoresources", "EndChapterShopCanvas")) as GameObject;
        if (questionInstance)
        {
            questionInstance.GetComponent<EndChapterShopController>().Init(chapterId);
            m_EndChapterShopObject = questionInstance;
        }
    }

    public void DestroyChapterShopPopup()
    {
        Destroy(m_EndChapterShopObject);
        m_EndChapterShopObject = null;
    }

    /*
     * Destroy One or All Obects
     */

    public void DestroySprite(string Key, bool isForced)
    {
        // An unknown key only produces a warning. Otherwise the control's DestroyObject receives
        // isForced, and the entry leaves the dictionary right away.
        if (!m_CharDictionary.ContainsKey(Key))
        {
            D.Warn("Attempting to destroy character that is not existing");
            return;
        }

        m_CharDictionary[Key].DestroyObject(isForced);
        m_CharDictionary.Remove(Key);
    }

    public void DestroyAllCharacters()
    {
        if (m_CharDictionary == null)
            return;
        // Resets the counter so the next character added starts at 1 again.
        m_charAddCounter = 1;
        // The dictionary is cleared after the loop rather than entry by entry, because removing
        // entries during foreach would break the enumeration.
        foreach (var chars in m_CharDictionary)
        {
            Destroy(m_CharDictionary[chars.Key].gameObject);
        }
        m_CharDictionary.Clear();
    }

    public void DestroyBackground()
    {
        if (m_VNSpriteBG != null)
        {
            Destroy(m_VNSpriteBG.gameObject);
        }
        // Cleared even when no background existed, so later BG* calls report that none is present.
        m_VNSpriteBG = null;
    }

    public void DestroyQuestionCanvas()
    {
        Destroy(m_VNQuestionCanvas);
        m_VNQuestionCanvas = null;
    }
    public void DestroyPopupContent()
    {
        // Only resets the state. Unlike changePopupScreen(NONE), this closes nothing.
        m_currentPopupScreen = VNPopupScreen.NONE;
    }

    public void EmptyText()
    {
        // Clears the text, the name tag and the portrait, and hides the next-line cue.
        VNManager.Instance.vnSideBarScript.NextLineQue.SetActive(false);
        VNManager.Instance.vnDialogController.TextBox.text = string.Empty;
        VNManager.Instance.vnDialogController.NameTag.text = string.Empty;
        PortraitChange("None", "None");
    }

    public void ChangeName(string VNName)
    {

        // Returns early when this GameObject's own name, upper-cased, equals the current name tag
        // text. Otherwise the speaker is stored and the tag shows VNName upper-cased, or is
        // emptied for "None".
        if (this.name.ToUpper() == VNManager.Instance.vnDialogController.NameTag.text)
        {
            return;
        }

        m_currentSpeaker = VNName;

        if(VNName == "None")
        {
            VNManager.Instance.vnDialogController.NameTag.text = string.Empty;
        }
        else
        {
            VNManager.Instance.vnDialogController.NameTag.text = VNName.ToUpper();
        }
    }

    /*
     *  With instantiate of objects onto game with bundle assets, GameObject clone is necessary and 
     *  new GameObject needs to be added to call the script on the gameobject
     */
    public void BGChange(string BGName, float size = 1.0f, bool queueBGM = false)
    {
        // The old background is destroyed first, so a missing asset leaves no background on
        // screen.
        if (m_VNSpriteBG != null)
        {
            Destroy(m_VNSpriteBG.gameObject);
        }

        if (queueBGM)
        {
            VNManager.Instance.QueueBGM();
        }

        Object backgroundAsset = null;
        // A name containing a slash is read as bundle/asset: "Town/Street" loads asset "Street"
        // from bundle "town", and any parts after a second slash are ignored. A name without a
        // slash goes through GetBackgroundAssets.
        string[] bundleLocation = BGName.Split('/');
        if (bundleLocation.Length > 1) {
            backgroundAsset = Service.Get<AssetService>().GetRegularAsset<Object>(bundleLocation[0].ToLower(), bundleLocation[1]);
        } else {
            backgroundAsset = Service.Get<AssetService>().GetBackgroundAssets(BGName);
        }
        if (backgroundAsset == null)
        {
            D.Error("Unable to Find background with name: " + BGName);
            return;
        }

        GameObject backgroundInstance = Instantiate(backgroundAsset) as GameObject;

        m_VNSpriteBG = backgroundInstance.GetComponent<VNBackgroundControl>();

        // A prefab without the control gets one added, so BGMove, BGScale and BGAction can work on
        // it.
        if (m_VNSpriteBG == null)
        {
            m_VNSpriteBG = backgroundInstance.AddComponent<VNBackgroundControl>();
        }

        m_VNSpriteBG.Init(BGName, size);

        // The full BGName, slash included, is the gallery key.
        if (!GameUtility.GetGameData().isGalleryUnlocked(BGName))
        {
            GameUtility.GetGameData().setGalleryUnlocked(BGName);
            D.Log("New Background to Unlock: " + BGName);
        }

        // Checked on every background change. The notification sound is muted in skip mode.
        if (AchievementManager.CheckAchievementMemoryCollector())
        {
            D.Log("Achievement Enter");
            if (VNManager.Instance.GetInputMode != VNManager.VNManagerInputMode.SKIP_MODE)
            {
                Service.Get<SoundService >().PlayOneShot("GameNotificationSFX");
            }
        }
    }

    public void BGMove(Vector2 pos, float speed, BELRENEXAction action, bool isForced)
    {
        // BGMove, BGScale and BGAction all need a background from BGChange. Without one they log
        // an error and do nothing.
        if (m_VNSpriteBG == null)
        {
            D.Error("ERORR: trying to move bg but there is no existing bg");
            return;
        }
        m_VNSpriteBG.Move(pos, speed, action, isForced);
    }

    public void BGScale(float size, float speed, BELRENEXAction action)
    {
        if (m_VNSpriteBG == null)
        {
            D.Error("ERORR: trying to scale bg but there is no existing bg");
            return;
        }
        m_VNSpriteBG.Scale(size, speed, action);
    }

    public void BGAction(int actionNum)
    {
        if (m_VNSpriteBG == null)
        {
            D.Error("ERORR: trying to invoke bg action but there is no existing bg");
            return;
        }
        // Calls the background's method named by the number through MonoBehaviour.Invoke with no
        // delay; for example, 3 calls "action_3".
        m_VNSpriteBG.Invoke("action_" + actionNum, 0);
    }

    public VNCharacterControl CharAdd(string Key, string armPose, string bodyPose, string emotion, int overrideEye)
    {
        // Character prefabs come from the "characterprefab" bundle, found by the same Key that
        // indexes the dictionary.
        Object characterAsset = Service.Get<AssetService>().GetRegularAsset<Object>("characterprefab", Key);
        if (characterAsset == null)
        {
            D.Error("Unable to Find character with name: " + Key);
            return null;
        }

        GameObject characterInstance = Instantiate(characterAsset) as GameObject;
        VNCharacterControl charControls = characterInstance.GetComponent<VNCharacterControl>();

        // The current m_charAddCounter is passed to this character, and the counter then advances.
        charControls.Init(Key, armPose, bodyPose, emotion, overrideEye, m_charAddCounter);

        // Dictionary.Add throws for a key already present, so a character must go through
        // DestroySprite before it is added again. By this point the instance has already been
        // created.
        m_CharDictionary.Add(Key, charControls);
        m_charAddCounter++;
        // Wraps after 1000 back to 1, so the values passed to Init stay between 1 and 1000.
        if (m_charAddCounter > 1000)
        {
            m_charAddCounter = 1;
        }
        return charControls;
    }


    public void CharMove(string Key, float speed, float posX, float posY, bool isForced = false)
    {
        // Every Char* command shares this guard: an unknown key or a destroyed control logs an
        // error and the command is ignored.
        if (!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null)
        {
            D.Error("ERROR TRYING TO MOVE CHAR THAT DOES NOT EXIST: " + Key);
            return;
        }

        // Script values are in hundredths. posX 150 becomes 1.5, and values beyond ±300 are
        // clamped first, so 500 becomes 3. Speed is limited to 0..1000.
        float tspeed = Mathf.Clamp(speed, 0f, 1000f);
        float tposx = Mathf.Clamp(posX, -300f, 300f) * 0.01f;
        float tposy = Mathf.Clamp(posY, -300f, 300f) * 0.01f;

        m_CharDictionary[Key].Move(tspeed, tposx, tposy, isForced);
    }

    public void CharScale(string Key, float size, float speed, bool isForced = false)
    {
        if (!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null)
        {
            D.Error("ERROR TRYING TO SCALE CHAR THAT DOES NOT EXIST: " + Key);
            return;
        }

        // Size is a percentage where 50 gives 1.0. 100 gives 2.0, values above 100 also give 2.0,
        // and negative values give 0. Speed is passed through unclamped.
        float tsize = Mathf.Clamp(size, 0f, 100f) * 0.02f;

        m_CharDictionary[Key].Scale(tsize, speed, isForced);
    }

    public void CharEmote(string Key, string emotion)
    {
        if (!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null)
        {
            D.Error("ERROR TRYING TO CHANG CHAR EMOTION THAT DOES NOT EXIST: " + Key);
            return;
        }

        m_CharDictionary[Key].ChangeEmotion(emotion);
    }
    public void CharAnim(string Key, string animation)
    {
        if (!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null)
        {
            D.Error("ERROR TRYING TO CHANG CHAR EMOTION THAT DOES NOT EXIST: " + Key);
            return;
        }

        m_CharDictionary[Key].PlayAnimation(animation, false);
    }

    public void CharChangeArm(string Key, string armPose, bool isForced)
    {
        if (!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null)
        {
            D.Error("ERROR TRYING TO CHANG CHAR ARM THAT DOES NOT EXIST: " + Key);
            return;
        }

        m_CharDictionary[Key].ChangeArm(armPose,isForced);
    }

    public void CharChangePose(string Key, string bodyPose, bool isForced)
    {
        if (!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null)
        {
            D.Error("ERROR TRYING TO CHANG CHAR POSE THAT DOES NOT EXIST: " + Key);
            return;
        }

        m_CharDictionary[Key].ChangePose(bodyPose,isForced);
    }

    public void CharDirection(string Key, int direction)
    {
        if (!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null)
        {
            D.Error("ERROR TRYING TO CHANG CHAR DIRECTIOn THAT DOES NOT EXIST: " + Key);
            return;
        }

        m_CharDictionary[Key].ChangeDirection(direction);
    }

    public void CharChangeEye(string Key, int eyetype){
        if (!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null)
        {
            D.Error("ERROR TRYING TO CHANG CHAR DIRECTIOn THAT DOES NOT EXIST: " + Key);
            return;
        }

        m_CharDictionary[Key].ChangeEye(eyetype);
    }

    public void StopTalking()
    {
        // Halts the mouth of the last character set talking, and stops the voice whether or not
        // there is such a character.
        if (m_currentTalkingChar != null)
        {
            m_currentTalkingChar.StopTalking();
        }

        Service.Get<SoundService>().StopVoice();
    }

    public void charTalk(string Key, string voiceFile, int overrideMouthType)
    {
        StartCoroutine(charTalkFlow(Key, voiceFile, overrideMouthType));
    }

    private IEnumerator charTalkFlow(string Key, string voiceFile, int overrideMouthType)
    {
        // The mouth animation starts first and the voice plays at the end of the frame. The voice
        // plays even when Key has no character on screen, because the result of charTalkInternal
        // is not checked.
        charTalkInternal(Key, voiceFile, overrideMouthType);
        yield return new WaitForEndOfFrame();
        Service.Get<SoundService>().PlayVoice(voiceFile, Key);
    }

    private bool charTalkInternal(string Key, string voiceFile, int overrideMouthType)
    {
        if (!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null)
        {
            return false;
        }

        m_currentTalkingChar = m_CharDictionary[Key];
        m_CharDictionary[Key].CharacterTalk(voiceFile, overrideMouthType);
        return true;
    }

    public void PortraitChange(string name, string emotion)
    {
        // Stored even when the portrait is hidden, so the last requested pair is kept.
        m_portraitName = name;
        m_portraitEmotion = emotion;
        // Either argument being "None" hides the portrait by clearing the sprite and setting alpha
        // to 0. Otherwise the sprite is loaded from shared assets at "Portraits/<name>/<emotion>"
        // and made opaque.
        if (name != "None" && emotion != "None")
        {
            VNManager.Instance.vnDialogController.Portrait.sprite = Service.Get<AssetService>().GetSharedAsset("Portraits/" + name + "/" + emotion);
            Color c = VNManager.Instance.vnDialogController.Portrait.color;
            c.a = 1;
            VNManager.Instance.vnDialogController.Portrait.color = c;
        }
        else
        {
            VNManager.Instance.vnDialogController.Portrait.sprite = null;
            Color c = VNManager.Instance.vnDialogController.Portrait.color;
            c.a = 0;
            VNManager.Instance.vnDialogController.Portrait.color = c;
        }
    }

    public void ToggleUI(bool value)
    {
        // Does nothing when the UI is already in the requested state. The side bar always follows
        // the text box container.
        if (VNManager.Instance.vnDialogController.TextBoxContainer.activeSelf == value)
        {
            return;
        }
        VNManager.Instance.vnDialogController.TextBoxContainer.SetActive(value);
        VNManager.Instance.vnSideBarScript.gameObject.SetActive(value);
    }

    public bool isUIActive()
    {
        return VNManager.Instance.vnDialogController.TextBoxContainer.activeSelf;
    }

    public void SetPhoneCallOn(string callerName, string cellphoneName, string callerImage, int callType, bool isForced)
    {
        VNManager.Instance.vnDialogController.PhoneCall.Init(callerName, cellphoneName, callerImage, callType, isForced);
    }

    public void SetPhoneCallOff(bool isForced)
    {
        VNManager.Instance.vnDialogController.PhoneCall.Close(isForced);
    }

    public void SetFocusObjectOn(string objectName)
    {
        // Item sprites come from the "itemsprites" bundle. A missing sprite stops the method
        // before any unlock or blur.
        Sprite newObjSprite = Service.Get<AssetService>().GetRegularAsset<Sprite>("itemsprites", objectName);

        if (newObjSprite == null)
        {
            D.Error("ERROR adding focusObject, Image not found. Image:" + objectName);
            return;
        }

        // Two gallery keys are set: "FocusObjects/<name>" every time, and the bare name only when
        // it is not yet unlocked, which is when the log appears.
        GameUtility.GetGameData().setGalleryUnlocked("FocusObjects/" + objectName);
        if (!GameUtility.GetGameData().isGalleryUnlocked(objectName))
        {
            GameUtility.GetGameData().setGalleryUnlocked(objectName);
            D.Log("New Item Sprite to Unlock: " + objectName);
        }

        m_VNFocusObject.ShowItem(newObjSprite);
        // The camera blur stays on until SetFocusObjectOff turns it off.
        m_cameraBlurScript.enabled = true;
    }

    public void SetFocusObjectOff()
    {
        m_VNFocusObject.HideItem();
        m_cameraBlurScript.enabled = false;

    }

    public void StartQuicktime(VNItem p_item)
    {
        // Hides and clears the dialogue before the event appears. The returned control is kept so
        // SkipQuickTime can end it.
        ToggleUI(false);
        EmptyText();
        m_quickTimeObject = Service.Get<PopupService>().ShowQuickTimeEvent(p_item);
    }

    public void SkipQuickTime()
    {
        // The toast appears even when no quick-time event is active.
        VNToastScript.m_VNToastController.InitiateNewNotification("QTE Skipped", "GameNotification/Circle_QTE", 2);
        if (m_quickTimeObject != null)
        {
            m_quickTimeObject.OnQuickTimeEnd(VNQuicktimeEventControl.Status.Skipped);
        }
    }

    /*
     *  Buttons
     */

    public void VisualCues()
    {
        // Shows the cue for one second, then hides it and signals FinishSentenceAction with
        // "visualcues".
        VNManager.Instance.vnDialogController.VisualQue.SetActive(true);
        StartCoroutine("VisualCuesAnimation");
    }

    IEnumerator VisualCuesAnimation()
    {
        yield return new WaitForSeconds(1.0f);
        VNManager.Instance.vnDialogController.VisualQue.SetActive(false);
        FinishSentenceAction.InvokeEvent(false,"visualcues");
    }

    public void changePopupScreen(VNPopupScreen popup)
    {
        // Asking for the current state does nothing.
        if (popup == m_currentPopupScreen)
        {
            return;
        }

        // NONE closes whatever is open, each screen in its own way, and then records NONE.
        if (popup == VNPopupScreen.NONE)
        {
            switch (m_currentPopupScreen)
            {
                case VNPopupScreen.SAVE:
                case VNPopupScreen.LOAD:
                case VNPopupScreen.OPTIONS:
                case VNPopupScreen.RELATIONSHIP:
                    Service.Get<PopupService>().CloseAllPopups();
                    break;
                case VNPopupScreen.BACKLOG:
                    m_backlog.gameObject.SetActive(false);
                    break;
                case VNPopupScreen.EXIT_GAME:
                    Service.Get<PopupService>().CloseTopestPopup();
                    break;
                case VNPopupScreen.JOURNAL:
                    m_VNJournal.SetActive(false);
                    break;
                case VNPopupScreen.CONTROLS:
                    Service.Get<PopupService>().CloseAllPopups();
                    break;
                case VNPopupScreen.BRANCH_TREE:
                    m_VNBranchTree.CloseBranchingTreeFromVNManager();
                    break;
            }
            m_currentPopupScreen = VNPopupScreen.NONE;
            return;
        }

        // Another popup is already open, so the request is ignored. A second screen can only open
        // after returning to NONE.
        if (m_currentPopupScreen != VNPopupScreen.NONE)
        {
            return;
        }
        // Recorded before the screen is shown. For BRANCH_TREE it stays set while the spoiler
        // warning is up, and onProceedNo resets it if the player declines.
        m_currentPopupScreen = popup;
        switch (m_currentPopupScreen)
        {
            case VNPopupScreen.SAVE:
                // Saving passes SaveGamePrintScreen as the callback that receives the chosen slot.
                Service.Get<PopupService>().ShowSaveLoadCanvas(false, new BELRENEXAction(SaveGamePrintScreen));
                break;
            case VNPopupScreen.LOAD:
                Service.Get<PopupService>().ShowSaveLoadCanvas(true,null);
                break;
            case VNPopupScreen.BACKLOG:
                m_backlog.gameObject.SetActive(true);
                break;
            case VNPopupScreen.EXIT_GAME:
                Service.Get<PopupService>().ShowConfirmationCanvas(
                    "Return to Main Menu?\nAll unsaved progress will be lost.",
                    delegate(object[] param) { Service.Get<SceneService>().Restart(string.Empty); },
                    delegate(object[] param) { changePopupScreen(VNPopupScreen.NONE); });
                break;
            case VNPopupScreen.OPTIONS:
                Service.Get<PopupService>().ShowOptionsCanvas();
                break;
            case VNPopupScreen.RELATIONSHIP:
                Service.Get<PopupService>().ShowRelationshipPopup();
                break;
            case VNPopupScreen.JOURNAL:
                m_VNJournal.SetActive(true);
                break;
            case VNPopupScreen.BRANCH_TREE:
                // The warning appears only until the player first chooses to proceed, because
                // onProceedYes stores this key.
                if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "spoiler_warning"))
                {
                    string message = "This feature shows the outline of your current chapter, and has content that others might deem as spoilers.\n" +
                        "Do you want to proceed?";
                    Service.Get<PopupService>().ShowWarningCanvas(message, ((param) => { onProceedYes(param); }), ((param) => { onProceedNo(param); }));
                }
                else
                {
                    onProceedYes(null);
                }
                break;
            case VNPopupScreen.CONTROLS:
                Service.Get<PopupService>().ShowControlsPopup();
                break;
        }

    }

    void onProceedYes(object[] param)
    {
        // Only the presence of the key is checked later; the stored value is never read.
        PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "spoiler_warning", 1);
        m_VNBranchTree.SetActive(true);
        m_VNBranchTree.OpenBranchTreeChapter(VNManager.Instance.CurrentChapterName);
    }

    void onProceedNo(object[] param)
    {
        m_currentPopupScreen = VNPopupScreen.NONE;
    }

    public void SaveGamePrintScreen(object[] param)
    {
        // param[0] must be the slot id as a boxed int.
        int id = (int)param[0];
        CoroutineExtensions.StartTask(this, SaveGamePrintScreenSequence(id));
    }

    private IEnumerator SaveGamePrintScreenSequence(int id)
    {
        // Closes the save screen first, then waits for the end of the frame, when ReadPixels can
        // read the rendered frame buffer.
        changePopupScreen(VNPopupScreen.NONE);
        yield return new WaitForEndOfFrame();
        string dir = LocalPath.GameStatePath + "/PrintScreenImage";
        if(!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        float width = Screen.width;
        float height = Screen.height;
        Texture2D screenShot = new Texture2D((int)width, (int)height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenShot.Apply();
        // Shrinks each side to an eighth; for example, 1920x1080 becomes 240x135.
        TextureScale.Bilinear(screenShot, screenShot.width / 8, screenShot.height / 8);
        byte[] bytes = screenShot.EncodeToPNG();
        // The PNG bytes are saved as "save_slot_<id>" with no file extension, and saving to the
        // same slot again overwrites the file.
        File.WriteAllBytes(dir+ "/save_slot_"+id, bytes);
    }

    public void HandleOpeningCredits()
    {
        ToggleUI(false);


        Service.Get<PopupService>().ShowCreditsCanvas(new BELRENEXAction(CreditsCallback), false);
    }

    public void CreditsCallback(object[] param)
    {
        // A true first parameter continues into the chapter with NextStageValue 1001. A false or
        // missing one ends through EndGameSceneScreen.
        if (param.Length >= 1 && (bool)param[0])
        {
            VNManager.Instance.NextStageValue = 1001;
            StartCoroutine(VNManager.Instance.fadeChangeChapter(false, false));
            ToggleUI(true);
        }
        else
        {
            Service.Get<SceneService>().EndGameSceneScreen(true);
        }
    }

    public void HandleOpeningVideo()
    {
        ToggleUI(false);
        Service.Get<PopupService>().ShowVideoCanvas("opening", new BELRENEXAction(OpeningVideoCallback), 0f, 0f);
    }

    public void OpeningVideoCallback(object[] param)
    {
        // A promo banner is considered only when a discount timer exists and DLC "2" is not
        // unlocked.
        if (GameUtility.GetGameData().discountTimer != null && !GameUtility.GetGameData().isDLCUnlocked("2"))
        {
			// The timer string is read as Unix seconds, and the promo window lasts 86400 seconds
			// (one day) from it. Example: a timer of 1000 shows the banner for current times from
			// 1000 up to but not including 87400; outside that window the chapter starts directly.
			float discountTimer = float.Parse(GameUtility.GetGameData().DiscountTimer);
			float disountTimerExpire = discountTimer + 86400;
			float currentTime = (float)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
            if(currentTime < disountTimerExpire && currentTime >= discountTimer)
            {
                // The chapter then starts from the banner's callback, PromoBannerCallBack, rather
                // than from this method.
                ShowPromoBanner(new BELRENEXAction(PromoBannerCallBack));
            }
            else
            {
                ToggleUI(true);
                StartCoroutine(VNManager.Instance.fadeChangeChapter(false, false));
            }
        }
        else
        {
            ToggleUI(true);
            StartCoroutine(VNManager.Instance.fadeChangeChapter(false, false));
        }
    }

    public void PromoBannerCallBack(object[] param)
    {
        // Turns back on the transition blocking that ShowPromoBanner turned off.
        Service.Get<PopupService>().ForceTransitionBlocking(true);
        ToggleUI(true);
        StartCoroutine(VNManager.Instance.fadeChangeChapter(false, false));
    }

    public void ShowPromoBanner(BELRENEXAction callback)
    {
        // Turned off while the banner is up, then turned back on by the callback passed in.
        Service.Get<PopupService>().ForceTransitionBlocking(false);
        GameObject promoBanner = Instantiate(Service.Get<AssetService>().GetRegularAsset<Object>("mobileuilayers", "PromotionalBanner")) as GameObject;
        if (promoBanner)
        {
            promoBanner.GetComponent<PromotionalBannerController>().AddCallback(callback);
        }
    }
}
