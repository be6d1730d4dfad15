/*
 * A reaction quick-time event: a button showing a random letter appears at a random spot and the
 * player must press that key before a short countdown empties. Start shows the first button; each
 * correct key press raises the score and either wins at m_victoryInt or shows a new letter with a
 * fresh countdown. If any countdown runs out, the event fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuicktimeEventTwo : VNQuicktimeEventControl
{
    [SerializeField]
    private GameObject m_quicktimeButton;
    [SerializeField]
    private Text m_quicktimeKey;
    [SerializeField]
    private Image m_quicktimeTimer;
    [SerializeField]
    private int m_victoryInt;
    private string m_currentKey;
    private float m_currentTimer;
    private float m_startTimer;
    private int m_currentScore;
    private bool isSuccess;
    // Use this for initialization
    void Start()
    {
        ShowQuicktimeButton();
        m_currentScore = 0;
    }
    // Update is called once per frame
    void Update()
    {
        // A wrong key is ignored. A win stops the countdown, so it can't also fail this frame.
        if (Input.GetKeyDown(m_currentKey))
        {
            m_currentScore++;
            if (m_currentScore >= m_victoryInt)
            {
                Debug.LogError("SUCCESS!");
                StopAllCoroutines();
                OnQuickTimeEnd(VNQuicktimeEventControl.Status.Completed);
            }
            else
            {
                StopAllCoroutines();
                ShowQuicktimeButton();
            }

        }
    }

    void GetLetter()
    {
        // The int Range excludes its maximum, so the index is 0 to 25 and maps to the letters a to
        // z.
        int letterIndex = Random.Range(0, 26);
        char letter = (char)('a' + letterIndex);
        m_currentKey = letter.ToString();
        isSuccess = true;
    }

    void ShowQuicktimeButton()
    {
        GetLetter();
        RandomTime();
        
        // The button stays 50 units inside each edge of this object's rect, so a rect from -400 to
        // 400 gives x between -350 and 350.
        m_quicktimeButton.transform.localPosition = new Vector2(Random.Range(GetComponent<RectTransform>().rect.min.x + 50, GetComponent<RectTransform>().rect.max.x - 50),
            Random.Range(GetComponent<RectTransform>().rect.min.y + 50, GetComponent<RectTransform>().rect.max.y - 50));
        m_quicktimeKey.text = m_currentKey.ToUpper();
    }

    void RandomTime()
    {
        isSuccess = false;
        // Each letter allows between 0.5 and 0.75 seconds.
        m_currentTimer = Random.Range(0.5f, 0.75f);
        m_startTimer = m_currentTimer;
        // Started by name so that StopAllCoroutines in Update can cancel it before the next
        // letter or on a win.
        StartCoroutine("Countdown");
    }

    IEnumerator Countdown()
    {
        isSuccess = false;
        while (m_currentTimer > 0)
        {
            // Steps of 0.01 seconds, at most one per frame, so at low frame rates the countdown
            // lasts longer than the chosen time.
            yield return new WaitForSeconds(0.01f);
            m_currentTimer -= 0.01f;
            // The fill is the fraction left, e.g. 0.3 remaining of 0.6 gives 0.5.
            m_quicktimeTimer.fillAmount = m_currentTimer / m_startTimer;
        }
        OnQuickTimeEnd(VNQuicktimeEventControl.Status.Failed);
    }
}
