/*
 * A quick-time event where each tap of Z, or the mobile button wired to Tap, adds progress and the
 * player wins by filling the bar before the time limit runs out. Start selects the mobile button
 * and tap template, sets a fixed tuning with no decay, and starts play after 0.15 seconds. Update
 * reads the key and draws the bar, while FixedUpdate applies decay, counts down time and ends the
 * event. Each tap spawns a floating text and hides the template until its fade time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObriTro;
using UnityExtensions;

public class QuicktimeEventOne : VNQuicktimeEventControl
{
    [SerializeField] private Image m_ProgressBarImage;
    private float m_progress;
    [SerializeField] private float m_decaySpeed;
    [SerializeField] private float m_increaseSpeed;

    [SerializeField] private Image m_ButtonImage;
    [SerializeField] private Image m_MobileTapButtonImage; 
    [SerializeField] private Sprite[] m_ButtonStates;
    [SerializeField] private QuicktimeTapText m_TapTemplate;
    [SerializeField] private QuicktimeTapText m_MobileTapTemplate;
    [SerializeField] private float m_timeLimit;

    [SerializeField] private GameObject m_quicktimeEvent; 

    //Values that determine quicktime difficultys
    float difficultyIncreasingCoef = 1;
    float difficultyDecayCoef = 1;

    bool isStarted;
    /// <summary>
    /// The task running reappear, kept so a new tap can kill it and restart the wait.
    /// </summary>
    ObriTro.Task m_task;
    // Use this for initialization
    void Start()
    {
        m_MobileTapButtonImage.gameObject.SetActive(true);
        m_ButtonImage.gameObject.SetActive(false);
        m_MobileTapTemplate.gameObject.SetActive(true);
        m_TapTemplate.gameObject.SetActive(false);
        targetButtonImage = m_MobileTapButtonImage;
        targetTapTemplate = m_MobileTapTemplate;
        // Decay coefficient 0 means progress never falls, so the only way to fail is the time
        // limit; taps gain 1.5 times the base step.
        difficultyIncreasingCoef = 1.5f;
        difficultyDecayCoef = 0;
        isStarted = false;
        // isStarted stays false during this delay, so earlier taps are ignored.
        Invoke("DelayStart", 0.15f);
    }

    private void DelayStart()
    {
        VNToastScript.m_VNToastController.InitiateNewNotification("Objective: Escape from the ghost!", "GameNotification/Circle_QTE", -3);
        isStarted = true;
    }

    private void FixedUpdate()
    {
        if (isStarted)
        {
            // The success check comes after the clamp, so progress reaches exactly 1 at most. Each
            // end clears isStarted, so the event ends once even when more ticks run before the
            // object is destroyed, and a win skips this tick's time check.
            m_progress -= m_decaySpeed * difficultyDecayCoef * Time.deltaTime;
            m_progress = Mathf.Clamp(m_progress, 0, 1);
            if (m_progress >= 1)
            {
                isStarted = false;
                GameUtility.GetGameData().setQTECompleted("1QTE");
                OnQuickTimeEnd(VNQuicktimeEventControl.Status.Completed);
                return;
            }

            // The serialized limit itself is counted down, so it holds the remaining time.
            m_timeLimit -= Time.fixedDeltaTime;

            if (m_timeLimit <= 0)
            {
                isStarted = false;
                OnQuickTimeEnd(VNQuicktimeEventControl.Status.Failed);
            }
        }

    }
    // Update is called once per frame
    void Update()
    {
        if (isStarted)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                Tap();
                targetButtonImage.sprite = m_ButtonStates[1];
            }
            if (Input.GetKeyUp(KeyCode.Z))
            {
                targetButtonImage.sprite = m_ButtonStates[0];
            }
            m_ProgressBarImage.fillAmount = m_progress;
        }
    }

    private Image targetButtonImage;
    private QuicktimeTapText targetTapTemplate;

    /// <summary>
    /// Rapid taps keep the template hidden, since each call kills the pending reappear and waits a
    /// full fadeTime again.
    /// </summary>
    public void Invisible()
    {
        targetTapTemplate.gameObject.SetActive(false);
        if (m_task != null)
        {
            m_task.Kill();
        }
        m_task = this.StartTask(reappear());
    }

    private IEnumerator reappear()
    {
        yield return new WaitForSeconds(targetTapTemplate.m_fade.fadeTime);
        targetTapTemplate.gameObject.SetActive(true);
    }

    public void Tap()
    {
        // A fixed step per tap: with increaseSpeed 2, coefficient 1.5 and fixedDeltaTime 0.02 each
        // tap adds 0.06, so 17 taps fill the bar.
        m_progress += m_increaseSpeed * difficultyIncreasingCoef * Time.fixedDeltaTime;
        QuicktimeTapText newTap = Instantiate(targetTapTemplate.gameObject, targetTapTemplate.transform.position, Quaternion.identity).GetComponent<QuicktimeTapText>();
        newTap.gameObject.SetActive(true);
        // The copy is parented to the event object and given scale 1 to match the canvas.
        newTap.transform.SetParent(m_quicktimeEvent.transform);
        newTap.transform.localScale = Vector3.one;
        newTap.Move();
        Invisible();
        Service.Get<SoundService>().PlayOneShot("DoorlockSFX");
    }
}
