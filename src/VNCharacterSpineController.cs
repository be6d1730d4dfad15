/*
 * Layers several Spine animations onto one skeleton by hand. Each frame in play mode, Update mixes
 * the emotion, blink, mouth, eye, idle, pose-change, arm-change and one-off override animations
 * onto the skeleton in a fixed order, then updates the skeleton. The public calls (ChangeArm,
 * ChangePose, ChangeEmotion, PlayOverrideAnimation and the override setters) only swap animations
 * and start coroutines. Those coroutines advance shared time and opacity fields that Update reads.
 * Init must run first: it caches the skeleton and fills the eye and mouth lists that other methods
 * index by position. Lip movement follows the Salsa2D controller's sayIndex and audio position
 * while talking is flagged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CrazyMinnow.SALSA;
using Spine.Unity;
using Spine;

using Event = Spine.Event;

/// <summary>
/// Start and Update also run in the editor, which gives a static preview there; only the skeleton
/// update at the end of Update runs outside play mode.
/// </summary>
[ExecuteInEditMode]
public class VNCharacterSpineController : MonoBehaviour 
{
	/// <summary>
	/// Per-emotion settings for the blink, mouth and eye layers, looked up by emotion name in
	/// emotionVariableDict.
	/// </summary>
	private class EmotionVariables
	{
		/// <summary>
		/// Normal runs the blink from frame 1 to frame 3 and back to frame 0. Small starts at frame
		/// 2 and rests at frame 1. None stops the blink layer from being mixed at all.
		/// </summary>
		public enum BlinkType
		{
			Normal,
			Small,
			None
		};

		/// <summary>
		/// OverrideMouthType casts its int argument to this enum, so 0 means "use the emotion's
		/// mouth" and 2 selects Shout. Only Shout changes which lip animations are picked.
		/// </summary>
		public enum MouthType
		{
			None,
			Normal,
			Shout,
			Smile,
		};

		/// <summary>
		/// Apart from None, each value minus one is an index into eyeAnimations: Normal (1) maps to
		/// Eye00Default and Dialated (4) maps to Eye03Dilated.
		/// </summary>
		public enum EyeType
		{
			None,
			Normal,
			Left,
			Right,
			Dialated
		}

		public BlinkType blink;
		public MouthType mouth;
		public EyeType eye;

		public EmotionVariables(BlinkType pBlink, MouthType pMouth, EyeType pEye)
		{
			blink = pBlink;
			mouth = pMouth;
			eye = pEye;
		}
	}

	/// <summary>
	/// Minimum time in seconds between recomputations of the voted mouth target in
	/// mouthIndexControlUpdate.
	/// </summary>
	private const float MOUTH_UPDATE_RATE = 0.14285715f;
	/// <summary>
	/// Minimum time in seconds between the one-step moves toward m_targetMouthIndex in
	/// mouthIndexControlUpdate.
	/// </summary>
	private const float MOUTH_FRAME_UPDATE_RATE = 0.016666668f;

	private VNCharacterControl m_controller = null;

	private SkeletonRenderer skeletonRenderer;
	private Skeleton skeleton;
	private SkeletonData skeletonData;

	/// <summary>
	/// The one-off animation run by OverrideAnimationTask. It is mixed last in Update with
	/// overrideAlpha as its weight, and its events are forwarded to m_controller.
	/// </summary>
	private Spine.Animation overrideAnimation;
	private bool isOverridePlaying = false;
	private float overrideTime = 0f;
	private float overrideAlpha = 0f;
	private IEnumerator overrideAnimationCoroutine = null;

	private string m_previousArmPose = string.Empty;
	private string m_currentArmPose = string.Empty;
	/// <summary>
	/// Arm pose requested during loading. Update applies it on the next frame with isFinishLoading
	/// set, which snaps the arm instead of fading it, and then clears it to null.
	/// </summary>
	private string m_loadingToBeArmPose = null;

	private Spine.Animation prevArmAnim;
	private Spine.Animation currentArmAnim;
	/// <summary>
	/// Playhead for the arm fade. currentArmAnim plays forward at this time while prevArmAnim is
	/// mixed at (its duration minus this time), so the old arm plays backward as the new one fades
	/// in.
	/// </summary>
	private float changeArmTime = 0f;
	private bool isChangingArm = false;
	private IEnumerator changeArmCoroutine = null;

	private string m_previousBodyPose = string.Empty;
	private string m_currentBodyPose;
	private Spine.Animation currentIdleAnimation;
	private Spine.Animation currentPoseChangeAnimation;
	private bool isChangingPose = false;
	private float changePoseTime = 0f;
	private float changePoseOpacity = 0f;
	private IEnumerator changePoseCoroutine = null;

	private Spine.Animation currentEmotionAnim;
	private string m_currentEmotionPose = string.Empty;

	private Spine.Animation currentMouthAnim;
	private Spine.Animation prevMouthAnim;
	private List<Spine.Animation> mouthAnimations;
	private EmotionVariables.MouthType overrideMouthType = EmotionVariables.MouthType.None;
	private int m_currentMouthIndex = 0;
	/// <summary>
	/// 9999 is a "no target" value. The stepping code in mouthIndexControlUpdate only acts when the
	/// target is below 10.
	/// </summary>
	private int m_targetMouthIndex = 9999;
	/// <summary>
	/// Both timers start at 100 so that the first mouthIndexControlUpdate call after a reset passes
	/// both rate checks at once.
	/// </summary>
	private float m_mouthControlTimer = 100;
	private float m_mouthControlUpdateTimer = 100;

	/// <summary>
	/// Votes collected between recomputations. Each entry must be 0 to 3, because the tally list
	/// has exactly four slots.
	/// </summary>
	private List<int> m_mouthIndexList = new List<int>();

	private Spine.Animation currentBlinkAnim;
	private EmotionVariables currentEmotionVariable;
	/// <summary>
	/// Time within BlinkNormal at which the blink layer is held. BlinkTask steps it through frames,
	/// and SetEmotionVariablesWithEmotion sets the resting value.
	/// </summary>
	private float blinkAnimationTime = 0f;

	private Salsa2D m_salsaController = null;

	private bool m_isTalking = false;
	private bool m_isBlinking = false;

	private Spine.Animation currentEyeAnim;
	private List<Spine.Animation> eyeAnimations;
	private Spine.Animation overrideEyeAnim = null;

	/// <summary>
	/// Any emotion name missing from this table keeps the previous settings and logs an error,
	/// although its Spine animation may still play.
	/// </summary>
	private Dictionary<string, EmotionVariables> emotionVariableDict = new Dictionary<string, EmotionVariables>() {
		//1
		{ "Emotion00Default", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal)},
		//2
		{ "Emotion01Smile", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//3
		{ "Emotion02Happy", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//4
		{ "Emotion03Jolly", new EmotionVariables(EmotionVariables.BlinkType.None, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.None) },
		//5
		{ "Emotion04Taunting", new EmotionVariables(EmotionVariables.BlinkType.Small, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//6
		{ "Emotion05Embarrassed", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//7
		{ "Emotion06Shy", new EmotionVariables(EmotionVariables.BlinkType.Small, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Right) },
		//8
		{ "Emotion07Confused", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//9
		{ "Emotion08Worried", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//10
		{ "Emotion09Sad", new EmotionVariables(EmotionVariables.BlinkType.Small, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//11
		{ "Emotion10Afraid", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Shout, EmotionVariables.EyeType.Dialated) },
		//12
		{ "Emotion11Annoyed", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//13
		{ "Emotion12Outrage", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Shout, EmotionVariables.EyeType.Dialated) },
		//14
		{ "Emotion13Manic", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Dialated) },
		//15
		{ "Emotion14Strict", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//16
		{ "Emotion15Cry", new EmotionVariables(EmotionVariables.BlinkType.Small, EmotionVariables.MouthType.Shout, EmotionVariables.EyeType.Normal) },
		//17
		{ "Emotion16Surprised", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Shout, EmotionVariables.EyeType.Dialated) },
		//18
		{ "Emotion17Concerned", new EmotionVariables(EmotionVariables.BlinkType.Small, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//19
		{ "Emotion18Shocked", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Shout, EmotionVariables.EyeType.Dialated) },
		//20
		{ "Emotion19Tsundere", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Shout, EmotionVariables.EyeType.Normal) },
		//21
		{ "Emotion20WarmSmile", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//22
		{ "Emotion21Angry", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Shout, EmotionVariables.EyeType.Dialated) },
		//23
		{ "Emotion22Thinking", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Right) },
		//24
		{ "Emotion23Disgust", new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Dialated) },
		//25
		{ "Emotion24Judging", new EmotionVariables(EmotionVariables.BlinkType.Small, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//26
		{ "Emotion25Suspicious", new EmotionVariables(EmotionVariables.BlinkType.Small, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
		//27
		{ "Emotion26Provoking", new EmotionVariables(EmotionVariables.BlinkType.Small, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal) },
	};

	private void Start () 
	{
		// In play mode Start does nothing, so skeleton and the animation lists stay unset until
		// Init is called.
		if(Application.isPlaying == false)
		{
			// Edit-mode preview with a fixed pose, arm and emotion, and no eye override.
			Init("01", "Side01", "Emotion03Jolly", 0);	
		}
	}

	/// <summary>
	/// overrideEye follows OverrideEyeType's rule: 0 means no override, and 1 to 4 pick an eye
	/// animation.
	/// </summary>
	public void Init(string armPose, string bodyPose, string emotionPose, int overrideEye, VNCharacterControl controller = null, Salsa2D salsaController = null)
	{
		currentEmotionVariable = new EmotionVariables(EmotionVariables.BlinkType.Normal, EmotionVariables.MouthType.Normal, EmotionVariables.EyeType.Normal);
		overrideMouthType = EmotionVariables.MouthType.None;

		skeletonRenderer = GetComponent<SkeletonRenderer>();
		skeletonData = skeletonRenderer.skeletonDataAsset.GetSkeletonData(true);
		skeleton = skeletonRenderer.skeleton;

		m_controller = controller;
		m_salsaController = salsaController;

		m_currentBodyPose = bodyPose;
		m_currentArmPose = armPose;
		m_currentEmotionPose = emotionPose;

		currentIdleAnimation = GetSpineAnimation(m_currentBodyPose + "-Idle"); 
		// The idle loop is posed at the current clock time, so it matches what Update will mix at
		// Time.time on the next frame.
		currentIdleAnimation.Mix(skeleton, Time.time, Time.time, true, null, 1f);
		currentArmAnim = GetSpineAnimation(m_currentArmPose + "FadeIn");
		// The arm FadeIn is mixed at its last frame, so the starting arm appears fully in place
		// with no fade.
		currentArmAnim.Mix(skeleton, currentArmAnim.duration, currentArmAnim.duration, false, null, 1f);

		currentEmotionAnim = GetSpineAnimation(m_currentEmotionPose);

		currentBlinkAnim = GetSpineAnimation("BlinkNormal");

		// eyeAnimations must be filled before SetEmotionVariablesWithEmotion and OverrideEyeType,
		// because both index it.
		eyeAnimations = new List<Spine.Animation>();
		eyeAnimations.Add(GetSpineAnimation("Eye00Default"));
		eyeAnimations.Add(GetSpineAnimation("Eye01Left"));
		eyeAnimations.Add(GetSpineAnimation("Eye02Right"));
		eyeAnimations.Add(GetSpineAnimation("Eye03Dilated"));
		SetEmotionVariablesWithEmotion(m_currentEmotionPose);
		OverrideEyeType(overrideEye);

		StartCoroutine(BlinkTask(1f));

		// Order matters: slots 0 to 3 are the Liptalk shapes and slots 4 to 6 are Lipshout, which
		// updateTalkMouth reaches by adding 3 for a shout.
		mouthAnimations = new List<Spine.Animation>();
		mouthAnimations.Add(GetSpineAnimation("Liptalk00"));
		mouthAnimations.Add(GetSpineAnimation("Liptalk01"));
		mouthAnimations.Add(GetSpineAnimation("Liptalk02"));
		mouthAnimations.Add(GetSpineAnimation("Liptalk03"));
		mouthAnimations.Add(GetSpineAnimation("Lipshout02"));
		mouthAnimations.Add(GetSpineAnimation("Lipshout03"));
		mouthAnimations.Add(GetSpineAnimation("Lipshout04"));

		skeleton.UpdateWorldTransform();
		skeleton.Update(Time.deltaTime);
	}

	/// <summary>
	/// Returns null after logging when the name is absent, so every caller that can get a missing
	/// name checks the result.
	/// </summary>
	private Spine.Animation GetSpineAnimation(string anim)
	{
		Spine.Animation returnAnim = skeletonData.FindAnimation(anim);
		if(returnAnim == null)
		{
			D.Error("Warning: Attemption to find animation that does not exist. Animation Name: " +anim, true);
		}
		return returnAnim;
	}

	private void FixedUpdate()
	{
	
		if(Application.isPlaying)
		{

		}
	}

	private void Update () 
	{
		if(Application.isPlaying)
		{
			// Deferred from a ChangeArm call made with isLoading true.
			if(m_loadingToBeArmPose != null)
			{
				ChangeArm(m_loadingToBeArmPose, false, true);
				m_loadingToBeArmPose = null;
			}

			// Collects events only from the override animation's mix below, and they are then
			// passed to m_controller. Any override animation that fires events therefore needs a
			// controller.
			ExposedList<Spine.Event> events = new ExposedList<Event>(); 

			if(currentEmotionAnim != null)
			{
				// Mixed over the window from 0 to deltaTime, which holds the emotion near its
				// first frame rather than playing it through.
				currentEmotionAnim.Mix(skeleton, 0f, Time.deltaTime, true, null, 1f);
			}

			if(currentEmotionVariable.blink != EmotionVariables.BlinkType.None)
			{
				// A 0.01 second window at the held blink time poses the eyelids at the frame
				// chosen by BlinkTask.
				currentBlinkAnim.Mix(skeleton, blinkAnimationTime, blinkAnimationTime + 0.01f, true, null, 1f);
			}

			if(m_isTalking)
			{
				// Feeds the Salsa2D index straight into updateTalkMouth, which returns early when
				// the index has not changed.
				updateTalkMouth(m_salsaController.sayIndex);
				if(currentMouthAnim != null)
				{
					currentMouthAnim.Mix(skeleton, 0f, 0.1f, false, null, 1f);
				}
			}

			// A set eye override wins over the emotion's eye. Each is posed at time 0.
			if(overrideEyeAnim != null)
			{
				overrideEyeAnim.Mix(skeleton, 0f, 0f, true, null, 1f);	
			}
			else if(currentEyeAnim != null)
			{
				currentEyeAnim.Mix(skeleton, 0f, 0f, true, null, 1f);	
			}

			if(currentIdleAnimation != null)
			{
				// Idle is driven by the absolute clock. A new idle animation therefore picks up
				// mid-cycle instead of restarting.
				currentIdleAnimation.Mix(skeleton, Time.time - Time.deltaTime, Time.time, true, null, 1f);
			}
			
			if(isChangingPose)
			{
				// The transition is mixed after idle, with changePoseOpacity as its weight, so it
				// covers the idle swap that ChangePoseTask makes once the fade-in ends.
				currentPoseChangeAnimation.Mix(skeleton, changePoseTime - Time.deltaTime, changePoseTime, false, null, changePoseOpacity);
			}

			// Example: a 0.5 second FadeIn with changeArmTime at 0.2 mixes the old arm at 0.3 and
			// the new arm at 0.2.
			if(isChangingArm && prevArmAnim != null && currentArmAnim != null)
			{
				prevArmAnim.Mix(skeleton, prevArmAnim.duration - changeArmTime + Time.deltaTime, prevArmAnim.duration - changeArmTime, false, null, 1f);
				currentArmAnim.Mix(skeleton, changeArmTime - Time.deltaTime, changeArmTime, false, null, 1f);
			}

			if(isOverridePlaying)
			{
				// The override is mixed last, so at full alpha it overrides every earlier layer's
				// poses.
				overrideAnimation.Mix(skeleton, overrideTime - Time.deltaTime, overrideTime, false, events, overrideAlpha);
			}

			for(int i = 0; i < events.Count; ++i)
	        {
	            m_controller.CharacterEvent(events.Items[i]);
	        }

		}
			
		skeleton.UpdateWorldTransform();
		skeleton.Update(Time.deltaTime);
	}


	/// <summary>
	/// A loading call only records the pose. The stop below still halts a running arm fade, and the
	/// next Update call with isFinishLoading starts the snap. If the recorded pose equals the
	/// current one, that later call returns at the equality check.
	/// </summary>
	public void ChangeArm(string poseID, bool isLoading, bool isFinishLoading = false)
	{
		if(isLoading)
		{
			m_loadingToBeArmPose = poseID;
		}

		if(poseID == m_currentArmPose)
		{
			return;
		}

		bool stoppedOldCoroutine = false;
		if(isChangingArm && changeArmCoroutine != null)
		{
			StopCoroutine(changeArmCoroutine);
			stoppedOldCoroutine = true;
		}

		if(isLoading == false)
		{
			m_previousArmPose = m_currentArmPose;
			m_currentArmPose = poseID;

			// Speed 0.5 makes the fade run at half rate, so a 0.5 second FadeIn takes 1 second.
			changeArmCoroutine = ChangeArmTask(0.5f, stoppedOldCoroutine, isFinishLoading);
			StartCoroutine(changeArmCoroutine);
		}

	}

	public void ChangePose(string poseID, bool isForced)
	{
		if(poseID == m_currentBodyPose)
		{
			return;
		}

		string prevPose = m_currentBodyPose;
		m_currentBodyPose = poseID;

		// Transition animations are named "old-new". Example: going from Side01 to Front01 looks
		// up "Side01-Front01". If it is missing, the body pose is restored.
		currentPoseChangeAnimation = GetSpineAnimation(prevPose + "-" + m_currentBodyPose);
		if(currentPoseChangeAnimation == null)
		{
			m_currentBodyPose = prevPose;
			D.Error("Warning attempting to change pose but animation not found! poseID: " + poseID, true);
			return;
		}

		// A pose change cancels any running override animation, so that the override is not mixed
		// over the new pose.
		if(isOverridePlaying && overrideAnimationCoroutine != null)
		{
			StopCoroutine(overrideAnimationCoroutine);
		}
		isOverridePlaying = false;
		overrideAnimation = null;

		if(isChangingPose && changePoseCoroutine != null)
		{
			StopCoroutine(changePoseCoroutine);
		}
		changePoseCoroutine = ChangePoseTask(1f, isForced);
		StartCoroutine(changePoseCoroutine);

	}

	public void PlayOverrideAnimation(string anim)
	{
		overrideAnimation = GetSpineAnimation(anim);
		if(overrideAnimation == null)
		{
			D.Error("Warning attempting to change pose but animation not found! animation: " + anim, true);
			return;
		}

		if(isOverridePlaying && overrideAnimationCoroutine != null)
		{
			StopCoroutine(overrideAnimationCoroutine);
		}
		overrideAnimationCoroutine = OverrideAnimationTask(1f);
		StartCoroutine(overrideAnimationCoroutine);
	}


	public void ChangeEmotion(string emotion)
	{
		if(m_currentEmotionPose == emotion)
		{
			return;
		}

		m_currentEmotionPose = emotion;
		// When the animation is missing this becomes null and Update skips the emotion layer. The
		// blink, mouth and eye settings are still switched on the next line.
		currentEmotionAnim = GetSpineAnimation(m_currentEmotionPose);

		SetEmotionVariablesWithEmotion(m_currentEmotionPose);

		if(currentEmotionAnim == null)
		{
			D.Error("Warning attempting to change emotion but animation not found! emotion: " + emotion, true);
			return;
		}
	}

	private void SetEmotionVariablesWithEmotion(string emotion)
	{
		EmotionVariables emotionVariable = null;
		if(emotionVariableDict.TryGetValue(emotion, out emotionVariable) == false)
		{
			D.Error("Trying to Get Blink Animation of Emotion that does not exist in the dict. emotion: " + emotion, true);
			return;
		}
		currentEmotionVariable = emotionVariable;

		// An emotion whose eye is None clears currentEyeAnim, so only an eye override, if set,
		// poses the eyes.
		if(eyeAnimations.Count > 0)
		{
			if(currentEmotionVariable.eye != EmotionVariables.EyeType.None)
			{
				currentEyeAnim = eyeAnimations[(int)currentEmotionVariable.eye - 1];
			}
			else
			{
				currentEyeAnim = null;
			}
		}

		// Skipped while a blink is in progress, so that the resting time does not interrupt it.
		// BlinkTask returns to the matching rest frame itself when it finishes.
		if(m_isBlinking == false)
		{
			switch(currentEmotionVariable.blink)
			{
				case EmotionVariables.BlinkType.Normal:
				{
					blinkAnimationTime = 0f;
				}break;
				case EmotionVariables.BlinkType.Small:
				{
					// Small blinks rest at frame 1, which getTimeForFrame30 gives as about 0.0323
					// seconds.
					blinkAnimationTime = getTimeForFrame30(1);
				}break;
			}
		}
	}

	private IEnumerator ChangeArmTask(float speed, bool stoppedOther, bool isFinishLoading)
	{
		isChangingArm = true;

		// When an earlier fade was stopped, the old pair is first shown at its end for one frame,
		// so the old target arm is fully in before the new pair is loaded.
		if(stoppedOther && currentArmAnim != null && prevArmAnim != null)
		{
			changeArmTime = currentArmAnim.duration;
			yield return null;
		}

		prevArmAnim = GetSpineAnimation(m_previousArmPose + "FadeIn");
		currentArmAnim = GetSpineAnimation(m_currentArmPose + "FadeIn");

		if(prevArmAnim == null || currentArmAnim == null)
		{
			D.Error("Warning attempting to change arm but animation not found! poseID: " + m_currentArmPose, true);
			isChangingArm = false;
			yield break;
		}

		// The snap path shows the new arm at its last frame for one frame and then ends the fade.
		if(isFinishLoading)
		{
			changeArmTime = currentArmAnim.duration;
			yield return null;
			isChangingArm = false;
			yield break;
		}

		float duration = currentArmAnim.duration / speed;
		float startTime = Time.time;
		float endTime = startTime + duration;

		changeArmTime = 0f;
		while(Time.time < endTime)
		{
			float runTime = Time.time - startTime;
			changeArmTime = runTime * speed;

		 	yield return null;
		}

		// The final frame is pinned to the end, so the arm settles exactly at the end pose even if
		// the last loop frame fell short.
		changeArmTime = currentArmAnim.duration;
		yield return null;

		isChangingArm = false;
	}

	private IEnumerator ChangePoseTask(float speed, bool isForced)
	{
		float duration = currentPoseChangeAnimation.duration / speed;

		float startTime = Time.time;
		float endTime = startTime + duration;

		// Example: for a 2 second transition, opacity ramps from 0 to 1 over the first 0.1
		// seconds, holds until 1.5 seconds before the end (0.5 seconds in), then falls back to 0.
		float endFadeInTime = startTime + Mathf.Clamp(0.1f, 0f, duration);
		float startFadeOutTime = endTime - Mathf.Clamp(1.5f, 0f, duration - 0.5f);

		isChangingPose = true;
		changePoseOpacity = 1f;

		//per frame blending 
		if(isForced == false)
		{
			changePoseTime = 0f;

			// The curve keys use absolute clock times, so it is evaluated with Time.time rather
			// than with the run time.
			AnimationCurve blendCurve = new AnimationCurve();
			blendCurve.AddKey(startTime, 0f);
			blendCurve.AddKey(endFadeInTime, 1f);
			blendCurve.AddKey(startFadeOutTime, 1f);
			blendCurve.AddKey(endTime, 0f);

			bool animationChanged = false;
			while(Time.time < endTime)
			{
				float runTime = Time.time - startTime;
				changePoseTime = runTime * speed;

				changePoseOpacity = Mathf.Clamp01( blendCurve.Evaluate(Time.time) );
				
				// The idle is swapped once, at the end of the fade-in, while the transition is
				// already fully covering it.
				if(animationChanged == false && Time.time >= endFadeInTime)
				{
					currentIdleAnimation = GetSpineAnimation(m_currentBodyPose + "-Idle");
					animationChanged = true;
				}

			 	yield return null;
			}
		}
		else
		{
			// A forced change swaps the idle at once and skips the fade. The transition's final
			// frame is still shown at full opacity for one frame below.
			currentIdleAnimation = GetSpineAnimation(m_currentBodyPose + "-Idle");
		}

		changePoseTime = currentPoseChangeAnimation.duration;
		yield return null;

		changePoseOpacity = 0f;
		isChangingPose = false;
	}

	private IEnumerator OverrideAnimationTask(float speed)
	{
		float duration = overrideAnimation.duration / speed;

		float startTime = Time.time;
		float fadeInDuration = 0.15f;
		float fadeOutDuration = 0.15f;
		float endFadeInTime = startTime + Mathf.Clamp(fadeInDuration, 0f, duration);
		float endTime = startTime + duration;
		// Example: a 1 second override fades in over 0 to 0.15 seconds, holds, and fades out over
		// 0.85 to 1 second.
		float startFadeOutTime = endTime - Mathf.Clamp(fadeOutDuration, 0f, duration - fadeInDuration);;

		isOverridePlaying = true;
		overrideTime = 0f;
		overrideAlpha = 0f;

		//per frame blending 
		{		
			AnimationCurve blendCurve = new AnimationCurve();
			blendCurve.AddKey(startTime, 0f);
			blendCurve.AddKey(endFadeInTime, 1f);
			blendCurve.AddKey(startFadeOutTime, 1f);
			blendCurve.AddKey(endTime, 0f);

			while(Time.time < endTime)
			{
				overrideTime = (Time.time - startTime) * speed;
				overrideAlpha = Mathf.Clamp01( blendCurve.Evaluate(Time.time) );

			 	yield return null;
			}
		}

		// Pins the playhead to the end with alpha 0 for one more frame before the override is
		// dropped.
		overrideTime = duration * speed;
		overrideAlpha = 0f;
		yield return null;

		overrideAnimation = null;
		isOverridePlaying = false;
	}

	private IEnumerator BlinkTask(float speed)
	{
		var blinkFrames = new List<int> { 0, 1, 2, 3 };
		
		while( true )
		{
			m_isBlinking = false;
			// m_isBlinking is false only during this wait, which is when
			// SetEmotionVariablesWithEmotion may reset the resting blink time.
			yield return new WaitForSeconds(Random.Range(2.55f, 5f));
			m_isBlinking = true;
			
			int type = 0;
			if(currentEmotionVariable.blink == EmotionVariables.BlinkType.Small)
			{
				type = 1;
			}
			else if(currentEmotionVariable.blink == EmotionVariables.BlinkType.None)
			{
				// A None emotion skips this blink and waits again.
				continue;
			}

			// Closing runs through frames 1 to 3 for Normal and frames 2 to 3 for Small, one frame
			// per fixed-update step.
			for(int i = 1 + type; i < blinkFrames.Count; ++i )
			{
				blinkAnimationTime = getTimeForFrame30(blinkFrames[i]);
				yield return new WaitForFixedUpdate();
			}

			yield return new WaitForSeconds(0.1f);

			// Reopening runs from frame 3 down to frame 0 for Normal, or down to frame 1 for
			// Small. The type is re-read after each step, so switching emotion mid-blink changes
			// where it stops, and None ends the blink early.
			for(int i = blinkFrames.Count-1; i >= 0+type; --i )
			{
				blinkAnimationTime = getTimeForFrame30(blinkFrames[i]);
				yield return new WaitForFixedUpdate();

				type = 0;
				if(currentEmotionVariable.blink == EmotionVariables.BlinkType.Small)
				{
					type = 1;
				}
				else if(currentEmotionVariable.blink == EmotionVariables.BlinkType.None)
				{
					break;
				}
			}
		}
	}


	private float getTimeForFrame30(int frame)
	{
		//framerate of animation was incorrectly imported. Having to compensate otherwise update frame will be too far off the clock. 
		const float MAGIC_TIME_OFFSET = 0.001f;
		// Example: frame 3 maps to 3/30 − 0.001 = 0.099 seconds.
		return (frame / 30f) - MAGIC_TIME_OFFSET;
	}

	private void mouthIndexControlUpdate(int index)
	{
		//update animation frame only to do interpolation closer to frame
		m_mouthControlUpdateTimer += Time.deltaTime;
		// Steps the mouth one index toward the last voted target each time the frame timer passes.
		// The under-10 check skips the 9999 "no target" value.
		if(m_mouthControlUpdateTimer > MOUTH_FRAME_UPDATE_RATE)
		{
			m_mouthControlUpdateTimer = 0f;

			if(m_currentMouthIndex != m_targetMouthIndex)
			{
				if(m_targetMouthIndex < 10)
				{
					if(m_targetMouthIndex > m_currentMouthIndex)
					{
						updateTalkMouth(m_currentMouthIndex + 1);
					}
					else if(m_targetMouthIndex < m_currentMouthIndex)
					{
						updateTalkMouth(m_currentMouthIndex - 1);
					}
				}
			}
		}

		//asymmetric for these 2 (Smile) (A   E)
		if(index == 0 || index == 3)
		{
			// Because of these checks, indices 0 and 3 get three votes per call and indices 1 and
			// 2 get two.
			m_mouthIndexList.Add(index);
		}
		//symmetrical
		if(index == 0 || index == 3)
		{
			m_mouthIndexList.Add(index);
		}

		if(index == 2 || index == 1)
		{
			m_mouthIndexList.Add(index);
		}
		//general control
		m_mouthIndexList.Add(index);

		m_mouthControlTimer += Time.deltaTime;
		// Votes keep accumulating until MOUTH_UPDATE_RATE seconds have passed, and only then are
		// they tallied.
		if(m_mouthControlTimer < MOUTH_UPDATE_RATE)
		{
			return;
		}
		m_mouthControlTimer = 0f;
		

		List<int> indexCounts = new List<int>(4) { 0, 0, 0, 0 };

		//calculate which mouth index should be used
		for(int i = 0; i < m_mouthIndexList.Count; ++i)
		{
			indexCounts[ m_mouthIndexList[i] ] += 1;
		}
		
		int targetIndex = 0;
		int maxCountValue = indexCounts[0];
		// A higher count wins. On a tie with the current best, only index 3 takes over. Example:
		// counts 3, 2, 0, 3 give target 3.
		for(int i = 1; i < indexCounts.Count; ++i)
		{
			if(indexCounts[i] == maxCountValue)
			{
				if(i == 3)
				{
					targetIndex = i;
				}
			}
			//get max count value
			else if(indexCounts[i] > maxCountValue)
			{
				maxCountValue = indexCounts[i];
				targetIndex = i;
			}
		}
		m_mouthIndexList.Clear();	

		m_targetMouthIndex = targetIndex;
		// The target is stored, but the mouth moves only one index this time. The frame-step block
		// above carries it the rest of the way.
		if(targetIndex > m_currentMouthIndex)
		{
			targetIndex = m_currentMouthIndex + 1;
		}
		else if(targetIndex < m_currentMouthIndex)
		{
			targetIndex = m_currentMouthIndex - 1;
		}
		updateTalkMouth(targetIndex);
	}

	public void updateTalkMouth(int index)
	{
		if(index == m_currentMouthIndex)
		{
			return;
		}

		m_currentMouthIndex = index;

		EmotionVariables.MouthType correctType = currentEmotionVariable.mouth;
		if(overrideMouthType != EmotionVariables.MouthType.None)
		{
			correctType = overrideMouthType;
		}
		// A shout opens the mouth with the Lipshout entries that follow the four Liptalk ones.
		int shoutOffset = correctType == EmotionVariables.MouthType.Shout ? 3 : 0;

		// Indices other than 0 to 3 update m_currentMouthIndex but leave the mouth animation
		// unchanged.
		switch(m_currentMouthIndex)
		{
			case 0:
			{
				MouthAnimChange(0);

				float talkProgress = m_salsaController.audioSrc.time / m_salsaController.audioClip.length;
				float speakTimeRemaining = m_salsaController.audioClip.length - m_salsaController.audioSrc.time;
				
				// Near the end of the clip (over 80% played and under 0.4 seconds left), the
				// closed mouth is dropped, and Update stops mixing a mouth layer.
				if(talkProgress > 0.8f && speakTimeRemaining < 0.4f)
				{
					currentMouthAnim = null;
				}
			}break;
			case 1:
			{
				MouthAnimChange(1 + shoutOffset);
			}break;
			case 2:
			{
				MouthAnimChange(2 + shoutOffset);
			}break;
			case 3:
			{
				MouthAnimChange(3 + shoutOffset);
			}break;
		}
	}

	private void MouthAnimChange(int idx)
	{
		// Out-of-range indices are ignored. updateTalkMouth picks 0–3, or 4–6 (the Lipshout
		// entries) for a shout.
		if(idx < 0 || idx >= mouthAnimations.Count)
		{
			return;
		}
		// Reselecting the current shape keeps prevMouthAnim unchanged.
		if(currentMouthAnim == mouthAnimations[idx])
		{
			return;
		}

		prevMouthAnim = currentMouthAnim;
		currentMouthAnim = mouthAnimations[idx];
	}

	public void OverrideMouthType(int type)
	{
		overrideMouthType = (EmotionVariables.MouthType)type;
	}

	public void OverrideEyeType(int type)
	{
		if(type == 0)
		{
			overrideEyeAnim = null;
		}
		else
		{ 
			// Valid types are 0 to 4. Anything outside that range makes the List indexer throw.
			overrideEyeAnim = eyeAnimations[type - 1];
		}
	}

	private void Salsa_OnTalkStatusChanged(SalsaStatus status)
	{
		m_isTalking = status.isTalking;
		// Clears the mouth voting state on every talk start and stop, so the next talk begins with
		// an empty vote list, no target and both rate timers already past their thresholds.
		m_mouthIndexList.Clear();
		m_targetMouthIndex = 9999;
		m_mouthControlTimer = 100;
		m_mouthControlUpdateTimer = 100;
	}

}
