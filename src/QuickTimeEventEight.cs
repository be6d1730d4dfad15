/*
 * Runs a timed escape sequence. In each round the QuickTime coroutine shows five distinct digits,
 * and the player must enter them in order before the round timer fills, using keyboard digits 1–9
 * or PressKey from the on-screen controls. Update turns key presses into pressedKey and advances
 * the overall clock toward the 20-second limit, and LateUpdate clears pressedKey each frame. Each
 * won round starts MoveDoors, which pushes the doors further closed with a jitter; after four wins
 * SetQTESuccess waits for doorClosed before reporting completion. If the clock runs out first,
 * SetQTEFailed opens the doors, shows the ghost strike, fades to black and reports failure.
 */
using System.Collections;
using UnityExtensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuickTimeEventEight : VNQuicktimeEventControl
{
    [SerializeField] private Animator m_GhostAnimator;
    [SerializeField] private Animator[] m_VisualQueAnimators;
    [SerializeField] private Image[] m_VisualQueTimers;
    [SerializeField] private Text[] m_VisualQueTexts;

    [SerializeField] private GameObject m_LeftDoor;
    [SerializeField] private GameObject m_RightDoor;

    /// <summary>
    /// Overall limit in seconds; the ghost animator plays at 1/timeLimit speed, so a one-second
    /// clip stretches across all 20 seconds.
    /// </summary>
    private float timeLimit = 20f;
    /// <summary>
    /// Grows only while hasStarted is true and is compared with timeLimit on every Update.
    /// </summary>
    private float time;
    [SerializeField] private CameraWiggle m_CameraWiggle;

    [SerializeField] private CanvasGroup m_BlackCanvasGroup;
    [SerializeField] private GameObject m_GhostScratch;
    [SerializeField] private GameObject MobileControlsContainer;

    private IEnumerator m_moveDoorsEnumerator;

    private bool hasStarted = false;
    /// <summary>
    /// Expected digits of the current round in order, rebuilt at the start of each round.
    /// </summary>
    private List<int> keySequence = new List<int>();
    /// <summary>
    /// Digit pressed this frame, 1–9, or 0 for none; it is set by Update or PressKey and reset by
    /// LateUpdate.
    /// </summary>
    private int pressedKey;
    /// <summary>
    /// Each win speeds up the round timer by 25%: after 2 wins it runs at 1.5x, so an 8-second
    /// round lasts about 5.3 real seconds.
    /// </summary>
    private float roundTimeIncreaseCoef = 0.25f;
    private int wins = 0;
    private float initialWiggleDuration;
    /// <summary>
    /// 0 while running, 1 after success and -1 after failure; the timeout check in Update fires
    /// only while it is 0.
    /// </summary>
    private int result = 0;
    /// <summary>
    /// Set by the last MoveDoors run once the doors reach the closed position; SetQTESuccess waits
    /// on it.
    /// </summary>
    private bool doorClosed;

    private KeyCode[] keyCodes = {
         KeyCode.Alpha1,
         KeyCode.Alpha2,
         KeyCode.Alpha3,
         KeyCode.Alpha4,
         KeyCode.Alpha5,
         KeyCode.Alpha6,
         KeyCode.Alpha7,
         KeyCode.Alpha8,
         KeyCode.Alpha9
     };

    /// <summary>
    /// Digit value for the keyCodes entry at the same index.
    /// </summary>
    private int[] intKeys = {
        1,
        2,
        3,
        4,
        5,
        6,
        7,
        8,
        9
    };
    /// <summary>
    /// Seconds per round at normal speed; Start replaces the initial 5.5 with 8.
    /// </summary>
    private float sequenceDuration = 5.5f;
    private int winsNeeded = 4;

    void Start()
    {
        this.MobileControlsContainer.SetActive(true);
        VNToastScript.m_VNToastController.InitiateNewNotification("Objective: Escape from the ghost!", "GameNotification/Circle_QTE", -3);

        sequenceDuration = 8f;
        m_GhostAnimator.gameObject.SetActive(false);
        StartCoroutine(QuickTime());
        // Kept so Update can shrink the camera wiggle as time passes.
        initialWiggleDuration = m_CameraWiggle.duration;
    }

    void Update()
    {
        if (hasStarted)
        {
            time += Time.deltaTime;
            for (int i = 0; i < keyCodes.Length; i++)
            {
                if (Input.GetKeyDown(keyCodes[i]))
                {
                    pressedKey = intKeys[i];
                }
            }
        }
        // Fires only once because result becomes -1; stopping all coroutines halts the round loop
        // and any door movement before the failure sequence starts.
        if (time >= timeLimit && result == 0)
        {
            result = -1;
            m_GhostAnimator.gameObject.SetActive(false);
            StopAllCoroutines();

            this.MobileControlsContainer.SetActive(false);

            StartCoroutine(SetQTEFailed());
        }

        // The wiggle shrinks linearly and would reach zero at timeLimit + 5: at time 10 it is 1 -
        // 10/25, which is 60% of its starting duration.
        m_CameraWiggle.duration = initialWiggleDuration - initialWiggleDuration * time / (timeLimit + 5);
    }

    void LateUpdate()
    {
        // LateUpdate runs after the frame's Update and coroutine steps, so the round loop sees a
        // press in the same frame and never again.
        pressedKey = 0;
    }

    private IEnumerator QuickTime()
    {
        yield return null;
        // The ghost clip is slowed to span the whole time limit before the ghost is shown.
        m_GhostAnimator.speed = 1 / timeLimit;

        yield return new WaitForSeconds(0.2f);
        m_GhostAnimator.gameObject.SetActive(true);
        while (true)
        {
            hasStarted = true;
            keySequence.Clear();
            List<int> uniqueNumbers = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                // The integer form of Random.Range excludes its upper bound, so number is 0–8,
                // which maps to digits 1–9.
                int number = Random.Range(0, 9);

                if (!uniqueNumbers.Contains(number))
                {
                    uniqueNumbers.Add(number);
                    keySequence.Add(intKeys[number]);

                    m_VisualQueTexts[i].gameObject.SetActive(true);
                    m_VisualQueTexts[i].text = (number + 1).ToString();

                    m_VisualQueAnimators[i].SetTrigger("startAppearing");
                }
                else
                {
                    // A repeated digit retries the same slot, so each round shows five distinct
                    // digits.
                    i--;
                }
            }

            // index is the position of the next expected digit, and only the timer image for that
            // position is shown.
            int index = 0;
            m_VisualQueTimers[index].gameObject.SetActive(true);

            float roundtime = 0f;
            int roundResult = 0;
            while (true)
            {
                // time run out or initiate special case
                if (roundtime >= sequenceDuration || roundResult == -1)
                {
                    // A round is lost by timeout or by a wrong key; the loss costs only time,
                    // because the outer loop then starts a fresh round.
                    ObriTro.Service.Get<SoundService>().PlayOneShot("HeartShatterSFX");
                    m_VisualQueTimers[index].gameObject.SetActive(false);
                    // Every digit from the current one to the end plays its wrong animation.
                    for (int i = index; i < keySequence.Count; i++)
                    {
                        m_VisualQueAnimators[i].SetTrigger("startWrong");
                    }
                    break;
                }

                if (pressedKey != 0)
                {
                    // The press is compared by value, so a keyboard digit and PressKey count the
                    // same.
                    if (pressedKey == keySequence[index])
                    {
                        m_VisualQueAnimators[index].SetTrigger("startCorrect");
                        m_VisualQueTimers[index].gameObject.SetActive(false);
                        ObriTro.Service.Get<SoundService>().PlayOneShot("QTEElevatorButtonPress");
                        // The last digit matched, so the round is won and the doors advance one
                        // step.
                        if (index + 1 == keySequence.Count)
                        {
                            wins++;

                            // A door move that is still running is stopped, so only one MoveDoors
                            // drives the doors, starting from where they are.
                            if (m_moveDoorsEnumerator != null)
                                StopCoroutine(m_moveDoorsEnumerator);

                            m_moveDoorsEnumerator = MoveDoors();
                            StartCoroutine(m_moveDoorsEnumerator);

                            roundResult = 1;
                        }
                        else
                        {
                            index++;
                            m_VisualQueTimers[index].gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        ObriTro.Service.Get<SoundService>().PlayOneShot("HeartShatterSFX");
                        // The failure branch at the top of the loop handles this on the next pass.
                        roundResult = -1;
                    }
                }

                // round win
                if (roundResult == 1)
                {
                    break;
                }

                // With wins = 3 the round timer advances at 1.75 times real time.
                roundtime += Time.deltaTime * (1f + (roundTimeIncreaseCoef * wins));
                m_VisualQueTimers[index].fillAmount = roundtime / sequenceDuration;

                yield return null;
            }

            for (int i = 0; i < 5; i++)
            {
                m_VisualQueTexts[i].gameObject.SetActive(false);
            }

            // winsNeeded is 4, so the fourth won round ends the loop, and SetQTESuccess then waits
            // for the doors to finish.
            if (wins >= winsNeeded)
            {
                result = 1;
                StartCoroutine(SetQTESuccess());
                break;
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Entry point for the on-screen buttons; value is 1-based, so PressKey(3) sets pressedKey to
    /// 3. Presses before the first round starts are ignored.
    /// </summary>
    public void PressKey(int value)
    {
        if (value > intKeys.Length || !hasStarted)
            return;
        pressedKey = intKeys[value - 1];
    }

    private IEnumerator SetQTESuccess()
    {
        while (true)
        {
            // Checked each frame until the last MoveDoors run sets doorClosed.
            if(doorClosed)
            {
                VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);
                GameUtility.GetGameData().setQTECompleted("8QTE");
                OnQuickTimeEnd(Status.Completed);
                break;
            }

            yield return null;
        }
    }

    private IEnumerator SetQTEFailed()
    {
        for (int i = 0; i < m_VisualQueAnimators.Length; i++)
        {
            m_VisualQueAnimators[i].gameObject.SetActive(false);
        }

        // After at least one win the doors are partly closed, so for 0.05 s they first jolt toward
        // the closed positions at ±0.62 before swinging open.
        if (wins > 0)
        {
            float twitchTime = 0f;
            while (twitchTime < 0.05f)
            {
                m_LeftDoor.transform.localPosition = Vector3.MoveTowards(m_LeftDoor.transform.localPosition, new Vector2(-0.62f, 0f), 2.25f * Time.deltaTime);
                m_RightDoor.transform.localPosition = Vector3.MoveTowards(m_RightDoor.transform.localPosition, new Vector2(0.62f, 0f), 2.25f * Time.deltaTime);

                twitchTime += Time.deltaTime;
                yield return null;
            }
        }

        // The speed ratio is computed once: totalDistance is 2.42, and with the right door at 0.9,
        // currentDistance is 0.9, giving 0.9 / 2.42 × 10, about 3.7 units per second.
        float totalDistance = Vector3.Distance(new Vector2(0.62f, 0f), new Vector2(-1.8f, 0f));
        float currentDistance = Vector3.Distance(m_RightDoor.transform.localPosition, new Vector2(1.8f, 0f));

        // The loop ends when the left door reaches -1.8 exactly, which MoveTowards lands on
        // without overshooting.
        while (m_LeftDoor.transform.localPosition != new Vector3(-1.8f, 0f, 0f))
        {
            m_LeftDoor.transform.localPosition = Vector3.MoveTowards(m_LeftDoor.transform.localPosition, new Vector2(-1.8f, 0f), (currentDistance / totalDistance) * 10f * Time.deltaTime);
            m_RightDoor.transform.localPosition = Vector3.MoveTowards(m_RightDoor.transform.localPosition, new Vector2(1.8f, 0f), (currentDistance / totalDistance) * 10f * Time.deltaTime);

            yield return null;
        }

        // The ghost strike appears only once the doors are fully open.
        m_CameraWiggle.enabled = false;
        m_GhostScratch.SetActive(true);
        ObriTro.Service.Get<SoundService>().PlayOneShot("GhostSlashSFX");

        yield return new WaitForSeconds(1.5f);

        while (true)
        {
            // Alpha rises by 2 per second, so a fade from 0 takes half a second.
            m_BlackCanvasGroup.alpha = Mathf.MoveTowards(m_BlackCanvasGroup.alpha, 1, 2f * Time.deltaTime);

            if (m_BlackCanvasGroup.alpha >= 1)
                break;

            yield return null;
        }

        VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);

        OnQuickTimeEnd(Status.Failed);
    }

    /// <summary>
    /// Moves the right door toward a target chosen by the win count (1.5, 1.2, 0.9, then closed at
    /// 0.62) and the left door toward the mirrored point. lerpPosition is a jittering goal: every
    /// 0.1 s it switches between advancing at a random 0.2–0.8 units per second and slipping back
    /// at 0.03–0.1 units per second, and the doors ease after it.
    /// </summary>
    private IEnumerator MoveDoors()
    {
        Vector3 fromPosition = Vector3.zero;
        Vector3 toPosition = Vector3.zero;
        Vector3 lerpPosition = Vector3.zero;

        bool done = false;

        switch (wins)
        {
            case 1:
                fromPosition = m_RightDoor.transform.localPosition;
                toPosition = new Vector2(1.5f, 0f);
                break;

            case 2:
                fromPosition = m_RightDoor.transform.localPosition;
                toPosition = new Vector2(1.2f, 0f);
                break;

            case 3:
                fromPosition = m_RightDoor.transform.localPosition;
                toPosition = new Vector2(0.9f, 0f);
                break;

            case 4:
                fromPosition = m_RightDoor.transform.localPosition;
                toPosition = new Vector2(0.62f, 0f);
                ObriTro.Service.Get<SoundService>().PlayOneShot("ElevatorCloseSFX");
                break;
        }

        lerpPosition = fromPosition;

        float direction = 1f;
        float alternateTime = 0f;
        float positiveCoef = 0.5f;
        float negativeCoef = 0.05f;
        float winningRoundTime = 0;
        while (true)
        {
            if (!done)
            {
                if (alternateTime >= 0.1f)
                {
                    direction *= -1f;
                    alternateTime = 0f;

                    positiveCoef = Random.Range(0.2f, 0.8f);
                    negativeCoef = Random.Range(0.03f, 0.1f);
                }

                // On the final win the goal goes straight in: winningRoundTime grows by 3 per
                // second, so the clamped Lerp reaches toPosition in about a third of a second.
                if(wins >= 4)
                {
                    winningRoundTime += 3 * Time.deltaTime;
                    lerpPosition = Vector3.Lerp(fromPosition, toPosition, winningRoundTime);
                }
                else if (direction > 0f)
                {
                    lerpPosition = Vector3.MoveTowards(lerpPosition, toPosition, positiveCoef * Time.deltaTime);
                }
                else
                {
                    lerpPosition = Vector3.MoveTowards(lerpPosition, fromPosition, negativeCoef * Time.deltaTime);
                }
            }

            // Each door covers 7×deltaTime of its remaining gap per frame; the left door targets
            // the negated goal to mirror the right door.
            m_RightDoor.transform.localPosition = Vector3.LerpUnclamped(m_RightDoor.transform.localPosition, lerpPosition, 7f * Time.deltaTime);
            m_LeftDoor.transform.localPosition = Vector3.LerpUnclamped(m_LeftDoor.transform.localPosition, -1f * lerpPosition, 7f * Time.deltaTime);

            Debug.Log(lerpPosition + ", " + toPosition);
            // Once the goal reaches the target it stops moving, and the loop continues only so the
            // doors can catch up.
            if (lerpPosition == toPosition && !done)
            {
                done = true;
                direction = 1f;
                yield return null;
                continue;
            }

            // Unity's Vector3 equality allows a tiny tolerance, so the eased door can match the
            // target and end the loop.
            if (m_RightDoor.transform.localPosition == toPosition)
            {
                if (done)
                {
                    if (wins >= winsNeeded)
                    {
                        doorClosed = true;
                        Debug.Log("Move Doors closed");
                    }
                    Debug.Log("MoveDoor done");
                    break;
                }
            }
            // Times the 0.1 s switches between advancing and slipping back.
            alternateTime += Time.deltaTime;

            yield return null;
        }
    }

    /// <summary>
    /// Turns all five digit labels back on and leaves their text unchanged.
    /// </summary>
    private void ShowTexts()
    {
        for (int i = 0; i < 5; i++)
        {
            m_VisualQueTexts[i].gameObject.SetActive(true);
        }
    }
}
