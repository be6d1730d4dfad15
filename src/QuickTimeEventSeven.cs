using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Spine;
using ObriTro;

/// <summary>
/// Tilt-balance event. A drifting slider must be held in the centre band (0.4 to 0.6) to fill
/// progress; outside the band, progress drains. Reaching 1 wins, and reaching 0 loses.
/// </summary>
public class QuickTimeEventSeven : VNQuicktimeEventControl
{
	[SerializeField] private SkeletonAnimation m_SkeletonData = null;
	[SerializeField] private Camera vignetteCamera = null;
	[SerializeField] private VignetteAndChromaticAberration vignetteScript = null;

	[SerializeField] private Image m_ProgressBarImage = null;
	[SerializeField] private float m_ProgressSpeed = 0;
	[SerializeField] private float m_DecaySpeed = 0.2f;

	[SerializeField] private float m_MouseSensitivity = 1.0f;

	[SerializeField] private AudioSource m_audioSource = null;

	//Images for the left and right sides of the QTE that shows the direction of the push and the strength of the push
	[SerializeField] private Image m_MouseStrengthRight = null;
	[SerializeField] private Image m_MouseStrengthLeft = null;
	[SerializeField] private Image m_ForceRight = null;
	[SerializeField] private Image m_ForceLeft = null;

	[SerializeField] private Image m_DarkImage = null;

	[SerializeField] private Slider m_Slider = null;

	//Canvas group for the HUD elements and the control elements
	[SerializeField] private CanvasGroup m_ControlsCanvasGroup = null;
	[SerializeField] private CanvasGroup m_HUDCanvasGroup = null;

	[SerializeField] private Text m_Hint = null;

	//The time limit of this QTE
	[SerializeField] private float m_TimeLimit = 0;

	[SerializeField] private Sprite[] MouseStrengths = null;

	private UnityEngine.AudioClip bookHitSfx;
	private UnityEngine.AudioClip ghostScreamSfx;

	/// <summary>
	/// Starts at half, so the player begins midway between winning and losing.
	/// </summary>
	private float m_progress = 0.5f;

	private float m_time = 20;

	//For the speed of the bar
	private float m_Speed = 0.0f;

	//For the maxmimum and minimum forces that can be applied
	private float maxForce = 1.0f;
	private float minForce = 0.5f;

	//To deternmine direction
	private float m_targetSpeed = 0.0f;
	private float m_Direction = 0.0f;

	//Duration of the slider to change into a certain direction
	private float directionTime = 0.0f;
	private bool isRight = true;

	//Duration of the slider to change its speed
	private float speedDuration = 0.0f;

	//The position of the slider
	private float m_Position = 0.0f;

	//The axis of the accelerometer
	private float speedAxis = 0.0f;

	//Indicator for the amount to show on the UI and making sure that its speed will converge to zero when its within the range
	private float IndicatorAmount = 0.0f;

	//Deduction coeficient
	private float deductionDuration = 5.0f;
	private float deductionTime;
	private float startDeductionCoef = 0.9f;
	private float difficultyIncreasingCoef = 1.0f;
	private float difficultyDecayCoef = 1.0f;

	private void Start()
	{
		deductionTime = deductionDuration;

		if (PlayerPrefs.HasKey (GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty")) {
			int difficulty = PlayerPrefs.GetInt (GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty");
			if (difficulty == 0) { //normal
				difficultyIncreasingCoef = 1.25f;
				difficultyDecayCoef = 0.5f;
			}
		}

		// m_time is counted down but never ends the event, so only progress decides the outcome.
		m_time = m_TimeLimit;
		bookHitSfx = Service.Get<SoundService> ().getUIClip ("BookHitSFX");
		ghostScreamSfx = Service.Get<SoundService> ().getUIClip ("GhostScream2SFX");

		vignetteCamera.gameObject.SetActive(true);
		VNToastScript.m_VNToastController.InitiateNewNotification ("Objective: Escape from the ghost's grasps!", "GameNotification/Circle_QTE", -3);

		Service.Get<SoundService>().playLoopingSound("GhostlyShriekSFX" , 1f , 1f , 128);

		StartCoroutine(QuickTime());
		StartCoroutine (UIFadeIn ());
	}

	//Updates the Accelerometer values and progress text
	private void Update()
	{
		speedAxis = Input.acceleration.x;

		m_Hint.text = "Keep the slider within the green by tilting the device towards it";
		m_Hint.fontSize = 40;
		// Maps the internal position from -1..1 onto the slider's 0..1.
		m_Slider.value = (1 + m_Position) / 2;
		
		UpdateIndicatorAmount();
		UpdateMouseStrengthIndicator();
	}

	private void OnDestroy()
	{
		Service.Get<SoundService>().stopLoopingSound();
	}

	//Handles the QTE Logic
	private IEnumerator QuickTime()
	{
		// Two seconds before the HUD fades in, then two more seconds before the slider starts
		// moving and progress starts changing.
		yield return new WaitForSeconds(2.0f);
		StartCoroutine (HUDFadeIn ());
		yield return new WaitForSeconds(2.0f);

		while(true)
		{
			if(directionTime <= 0)
			{
				//Randomizes the duration until it changes direction
				directionTime = UnityEngine.Random.Range(0.5f, 1.1f);

				//Alternate the direction
				if (isRight) {
					m_Direction = 1.0f;
					isRight = false;
				} else {
					m_Direction = -1.0f;
					isRight = true;
				}
			}

			if(speedDuration <= 0)
			{
				//Random duration until it changes to a new target speed
				speedDuration = UnityEngine.Random.Range(0.5f, 1.25f);

				//Choose a random center within the minimum and maximum forces
				m_targetSpeed = UnityEngine.Random.Range(minForce, maxForce);
			}

			//Changes sliders speed
			m_Speed = Mathf.Lerp(m_Speed, m_targetSpeed * m_Direction, 2.25f * Time.deltaTime);

			//The accelerometers x-axis will apply speed to the speed with a multiplier for mouse sensitivity
			m_Position += (m_Speed + speedAxis * m_MouseSensitivity) * Time.deltaTime;

			//Clamps the position to prevent it from being offscreen
			m_Position = Mathf.Clamp(m_Position, -1.0f, 1.0f);

			//Apply progress

			//If youre within the background progress increases
			if(m_Slider.value >= 0.4f && m_Slider.value <= 0.6f)
			{
				// During the first deductionDuration seconds, the gain is reduced. At the start it
				// is 0.1 × m_ProgressSpeed, and it grows linearly to the full amount at 5s. The
				// difficulty coefficient of 1.25 on normal speeds it up.
				ApplyProgress((m_ProgressSpeed - ((m_ProgressSpeed * deductionTime) / deductionDuration)*startDeductionCoef)*difficultyIncreasingCoef * Time.deltaTime);
			}
			else //If youre not within the range, progress will decrease
			{
				// The drain is scaled the same way. On normal, difficultyDecayCoef halves it.
				ApplyProgress(-1.0f * ((m_DecaySpeed - ((m_DecaySpeed * deductionTime) / deductionDuration)*startDeductionCoef))* difficultyDecayCoef *Time.deltaTime);
			}

			//Timebar
			m_time -= Time.deltaTime;

			directionTime -= Time.deltaTime;
			speedDuration -= Time.deltaTime;

			//If progress becomes zero then it fails
			if(m_progress <= 0)
			{
				SetQTEFailed();
				break;
			}
			//If progess becomes one then it passes
			else if(m_progress >= 1)
			{
				StartCoroutine (UIFadeOut ());
				Invoke("SetQTESuccess", 0.5f);
				break;
			}
			m_ProgressBarImage.fillAmount = m_progress;

			//When youre back within the range, it will take the duration for it to stop the progress deduction
			if(deductionTime > 0)
			{
				deductionTime -= Time.deltaTime;

				if (deductionTime < 0)
				{
					deductionTime = 0;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Shows the drift, adjusted by tilt that pushes back toward the band, so the arrows shrink
	/// while the player is correcting.
	/// </summary>
	private void UpdateIndicatorAmount()
	{
		IndicatorAmount = m_Speed;

		//To make it smoother, the indicator value should respind to the accelerometer values if its about to converge towards zero in a range
		if((m_Slider.value < 0.6f && IndicatorAmount>0) || (m_Slider.value > 0.4f && IndicatorAmount<0))
		{
			IndicatorAmount += speedAxis;
		}
	}

	//Updates the indicator on the UI depending on the direction and current speed
	private void UpdateMouseStrengthIndicator()
	{
		// Splits the speed range into bands for sprites 0 to 2. With min 0.5 and max 1, the
		// thresholds are 0.5 and 0.75. MouseStrengths needs at least three sprites.
		float MidRange = (maxForce - minForce)/2;
		//Left ( + )
		if(IndicatorAmount > 0 && IndicatorAmount <= minForce)
		{
			// Alpha is only reset to visible in the weakest band, so the stronger bands rely on it
			// already being visible.
			m_MouseStrengthLeft.color = new Color(1,1,1,1);
			m_MouseStrengthLeft.sprite = MouseStrengths[0];
		}
		else if(IndicatorAmount > minForce && IndicatorAmount <= minForce + MidRange)
		{
			m_MouseStrengthLeft.sprite = MouseStrengths[1];
		}
		else if(IndicatorAmount > minForce + MidRange)
		{
			m_MouseStrengthLeft.sprite = MouseStrengths[2];
		}
		else
		{
			m_MouseStrengthLeft.color = new Color(1,1,1,0);
		}		

		//Right ( - )
		if(IndicatorAmount < 0 && IndicatorAmount >= -minForce)
		{
			m_MouseStrengthRight.color = new Color(1,1,1,1);
			m_MouseStrengthRight.sprite = MouseStrengths[0];
		}
		else if(IndicatorAmount < -minForce && IndicatorAmount >= -(minForce + MidRange))
		{
			m_MouseStrengthRight.sprite = MouseStrengths[1];
		}
		else if(IndicatorAmount < -(minForce + MidRange))
		{
			m_MouseStrengthRight.sprite = MouseStrengths[2];
		}
		else
		{
			m_MouseStrengthRight.color = new Color(1,1,1,0);
		}
	}

	private void UpdateForceIndicator()
	{
		Color c = m_ForceRight.color;
		m_ForceRight.color = new Color(c.r, c.g, c.b , 0);
		m_ForceLeft.color = new Color(c.r, c.g, c.b , 0);

		if(m_Speed > 0)
		{
			m_ForceLeft.color = new Color(c.r, c.g, c.b , m_Speed/maxForce);
		}
		if(m_Speed < 0)
		{
			m_ForceRight.color = new Color(c.r, c.g, c.b , -m_Speed/maxForce);
		}
	}

	//Changes the progress of the slider
	private void ApplyProgress(float value)
	{
		m_progress += value;

		if(m_progress > 1)
			m_progress = 1;
		if(m_progress < 0)
			m_progress = 0;
	}

	public void PlaySFX(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		m_audioSource.volume = Service.Get<SoundService>().GetSoundEffectsVolume * 0.30f;
		m_audioSource.PlayOneShot (bookHitSfx);
		Service.Get<SoundService> ().PlayOneShot ("GhostScream2SFX");
	}

	private void SetQTESuccess()
	{
		VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);
		m_SkeletonData.state.SetAnimation(0, "Scene0301Win", false);
		// The handlers are attached after SetAnimation and are never removed. The end callback
		// fires when any animation on this skeleton completes.
		m_SkeletonData.state.Event += PlaySFX;
		GameUtility.GetGameData ().setQTECompleted ("7QTE");
		m_SkeletonData.state.Complete += delegate(Spine.AnimationState a, int b, int c) {
			OnQuickTimeEnd (Status.Completed);
		};
	}

	private void SetQTEFailed()
	{
		VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);
		StartCoroutine (UIFadeOut ());
		StartCoroutine (GameOverFade());
	}

	private IEnumerator GameOverFade()
	{
		while (true) {
			// The target is 1.1 so the lerp actually crosses 1 and the loop can end.
			vignetteScript.intensity = Mathf.Lerp (vignetteScript.intensity, 1.1f, 1.5f * Time.deltaTime);
			vignetteScript.blurSpread = vignetteScript.intensity;
			vignetteScript.blur = vignetteScript.intensity;

			m_DarkImage.color = new UnityEngine.Color (0, 0, 0, vignetteScript.intensity);

			if (vignetteScript.intensity >= 1) {
				if (vignetteScript.intensity > 1.0f) {
					vignetteScript.intensity = 1.0f;
					vignetteScript.blurSpread = 1.0f;
					vignetteScript.blur = 1.0f;
				}
				break;
			} else {
				yield return null;
			}
		}
		OnQuickTimeEnd (Status.Failed);
	}

	private IEnumerator HUDFadeIn()
	{
		while (true) {
			m_HUDCanvasGroup.alpha = Mathf.MoveTowards (m_HUDCanvasGroup.alpha, 1f, 2f * Time.deltaTime);
			if (m_HUDCanvasGroup.alpha >= 1f) {
				break;
			} else {
				yield return null;
			}
		}
	}

	private IEnumerator UIFadeIn()
	{
		while (true) {
			m_ControlsCanvasGroup.alpha = Mathf.MoveTowards (m_ControlsCanvasGroup.alpha, 1f, 2f * Time.deltaTime);
			if (m_ControlsCanvasGroup.alpha >= 1f) {
				break;
			} else {
				yield return null;
			}
		}
	}

	private IEnumerator UIFadeOut()
	{
		while (true) {
			m_ControlsCanvasGroup.alpha = Mathf.MoveTowards (m_ControlsCanvasGroup.alpha, 0f, 2f * Time.deltaTime);
			if (m_ControlsCanvasGroup.alpha <= 0f) {
				break;
			} else {
				yield return null;
			}
		}
	}
}
