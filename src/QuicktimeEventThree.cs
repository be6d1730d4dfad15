/*
 * A timing quick-time event: an Animator moves a slider back and forth and the player must stop it
 * inside a band around the middle, the event ending at three successes or three misses. Start sets
 * speed and counters, starts the breathing loop and calls BeginQuicktime, which enables the slider
 * animation and starts a ten-second countdown. CheckCurrentValue, public for the tap button, is
 * also called by the countdown with timedOut true; it freezes the slider, scores the stop, speeds
 * up the next round and either schedules the final result or a new round two seconds later.
 * CheckQuicktimeResults then reports completion or failure to the base class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObriTro;
using UnityExtensions;

public class QuicktimeEventThree : VNQuicktimeEventControl
{
    [SerializeField]
    private Slider m_QuicktimeSlider;
    [SerializeField]
    private Image m_handle;
    private bool isStarted;
    private bool isInverse;
    private float m_pointerSpeed;
    private float m_currentSliderValue;
    private float m_speed;
    /// <summary>
    /// Successes needed to win; Start sets 3.
    /// </summary>
    private int m_numofTries;
	/// <summary>
	/// Counts misses from 0, and is also the index of the next heart in Lives to break, so Lives
	/// needs three entries.
	/// </summary>
	private int m_lives;
    private int m_numSuccess;
    private Animator m_SliderAnimator;
    private float difficultyRate = 1;


    //Quicktime Design
    [SerializeField]
    private GameObject[] Lives;
    [SerializeField]
    private GameObject m_SuccessText;
    [SerializeField]
    private Animation m_TimerAnimation;
    /// <summary>
    /// Whole seconds left in the current round.
    /// </summary>
    private int m_timerInt;
    /// <summary>
    /// Countdown audio on this object, enabled only for the last five seconds of a round.
    /// </summary>
    private AudioSource m_Countdown;

    //Tool Tip Tap to start
    [SerializeField]
    private GameObject m_TapScreenButton;
    [SerializeField]
    private GameObject m_Instructions;
    [SerializeField]
    private GameObject m_MobileInstructions;

    //Animation
    private GameObject m_CameraShake;
    /// <summary>
    /// The success text's starting position, captured once so every success tween begins from the
    /// same spot.
    /// </summary>
    private Vector3 origTextPos;
    
    // Use this for initialization
    void Start()
    {
        m_TapScreenButton.gameObject.SetActive(true);
        m_Instructions.SetActive(false);
        m_MobileInstructions.SetActive(true);
        // Halves the animator speed, so the starting m_speed of 3 runs the slider at 1.5.
        difficultyRate = 0.5f;
        Service.Get<SoundService>().playLoopingSound("BreathNormalSFX");
        m_CameraShake = GameObject.FindGameObjectWithTag("MainCamera");
        m_Countdown = GetComponent<AudioSource>();
        m_Countdown.clip = Service.Get<AssetService>().GetRegularAsset<AudioClip>("sounds", "CountdownSFX");
		m_lives = 0;
        m_speed = 3;
        m_numofTries = 3;
        m_numSuccess = 0;
        origTextPos = m_SuccessText.transform.position;
        Invoke("DelayStart", 0.15f);
        // Runs at once, so the first round starts before the delayed toast.
        BeginQuicktime();
    }

    private void DelayStart()
    {
        VNToastScript.m_VNToastController.InitiateNewNotification("Objective: Remain calm and stay hidden from the ghost!", "GameNotification/Circle_QTE", -3);
    }

    /// <summary> starts the Quickime event
    /// 		
    /// </summary>
    void BeginQuicktime()
    {
        m_handle.color = Color.white;
        m_SliderAnimator = m_QuicktimeSlider.gameObject.GetComponent<Animator>();
        // Every scored stop adds 1.5 to m_speed, so with rate 0.5 the rounds run at 1.5, 2.25,
        // 3.0, 3.75 and 4.5.
        m_SliderAnimator.speed = m_speed * difficultyRate;
        m_SliderAnimator.enabled = true;
        isStarted = true;
        m_timerInt = 10;
        // Stop then Play restarts the timer animation from its beginning.
        m_TimerAnimation.Stop();
        m_TimerAnimation.Play("TimerCountDown");
        // When this reaches zero it calls CheckCurrentValue(true).
        StartCoroutine(StartTimer());
    }

    void Update()
    {
    }

    void CheckQuicktimeResults()
    {
        // Reached only after three misses or three successes; with three tries needed, success
        // means the third hit came before the third miss.
        if(m_numSuccess >= m_numofTries)
        {
            Service.Get<SoundService>().stopLoopingSound();
            //Success
            Debug.Log("QUICKTIME SUCCESS");
            VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);
            GameUtility.GetGameData().setQTECompleted("3QTE");
            OnQuickTimeEnd(VNQuicktimeEventControl.Status.Completed);
        }
        else
        {
            Service.Get<SoundService>().stopLoopingSound();
            //Failed
            Debug.Log("QUICKTIME FAILED");
            VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);
            OnQuickTimeEnd(VNQuicktimeEventControl.Status.Failed);
        }
    }

    public void Work()
    {
        Debug.Log("Work, damn it!");
    }

    public void CheckCurrentValue(bool timedOut)
    {
        // Ignores taps between rounds and after the end, and a second call in the same round.
        if (!isStarted)
        {
            return;
        }
        m_handle.color = Color.white;
        // Cancels StartTimer, so a scored tap is not followed by a timeout call.
        StopAllCoroutines();
        m_SliderAnimator.enabled = false;
        isStarted = false;
        m_currentSliderValue = m_QuicktimeSlider.value;


        // The band is the centre ±20% of half the range. For maxValue 1 that is 0.4 to 0.6. A
        // timeout (timedOut true) is always a miss.
        if (m_QuicktimeSlider.value <= (m_QuicktimeSlider.maxValue / 2) + ((m_QuicktimeSlider.maxValue / 2) * 0.2f) &&
                    m_QuicktimeSlider.value >= (m_QuicktimeSlider.maxValue / 2) - ((m_QuicktimeSlider.maxValue / 2) * 0.2f) && timedOut == false
            )
        {
			m_Countdown.enabled = false;

            Service.Get<SoundService>().playLoopingSound("BreathNormalSFX");
            Service.Get<SoundService>().PlayOneShot("WinSFX");
            Debug.Log("SUCCESS");
            TextMove();
            m_speed += 1.5f;
            m_numSuccess++;
            
        }
        else
        {
			m_Countdown.enabled = false;


            Service.Get<SoundService>().playLoopingSound("BreathFastSFX");
            if (m_CameraShake != null)
            {
                m_CameraShake.GetComponent<CameraShake>().DoShake(0.1f, 0.7f);
            }
            Debug.Log("FAILED");
            m_speed += 1.5f;
            // HeartBreaker gets m_lives before it is raised, so the first miss breaks Lives[0].
            HeartBreaker(m_lives);
			m_lives++;
        
        }


	    // Either limit ends the event after 1 second; otherwise the timer reset animation plays
	    // and the next round starts after 2 seconds.
	    if(m_lives == 3 || m_numSuccess >= 3)
        {
            Invoke("CheckQuicktimeResults", 1);
        }
        else
        {
			m_TimerAnimation.JumpToEnd ();
            m_TimerAnimation.Stop();
            m_TimerAnimation.Play("TimerReset");
            Invoke("BeginQuicktime", 2);
        }
    }

    IEnumerator ChangeValue()
    {
        while (isStarted)
        {
            yield return new WaitForSeconds(0.01f);
            if(!isInverse)
            {
                m_QuicktimeSlider.value += 0.01f;
            }
            else
            {
                m_QuicktimeSlider.value -= 0.01f;
            }

            if (m_QuicktimeSlider.value == m_QuicktimeSlider.maxValue)
            {
                isInverse = true;
            }
            if(m_QuicktimeSlider.value == 0)
            {
                isInverse = false;
            }

        }
    }

    IEnumerator StartTimer()
    {
			// Counts down in whole seconds; at 5 remaining the countdown sound starts at the saved
			// sound volume.
			while (m_timerInt != 0) 
			{
				yield return new WaitForSeconds (1);
				m_timerInt--;
			if(m_timerInt == 5)
			{
				m_Countdown.volume = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "SoundVolume");
				m_Countdown.enabled = true;
			}
			}
			// Reaching zero counts as a timeout, which is always scored as a miss.
			CheckCurrentValue (true);
    }

    void HeartBreaker(int heart)
    {
        Service.Get<SoundService>().PlayOneShot("HeartShatterSFX");

        // Only Images that are direct children of the heart get their scale and fade tweens
        // enabled; the heart's own Image and deeper ones are skipped.
        foreach(Image img in Lives[heart].GetComponentsInChildren<Image>())
        {
            if(img.transform.parent == Lives[heart].transform)
            {
                img.GetComponent<TweenScale>().enabled = true;
                img.GetComponent<TweenFade>().enabled = true;
            }
        }
    }

    void TextMove()
    {
        m_SuccessText.GetComponent<TweenMove>().fromPosition = origTextPos;
        // The tween runs from the original position to 0.07 units above wherever the text is now.
        m_SuccessText.GetComponent<TweenMove>().toPosition = m_SuccessText.transform.position + new Vector3(0, 0.07f, 0);
        m_SuccessText.GetComponent<TweenFade>().enabled = true;
        m_SuccessText.GetComponent<TweenMove>().enabled = true;
    }

    /// <summary>
    /// Puts the success text back at its captured start.
    /// </summary>
    public void TextReset()
    {
        m_SuccessText.transform.position = origTextPos;
    }


}
