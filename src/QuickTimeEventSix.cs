/*
 * A quick-time event where the player must alternate left and right taps (A and D keys, or mobile
 * buttons wired to the public key methods) to fill a progress bar before a timer runs out, while
 * progress decays every frame. Start picks the mobile button and text sets, applies an easier
 * tuning when the saved difficulty is 0, shows the objective toast and starts the opening Spine
 * animation. Each Update runs QuickTime, which checks for an end, decays progress, counts down
 * time and reads keys, then moves the timer handle along the bar. Success and failure each play a
 * voice line and a Spine animation, then report the result to the base class when that animation
 * completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using ObriTro;

public class QuickTimeEventSix : VNQuicktimeEventControl
{
    [SerializeField] private SkeletonAnimation m_skeletonData;
    [SerializeField] private Image m_ProgressBarImage;
    [SerializeField] private Image m_TimerBarImage;
    [SerializeField] private Image m_TimerHandle;
    [SerializeField] private CanvasGroup m_ControlsCanvasGroup;
    [SerializeField] private CanvasGroup m_TextBoxCanvasGroup;
    [SerializeField] private Text m_TextBox;
    [SerializeField] private QuicktimeTapText m_LeftTap;
    [SerializeField] private QuicktimeTapText m_RightTap;
    [SerializeField] private float m_decaySpeed;
    [SerializeField] private float m_increaseSpeed;
    [SerializeField] private float m_timeLimit;
    [SerializeField] private GameObject[] m_leftButtons;
    [SerializeField] private GameObject[] m_rightButtons;
    [SerializeField] private GameObject[] m_texts;
    [SerializeField] private GameObject[] m_leftMobileButtons;
    [SerializeField] private GameObject[] m_rightMobileButtons;
    [SerializeField] private GameObject[] m_mobileTexts;
    [SerializeField] private AudioSource m_audioSource;
    [SerializeField] private GameObject ButtonsContainer;
    [SerializeField] private GameObject MobileControlsContainer;
    /// <summary>
    /// The arrays used at runtime; Start points them at the mobile sets. Each is read at indices 0
    /// and 1, buttons as [0] released and [1] pressed image, texts as [0] left and [1] right tap
    /// prompt, so each needs at least two elements.
    /// </summary>
    private GameObject[] targetLeftButtons;
    private GameObject[] targetRightButtons;
    private GameObject[] targetTexts;
    private float m_progress;
    private float m_time;
    private bool IsStarted;
    /// <summary>
    /// Which side counts next: true means D (right) is expected, false means A. It starts true, so
    /// the first counted tap is on the right.
    /// </summary>
    private bool rightSide = true;
    /// <summary>
    /// Multipliers on tap gain and decay; both stay 1 unless the saved difficulty is 0.
    /// </summary>
    float difficultyIncreasingCoef = 1;
    float difficultyDecayCoef = 1;
    // Use this for initialization
    void Start()
    {
        targetLeftButtons = m_leftMobileButtons;
        targetRightButtons = m_rightMobileButtons;
        targetTexts = m_mobileTexts;
        ButtonsContainer.SetActive(false);
        MobileControlsContainer.SetActive(true);
        // The timer starts full and counts down to zero in QuickTime.
        m_time = m_timeLimit;
        // Only difficulty 0 changes the tuning: taps give 10% more and decay is halved. Any other
        // value, or no saved key, keeps both at 1.
        if (PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty"))
        {
            int difficulty = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty");
            if (difficulty == 0)
            {
                difficultyIncreasingCoef = 1.1f;
                difficultyDecayCoef = 0.5f;
            }

        }
        VNToastScript.m_VNToastController.InitiateNewNotification("Objective: Escape from Lorraine's grasps!", "GameNotification/Circle_QTE", -3);
        // Called directly, so the event begins in the same frame as Start.
        DelayStart();
    }

    // Update is called once per frame
    void Update()
    {
        QuickTime();
        // The handle x is bar width times fill, so a 400-wide bar at fill 0.25 places it at x 100.
        m_TimerHandle.rectTransform.anchoredPosition = new Vector2(m_TimerBarImage.rectTransform.sizeDelta.x * m_TimerBarImage.fillAmount, 0);
    }

    void OnDestroy()
    {
        // Stops the shriek loop started in DelayStart.
        Service.Get<SoundService>().stopLoopingSound();
    }

    private void DelayStart()
    {
        Service.Get<SoundService>().playLoopingSound("GhostlyShriekSFX");

        // The intro plays once on track 0 and the idle is queued to loop after it.
        m_skeletonData.state.SetAnimation(0, "Scene0201Initial", false);
        m_skeletonData.state.AddAnimation(0, "Scene0202Idle", true, 0);

        // Set before the controls fade in, so input counts at once.
        IsStarted = true;
        StartCoroutine(FadeIn());
    }

    private void QuickTime()
    {
        if(IsStarted)
        {
            // Both end checks read the values from the previous frame. If progress and time
            // finish in the same frame, only the success path runs.
            if (m_progress >= 1)
            {
                VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);
                StartCoroutine(FadeOut());
                SetQTESuccess();
                // After this the rest of the block still runs once, so decay, the timer, key input
                // and both bars update one more time this frame.
                IsStarted = false;
            }

            else if (m_time <= 0)
            {
                VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);
                StartCoroutine(FadeOut());
                SetQTEFailed();
                IsStarted = false;
            }

            // Decay and the timer use the frame's deltaTime; each tap adds a fixed step based on
            // fixedDeltaTime.
            m_progress -= m_decaySpeed * difficultyDecayCoef * Time.deltaTime;
            // Decay runs before this frame's taps, so a tap can push progress past 1 until the
            // next frame's check and clamp.
            m_progress = Mathf.Clamp(m_progress, 0, 1);

            m_time -= Time.deltaTime;

            // D and A are read separately, so both can register in one frame; the else-if means a
            // key's release is not seen in the same frame as its press.
            if (Input.GetKeyDown(KeyCode.D))
            {
                RightKeyDown();
            }
            else if (Input.GetKeyUp(KeyCode.D))
            {
                RightKeyUp();
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                LeftKeyDown();
            }
            else if (Input.GetKeyUp(KeyCode.A))
            {
                LeftKeyUp();
            }

            m_ProgressBarImage.fillAmount = m_progress;
            // The remaining fraction of time, e.g. 3 seconds left of 12 gives 0.25.
            m_TimerBarImage.fillAmount = m_time / m_timeLimit;
        }
    }

    /// <summary>
    /// The tap sound and pressed image always show, but progress only counts when left is expected
    /// (rightSide false). A counted tap spawns a floating copy of the left prompt, adds progress,
    /// flips to expecting right and swaps which prompt is visible.
    /// </summary>
    public void LeftKeyDown()
    {
        Service.Get<SoundService>().PlayOneShot("Keytap2SFX");

        targetLeftButtons[0].SetActive(false);
        targetLeftButtons[1].SetActive(true);
        if (!rightSide)
        {
            // The copy is made at the prompt's position, then reparented beside it and given scale
            // 1 so it matches the prompt's canvas.
            QuicktimeTapText newTap = Instantiate(targetTexts[0].gameObject, targetTexts[0].transform.position, Quaternion.identity).GetComponent<QuicktimeTapText>();
            newTap.gameObject.SetActive(true);
            newTap.transform.SetParent(targetTexts[0].transform.parent);
            newTap.transform.localScale = Vector3.one;
            newTap.Move();
            Progress();
            rightSide = true;
            targetTexts[0].SetActive(false);
            targetTexts[1].SetActive(true);
        }
    }

    public void LeftKeyUp()
    {
        targetLeftButtons[0].SetActive(true);
        targetLeftButtons[1].SetActive(false);
    }


    /// <summary>
    /// Mirror of LeftKeyDown; a tap counts only while rightSide is true.
    /// </summary>
    public void RightKeyDown()
    {
        Service.Get<SoundService>().PlayOneShot("Keytap1SFX");
        targetRightButtons[0].SetActive(false);
        targetRightButtons[1].SetActive(true);
        if (rightSide)
        {
            QuicktimeTapText newTap = Instantiate(targetTexts[1].gameObject, targetTexts[1].transform.position, Quaternion.identity).GetComponent<QuicktimeTapText>();
            newTap.gameObject.SetActive(true);
            newTap.transform.SetParent(targetTexts[1].transform.parent);
            newTap.transform.localScale = Vector3.one;
            newTap.Move();
            Progress();
            rightSide = false;
            targetTexts[0].SetActive(true);
            targetTexts[1].SetActive(false);
        }
    }

    public void RightKeyUp()
    {
        targetRightButtons[0].SetActive(true);
        targetRightButtons[1].SetActive(false);
    }

    /// <summary>
    /// Each tap adds a fixed step no matter the frame rate: with increaseSpeed 5, coefficient 1 and
    /// fixedDeltaTime 0.02 one tap adds 0.1, so ten counted taps fill an undecayed bar.
    /// </summary>
    private void Progress()
    {
        m_progress += m_increaseSpeed * difficultyIncreasingCoef * Time.fixedDeltaTime;
    }

    private void SetQTESuccess()
    {
        // The one-shot scream plays at 30% of the sound-effects volume.
        m_audioSource.volume = Service.Get<SoundService>().GetSoundEffectsVolume * 0.3f;
        m_audioSource.PlayOneShot(Service.Get<SoundService>().getUIClip("GhostScream2SFX"));
        Service.Get<SoundService>().PlayVoice("CH71S10_LORRAINE_023", "Lorraine/None");
        m_TextBoxCanvasGroup.alpha = 1;
        m_TextBox.text = "Why won't you love me?!";

        m_skeletonData.state.SetAnimation(0, "Scene0401Initial", false);

        // Completion is recorded before the end animation finishes.
        GameUtility.GetGameData().setQTECompleted("6QTE");

        // The handler reports Completed when an animation on this state completes, so the base
        // class is told only after the end animation plays.
        m_skeletonData.state.Complete += delegate {
            OnQuickTimeEnd(VNQuicktimeEventControl.Status.Completed);
        };
    }

    /// <summary>
    /// Mirrors SetQTESuccess but reports Failed and records nothing.
    /// </summary>
    private void SetQTEFailed()
    {
        Service.Get<SoundService>().PlayVoice("CH71S10_LORRAINE_022", "Lorraine/None");
        m_TextBoxCanvasGroup.alpha = 1;
        m_TextBox.text = "You're coming with me.";

        m_skeletonData.state.SetAnimation(0, "Scene0301Initial", false);

        m_skeletonData.state.Complete += delegate {
            OnQuickTimeEnd(VNQuicktimeEventControl.Status.Failed);
        };
    }

    /// <summary>
    /// Alpha rises by 2 per second, so from 0 it takes about half a second; MoveTowards stops
    /// exactly at 1, which ends the loop.
    /// </summary>
    IEnumerator FadeIn()
    {
        while(true)
        {
            m_ControlsCanvasGroup.alpha = Mathf.MoveTowards(m_ControlsCanvasGroup.alpha, 1f, 2f * Time.deltaTime);
            if (m_ControlsCanvasGroup.alpha >= 1)
                break;
            yield return null;
        }
    }

    /// <summary>
    /// Same as FadeIn, lowering alpha to exactly 0.
    /// </summary>
    IEnumerator FadeOut()
    {
        while (true)
        {
            m_ControlsCanvasGroup.alpha = Mathf.MoveTowards(m_ControlsCanvasGroup.alpha, 0f, 2f * Time.deltaTime);
            if (m_ControlsCanvasGroup.alpha <= 0)
                break;
            yield return null;
        }
    }
}
