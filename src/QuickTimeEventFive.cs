/*
 * Runs a camera quick-time event in which the player pans a camera and takes pictures to catch a
 * ghost that keeps reappearing around a pivot. Start sets up audio, light and battery, then
 * schedules DelayStart, which begins the ghost loop and battery drain. Each frame, Update drains
 * the battery, brightens the light as it falls, fills the cooldown image, handles Space and checks
 * for failure. A picture that hits the ghost ends in success after two seconds. A miss costs flash
 * battery and starts a cooldown, and an empty battery ends in failure after one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuickTimeEventFive : VNQuicktimeEventControl
{
    #region SERIALIZED MEMBERS

    [SerializeField]
    private Camera m_Camera;

    [SerializeField]
    private CameraPan m_CameraPan;

    [SerializeField]
    private Light m_Light;

    [SerializeField]
    private GameObject m_GhostContainer;

    [SerializeField]
    private GameObject m_Ghost;

    [SerializeField]
    private Transform m_Pivot;

    [SerializeField]
    private AudioSource m_ghostAudioSource;

    [SerializeField]
    private AudioSource m_cameraAudioSource;

    [SerializeField]
    private AudioListener m_audioListener;

    [SerializeField]
    private GameObject m_GhostCam;

    [SerializeField]
    private CameraShake m_GhostCamShake;

    [SerializeField]
    private Canvas m_Canvas;

    [SerializeField]
    private GameObject m_BlackScreen;

    [SerializeField]
    private GameObject m_CameraFrame;

    [SerializeField]
    private Image m_BatteryContainer;

    [SerializeField]
    private Image m_CoolDownContainer;
    [SerializeField]
    private Image m_CoolDownImage;

    [SerializeField]
    private Image[] m_BatteryBars;

    [SerializeField]
    private Text m_BatteryPercentageText;

    [SerializeField]
    private Text m_DeductionText;

    [SerializeField]
    private RectTransform m_ControlHint;

    [SerializeField]
    private float batteryCapacity;

    [SerializeField]
    private float batteryDrainRate;

    [SerializeField]
    private float batteryDrainFlash;

    [SerializeField]
    private float cameraCooldownDuration;

    [SerializeField]
    private GameObject MobileControlsContainer;

    #endregion SERIALIZED MEMBERS

    private float maxLightIntensity;
    private float flashIntensity;
    /// <summary>
    /// Extra light intensity that is added in full only when the battery is empty.
    /// </summary>
    private float maxLightIncrease = 0.4f;
    /// <summary>
    /// Counts every picture that passed TakePicture's guard, hits and misses alike.
    /// </summary>
    public int attemptsMade;

    /// <summary>
    /// Set once, so BatteryWarning is started only the first time the battery runs low.
    /// </summary>
    private bool isBatteryLow;
    private float batteryLife;
    private bool useBattery;
    /// <summary>
    /// Battery units per bar, truncated to an int: a capacity of 100 with 3 bars gives 33.
    /// </summary>
    private int batteryBarAmount;

    private bool inCooldown;
    private float cooldownTime;

    /// <summary>
    /// False until DelayStart and again after failure; both TakePicture and Quicktime do nothing
    /// while it is false.
    /// </summary>
    private bool isStarted;

    private AudioClip ghostLaughSFX;
    private AudioClip cameraShutterSFX;
    private AudioClip cameraBeepSFX;
    private AudioClip cameraProcessingSFX;
    private AudioClip ghostCry;

    AudioListener serviceAudioListener;

    private Coroutine teleportGhostRoutine;
    private Coroutine batteryWarningRoutine;

    void Start()
    {
        m_ControlHint.gameObject.SetActive(false);
        MobileControlsContainer.SetActive(true);
        // Initialize Controller Setting
        m_CameraPan.m_InputMode = CameraPan.InputMode.Axis;

        maxLightIntensity = 1.0f;

        // Disable Service Audio Listener
        serviceAudioListener = FindObjectOfType<ObriTro.Service>().GetComponent<AudioListener>();
        if (serviceAudioListener != null)
        {
            serviceAudioListener.enabled = false;
        }

        // Initialize light intensity
        m_Light.intensity = maxLightIntensity;

        // Calculate battery bar amount
        batteryLife = batteryCapacity;
        batteryBarAmount = (int)(batteryCapacity / m_BatteryBars.Length);

        // Initialize SFX
        ghostLaughSFX = ObriTro.Service.Get<SoundService>().getUIClip("GhostLaughShortSFX");
        cameraShutterSFX = ObriTro.Service.Get<SoundService>().getUIClip("CameraShutterSFX");
        cameraBeepSFX = ObriTro.Service.Get<SoundService>().getUIClip("LowBattBeepSFX");
        cameraProcessingSFX = ObriTro.Service.Get<SoundService>().getUIClip("CameraProcessingSFX");
        ghostCry = ObriTro.Service.Get<SoundService>().getUIClip("GhostCryNormalSFX");

        ObriTro.Service.Get<SoundService>().playLoopingSound("ZachBreathHeartbeatSFX", 1, 1, 128);

        m_Camera.gameObject.SetActive(true);
        m_Ghost.SetActive(false);

        VNToastScript.m_VNToastController.InitiateNewNotification("Objective: Capture the ghost! Use sound to your advantage!", "GameNotification/Circle_QTE", -3);
        StartCoroutine(AnimateControlHint());

        // Until DelayStart runs, useBattery is false, so the battery does not drain and pictures
        // are refused.
        Invoke("DelayStart", 2.5f);
    }

    /// <summary>
    /// Hands audio back to the service listener that Start disabled, if one was found.
    /// </summary>
    void OnDestroy()
    {
        m_audioListener.enabled = false;

        ObriTro.Service.Get<SoundService>().stopLoopingSound();

        if (serviceAudioListener != null)
        {
            serviceAudioListener.enabled = true;
        }
    }

    /// <summary>
    /// DrainBattery runs before the light is set, so the intensity reflects this frame's battery.
    /// </summary>
    void Update()
    {
        // Rotate ghost container towards pivot
        m_GhostContainer.transform.LookAt(m_Pivot);

        DrainBattery();
        m_Light.intensity = GetTargetLightIntensity();

        SetCooldownAmount();

        if (Input.GetKeyDown(KeyCode.Space))
        {
            TakePicture();
        }

        Quicktime();
    }

    void DelayStart()
    {
        isStarted = true;
        Debug.Log("Starting...");

        teleportGhostRoutine = StartCoroutine(TeleportGhost());
        m_ghostAudioSource.clip = ghostCry;
        m_ghostAudioSource.volume = ObriTro.Service.Get<SoundService>().GetSoundEffectsVolume;
        m_ghostAudioSource.Play();
        useBattery = true;
        Debug.Log("Attempt Start");
    }

    /// <summary>
    /// The cooldown timer only advances while battery remains; at zero battery the event shuts down
    /// instead.
    /// </summary>
    void Quicktime()
    {
        if (isStarted)
        {
            if (batteryLife > 0 && inCooldown)
            {
                cooldownTime += Time.deltaTime;
                if (cooldownTime >= cameraCooldownDuration)
                {
                    cooldownTime = 0;
                    inCooldown = false;
                    m_CoolDownContainer.gameObject.SetActive(false);
                }
            }

            if (batteryLife <= 0)
            {
                if (teleportGhostRoutine != null) StopCoroutine(teleportGhostRoutine);
                if (batteryWarningRoutine != null) StopCoroutine(batteryWarningRoutine);
                m_BlackScreen.SetActive(true);

                VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);
                m_CameraFrame.SetActive(false);

                Invoke("SetFailed", 1.0f);
                // Clearing isStarted keeps SetFailed from being scheduled again on later frames.
                isStarted = false;
            }
        }
    }

    void SetCooldownAmount()
    {
        // Goes from 0 to 1 as cooldownTime reaches cameraCooldownDuration, and drops back to 0
        // when Quicktime resets the timer.
        m_CoolDownImage.fillAmount = cooldownTime / cameraCooldownDuration;
    }

    /// <summary>
    /// Called by Update on Space and also public, so other code can trigger a picture.
    /// </summary>
    public void TakePicture()
    {
        if (batteryLife <= 0 || inCooldown || !isStarted)
        {
            return;
        }

        attemptsMade++;

        // Panning stays off after a hit; on a miss, CameraFlash turns it back on once the flash
        // ends.
        m_CameraPan.SetActive(false);

        inCooldown = true;
        Debug.Log("Take Picture");

        m_cameraAudioSource.PlayOneShot(cameraShutterSFX, ObriTro.Service.Get<SoundService>().GetSoundEffectsVolume);

        if (CheckShot())
        {
            Debug.Log("Attempt Success");

            if (teleportGhostRoutine != null) StopCoroutine(teleportGhostRoutine);
            m_GhostCam.SetActive(true);
            m_ghostAudioSource.Stop();

            ObriTro.Service.Get<SoundService>().stopLoopingSound();
            ObriTro.Service.Get<SoundService>().PlayOneShot("GhostWailSFX");
            ObriTro.Service.Get<SoundService>().PlayOneShot("MaleGaspSFX");

            VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);
            m_ControlHint.gameObject.SetActive(false);
            m_GhostCamShake.DoShake(0.4f, 0.2f);
            // Stopping the drain keeps Quicktime's zero-battery failure from firing during the
            // two-second wait for SetSuccess.
            useBattery = false;

            MobileControlsContainer.SetActive(false);

            Invoke("SetSuccess", 2.0f);
        }

        else
        {
            Debug.Log("Attempt Failed");
            m_ghostAudioSource.PlayOneShot(ghostLaughSFX, ObriTro.Service.Get<SoundService>().GetSoundEffectsVolume);
            StartCoroutine(CameraFlash());
        }
    }

    /// <summary>
    /// Each cycle shows the ghost at a new spot for five seconds, hides it and at once shows it
    /// again, until it is stopped.
    /// </summary>
    IEnumerator TeleportGhost()
    {
        while (true)
        {
            ShowGhost();
            yield return new WaitForSeconds(5.0f);
            m_Ghost.SetActive(false);
        }
    }

    /// <summary>
    /// With a max of 1 and an increase of 0.4, the result is 1.0 at full battery, 1.2 at half and
    /// 1.4 when empty, plus any flash intensity.
    /// </summary>
    float GetTargetLightIntensity()
    {
        return maxLightIntensity + flashIntensity + maxLightIncrease - (maxLightIncrease * (batteryLife / batteryCapacity));
    }

    /// <summary>
    /// Battery is clamped at zero here only while useBattery is true.
    /// </summary>
    void DrainBattery()
    {
        if (useBattery)
        {
            if (batteryLife > 0)
            {
                batteryLife -= batteryDrainRate * Time.deltaTime;
            }

            if (batteryLife < 0)
            {
                batteryLife = 0;
            }
        }

        // Bar i is shown while the battery exceeds i bars' worth: with 25 per bar and 60 left,
        // bars 0 to 2 show and bar 3 hides.
        for (int i = 0; i < m_BatteryBars.Length; i++)
        {
            if(batteryLife > batteryBarAmount * i)
            {
                m_BatteryBars[i].gameObject.SetActive(true);
            }
            else
            {
                m_BatteryBars[i].gameObject.SetActive(false);
            }
        }

        // Only batteryLife is truncated; dividing by the float capacity keeps the fraction, so
        // 60.7 of 100 becomes 0.6 times 100.
        m_BatteryPercentageText.text = (((int)batteryLife/batteryCapacity) * 100).ToString() + "%";

        // The warning starts once the battery is at or below one bar's worth.
        if(batteryLife <= batteryBarAmount && !isBatteryLow)
        {
            isBatteryLow = true;
            batteryWarningRoutine = StartCoroutine(BatteryWarning());
        }
    }

    /// <summary>
    /// Beeps and blinks the battery icon every 0.4 seconds until it is stopped by Quicktime or
    /// StopAllCoroutines.
    /// </summary>
    IEnumerator BatteryWarning()
    {
        while (true)
        {
            m_cameraAudioSource.PlayOneShot(cameraBeepSFX, ObriTro.Service.Get<SoundService>().GetSoundEffectsVolume);
            m_BatteryContainer.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);
            m_BatteryContainer.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Waits one frame and then deducts the flash cost, which can push the battery below zero until
    /// DrainBattery clamps it. At 8 / (0.35 / 4), about 91 per second, each rise or fall takes
    /// about 0.09 seconds, so the two pulses last about 0.35 seconds. A fall ends at
    /// maxLightIntensity and then snaps the flash to zero.
    /// </summary>
    IEnumerator CameraFlash()
    {
        float flashDuration = 0.35f;

        yield return null;
        batteryLife -= batteryDrainFlash;
        StartCoroutine(ShowFlashDeduction());

        for (int i = 0; i < 2; i++)
        {
            float delta = 0;

            while (true)
            {
                delta = Time.deltaTime;
                flashIntensity += ((8.0f / (flashDuration / 4)) * delta);

                if (flashIntensity >= 8.0f)
                {
                    flashIntensity = 8.0f;
                    break;
                }

                yield return null;
            }

            while (true)
            {
                delta = Time.deltaTime;
                flashIntensity -= ((8.0f / (flashDuration / 4)) * delta);

                if (flashIntensity <= maxLightIntensity)
                {
                    flashIntensity = 0.0f;
                    break;
                }

                yield return null;
            }
        }

        // The cooldown timer has been running since TakePicture; only its display and panning wait
        // for the flash.
        m_CoolDownContainer.gameObject.SetActive(true);
        m_cameraAudioSource.PlayOneShot(cameraProcessingSFX, ObriTro.Service.Get<SoundService>().GetSoundEffectsVolume);
        m_CameraPan.SetActive(true);
    }

    /// <summary>
    /// Uses the same percentage formula as the battery text, applied to the flash cost.
    /// </summary>
    IEnumerator ShowFlashDeduction()
    {
        m_DeductionText.text = "-" + (((int)batteryDrainFlash / batteryCapacity) * 100).ToString() + "%";
        m_DeductionText.gameObject.SetActive(true);
        StartCoroutine(AnimateFlashDeduction());
        yield return new WaitForSeconds(2.0f);
        m_DeductionText.gameObject.SetActive(false);
    }

    IEnumerator AnimateFlashDeduction()
    {
        // Saved so that each deduction starts rising from the same spot.
        Vector3 initialPosition = m_DeductionText.rectTransform.position;
        float elapsed = 0.0f;

        while (true)
        {
            elapsed += Time.deltaTime;

            if(elapsed >= 2)
            {
                m_DeductionText.gameObject.SetActive(false);
                m_DeductionText.rectTransform.position = initialPosition;
                break;
            }

            // The text rises at 10 units per second for two seconds.
            float distance = 10.0f * Time.deltaTime;
            m_DeductionText.rectTransform.position += new Vector3(0, distance);
            yield return null;
        }
    }

    /// <summary>
    /// Places the hint 100 units above its resting spot, waits two seconds, then slides it down at
    /// 150 units per second (about 0.67 seconds) and snaps it into place.
    /// </summary>
    IEnumerator AnimateControlHint()
    {
        Vector3 targetPosition = m_ControlHint.position;
        m_ControlHint.position += new Vector3(0, 100.0f);
        yield return new WaitForSeconds(2.0f);

        while (true)
        {
            if (m_ControlHint.position.y > targetPosition.y)
            {
                m_ControlHint.position += new Vector3(0, -150.0f * Time.deltaTime);
                yield return null;
            }
            else
            {
                m_ControlHint.position = targetPosition;
                break;
            }
        }
    }

    void ShowGhost()
    {
        // The int overload of Random.Range gives -130 to 129 degrees, measured from the camera's
        // backward direction, so 0 puts the ghost straight behind the camera.
        Vector3 pos = Quaternion.AngleAxis(UnityEngine.Random.Range(-130, 130), Vector3.up) * -m_Camera.transform.forward;
        pos = pos.normalized * 3.25f;
        // Dropping y after scaling puts the ghost on the pivot's height, and it brings it closer
        // than 3.25 when the camera is pitched.
        m_GhostContainer.transform.position = m_Pivot.transform.position + new Vector3(pos.x, 0, pos.z);

        m_Ghost.SetActive(true);
    }

    bool CheckShot()
    {
        // Two units along the camera's forward direction, which places the box from zero to four
        // units ahead.
        Vector3 center = m_Camera.transform.TransformDirection(new Vector3(0, 0, 2));
        
        Debug.Log(center);

        // Half extents 1.25, 1 and 2 make a box 2.5 by 2 by 4, centred from this object's position
        // and turned to the camera's rotation.
        Collider[] hitColliders = Physics.OverlapBox(this.transform.position + center, new Vector3(1.25f, 1.0f, 2.0f), m_Camera.transform.rotation);
        if (hitColliders.Length > 0)
        {
            Debug.Log("Collider detected");
            // The shot hits when any overlap is the ghost, whatever else is inside the box.
            if (Array.Exists(hitColliders, hit => hit.gameObject == m_Ghost))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Marks "5QTE" completed in the game data before reporting the result.
    /// </summary>
    void SetSuccess()
    {
        Debug.Log("QUICKTIME SUCCESS");

        GameUtility.GetGameData().setQTECompleted("5QTE");

        // This stops the ghost loop, the battery warning and any running flash or hint animation
        // on this behaviour.
        StopAllCoroutines();

        OnQuickTimeEnd(VNQuicktimeEventControl.Status.Completed);
    }

    void SetFailed()
    {
        Debug.Log("QUICKTIME FAILED");

        StopAllCoroutines();

        OnQuickTimeEnd(VNQuicktimeEventControl.Status.Failed);
    }

    /// <summary>
    /// Draws a box of CheckShot's full size, placed two units ahead of the camera's position and
    /// using its local rotation.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 center = m_Camera.transform.TransformDirection(new Vector3(0, 0, 2));

        Gizmos.color = Color.yellow;
        Gizmos.matrix = Matrix4x4.TRS(m_Camera.transform.position + center, m_Camera.transform.localRotation, Vector3.one);
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(2.5f, 2.0f, 4.0f));
    }
}
