/*
 * Runs a repeated reaction challenge. After a short delay a ghost appears at one of several preset
 * spots, a cue animates in, and the player must press the round's key or the on-screen button
 * before a timer fills. Rounds chain through coroutines: Starting, then Entering, then QuickTime,
 * then Exiting, which calls CheckResults and loops back to Starting until enough hits or misses
 * build up. Screen distortion (vignette, blur and a dark overlay) follows the miss count: it eases
 * toward the next level during a round, pulls back on a hit and rises on a miss. The final result
 * goes to the base class through OnQuickTimeEnd after a short Invoke delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using Spine;
using ObriTro;
using UnityStandardAssets.ImageEffects;

public class QuickTimeEventFour : VNQuicktimeEventControl
{
	[SerializeField] private GameObject ghostObject = null;
	[SerializeField] private SkeletonAnimation ghostAnimation = null;

	[SerializeField] private RectTransform visualQue = null;
	[SerializeField] private Image darkImage = null;

	[SpineAnimation ("", "")]
	public string animationName;

	[SerializeField]
	private Camera vignetteCamera = null;

	[SerializeField]
	private CameraWiggle cameraWiggle = null;

	[SerializeField]
	private Animator visualQueAnimator = null;

	[SerializeField]
	private Image imageTimer = null;

	[SerializeField]
	private Text textKey = null;

	[SerializeField]
	private VignetteAndChromaticAberration vignetteScript = null;

	[SerializeField]
	private float countdownTime = 1f;

	[SerializeField]
	private int maxFailedAttempts = 3;

	[SerializeField]
	private int winningCount = 3;

	[SerializeField]
	private float delayTime = 1f;

	/// <summary>
	/// Shares one random index with scales and visualQuePositions, so those arrays must be at least
	/// as long as this one; z is used as the ghost's sorting order.
	/// </summary>
	[SerializeField]
	private Vector3[] positions;

	[SerializeField]
	private Vector2[] scales;

	[SerializeField]
	private Vector2[] visualQuePositions;

	/// <summary>
	/// Caps how many decoy rounds can happen over the whole event; zero disables decoys.
	/// </summary>
	[SerializeField]
	private int maxDecoys = 0;

	/// <summary>
	/// Round tallies that CheckResults compares with winningCount and maxFailedAttempts; they are
	/// never reset here.
	/// </summary>
	[SerializeField]
	private int correctAttempts = 0;

	[SerializeField]
	private int failedAttempts = 0;

	[SerializeField]
	private Button button = null;

	[SerializeField]
	private float vignetteStartingValue = 0.3f;

	[SerializeField]
	private float vignetteNormalRate = 0.01f;

	[SerializeField]
	private float vignetteIncreasingRate = 0.02f;

	[SerializeField]
	private float vignetteReducingRate = 0.02f;

	[SerializeField]
	private float fillNormalRate = 0.2f;

	[SerializeField]
	private float fillIncreasingRate = 0.4f;

	[SerializeField]
	private float fillReducingRate = 0.3f;

	/// <summary>
	/// One-frame flag: Update or OnButtonDown sets it and LateUpdate clears it, so a press counts
	/// only in the frame it happens.
	/// </summary>
	private bool keyPressed = false;
	private string keys = "ABCDEGHIJKLMNOPQRSTUVWXYZ";
	private KeyCode keyCode = KeyCode.Joystick1Button0;

	private bool isDecoy = false;
	private int decoyCount = 0;
	/// <summary>
	/// Per-miss steps computed in Start; each distortion target is a step times failedAttempts.
	/// </summary>
	private float vignetteFactor;
	private float fillfactor;

	private float darkFactor;
	private float darkAmount;

	/// <summary>
	/// Handles for the easing coroutines, kept so a later round or result can stop one before
	/// another changes the same values.
	/// </summary>
	private Coroutine changeDistortRoutine;
	private Coroutine reduceDistortRoutine;
	private Coroutine increaseDistortRoutine;

	/// <summary>
	/// Multiplies countdownTime to give the length of the reaction window.
	/// </summary>
	private float difficultyRate = 1.0f;

	private void Start()
	{
		button.enabled = true;

		textKey.fontSize = 30;

		if (PlayerPrefs.HasKey (GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty")) {
			int difficulty = PlayerPrefs.GetInt (GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty");
			if (difficulty == 0) { //normal
				difficultyRate = 1.5f;
			}
		}

		vignetteCamera.enabled = true; 
		// Spreads the vignette range evenly over the allowed misses; with the defaults (0.3, 3
		// misses) each miss adds about 0.233, which reaches 1.0 on the last miss.
		vignetteFactor = (1.0f - vignetteStartingValue) / (float)maxFailedAttempts;
		// The division is done on integers before the cast, so 24 / 3 gives 8 but 24 / 5 gives 4;
		// maxFailedAttempts must be above zero or this throws.
		fillfactor = (float)(24 / maxFailedAttempts);
		// With 3 misses the overlay alpha rises by a third per miss and reaches fully opaque on
		// the last one.
		darkFactor = 1.0f / (float)maxFailedAttempts;
		Debug.Log (darkFactor);
		vignetteScript.intensity = vignetteStartingValue;
		ghostObject.SetActive (false);

		VNToastScript.m_VNToastController.InitiateNewNotification("Objective: Resist the ghost's influence!" , "GameNotification/Circle_QTE" , -3);
		// The string name must match the DelayStart method exactly, because Invoke finds it by
		// reflection.
		Invoke ("DelayStart", 1f);
	}

	private void DelayStart()
	{
		StartCoroutine (Starting ());
	}

	private void Update()
	{
		// Coroutines resumed by yield return null run after every Update and before LateUpdate, so
		// QuickTime sees this flag in the same frame.
		if (Input.GetKeyDown(keyCode))
		{
			keyPressed = true;
		}
	}

	private void LateUpdate()
	{
		keyPressed = false;
	}

	private void OnDestroy()
	{
		Service.Get<SoundService>().stopLoopingSound();
	}

	private IEnumerator Starting()
	{
		Debug.Log ("Starting...");

		imageTimer.fillAmount = 0;
		// Random.Range with ints excludes the upper bound, so the result is a valid index into
		// positions.
		int positionIndex = UnityEngine.Random.Range (0, positions.Length);
		if (positionIndex == positions.Length) {
			positionIndex--;
		}

		yield return new WaitForSeconds (delayTime);

		ghostObject.transform.position =  new Vector3(positions [positionIndex].x, positions [positionIndex].y, 0);
		ghostObject.transform.localScale = new Vector3 (scales [positionIndex].x, scales[positionIndex].y, 0);
		ghostObject.GetComponent<MeshRenderer>().sortingOrder = (int)positions[positionIndex].z;
		ghostObject.SetActive (true);
		Service.Get<SoundService>().playLoopingSound("GhostMainSFX" , 1f , 1f , 128);

		int keyIndex = UnityEngine.Random.Range (0, keys.Length);
		if (keyIndex == positions.Length) {
			keyIndex--;
		}
		// Turns the chosen letter into the KeyCode of the same name, for example "A" to KeyCode.A;
		// the label still shows "TAP", so the key is not shown to the player.
		keyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode), keys [keyIndex].ToString());

		visualQue.anchoredPosition = visualQuePositions [positionIndex];
		textKey.text = "TAP";

		//random for decoy
		if (decoyCount < maxDecoys) {
			// Random.value lies in 0 to 1, so this gives about a one-in-four chance while decoys
			// remain.
			float decoyChance = UnityEngine.Random.value;
			if (decoyChance >= 0f && decoyChance <= 0.25f) {
				isDecoy = true;
				decoyCount++;
			}
		}

		if (isDecoy) {
			StartCoroutine (StartDecoy ());
			// Clears the flag at once so the next round rolls again.
			isDecoy = false;
		} else {
			visualQueAnimator.SetTrigger ("startAppearing");

			// Stops the last round's pull-back or miss distortion, which may still be running.
			if (reduceDistortRoutine != null) StopCoroutine (reduceDistortRoutine);
			if (increaseDistortRoutine != null) StopCoroutine (increaseDistortRoutine);

			StartCoroutine (Entering ());
		}
	}

	/// <summary>
	/// A decoy shows the ghost for countdownTime with no cue and no tally change, then hides it and
	/// starts a new round.
	/// </summary>
	private IEnumerator StartDecoy()
	{
		yield return new WaitForSeconds (countdownTime);

		ghostObject.SetActive (false);
		StartCoroutine (Starting());
	}

	/// <summary>
	/// Polls the animator each frame and starts the timed part only once the cue has reached the
	/// Visible state.
	/// </summary>
	private IEnumerator Entering()
	{
		Debug.Log ("Entering...");

		while (true) {
			if (visualQueAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Visible")) {
				StartCoroutine (QuickTime ());

				break;
			}
			yield return null;
		}
	}

	private IEnumerator QuickTime()
	{
		Debug.Log ("Quicktime...");
		changeDistortRoutine = StartCoroutine(ChangeDistort());

		float counter = 0;
		while (true) {
			counter += Time.deltaTime;
			// Fill runs from 0 to 1 over the window; with countdownTime 1 and difficultyRate 1.5,
			// after 0.75 s it is 0.5.
			imageTimer.fillAmount = counter / (countdownTime * difficultyRate);
			if (counter < (countdownTime * difficultyRate)) {
				
				Debug.Log ("In Quicktime key pressed: " + keyPressed);

				if (keyPressed) {
					correctAttempts++;
					visualQueAnimator.SetTrigger ("startCorrect");

					StartCoroutine (Exiting ());

					// ChangeDistort is stopped before the hit or miss easing starts, so two
					// coroutines never drive the vignette at once.
					StopCoroutine (changeDistortRoutine);
					reduceDistortRoutine = StartCoroutine (ReduceDistort ());

					ghostObject.SetActive (false);
					Service.Get<SoundService>().stopLoopingSound();
					Service.Get<SoundService>().PlayOneShot("WinSFX");

					break;
				} else {
					yield return null;
				}
			} else {
				failedAttempts++;
				visualQueAnimator.SetTrigger ("startWrong");
				StopCoroutine (changeDistortRoutine);

				StartCoroutine (Exiting ());

				increaseDistortRoutine = StartCoroutine (IncreaseDistort ());

				StartCoroutine (CameraShake());

				ghostObject.SetActive (false);
				Service.Get<SoundService>().stopLoopingSound();
                Service.Get<SoundService>().PlayOneShot("HeartShatterSFX");

				break;
			}
		}
	}

	/// <summary>
	/// Waits for the cue's exit animation to reach Hidden before it checks results, so the next
	/// round cannot overlap the old cue.
	/// </summary>
	private IEnumerator Exiting()
	{
		Debug.Log ("Exiting...");


		while (true) {
			if (visualQueAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Hidden")) {
				if (!CheckResults ()) {
					//Starting in start decoy or quicktime
					StartCoroutine (Starting ());
				}
				break;
			}
			yield return null;
		}
	}

	public void OnButtonDown()
	{
		keyPressed = true;
	}

	/// <summary>
	/// Success is tested first, so if both limits were met at once the event would count as won.
	/// StopAllCoroutines also stops this calling Exiting coroutine, which then ends when it breaks.
	/// </summary>
	private bool CheckResults()
	{
		if (correctAttempts >= winningCount) {
			Debug.Log ("QUICKTIME SUCCESS");

			VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);

			StopAllCoroutines ();
			StartCoroutine (SetFullDistort());
			Invoke ("SetSuccess", 2.0f);

			return true;
		} else if (failedAttempts >= maxFailedAttempts) {
			Debug.Log ("QUICKTIME FAILED");

			VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);

			StopAllCoroutines ();
			StartCoroutine (ClearDistort());
			Invoke ("SetFailed", 2.5f);

			return true;
		}

		return false;
	}

	private IEnumerator CameraShake()
	{
		// Wiggle is paused during the shake and turned back on only while the player still has
		// misses left.
		cameraWiggle.enabled = false;
		vignetteCamera.GetComponent<CameraShake> ().DoShake (0.1f, 0.05f);
		yield return new WaitForSeconds (0.1f);
		if (failedAttempts < maxFailedAttempts) {
			cameraWiggle.enabled = true;
		}
	}

	private void SetSuccess()
	{
		GameUtility.GetGameData ().setQTECompleted ("4QTE");
		OnQuickTimeEnd (Status.Completed);
	}

	private void SetFailed()
	{
		OnQuickTimeEnd (Status.Failed);
	}

	/// <summary>
	/// Linear in misses: with the defaults and one miss, 0.3 + 0.233 × 1 ≈ 0.533.
	/// </summary>
	private float GetVignetteCurrentValue()
	{
		return vignetteStartingValue + vignetteFactor * failedAttempts;
	}

	private float GetFillCurrentValue()
	{
		return fillfactor * failedAttempts;
	}

	private float GetCurrentDarkAmountValue()
	{
		return darkFactor * failedAttempts;
	}

	/// <summary>
	/// Eases toward the level of one more miss while the timer runs. Lerp with t = rate × deltaTime
	/// covers only a small part of the gap each frame, so the vignette only nears the target, and
	/// QuickTime usually stops this when the round ends.
	/// </summary>
	private IEnumerator ChangeDistort()
	{
		float endFill = GetFillCurrentValue () + fillfactor;
		float endVignette = GetVignetteCurrentValue () + vignetteFactor;
		float endDarkAmount = GetCurrentDarkAmountValue () + darkFactor;

		while (true) {
			vignetteScript.intensity = Mathf.Lerp (vignetteScript.intensity, endVignette, vignetteNormalRate * Time.deltaTime);
			vignetteScript.blurSpread = vignetteScript.intensity;
			vignetteScript.blur = vignetteScript.intensity;

			float alpha = darkImage.color.a;
			alpha = Mathf.Lerp (alpha, endDarkAmount, vignetteNormalRate * Time.deltaTime);
			darkImage.color = new UnityEngine.Color (0, 0, 0, alpha);
			
			if (vignetteScript.intensity >= endVignette) {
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
	}

	/// <summary>
	/// Pulls the level back one and a half steps after a hit, with a floor at
	/// vignetteStartingValue. With one miss and the defaults the target is 0.533 − 0.35 = 0.183, so
	/// the loop stops at the 0.3 floor.
	/// </summary>
	private IEnumerator ReduceDistort()
	{
		float endFill = GetFillCurrentValue () - 1.5f*fillfactor;
		float endVignette = GetVignetteCurrentValue () - 1.5f*vignetteFactor;
		float endDarkAmount = GetCurrentDarkAmountValue () - 1.5f*darkFactor;

		while (true) {
			vignetteScript.intensity = Mathf.Lerp (vignetteScript.intensity, endVignette, vignetteReducingRate * Time.deltaTime);
			vignetteScript.blurSpread = vignetteScript.intensity;
			vignetteScript.blur = vignetteScript.intensity;

			float alpha = darkImage.color.a;
			alpha = Mathf.Lerp (alpha, endDarkAmount, vignetteReducingRate * Time.deltaTime);
			darkImage.color = new UnityEngine.Color (0, 0, 0, alpha);
			
			if (vignetteScript.intensity <= endVignette || vignetteScript.intensity <= vignetteStartingValue) {
				if (vignetteScript.intensity < vignetteStartingValue) {
					vignetteScript.intensity = vignetteStartingValue;
					vignetteScript.blurSpread = vignetteStartingValue;
					vignetteScript.blur = vignetteStartingValue;
				}
				break;
			} else {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Called after failedAttempts has been incremented, so these targets are already the new miss
	/// level.
	/// </summary>
	private IEnumerator IncreaseDistort()
	{
		float endFill = GetFillCurrentValue ();
		float endVignette = GetVignetteCurrentValue ();
		float endDarkAmount = GetCurrentDarkAmountValue ();

		while (true) {
			vignetteScript.intensity = Mathf.Lerp (vignetteScript.intensity, endVignette, vignetteIncreasingRate * Time.deltaTime);
			vignetteScript.blurSpread = vignetteScript.intensity;
			vignetteScript.blur = vignetteScript.intensity;

			float alpha = darkImage.color.a;
			alpha = Mathf.Lerp (alpha, endDarkAmount, vignetteIncreasingRate * Time.deltaTime);
			darkImage.color = new UnityEngine.Color (0, 0, 0, alpha);

			if (vignetteScript.intensity >= endVignette) {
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
	}

	/// <summary>
	/// Played on success: drives vignette and overlay toward full and stops once intensity reaches
	/// 0.95, clamping any value above 1.
	/// </summary>
	private IEnumerator SetFullDistort()
	{
		while (true) {
			vignetteScript.intensity = Mathf.Lerp (vignetteScript.intensity, 1.0f, 2.0f * Time.deltaTime);
			vignetteScript.blurSpread = vignetteScript.intensity;
			vignetteScript.blur = vignetteScript.intensity;

			float alpha = darkImage.color.a;
			alpha = Mathf.Lerp (alpha, 1.0f, 10.0f * Time.deltaTime);
			darkImage.color = new UnityEngine.Color (0, 0, 0, alpha);

			if (vignetteScript.intensity >= 0.95f) {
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
	}

	/// <summary>
	/// Played on failure: removes the vignette and overlay and eases the camera back to size 1 and
	/// position (0, 0, −1). Size is only raised, never lowered.
	/// </summary>
	private IEnumerator ClearDistort()
	{
		Vector3 endCamPosition = new Vector3 (0, 0, -1.0f);

		while (true) {
			vignetteScript.intensity = Mathf.Lerp (vignetteScript.intensity, 0f, 5f * Time.deltaTime);
			vignetteScript.blurSpread = vignetteScript.intensity;
			vignetteScript.blur = vignetteScript.intensity;

			if (vignetteCamera.orthographicSize < 1.0f) {
				vignetteCamera.orthographicSize = Mathf.Lerp (vignetteCamera.orthographicSize, 1.0f, 2.5f * Time.deltaTime);
				if (vignetteCamera.orthographicSize > 1.0f) {
					vignetteCamera.orthographicSize = 1.0f;
				}
			}

			if (vignetteCamera.transform.position != endCamPosition) {
				vignetteCamera.transform.position = Vector3.Lerp (vignetteCamera.transform.position, endCamPosition, 3f * Time.deltaTime);
			}

			float alpha = darkImage.color.a;
			alpha = Mathf.Lerp (alpha, 0, 5f * Time.deltaTime);
			darkImage.color = new UnityEngine.Color (0, 0, 0, alpha);

			// Lerp toward 0 shrinks the value by a fraction each frame, so the loop ends only when
			// intensity actually reaches 0.
			if (vignetteScript.intensity <= 0f) {
				break;
			} else {
				if (vignetteScript.intensity < 0f) {
					vignetteScript.intensity = 0f;
					vignetteScript.blurSpread = 0f;
					vignetteScript.blur = 0f;
				}
				yield return null;
			}
		}
	}
}
