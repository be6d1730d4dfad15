/*
 * Runs a visual novel script: LoadStageDataIntoMemory deserializes a stage's XML into VNStageData,
 * and NextCommandReceived walks its items one at a time through handleVNActions, which dispatches
 * on each item's action id and decides the next state and whether to advance by itself.
 * VNManagerState gates input. Tasks that take time register their action name in
 * m_forceTransitionAction and report back through TransitionTaskCompleted, which returns to IDLE
 * once nothing is pending. Auto and skip input modes run coroutines that keep calling
 * NextCommandReceived. Loading a save replays the chapter silently up to the saved line, answering
 * questions and quicktime events from m_tempChoiceCache, which ToDict and FromDict persist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.Analytics;
using System.Linq;
using UnityExtensions;
using ObriTro;

public class VNManager : MonoBehaviour
{

	/// <summary>
	/// Stage being played, set by LoadStageDataIntoMemory; its items array is indexed by
	/// m_currentStageIndex.
	/// </summary>
	private VNStageData m_currentStageData;
	/// <summary>
	/// Static, so the chapter name is shared by every instance; set both on stage load and at the
	/// end of Init.
	/// </summary>
	private static string m_ChapterName;
	private VNRelationshipChartData m_currentRelationshipData;

	[SerializeField]
	private VNManagerState m_currentState;
	[SerializeField]
	private VNManagerInputMode m_currentInputMode;

	[SerializeField]
	private VNUIManager m_uiManager;
	[SerializeField]
	private VNActions m_currentAction;

	[SerializeField]
	private CameraShake m_cameraShakeScript;

	public VNSideBarScript vnSideBarScript;
	public VNDialogController vnDialogController;

	public bool m_NewRelationshipFound;
	public bool m_NewJournalFound;

	/// <summary>
	/// Maps a question's or quicktime item's vnidx to the chosen index or the quicktime status.
	/// Filled on live answers, saved by ToDict, read back while loading, and cleared by
	/// ChangeChapterCore except while loading.
	/// </summary>
	private Dictionary<int, int> m_tempChoiceCache = new Dictionary<int, int>();

	/// <summary>
	/// One entry per open condition block: handleCondition pushes its result, else peeks it,
	/// conditionend pops it.
	/// </summary>
	private Stack<bool> conditionLevels;

	/// <summary>
	/// Remembers the last BGM and looping sound requested, even while they were skipped, so
	/// changeInputMode can restart them when skip mode ends.
	/// </summary>
	private VNSkipModeCache m_skipModeCache;

	/// <summary>
	/// Stage number ChangeChapterCore loads next; taken from the loaded stage's NextChapter and
	/// overridden by gotochapter or the NextStageValue setter.
	/// </summary>
	private int m_nextStageValue;

	//PUBLIC ACCESSORS
	public string CurrentChapterName{get{return m_ChapterName;}}

	public VNManagerInputMode GetInputMode{ get{ return m_currentInputMode; } }
	/// <summary>
	/// Write-only; sets the stage number the next chapter change will load.
	/// </summary>
	public int NextStageValue{ set{ m_nextStageValue = value; } }
	public int CurrentChapter{ get { return m_currentChapter; } }
	public int CurrentStageIndex{ get { return m_currentStageIndex; } }
	public int CurrentStageLineIndex{ get { return m_currentStageLineIndex; } }

	//PRIVATE VARIABLES
	private int m_currentChapter;
	/// <summary>
	/// Array index of the next item to handle. Incremented after each item, and moved further by
	/// parseQuestionChoices and handleConditionSkip.
	/// </summary>
	private int m_currentStageIndex;
	/// <summary>
	/// vnidx of the last handled item; this, not the array index, is what ToDict saves.
	/// </summary>
	private int m_currentStageLineIndex;
	/// <summary>
	/// Saved vnidx from FromDict; loading replays items until it reaches an item with this vnidx.
	/// </summary>
	private int m_loadingDataTargetIndex;

	/// <summary>
	/// Backlog entries, trimmed by AddLineToBacklogData to VNBacklogText.MAX_BACKLOG_LINES.
	/// </summary>
	public List<VNBackLogData> m_dialogDict;

	private bool m_isUIDisabled;

	//PUBLIC STATIC
	public static VNManager Instance;
	/// <summary>
	/// Set when an item's autonext exceeds 9999; TransitionTaskCompleted clears it and advances
	/// once.
	/// </summary>
	private bool m_isAutoNextAfterTransition;
	/// <summary>
	/// Grows in Update while auto mode is on and the state is IDLE, and resets otherwise;
	/// AutoNextMode only advances when it exceeds 0.5.
	/// </summary>
	private float m_idleTime;

	//COMMAND HANDLING
	[SerializeField]
	private List<string> m_forceTransitionAction;

	/// <summary>
	/// A changebgm item whose variable1 is set waits here until QueueBGM plays it and clears it.
	/// </summary>
	private VNItem m_QueuedBGMToPlayWhenChangeBG;

	//INSTANT SKIP
	private int instantSkipChapterCounter;
	/// <summary>
	/// Kind of the last say line, reset to NotSay before each item; AutoNextMode chooses its delay
	/// from it.
	/// </summary>
	private VNSayType m_currentSayType;

	/// <summary>
	/// Set when the DLC download canvas is shown; while it is non-null, Escape is ignored in
	/// updateControls.
	/// </summary>
	private DLCDownloader dlcDownloader;
    /// <summary>
    /// Set after the chapter shop or DLC screen has faded in and blocks the auto and skip toggles;
    /// handleNextChapter clears it.
    /// </summary>
    private bool endChapterlock;
    /// <summary>
    /// Seconds since the last autosave, grown in Update; say items autosave once it exceeds 10.
    /// </summary>
    private float m_autoSaveTimer;

	#region START UP

	/// <summary>
	/// Toggles auto mode between AUTO_MODE and NORMAL_MODE. It is ignored during a question or
	/// while endChapterlock is set; in skip mode the click sound still plays but the mode stays.
	/// </summary>
	public void AutoMode()
	{
		if (m_currentAction == VNActions.question || endChapterlock) return;

		Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

		if (m_currentInputMode != VNManagerInputMode.SKIP_MODE)
		{
			//AUTO OFF
			if (m_currentInputMode == VNManagerInputMode.AUTO_MODE)
				changeInputMode(VNManagerInputMode.NORMAL_MODE);
			//AUTO ON
			else
				changeInputMode(VNManagerInputMode.AUTO_MODE);
		}
	}
		
	/// <summary>
	/// Toggles skip mode, but only from IDLE or TRANSITION and never while auto mode is on. When
	/// the SkipMode player pref is 1, it starts an instant skip instead of skip mode.
	/// </summary>
	public void SkipMode()
	{
		if (m_currentAction == VNActions.question || endChapterlock) return;

		Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
		if (m_currentInputMode != VNManagerInputMode.AUTO_MODE)
		{
			if (m_currentState == VNManagerState.IDLE ||
				m_currentState == VNManagerState.TRANSITION)
			{
				//SKIP OFF
				if (m_currentInputMode == VNManagerInputMode.SKIP_MODE)
				{
					changeInputMode(VNManagerInputMode.NORMAL_MODE);
				}
				//SKIP ON
				else
				{
					//if user has fast forward afterwatch permission mode, use instant skip function
					if (PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "SkipMode") == 1)
					{
						if (m_currentState != VNManagerState.INSTANT_SKIP)
							InstantSkip();
					}
					else {
						changeInputMode(VNManagerInputMode.SKIP_MODE);
					}
				}
			}
		}
	}

	public void InstantSkip()
	{
		this.StartTask(FadeInInstantSkip());
	}
	/// <summary>
	/// Enters INSTANT_SKIP before anything else, so every item chained from NextCommandReceived
	/// runs without presentation. It pauses the music, fades to black over 1 s, waits 0.1 s, then
	/// starts the chain. The counter reset lets ChangeChapterCore stop the skip after more than 10
	/// chapters.
	/// </summary>
	IEnumerator FadeInInstantSkip()
	{
		changeState(VNManagerState.INSTANT_SKIP);
		instantSkipChapterCounter = 0;
		Service.Get<SoundService>().pauseBGM();
		Service.Get<SoundService>().stopLoopingSound();
		TweenFade fadeComponent = Service.Get<PopupService>().FadeComponent;
		yield return this.StartTask(fadeComponent.FadeInCoroutine(1f)).UntilDone;
		yield return new WaitForSeconds(0.1f);
		NextCommandReceived();
	}

	//void ignore instant skip
	void changeState(VNManagerState state)
	{
        // No-op when the state is unchanged or while in LOADING_GAME_DATA or INSTANT_SKIP, so
        // those states persist until doneLoadingGameData or doneInstantSkip leaves them.
        if(m_currentState == state || isInSkipStates()) return;

		// Blocking is cleared first, so every state except the three below ends any
		// force-transition blocking.
		Service.Get<PopupService>().ForceTransitionBlocking(false);
		switch (state)
		{
			case VNManagerState.FORCE_TRANSITION:
			case VNManagerState.LOADING_GAME_DATA:
			case VNManagerState.INSTANT_SKIP:
				Service.Get<PopupService>().ForceTransitionBlocking(true);
				break;
		}
		m_currentState = state;
	}

	/// <summary>
	/// Leaves loading by direct assignment, since changeState would refuse. Forcing NORMAL_MODE
	/// runs even if the mode is already normal or END_MODE, and it restarts the cached BGM and
	/// looping sound.
	/// </summary>
	void doneLoadingGameData()
	{
		Service.Get<PopupService>().ForceTransitionBlocking(false);
		m_currentState = VNManagerState.IDLE;
		m_forceTransitionAction.Clear();
		changeInputMode(VNManagerInputMode.NORMAL_MODE, true);
	}

	/// <summary>
	/// Same exit as doneLoadingGameData, plus a 1 s fade back from the black screen that instant
	/// skip started with.
	/// </summary>
	void doneInstantSkip()
	{
		Service.Get<PopupService>().FadeOut(1f);
		Service.Get<PopupService>().ForceTransitionBlocking(false);
		m_currentState = VNManagerState.IDLE;
		m_forceTransitionAction.Clear();
		changeInputMode(VNManagerInputMode.NORMAL_MODE, true);
	}

	void changeInputMode(VNManagerInputMode mode, bool isForced = false)
	{
		// Returns early when the mode is unchanged or the current mode is END_MODE, unless
		// isForced.
		if (m_currentInputMode == mode || m_currentInputMode == VNManagerInputMode.END_MODE)
			if (!isForced) return;
		vnSideBarScript.SkipHighlight.SetActive(false);
		vnSideBarScript.AutoHighlight.SetActive(false);

		// Every mode except skip restores the BGM and looping sound that skip mode paused, using
		// what m_skipModeCache recorded while items were skipped.
		if (mode != VNManagerInputMode.SKIP_MODE)
		{
			//change back music
			VNItem bgm = m_skipModeCache.getBGM();
			VNItem loopingSound = m_skipModeCache.getLoopingSound();

			if (bgm != null && !Service.Get<SoundService>().isBGMPlaying(bgm.Value))
				Service.Get<SoundService>().playBGM(bgm.Value, 1, 1, 128);
			if (loopingSound != null && !Service.Get<SoundService>().isLoopingSoundPlaying(loopingSound.Value))
				Service.Get<SoundService>().playLoopingSound(loopingSound.Value, 1, 1, 128);
		}

		switch (mode)
		{
			case VNManagerInputMode.SKIP_MODE:
				{
					vnSideBarScript.SkipHighlight.SetActive(true);
					Service.Get<SoundService>().pauseBGM();
					Service.Get<SoundService>().stopLoopingSound();
					// Started by name so that the string-based StopCoroutine calls in the
					// NORMAL_MODE branch can end it.
					StartCoroutine("AutoSkipMode");
					VNToastScript.m_VNToastController.InitiateNewNotification("SKIPPING...", "GameNotification/Circle_Skipping", -2f);
				}
				break;
			case VNManagerInputMode.AUTO_MODE:
				{
					vnSideBarScript.AutoHighlight.SetActive(true);
					// Starting at 10 lets the first AutoNextMode tick pass its idle check at once
					// if the manager is already IDLE; Update resets the value to 0 whenever the
					// state is not IDLE.
					m_idleTime = 10f;
					StartCoroutine("AutoNextMode");
					VNToastScript.m_VNToastController.InitiateNewNotification("AUTO-NEXT...", "GameNotification/Circle_Auto", -1);
					D.Log("Auto Mode!");
				}
				break;
			case VNManagerInputMode.NORMAL_MODE:
				{
					D.Log("Normal Mode!");
					StopCoroutine("AutoNextMode");
					StopCoroutine("AutoSkipMode");
					VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.Next);
					VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.Skip);
				}
				break;
		}
		m_currentInputMode = mode;
		D.Log(m_currentInputMode);
	}
		
	bool loadStage(int stage)
	{
		return LoadStageDataIntoMemory(stage);
	}

	/// <summary>
	/// Loads the TextAsset named after the stage number (stage 12 reads asset "12") from the
	/// "xmlfiles" bundle and deserializes it. Returns true only when a title popup was started
	/// outside skip states; the popup then continues through TransitionTaskCompleted, while a false
	/// result leaves fadeChangeChapter to start the first item.
	/// </summary>
	bool LoadStageDataIntoMemory(int stage)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(VNStageData));
		TextAsset data = Service.Get<AssetService>().GetRegularAsset<TextAsset>("xmlfiles", stage.ToString());
		var input = new System.IO.StringReader(data.text);
		m_currentStageData = (VNStageData)serializer.Deserialize(input);
		m_nextStageValue = m_currentStageData.NextChapter;

		GameUtility.GetGamePlayer().setStageTitle(m_currentStageData.ChapterName);
		m_uiManager.BGChange(m_currentStageData.Background, 1f, false);
		m_currentChapter = m_currentStageData.Chapter;
		changeBGM(m_currentStageData.BGM);
		m_ChapterName = m_currentStageData.ChapterName;

		// Read and save data are persisted on every stage load, including while loading or instant
		// skipping.
		GameUtility.GetGameStateManager().persistReadAndGameData();
		GameUtility.GetGameStateManager().persistSaveData();

		if (!isInSkipStates() && m_currentStageData.Title != string.Empty)
		{
			Service.Get<PopupService>().FadeOut(1f);
			Service.Get<PopupService>().ShowTitleTransitionPopup(m_currentStageData.Title, TransitionTaskCompleted);

			// Holds input until the title popup reports back.
			changeState(VNManagerState.FORCE_TRANSITION);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Resets per-session caches and starts the chapter change without a fade-in. FromDict calls it
	/// after entering LOADING_GAME_DATA, so the chapter then replays silently.
	/// </summary>
	public void Init(int stageNumber)
	{
		m_skipModeCache = new VNSkipModeCache();
		conditionLevels = new Stack<bool>();

		// Becomes the stage that ChangeChapterCore loads; Start passes 1 for a new game.
		m_nextStageValue = stageNumber;

		m_forceTransitionAction = new List<string>();
		m_QueuedBGMToPlayWhenChangeBG = null;

		m_dialogDict = new List<VNBackLogData>();

		this.StartTask(fadeChangeChapter(false));

		m_ChapterName = m_currentStageData.ChapterName;
	}

	/// <summary>
	/// Registers this instance with the game player and as Instance, and routes the end of a camera
	/// shake to TransitionTaskCompleted.
	/// </summary>
	void Awake()
	{
        GameUtility.GetGamePlayer().m_vnManager = this;
		Instance = this;
		m_cameraShakeScript.endShake = TransitionTaskCompleted;
	}

	void OnEnable()
	{
		// The end of a typed sentence reports back here, which ends a say item's TRANSITION state;
		// OnDisable removes the handler.
		VNUIManager.FinishSentenceAction += TransitionTaskCompleted;
	}

	void OnDisable()
	{
		VNUIManager.FinishSentenceAction -= TransitionTaskCompleted;
	}

	/// <summary>
	/// UI is initialised before LoadGame or Init because both drive it straight away. Afterwards
	/// the sidebar markers for new relationships and journals are shown, and the sound toggle is on
	/// when the Mute pref is 0.
	/// </summary>
	void Start()
	{
		m_uiManager.Init();

		if (GameUtility.GetGamePlayer().isLoadGame){
			LoadGame();
		}else{
			D.Log("INIT");
			Init(1);
		}
            
		if (GameUtility.GetGamePlayer().CheckIfNewRelationshipFound())
		{
			NewRelationshipFound();
		}

		if (GameUtility.GetGamePlayer().CheckIfNewJournalFound())
		{
			NewJournalFound();
		}

		//Mute = 0
		if(vnSideBarScript != null && vnSideBarScript.SoundToggle != null)
			vnSideBarScript.SoundToggle.isOn = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "Mute") == 0;
	}

	#endregion

	/// <summary>
	/// Triggered by Continue Button,
	/// Auto After Talk/Transition,
	/// </summary>
	public void NextCommandReceived(bool isDoneLoading = false)
	{
		// Not Idle, In a state of transition, then skipping animation.
		if (m_currentState == VNManagerState.TRANSITION)
		{
            // A click during TRANSITION finishes the current sentence or wait instead of
            // advancing.
            handleTransitionSkip();
			return;
		}

		//Allow Next if is normaly in idle or if it is a skip, or a question (so that when a dialogbox is shown, no problem of double next)
		if (!isInSkipStates() &&
			(m_currentState != VNManagerState.IDLE || m_currentAction == VNActions.question))
			return;
		
		// Reaching here needs IDLE with no question pending, or a skip state. An index past the
		// last item, e.g. 40 with 40 items, moves on to the next chapter.
		if (m_currentStageIndex > m_currentStageData.items.Length - 1)
		{
			handleNextChapter();
			return;
		}

		// handleVNActions increments m_currentStageIndex after handling, so the next call reads
		// the following item.
		VNItem currentItem = m_currentStageData.items[m_currentStageIndex];
		D.Log("ID: " + currentItem.id + ". Line Number: " + m_currentStageIndex + ". VNIndex: " + m_currentStageLineIndex + ". Value: " + currentItem.Value);

		// Cancels a pending timed advance so that a manual advance does not cause a second one
		// later.
		StopCoroutine("TimedAutoNext");
		handleVNActions(currentItem, isDoneLoading);
	}

	private void handleTransitionSkip()
	{
		if (m_currentState != VNManagerState.TRANSITION) return;

		switch (m_currentAction)
		{
			case VNActions.say:
				{
					// The index was already incremented after the say item, so the sentence being
					// typed is the item before it.
					m_uiManager.FinishText(m_currentStageData.items[m_currentStageIndex - 1].vntext);
				}
				break;
			case VNActions.wait:
				{
					// Stops the running timer and reports the wait as done at once.
					StopCoroutine("waitFunction");
					waitFinished();
				}
				break;
		}
	}

	/// <summary>
	/// Main Logic Handler
	/// </summary>
	/// <param name="currentItem">Current item.</param>
	private void handleVNActions(VNItem currentItem, bool isDoneLoading)
	{
		// AutoNext handles the next item straight away by recursion, TimedAutoNext schedules it
		// after autonext seconds, and IsLastPreloadedItem marks the item where loading ends.
		bool AutoNext = false;
		bool TimedAutoNext = false;
		bool IsLastPreloadedItem = false;
		float timeToAutoNext = 0;

		//Default state Change
		VNManagerState nextState = m_currentState;

		//Always set to ui here only
		m_uiManager.ToggleUI(true);

		//Set time to auto next if any
		m_currentAction = (VNActions)currentItem.id;
		// Recorded before handling; ToDict saves this value as the resume point.
		m_currentStageLineIndex = currentItem.vnidx;
		// A nonzero autonext advances at once in skip states; otherwise it is a timer in seconds.
		if (currentItem.autonext != 0)
		{
			if (isInSkipStates())
			{
				AutoNext = true;
			}
			else
			{
				TimedAutoNext = true;
				timeToAutoNext = currentItem.autonext;
			}
		}

		//Change state of the VNManager if needed
		if (!string.IsNullOrEmpty(currentItem.transition))
		{
			// Skip states ignore transitions and simply advance.
			if (isInSkipStates())
			{
				AutoNext = true;
			}
			else
			{
				// Parsed case-insensitively, so "force_transition" gives FORCE_TRANSITION; a name
				// that is not a state makes Enum.Parse throw.
				VNManagerState newState = (VNManagerState)System.Enum.Parse(typeof(VNManagerState), currentItem.transition, true);

				// In skip mode only FORCE_TRANSITION is honoured, so other transitions do not
				// stall skipping.
				if (newState == VNManagerState.FORCE_TRANSITION || m_currentInputMode != VNManagerInputMode.SKIP_MODE)
				{
					nextState = newState;

					// An autonext above 9999 means advance when the transition completes, not
					// after a timer. TransitionTaskCompleted then clears the flag and calls
					// NextCommandReceived once.
					if (currentItem.autonext > 9999)
					{
						TimedAutoNext = false;
						m_isAutoNextAfterTransition = true;
					}
				}
			}   
		}
			
		//Always Stop Auto After Talk. Can be resecheduled if needed. on timedautonext.
		m_uiManager.StopTalking();

		//Attempt Load Condition Handling:
		if (m_currentState == VNManagerState.LOADING_GAME_DATA)
		{
			// Loading ends at the item whose vnidx is the saved one, or wherever the caller passes
			// isDoneLoading.
			if (currentItem.vnidx == m_loadingDataTargetIndex || isDoneLoading)
			{
				D.Log("done loading:" + m_loadingDataTargetIndex);
				IsLastPreloadedItem = true;
			}
		}

		// Reset here so that any item other than say gives AutoNextMode a zero extra delay.
		m_currentSayType = VNSayType.NotSay;
		//Handler
		switch (m_currentAction)
		{
			case VNActions.none:
				{
					AutoNext = true;
				}
				break;

			case VNActions.say:
				{
					//Handle a special case in which the skipmode triggers 
					int skipTextPlayerPref;
					// Skip mode drops back to normal at text not yet read, unless the SkipText
					// pref is 1.
					if (m_currentInputMode == VNManagerInputMode.SKIP_MODE)
					{
						skipTextPlayerPref = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "SkipText");
						if (skipTextPlayerPref == 0 && !GameUtility.GetGameData().isTextAlreadyRead(m_currentStageData.Chapter.ToString(), currentItem.vnidx.ToString()))
						{
							changeInputMode(VNManagerInputMode.NORMAL_MODE);
							VNToastScript.m_VNToastController.InitiateNewNotification("Skip Interrupted; New Unread Text Found!", "GameNotification/Circle_Novel", 3f);
						}
					}

					// Instant skip ends at unread text too; setting IsLastPreloadedItem makes the
					// state-change block below leave the state at IDLE.
					if (m_currentState == VNManagerState.INSTANT_SKIP)
					{
						skipTextPlayerPref = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "SkipText");
						if (skipTextPlayerPref == 0 && !GameUtility.GetGameData().isTextAlreadyRead(m_currentStageData.Chapter.ToString(), currentItem.vnidx.ToString()))
						{
							doneInstantSkip();
							IsLastPreloadedItem = true;
							VNToastScript.m_VNToastController.InitiateNewNotification("Skip Interrupted; New Unread Text Found!", "GameNotification/Circle_Novel", 3f);
						}
					}

					//Set As Read
					GameUtility.GetGameData().setTextAsRead(m_currentStageData.Chapter.ToString(), currentItem.vnidx.ToString());

					// The line holds TRANSITION until typing ends and FinishSentenceAction calls
					// TransitionTaskCompleted.
					nextState = VNManagerState.TRANSITION;
					m_uiManager.StartSentence(currentItem.vntext, currentItem.name);

					bool IsNarration = true;
					string[] variables = null;

					//Check If It Has Character
					if (!string.IsNullOrEmpty(currentItem.variable1))
					{
						// A variable1 with at least two '/' parts marks character speech; e.g.
						// "hero/happy" sets the portrait from "hero" and "happy". Anything else is
						// narration.
						variables = currentItem.variable1.Split('/');
						if (variables.Length >= 2) {
							IsNarration = false;
						}
					}

					//Set Value
					if (!IsNarration)
					{
						m_uiManager.PortraitChange(variables[0], variables[1]);

						//If not in skipmode or nonskip mode, dont do this.
						if (!isInSkipStates() && m_currentInputMode != VNManagerInputMode.SKIP_MODE)
						{
							//Character Talk
							int subExpression = 0;
							if(!string.IsNullOrEmpty(currentItem.emotion))
							{
								// emotion must be an integer string; it defaults to 0 when empty.
								subExpression = int.Parse(currentItem.emotion);
							}
							m_uiManager.charTalk(variables[0], currentItem.Value, subExpression);
						}

						AddLineToBacklogData(new VNBackLogData(VNBackLogData.Type.Speech, changeTags(currentItem.vntext), currentItem.name, currentItem.Value, variables[0]));
						m_currentSayType = VNSayType.NormalTalk;
					}
					else
					{
						AddLineToBacklogData(new VNBackLogData(VNBackLogData.Type.Narration, changeTags(currentItem.vntext), string.Empty, string.Empty, string.Empty));
						m_uiManager.PortraitChange("None", "None");

						// Narration length picks the auto delay class; e.g. 120 characters is more
						// than 100 and at most 150, so NarrationTalk, and 8 characters is
						// NarrationTalkBarely.
						if(currentItem.vntext.Length > 200) {
							m_currentSayType = VNSayType.NarrationTalkSuperLong;
						}else if(currentItem.vntext.Length > 150) {
							m_currentSayType = VNSayType.NarrationTalkLong;
						}else if(currentItem.vntext.Length > 100) {
							m_currentSayType = VNSayType.NarrationTalk;
						}else if(currentItem.vntext.Length > 50) {
							m_currentSayType = VNSayType.NarrationTalkSmall;
						}else if(currentItem.vntext.Length > 10) {
							m_currentSayType = VNSayType.NarrationTalkTiny;
						}else {
							m_currentSayType = VNSayType.NarrationTalkBarely;
						}

						// For narration, a non-empty variable1 (one without a second part) is
						// passed to PlayVoice with the item's Value.
						if (!isInSkipStates() && m_currentInputMode != VNManagerInputMode.SKIP_MODE && !string.IsNullOrEmpty(currentItem.variable1))
							Service.Get<SoundService>().PlayVoice(currentItem.Value, currentItem.variable1);
					}

				//AUTO SAVE
					if (!isInSkipStates() && m_autoSaveTimer > 10f)
					{
						D.Log("AUTO SAVING...");
						m_autoSaveTimer = 0.0f;
						GameUtility.GetGameStateManager().AsyncSave(GameConstants.GAME_AUTOSAVE_SAVE_SLOT, GameStateManager.SaveDataType.PlayerData);
						GameUtility.GetGameData().setSaveData(GameConstants.GAME_AUTOSAVE_SAVE_SLOT, "AUTO SAVE SLOT");
					}
				}
				break;

			case VNActions.charadd:
				{
					// Characters are placed, scaled and turned instantly (speed 0, instant flags).
					m_uiManager.CharAdd(currentItem.Value, currentItem.armpose, currentItem.animation, currentItem.emotion, currentItem.eyeanim);
					m_uiManager.CharMove(currentItem.Value, 0, currentItem.posX, currentItem.posY, true);
					m_uiManager.CharScale(currentItem.Value, currentItem.size, 0, true);
					m_uiManager.CharDirection(currentItem.Value, currentItem.direction);
					AutoNext = true;
				}
				break;

			case VNActions.question:
				{
					m_uiManager.PortraitChange("None", "None");

					AddLineToBacklogData(new VNBackLogData(VNBackLogData.Type.Question, changeTags(currentItem.vntext), string.Empty, string.Empty, string.Empty));
					// A question always ends auto or skip mode.
					changeInputMode(VNManagerInputMode.NORMAL_MODE);

					VNQuestion currentQuestion = new VNQuestion();
					currentQuestion.questionText = currentItem.vntext;
					currentQuestion.vnidx = currentItem.vnidx;
					// Consumes the choice items that follow and leaves the index on the last one,
					// so the increment below moves past them.
					currentQuestion.choices = parseQuestionChoices();

					//Dont Show Question if in loading mode, just automatically answer it.
					if (m_currentState == VNManagerState.LOADING_GAME_DATA && !IsLastPreloadedItem)
					{
						// While loading, the answer comes from m_tempChoiceCache; TryGetValue sets
						// it to 0 when the vnidx is not cached.
						int randomChoice = Random.Range(0, currentQuestion.choices.Count);
						m_tempChoiceCache.TryGetValue(currentQuestion.vnidx, out randomChoice);
						// Passing true applies the consequences without caching or analytics; its
						// TransitionTaskCompleted call returns at once in skip states.
						QuestionChoose(randomChoice, currentQuestion, true);
					}
					else
					{
						m_uiManager.QuestionPopup(currentQuestion);
					}

					// A question also ends an instant skip.
					if (m_currentState == VNManagerState.INSTANT_SKIP)
					{
						doneInstantSkip();
						IsLastPreloadedItem = true;
					}


					StopCoroutine("waitFunction");

					//Question cannot be auto next.
				}
				break;

			case VNActions.condition:
				{
					// Pushes the result and, when it is false, jumps so that the next item handled
					// is the matching else or conditionend.
					handleCondition(currentItem.Value);
					AutoNext = true;
				}
				break;

			case VNActions.@else:
				{
					if (conditionLevels.Count == 0)
						D.Error("ERROR HIT ELSE BEFORE HAVING CONDITION");
					// A true branch has just run, so the else body is skipped up to its
					// conditionend; when the branch was false, the skip landed on this else and
					// its body runs.
					if (conditionLevels.Peek())
					{
					//Skip if current is true.
						handleConditionSkip();
					}
					AutoNext = true;
				}
				break;

			case VNActions.conditionend:
				{
					if (conditionLevels.Count == 0)
						D.Error("ERROR HIT END BEFORE HAVING CONDITION");
					AutoNext = true;
					// Closes the innermost open condition block.
					conditionLevels.Pop();
				}
				break;

			case VNActions.gotochapter:
				{
					// Value is the stage number to load. The early return skips the index
					// increment and the state-change block.
					nextState = VNManagerState.FORCE_TRANSITION;

					m_nextStageValue = int.Parse(currentItem.Value);
					handleNextChapter();
					return;
				}

			case VNActions.charmove:
				{
					// Movement is instant in skip states.
					m_uiManager.CharMove(currentItem.Value, currentItem.speed, currentItem.posX, currentItem.posY, isInSkipStates());
					AutoNext = true;
				}
				break;

			case VNActions.chardel:
				{
					m_uiManager.DestroySprite(currentItem.Value, isInSkipStates());
					AutoNext = true;
				}
				break;

			case VNActions.bgchange:
				// An empty variable1 or "1" means a faded change: outside skip states it holds
				// FORCE_TRANSITION while fadeBGChange runs and reports "bgchange". Any other value
				// swaps instantly.
				if (string.IsNullOrEmpty(currentItem.variable1) || currentItem.variable1 == "1")
				{
					if (!isInSkipStates())
					{
						nextState = VNManagerState.FORCE_TRANSITION;
						this.StartTask(fadeBGChange(currentItem.Value, currentItem.size));
					}
					else {
						m_uiManager.BGChange(currentItem.Value, currentItem.size, true);
						AutoNext = true;
					}
				}else
				{
					m_uiManager.BGChange(currentItem.Value, currentItem.size, true);
					AutoNext = true;
				}
				
				break;
			case VNActions.bgmove:
				// No AutoNext here; TransitionTaskCompleted is given as the completion callback,
				// and the item's transition field decides whether input waits for it.
				m_uiManager.BGMove(new Vector2(currentItem.posX, currentItem.posY), currentItem.speed, TransitionTaskCompleted, isInSkipStates());
				break;
				//does not have a skip
			case VNActions.bgscale:
				m_uiManager.BGScale(currentItem.size, currentItem.speed, TransitionTaskCompleted);
				break;

			case VNActions.fadeout:
				Service.Get<PopupService>().FadeOut(currentItem.speed, TransitionTaskCompleted);
				break;

			case VNActions.fadein:
				Service.Get<PopupService>().FadeIn(currentItem.speed, TransitionTaskCompleted);
				break;

			case VNActions.wait:
				if (!isInSkipStates())
				{
					// Value is the wait in seconds. In skip states nothing is scheduled and the
					// block after the switch advances.
					StartCoroutine("waitFunction", float.Parse(currentItem.Value));
				}

				break;

			case VNActions.playsound:
				{
					if (m_currentInputMode != VNManagerInputMode.SKIP_MODE && !isInSkipStates())
					{
						// With a transition set, the sound's end reports back through
						// TransitionTaskCompleted.
						if (currentItem.transition == null)
							Service.Get<SoundService>().PlayOneShot(currentItem.Value);
						else
							Service.Get<SoundService>().PlayOneShot(currentItem.Value, TransitionTaskCompleted);
					}else if (nextState == VNManagerState.FORCE_TRANSITION) {
						// In skip mode the sound is not played, so no callback would come; the
						// forced transition is dropped so skipping does not stall.
						nextState = VNManagerState.IDLE;
					}

					// Only a sound without a transition advances by itself.
					if (currentItem.transition == null)
						AutoNext = true;
				}
				break;

			case VNActions.changebgm:
				{

					if (!string.IsNullOrEmpty(currentItem.variable1))
					{
						// A non-empty variable1 defers the change until QueueBGM is called.
						m_QueuedBGMToPlayWhenChangeBG = currentItem;
					}
					else
					{
						changeBGM(currentItem);
					}
					AutoNext = true;
				}
				break;

			case VNActions.playsoundloop:
				{
					if (!isInSkipStates() && m_currentInputMode != VNManagerInputMode.SKIP_MODE)
					{
						Service.Get<SoundService>().playLoopingSound(currentItem.Value);
						AutoNext = true;
					}
					// Recorded even when not played, so that changeInputMode can restore it after
					// skip mode.
					m_skipModeCache.addLoopingSound(currentItem);
				}
				break;

			case VNActions.stopsoundloop:
				{
					if (!isInSkipStates() && m_currentInputMode != VNManagerInputMode.SKIP_MODE)
					{
						Service.Get<SoundService>().stopLoopingSound();
						AutoNext = true;
					}
					// Cleared from the cache in every mode, so the looping sound is not restored
					// later.
					m_skipModeCache.removeLoopingSound();
				}
				break;

			case VNActions.charscale:
				{
					m_uiManager.CharScale(currentItem.Value, currentItem.size, currentItem.speed, isInSkipStates());
					AutoNext = true;
				}
				break;

			case VNActions.charemote:
				{
					// name picks the character and Value the emote.
					m_uiManager.CharEmote(currentItem.name, currentItem.Value);
					AutoNext = true;
				}
				break;

			case VNActions.portraitchange:
				{
					m_uiManager.PortraitChange(currentItem.name, currentItem.Value);
					AutoNext = true;
				}
				break;

			case VNActions.bgaction:
				{
					m_uiManager.BGAction(int.Parse(currentItem.Value));
					AutoNext = true;
				}
				break;

			case VNActions.quicktime:
				{
					if (m_currentState == VNManagerState.LOADING_GAME_DATA && !IsLastPreloadedItem)
                    {
						//just automatically answer it.
						int tempQuickTimeResult = 2;
						// The cached status is used, or 0 when the vnidx is missing;
						// doCompleteTask is false because AutoNext below advances.
						m_tempChoiceCache.TryGetValue(currentItem.vnidx, out tempQuickTimeResult);
						QuicktimeResolve((VNQuicktimeEventControl.Status)tempQuickTimeResult, currentItem, true, false);
					}
					else if (PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "SkipQuickTime") == 1)
					{
						VNToastScript.m_VNToastController.InitiateNewNotification("QTE Automatically Skipped", "GameNotification/Circle_QTE", 2f);
						// With the SkipQuickTime pref set to 1, the event is resolved as Skipped
						// and play continues.
						QuicktimeResolve(VNQuicktimeEventControl.Status.Skipped, currentItem, false, false);
					}
					else {
						
						m_uiManager.StartQuicktime(currentItem);
						changeInputMode(VNManagerInputMode.NORMAL_MODE);
						// Registered as "quicktime", the same string QuicktimeResolve reports on
						// its default path, which clears this hold.
						nextState = VNManagerState.FORCE_TRANSITION;

						if (m_currentState == VNManagerState.INSTANT_SKIP)
							doneInstantSkip();
						// Leaves the case without setting AutoNext, so play waits for the
						// quicktime result.
						break; 
					}

					AutoNext = true;
				}
				break;

			case VNActions.gameover:
				{
					changeInputMode(VNManagerInputMode.NORMAL_MODE);
					// Game over stops auto and skip and holds input; nothing here advances.
					nextState = VNManagerState.FORCE_TRANSITION;
					Service.Get<PopupService>().ShowGameOverCanvas();
				}
				break;

			case VNActions.checkpoint:
				{
					//save checkpoint
					if (m_currentState != VNManagerState.LOADING_GAME_DATA) {
						// Saves are not written while replaying a load.
						GameUtility.GetGameStateManager().saveData(GameConstants.GAME_CHECKPOINT_SAVE_SLOT);
					}

					// While loading, AutoNext stays false here, but the block after the switch
					// still advances because loading is a skip state.
					if(m_currentState != VNManagerState.LOADING_GAME_DATA) {
						AutoNext = true;
					}
				}
				break;
            case VNActions.camerashake:
                {
					if (!isInSkipStates())
					{
						// The shake end calls TransitionTaskCompleted through the endShake hook
						// set in Awake.
						m_cameraShakeScript.DoShake(currentItem.speed, currentItem.size);
					}
					AutoNext = true;

				}
                break;
            case VNActions.galleryunlock:
            {
				if (!GameUtility.GetGameData().isGalleryUnlocked(currentItem.Value))
                {
					GameUtility.GetGameData().setGalleryUnlocked(currentItem.Value);
				}
                AutoNext = true;
            }
                break;
            case VNActions.achievement:
            {
					// variable1 names the achievement; the notification sound plays only when it
					// is newly claimed and skip mode is off.
					if (!GameUtility.GetGameData().isAchivementUnlocked(currentItem.variable1))
					{
						GameUtility.GetGameData().setAchivementClaimed(currentItem.variable1);

						if (m_currentInputMode != VNManagerInputMode.SKIP_MODE)
						{
							Service.Get<SoundService>().PlayOneShot("GameNotificationSFX");
						}
					}
	                AutoNext = true;

            }
                break;

			case VNActions.addphonecall:
			{
					// name must be "caller/other" with exactly two parts; variable1 is parsed as
					// an integer.
					string[] info = currentItem.name.Split('/');
					if (info.Length == 2)
					{
						m_uiManager.SetPhoneCallOn(info[0], currentItem.Value, info[1], int.Parse(currentItem.variable1), isInSkipStates());
					}
					else
					{
						D.Error("ERROR Phonecall Name does not contain a '/'. Value:" + currentItem.name);
					}

					AutoNext = true;
			}
			break;

			case VNActions.removephonecall:
			{
					m_uiManager.SetPhoneCallOff(isInSkipStates());
					AutoNext = true;
			}
			break;

			case VNActions.playeffects:
				{
					// Forces normal mode, and plays the effect sound even in skip states.
					changeInputMode(VNManagerInputMode.NORMAL_MODE);
					Service.Get<SoundService>().PlayOneShot("Jumpscare2SFX");
					m_uiManager.VisualCues();
				}
				AutoNext = true;
				break;

			case VNActions.unlockjournal:
				{
					if (m_currentState != VNManagerState.LOADING_GAME_DATA)
					{
						// Value and variable1 are parsed as integers; this is skipped during
						// loading.
						GameUtility.GetGamePlayer().unlockJournalData(int.Parse(currentItem.Value), int.Parse(currentItem.variable1));

						if (GameUtility.GetGamePlayer().CheckIfNewJournalFound())
                        {
							NewJournalFound();
                        }
			}

					AutoNext = true;

				}
				break;

			case VNActions.playvoice:
				{
					// Outside skip mode nothing happens here, so advancing relies on the item's
					// transition and autonext fields.
					if (m_currentInputMode != VNManagerInputMode.SKIP_MODE)
					{
						//reserved for doing something after bgm triggers
					}
					else {
						// In skip mode the pending after-transition advance is dropped and the
						// state kept IDLE, so skipping is not held.
						m_isAutoNextAfterTransition = false;
						nextState = VNManagerState.IDLE;
					}
				}
				break;

			case VNActions.unlockbranchtreenode:
				{
					if (m_currentState != VNManagerState.LOADING_GAME_DATA)
					{
						if (currentItem.variable1 == null || currentItem.variable1 == string.Empty) D.Error("WARNING CHAPTER MISSING IN UNLOCKING BRANCH TREE NODE");
						// variable1 is the chapter and Value the node; a missing chapter is only
						// logged before the unlock calls.
						GameUtility.GetGamePlayer().unlockBranchTreeNode(currentItem.variable1, currentItem.Value);
						GameUtility.GetGameData().setBranchTreeIconUnlocked(currentItem.variable1, currentItem.Value);
						D.Log("Chapter " + currentItem.variable1 + " branch node " + currentItem.Value + " has been unlocked!");
						if (AchievementManager.CheckAchievementChapterComplete(currentItem.variable1))
						{
							D.Log("Achievement Enter");
							if (m_currentInputMode != VNManagerInputMode.SKIP_MODE)
							{
								Service.Get<SoundService>().PlayOneShot("GameNotificationSFX");
							}
						}
					}
					AutoNext = true;
				}
				break;

			case VNActions.setvariable:
				{
					// Value holds '_'-separated tokens, e.g. "a_b" gives ["a","b"]; the loading
					// flag is passed through.
					GameUtility.ParseAndSetValues(new List<string>(currentItem.Value.Split('_')), m_currentState == VNManagerState.LOADING_GAME_DATA);
					AutoNext = true;
				}
				break;

			case VNActions.charanim:
				{
					if (!isInSkipStates())
					{
						m_uiManager.CharAnim(currentItem.name, currentItem.Value);
					}
					AutoNext = true;
				}
				break;

			case VNActions.showgamenotification:
				{
					// Toasts whose text contains "Achievement" or "Journal" are never shown, nor
					// are any toasts while skipping.
					if (!isInSkipStates() && m_currentInputMode != VNManagerInputMode.SKIP_MODE && !(currentItem.vntext.Contains("Achievement") || currentItem.vntext.Contains("Journal")))
					{
						Service.Get<PopupService>().ShowToast(currentItem.vntext, currentItem.Value, currentItem.speed);
					}

					AutoNext = true;
				}
				break;

			case VNActions.charchangearm:
				{
					m_uiManager.CharChangeArm(currentItem.name, currentItem.Value, isInSkipStates());
					AutoNext = true;
				}
				break;

			case VNActions.chardirection:
				{
					m_uiManager.CharDirection(currentItem.name, int.Parse(currentItem.Value));
					AutoNext = true;
				}
				break;

			case VNActions.charchangepose:
				{
					m_uiManager.CharChangePose(currentItem.name, currentItem.Value, isInSkipStates());
					AutoNext = true;
				}
				break;

			case VNActions.addfocusobject: 
				{
					m_uiManager.SetFocusObjectOn(currentItem.Value);
					AutoNext = true;
				}
				break;

			case VNActions.removefocusobject:
				{
					m_uiManager.SetFocusObjectOff();
					AutoNext = true;
				}
				break;

			case VNActions.unlockending:
				{
					GameUtility.GetGameData().setEndingUnlocked(currentItem.Value);
					AutoNext = true;
				}
				break;

			case VNActions.unlockrelationship:
				{
					GameUtility.GetGamePlayer().unlockRelationship(int.Parse(currentItem.Value));
					AutoNext = true;
				}
				break;

			case VNActions.eyeanim:
				{
					m_uiManager.CharChangeEye(currentItem.name, int.Parse(currentItem.Value));
					AutoNext = true;
				}
				break;

			case VNActions.showingametitle:
				{
					if (!isInSkipStates())
					{
						nextState = VNManagerState.FORCE_TRANSITION;
						// AutoNext is set as well, but once the state is FORCE_TRANSITION the
						// recursive NextCommandReceived returns at its state check, so the title's
						// callback drives play on.
						Service.Get<PopupService>().ShowInGameTitleCanvas(currentItem.Value, currentItem.variable1, TransitionTaskCompleted);
					}
					AutoNext = true;
				}
				break;
		}

		//Only change state now if not in load mode. 
		//This InstantSkipChapter condition check is important for chapter-skip to work!
		if (!IsLastPreloadedItem)
		{
			//Apply State Change if not in instant skip mode. Registering wont break, but changing state will.
			if (!isInSkipStates())
			{
				//Register if force transition
				if (nextState == VNManagerState.FORCE_TRANSITION)
				{
					// Registers the action name, e.g. "bgchange", which the finished task's
					// TransitionTaskCompleted call must remove before the state can return to
					// IDLE.
					m_forceTransitionAction.Add(m_currentAction.ToString());
				}
				changeState(nextState);
			}
			else
			{
				// In skip states every item advances, so a whole chapter can be walked in one
				// chain of recursive calls.
				AutoNext = true;
			}



		}

		// Incremented before the recursive call so that it reads the following item.
		m_currentStageIndex++;

		if (AutoNext) {
			NextCommandReceived(IsLastPreloadedItem);
		}


		//IF NOW IS SKIP MODE AND THIS ITEM IS A FORCE TRANSITION, DONT DO AUTO, COS ITS RESERVED.
		//IF NOT IN SKIP MODE, DO TIMER TO AUTO NEXT.
		if ((m_currentInputMode == VNManagerInputMode.SKIP_MODE && nextState == VNManagerState.FORCE_TRANSITION)
			|| m_currentInputMode != VNManagerInputMode.SKIP_MODE)
		{
			// The timer runs only outside skip mode, or in skip mode when the item forced a
			// transition; its arguments are the seconds and the action name to report.
			if(TimedAutoNext)
				StartCoroutine("TimedAutoNext", new object[] { timeToAutoNext, m_currentAction.ToString() });
		}
	}

	/// <summary>
	/// Decides what follows a stage: DLC gates, special stage numbers, then a normal chapter
	/// change.
	/// </summary>
	public void handleNextChapter()
	{
		// When loading stops at the last line of a stage, the flag is passed as doneLoading so
		// that the next stage's first item ends the load.
		bool reloadData = false;
		//Loaddata handling
		if (m_currentState == VNManagerState.LOADING_GAME_DATA && m_loadingDataTargetIndex == m_currentStageLineIndex)
		{
			reloadData = true;
		}

		changeState(VNManagerState.FORCE_TRANSITION);
		// Cleared so that fadeChangeChapter starts the next stage's first item itself.
		GameUtility.GetGamePlayer().isLoadGame = false;
        endChapterlock = false;

        

        // Stages map to a chapter id. Chapter "1" is never gated; a locked chapter opens the shop,
        // and an unlocked one needing content opens the download screen; both return without
        // loading.
        string targetChapterId = VNChapterSceneRelation.GetChapterForScene(m_nextStageValue).ToString();
        if (targetChapterId != null && targetChapterId != "1")
        {
            if(!GameUtility.GetGameData().isDLCUnlocked(targetChapterId))
            {
                this.StartTask(fadeEndChapterShop(targetChapterId));
                return;
            }
            else if (GameUtility.GetGameData().DlcVersionsData.NeedsDLCToProceedChapter(int.Parse(targetChapterId)))
            {
                this.StartTask(fadeDLCDownloadScreen(targetChapterId));
                return;
            }

        }

        // Stage numbers 5, 1000 and 1002 go to the opening video, the opening credits and the end
        // game screen, and load no stage.
        switch (m_nextStageValue)
		{

            case 5:
                GameUtility.GetGameData().setGameVNVariable("GameTrailer", 1);
                if (m_currentState == VNManagerState.INSTANT_SKIP)
                {
                    doneInstantSkip();
                }

                changeState(VNManagerState.FORCE_TRANSITION);
                // Registered so that the video's completion report can clear the hold.
                m_forceTransitionAction.Add("OpeningVideo");
                changeInputMode(VNManagerInputMode.NORMAL_MODE);
				m_uiManager.HandleOpeningVideo();

                return;
            case 1000:
				changeInputMode(VNManagerInputMode.NORMAL_MODE);
				m_uiManager.HandleOpeningCredits();
                return;
            case 1002:
				Service.Get<SceneService>().EndGameSceneScreen();
				return;
        }

		//if current state is instant skip, go in fake loop. instead of fade screen out and in again.
		if (m_currentState == VNManagerState.INSTANT_SKIP)
		{
			ChangeChapterCore();
		}
		else {
			this.StartTask(fadeChangeChapter(true, reloadData));
		}
	}

	#region AUTO AND SKIP COROUTINES
	/// <summary>
	/// Auto After Talk
	/// </summary>
	public IEnumerator AutoNextMode()
	{
		// Loops once per second plus a delay for narration: duration/10 + 3 × duration × rate. At
		// the default rate 0.33, NarrationTalk (7.5) waits 0.75 + 22.5 × 0.33 = 8.175 s more. It
		// advances only after over 0.5 s idle with no voice playing.
		float autoPlayRate = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "AutoPlaySpeed", 0.33f);

		while (true)
		{
			yield return new WaitForSeconds(1f);

			//Get Duration
			float duration = 0;
			switch (m_currentSayType)
			{
				case VNSayType.NarrationTalkSuperLong:
					duration = 15f;
					break;

				case VNSayType.NarrationTalkLong:
					duration = 10f;
					break;

				case VNSayType.NarrationTalk:
					duration = 7.5f;
					break;

				case VNSayType.NarrationTalkSmall:
					duration = 5.5f;
					break;

				case VNSayType.NarrationTalkTiny:
					duration = 2.5f;
					break;

				case VNSayType.NarrationTalkBarely:
					duration = 0.9f;
					break;

				default:
					duration = 0;
					break;
			}
			if (duration != 0)
				yield return new WaitForSeconds(duration/10f + (duration + duration + duration)*autoPlayRate);

			if(m_idleTime > 0.5f && !Service.Get<SoundService>().isVoiceStillPlaying())
				NextCommandReceived();
		}
	}

	/// <summary>
	/// Auto After Every Click
	/// </summary>
	public IEnumerator AutoSkipMode()
	{
		// Calls NextCommandReceived every 0.01 s. In TRANSITION that finishes the current
		// sentence, and outside IDLE it is refused, so skipping still waits for forced
		// transitions.
		while (true)
		{
			yield return new WaitForSeconds(0.01f);
			NextCommandReceived();
		}
	}

	/// <summary>
	/// Arguments come as one object array because the coroutine is started by name; it reports the
	/// action name with auto-advance set, removing that registration.
	/// </summary>
	IEnumerator TimedAutoNext(object[] param) {

		float time = (float)param[0];
		string currentAction = param[1] as string;
		yield return new WaitForSeconds(time);

		TransitionTaskCompleted(new object[]{ true, currentAction.ToString() });
	}
	#endregion

	/// <summary>
	/// Used whenever a operation takes time.
	/// User has to pass a string param object, and a bool param object as first. Refer to the userhandled sayscript.
	/// Bool is when its true, they want to trigger auto next, at the command.
	/// Bool is when its false, after the action, no need to do nothing, unless the player clicks the next button after, and gets back in idle state.
	/// </summary>
	public void TransitionTaskCompleted(object[] param)
	{
		// Skip states advance on their own, so completion reports are ignored there.
		if (isInSkipStates()) return;

		bool AutoNext = false;
		string currentAction = string.Empty;
		// A malformed param leaves AutoNext false and the action name empty.
		try
		{
			AutoNext = (bool)param[0];
			currentAction = param[1].ToString();
		}
		catch
		{
		}

		// Removes one registration per report.
		if (m_forceTransitionAction.Contains(currentAction))
		{
			m_forceTransitionAction.Remove(currentAction);
		}

		// Only when nothing is pending does the state become IDLE, before advancing, so that
		// NextCommandReceived passes its state check. E.g. fadeBGChange reports "bgchange", the
		// list empties, and play moves on.
		if (m_forceTransitionAction.Count == 0)
		{
			changeState(VNManagerState.IDLE);
			if (AutoNext)
			{
				NextCommandReceived();
			}else if(m_isAutoNextAfterTransition)
			{
				m_isAutoNextAfterTransition = false;
				NextCommandReceived();
			}
		}
	}

	public void QuestionChoose(int choiceIndex, VNQuestion question, bool isFromLoading = false)
	{
		// Applies the chosen choice's consequences; resetting the action lets NextCommandReceived
		// pass its question check.
		GameUtility.ParseAndSetValues(question.choices[choiceIndex].consequences, isFromLoading);
		m_currentAction = VNActions.none;

		if (!isFromLoading)
		{
			// Cached by vnidx so that a saved game can replay this answer.
			m_tempChoiceCache.Add(question.vnidx, choiceIndex);

			Analytics.CustomEvent("choice", new Dictionary<string, object>
			{
				{"chapter", m_currentChapter},
				{"questionidx", question.vnidx},
				{"choice", choiceIndex}
			});
		}

		// "questiondone" is never registered, so this only advances when nothing else is pending.
		TransitionTaskCompleted(new object[] { true, "questiondone" });
	}

	public void QuicktimeResolve(VNQuicktimeEventControl.Status status, VNItem content, bool isFromLoading = false, bool doCompleteTask = true)
	{
		int tempStatus = (int)status;
		// The status is stored as an integer in the player variable named by variable1.
		GameUtility.GetGamePlayer().setPlayerVNVariable(content.variable1, tempStatus, isFromLoading);

		//for logic
		if (tempStatus == ((int)VNQuicktimeEventControl.Status.Completed) &&
			PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty", 0) == 1)
		{
            // A Completed result with the QuickTimeDifficulty pref at 1 also sets "gameData" plus
            // Value to 1, e.g. Value "X" sets "gameDataX".
            GameUtility.GetGamePlayer().setPlayerVNVariable("gameData" + content.Value, 1, isFromLoading);
        }

		if (AchievementManager.CheckAchievementDaredevil() || AchievementManager.CheckAchievementQTE())
		{
			D.Log("Achievement Enter");
			if (m_currentInputMode != VNManagerInputMode.SKIP_MODE)
			{
                Service.Get<SoundService>().PlayOneShot("GameNotificationSFX");
            }
		}

		//register only when normal
		if (!isFromLoading)
		{
			// Live results are cached by vnidx for saving and sent to analytics.
			m_tempChoiceCache.Add(content.vnidx, tempStatus);

			Analytics.CustomEvent("quicktime end result", new Dictionary<string, object>
			{
				{"name", content.Value},
				{"result", tempStatus}
			});
		}

		if (doCompleteTask)
			TransitionTaskCompleted(new object[] { true, "quicktime" });
	}

	/// <summary>
	/// Collects the choice items that follow a question. The loop stops at the first item that is
	/// not a choice, or once the index reaches the last array slot, so the final item is never read
	/// as a choice.
	/// </summary>
	private List<VNQuestion.VNChoice> parseQuestionChoices()
	{
		List<VNQuestion.VNChoice> choices = new List<VNQuestion.VNChoice>();

		m_currentStageIndex++;
		while (true)
		{
			if (m_currentStageIndex >= m_currentStageData.items.Length - 1)
				break;
			VNItem item = m_currentStageData.items[m_currentStageIndex];
			if (item.id != (int)VNActions.choice)
				break;

			VNQuestion.VNChoice choice = new VNQuestion.VNChoice();
			choice.choiceText = item.vntext;
			// Each choice's consequences are its variable1 split on '_'.
			choice.consequences = new List<string>(item.variable1.Split('_'));

			choices.Add(choice);

			m_currentStageIndex++;
		}
		// Steps back one so that handleVNActions' increment lands on the first item after the
		// choices; e.g. question at 10, choices 11–13: the loop stops at 14, this gives 13, and
		// the increment gives 14.
		m_currentStageIndex--;

		return choices;
	}

	/// <summary>
	/// Turns space-separated [i], [/i], [b] and [/b] tokens into rich text tags. Tags must be whole
	/// words, and the output keeps a trailing space; e.g. "a [b] bold [/b] c" becomes "a
	/// &lt;b&gt;bold &lt;/b&gt;c ".
	/// </summary>
	string changeTags(string dialog)
	{
		string output = string.Empty;

		var words = dialog.Split(' ');

		for (int x = 0; x < words.Length; x++)
		{
			if (words[x] == "[i]")
			{
				output += "<i>";
				x++;
			}
			else if (words[x] == "[/i]")
			{
				output += "</i>";
				x++;
			}
			else if (words[x] == "[b]")
			{
				output += "<b>";
				x++;
			}
			else if (words[x] == "[/b]")
			{
				output += "</b>";
				x++;
			}

			if (x < words.Length)
			{
				if (words[x] != "[b]" &&
					words[x] != "[i]" &&
					words[x] != "[/b]" &&
					words[x] != "[/i]")
				{
					output += words[x];
					output += " ";
				}else {
					// With two tags in a row, stepping back lets the loop's increment revisit the
					// second tag.
					x--;
				}
			}
		}
		return output;
	}

	/// <summary>
	/// Started by name so that handleTransitionSkip can stop it by name.
	/// </summary>
	IEnumerator waitFunction(float seconds){
		yield return new WaitForSeconds(seconds);
		waitFinished();
	}

	void waitFinished(){
		TransitionTaskCompleted(new object[] { true, "wait" });
	}

	private enum ConditionType
	{
		And,
		Or,
		None
	}
	/// <summary>
	/// Splits on '&amp;' first and, only when there is none, on '|', so mixed operators are not
	/// combined: "a&amp;b|c" gives parts "a" and "b|c" under And. A single part is checked alone.
	/// </summary>
	void handleCondition(string conditionString)
	{
		string[] conditionParts = conditionString.Split('&');

		ConditionType type = ConditionType.None;

		if (conditionParts.Length <= 1)
		{
			conditionParts = conditionString.Split('|');
			if (conditionParts.Length <= 1)
			{
				type = ConditionType.None;
			}
			else
			{
				type = ConditionType.Or;
			}
		}
		else
		{
			type = ConditionType.And;
		}
		bool condition = false;

		switch (type)
		{
			case ConditionType.And:
				{
					condition = true;
					foreach (var part in conditionParts)
					{
						if (!GameUtility.parseAndCheckCondition(part))
						{
							condition = false;
							break;
						}
					}
				}
				break;
			case ConditionType.Or:
				{
					condition = false;
					foreach (var part in conditionParts)
					{
						if (GameUtility.parseAndCheckCondition(part))
						{
							condition = true;
							break;
						}
					}
				}
				break;
			default:
				if (conditionParts.Length > 0)
				{
					condition = GameUtility.parseAndCheckCondition(conditionParts[0]);
				}
				break;
		}

		conditionLevels.Push(condition);

		bool isCurrent = conditionLevels.Peek();
		D.Log(isCurrent + " " + conditionLevels.Count);
		//Skip to Else if false
		if (!isCurrent)
		{
			// A false result jumps to just before the matching else or conditionend.
			handleConditionSkip();
		}
	}

	/// <summary>
	/// Fades to black, swaps the background, clears text and characters, fades back, then reports
	/// "bgchange" to match the registration made for the item.
	/// </summary>
	IEnumerator fadeBGChange(string BGname, float size)
	{
		TweenFade fadeComponent = Service.Get<PopupService>().FadeComponent;
			
		yield return this.StartTask(fadeComponent.FadeInCoroutine(1f)).UntilDone;
		m_uiManager.BGChange(BGname, size);
		m_uiManager.EmptyText();
		m_uiManager.DestroyAllCharacters();
		yield return this.StartTask(fadeComponent.FadeOutCoroutine(1f)).UntilDone;

		TransitionTaskCompleted(new object[] { true, "bgchange" });

	}

	/// <summary>
	/// Plays the BGM deferred by a changebgm item, at most once.
	/// </summary>
	public void QueueBGM()
	{
		if (m_QueuedBGMToPlayWhenChangeBG != null)
		{
            changeBGM(m_QueuedBGMToPlayWhenChangeBG);
            m_QueuedBGMToPlayWhenChangeBG = null;
        }
    }

    /// <summary>
    /// Loading is ended first because changeState would not leave LOADING_GAME_DATA. The canvas is
    /// shown while the screen is black, and the lock is set after fading back.
    /// </summary>
    public IEnumerator fadeDLCDownloadScreen(string chapterId)
    {
        TweenFade fadeComponent = Service.Get<PopupService>().FadeComponent;
        if (m_currentState == VNManagerState.LOADING_GAME_DATA)
        {
           doneLoadingGameData();
        }
        changeState(VNManagerState.FORCE_TRANSITION);

        yield return this.StartTask(fadeComponent.FadeInCoroutine(1f)).UntilDone;

        dlcDownloader = Service.Get<PopupService>().ShowDLCDownloadCanvas();
        dlcDownloader.Init(int.Parse(chapterId));
        changeInputMode(VNManagerInputMode.NORMAL_MODE);
        changeState(VNManagerState.IDLE);

        yield return this.StartTask(fadeComponent.FadeOutCoroutine(1f)).UntilDone;
        endChapterlock = true;

    }

    /// <summary>
    /// Same sequence as fadeDLCDownloadScreen, but opens the chapter shop popup.
    /// </summary>
    public IEnumerator fadeEndChapterShop(string chapterId)
    {
        TweenFade fadeComponent = Service.Get<PopupService>().FadeComponent;
        if (m_currentState == VNManagerState.LOADING_GAME_DATA)
        {
            doneLoadingGameData();
        }
        changeState(VNManagerState.FORCE_TRANSITION);

        yield return this.StartTask(fadeComponent.FadeInCoroutine(1f)).UntilDone;

        m_uiManager.EndChapterShopPopup(chapterId);
        changeInputMode(VNManagerInputMode.NORMAL_MODE);
        changeState(VNManagerState.IDLE);

        yield return this.StartTask(fadeComponent.FadeOutCoroutine(1f)).UntilDone;
        endChapterlock = true;
    }
    /// <summary>
    /// Init passes doFadeOut false, and instant skip never fades. While loading, the first item
    /// starts a replay that recurses up to the saved line before the fade out ends the load.
    /// Without a title, the first item starts (unless a load is pending) and input is held during
    /// the fade out; a titled stage waits for the title popup instead.
    /// </summary>
    public IEnumerator fadeChangeChapter(bool doFadeOut = true, bool doneLoading = false)
	{
		changeState(VNManagerState.FORCE_TRANSITION);
		TweenFade fadeComponent = Service.Get<PopupService>().FadeComponent;
		if (doFadeOut && m_currentState != VNManagerState.INSTANT_SKIP)
		{
			yield return this.StartTask(fadeComponent.FadeInCoroutine(1f)).UntilDone;
		}

		bool StageHaveTitle = ChangeChapterCore();

		if (m_currentState == VNManagerState.LOADING_GAME_DATA)
		{
            
            //Dont End when only loading 
            NextCommandReceived(doneLoading);
			yield return this.StartTask(fadeComponent.FadeOutCoroutine(1f)).UntilDone;
			doneLoadingGameData();

		}
		else if (!StageHaveTitle)			
		{
			changeState(VNManagerState.IDLE);
            if (!GameUtility.GetGamePlayer().isLoadGame)
            {
                NextCommandReceived();
            }
			changeState(VNManagerState.FORCE_TRANSITION);

			yield return this.StartTask(fadeComponent.FadeOutCoroutine(1f)).UntilDone;
			changeState(VNManagerState.IDLE);
		}
	}

	/// <summary>
	/// Frees the previous stage, adds a chapter marker to the backlog, caches VN variables, then
	/// loads m_nextStageValue and returns whether it showed a title.
	/// </summary>
	public bool ChangeChapterCore()
	{
		freePreviousChapterAssets();
		AddLineToBacklogData(new VNBackLogData(VNBackLogData.Type.ChangeChapter, string.Empty, string.Empty, string.Empty, string.Empty));
		GameUtility.GetGamePlayer().cacheVNVariables();

		//Will trigger Title and Transition
		bool StageHaveTitle = loadStage(m_nextStageValue);

		if (m_currentState != VNManagerState.LOADING_GAME_DATA)
		{
			m_tempChoiceCache.Clear();
		}


		if (m_currentState == VNManagerState.INSTANT_SKIP)
		{
			instantSkipChapterCounter++;
			// Instant skip stops once m_currentChapter reaches 247 or after more than 10 chapter
			// loads: the counter starts at 0, so the 11th load ends it.
			if (m_currentChapter >= 247 || instantSkipChapterCounter > 10)
			{
				doneInstantSkip();
			}

			// Keeps the instant skip chain running into the new stage.
			NextCommandReceived();

		}

		return StageHaveTitle;

	}

	void freePreviousChapterAssets()
	{

		m_uiManager.DestroyAllCharacters();
		m_uiManager.DestroyBackground();
		m_uiManager.DestroyPopupContent();
		m_uiManager.DestroyQuestionCanvas();
		m_uiManager.DestroyChapterShopPopup();
		m_uiManager.EmptyText();

		// Restarts the item index and, below, drops pending transition registrations, so no stale
		// hold carries into the new stage.
		m_currentStageIndex = 0;

		Service.Get<SoundService>().clear();

		m_forceTransitionAction.Clear();

		Service.Get<AssetService>().UnloadUnusedAssetsFromResource(true);
	}

	private void AddLineToBacklogData(VNBackLogData data)
	{
		if (m_dialogDict.Count >= VNBacklogText.MAX_BACKLOG_LINES)
		{
			// Trims from the front; e.g. with a maximum of 100 and 100 entries, |100 − 101| = 1 is
			// removed, so the count returns to 100 after the add.
			m_dialogDict.RemoveRange(0, Mathf.Abs(m_dialogDict.Count - (VNBacklogText.MAX_BACKLOG_LINES+1)));
		}
		m_dialogDict.Add(data);
	}

	/// <summary>
	/// Scans forward past nested condition blocks and stops one item before the matching else or
	/// conditionend, so the caller's increment lands on it. Running off the end leaves the index at
	/// the item count, which leads to the next chapter.
	/// </summary>
	void handleConditionSkip()
	{
		Stack<bool> skiplvl = new Stack<bool>();

		while (true)
		{
			m_currentStageIndex++;

			if (m_currentStageIndex >= m_currentStageData.items.Length)
				break;
			VNItem item = m_currentStageData.items[m_currentStageIndex];


			if (item.id == (int)VNActions.condition)
			{
				// Nested conditions are counted here; an else inside a nested block is passed
				// over, and only its conditionend pops.
				skiplvl.Push(true);
			}
			else if (item.id == (int)VNActions.@else)
			{
				if (skiplvl.Count == 0)
				{
					m_currentStageIndex--;
					break;
				}
			}
			else if (item.id == (int)VNActions.conditionend)
			{
				if (skiplvl.Count == 0)
				{
					m_currentStageIndex--;
					break;
				}
				else
					skiplvl.Pop();
			}

		}
	}

	void changeBGM(string name)
	{
		// Wraps a bare name in a VNItem so that both overloads share the same logic.
		VNItem bgm = new VNItem();
		bgm.Value = name;
		changeBGM(bgm);
	}

    void changeBGM(VNItem bgmItem)
	{
		bool bgmActive = true;
		// The name "None" stops the music and clears the cached BGM.
		if(bgmItem.Value == "None") {
			bgmActive = false;
		}

		if (!isInSkipStates() && m_currentInputMode != VNManagerInputMode.SKIP_MODE)
		{
			if(bgmActive)
				Service.Get<SoundService>().playBGM(bgmItem.Value);
			else
				Service.Get<SoundService>().stopBGM();
		}
		// The cache is updated even while skipping, so the right track resumes afterwards.
		if(bgmActive) m_skipModeCache.changeBGM(bgmItem);
		else m_skipModeCache.changeBGM(null);
	}

	//SAVELOAD
	public Dictionary<string, object> ToDict()
	{
		// Saves the vnidx of the last handled line, the chapter, and the choices as "key_value_"
		// pairs; e.g. {12:1, 30:2} gives "12_1_30_2_".
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("currentIndexValue", m_currentStageLineIndex);
		dictionary.Add("currentChapter", m_currentChapter);
		string tempChoices = string.Empty;
		foreach (KeyValuePair<int, int> val in m_tempChoiceCache)
		{
			tempChoices += val.Key + "_" + val.Value + "_";
		}
		dictionary.Add("tempChoices", tempChoices);

		return dictionary;
	}

	public void FromDict(DictionaryExtended info)
	{
		this.m_loadingDataTargetIndex = info.Get<int>("currentIndexValue");
		m_tempChoiceCache.Clear();
		// The trailing '_' leaves an empty last part, which the i + 1 bound skips: "12_1_30_2_"
		// splits into 5 parts and pairs are read at 0 and 2.
		var choiceParts = info.Get<string>("tempChoices").Split('_');
		for (int i = 0; i + 1 < choiceParts.Length; i+=2)
		{
			m_tempChoiceCache.Add(int.Parse(choiceParts[i]), int.Parse(choiceParts[i+1]));
		}


		//directly change state
		changeState(VNManagerState.LOADING_GAME_DATA);
		Init(info.Get<int>("currentChapter"));
	}

	void Update()
	{


		//Increment When is idle
		if (m_currentInputMode == VNManagerInputMode.AUTO_MODE)
		{
			if (m_currentState == VNManagerState.IDLE)
			{
				m_idleTime += Time.deltaTime;
			}
			else
			{
				m_idleTime = 0.0f;
			}
		}

		// Grows every frame in every state; only say items reset it.
		m_autoSaveTimer += Time.deltaTime;
		updateControls();
	}

	public void updateControls()
	{
		// No input is handled in skip states.
		if (isInSkipStates()) return;


		//Cancel Skip Mode For Every other input that is not auto or skip
		float scrollWheel = Input.GetAxis("Mouse ScrollWheel");
		if (m_currentInputMode == VNManagerInputMode.AUTO_MODE || m_currentInputMode == VNManagerInputMode.SKIP_MODE)
		{
			// Any key or mouse button press, or any scroll, cancels auto and skip mode.
			if (Input.anyKeyDown || scrollWheel != 0)
			{
				changeInputMode(VNManagerInputMode.NORMAL_MODE);
			}
		}


		//if not in a transition state, idle, free to move around... else dont accept anything
		if (m_currentState != VNManagerState.IDLE && m_currentState != VNManagerState.TRANSITION) return;

		// Escape opens the exit popup when none is open and closes any open popup otherwise; both
		// need IDLE or TRANSITION and no DLC downloader.
		if (Input.GetKeyDown(KeyCode.Escape) && m_uiManager.m_currentPopupScreen == VNUIManager.VNPopupScreen.NONE && dlcDownloader == null)
		{

			ChangePopup(VNUIManager.VNPopupScreen.EXIT_GAME);
			return;
		}
		//Get Out Of Escape Menu
		if (Input.GetKeyDown(KeyCode.Escape) && m_uiManager.m_currentPopupScreen != VNUIManager.VNPopupScreen.NONE && dlcDownloader == null)
		{
			ChangePopup(VNUIManager.VNPopupScreen.NONE);
			return;
		}
	}

	void LoadGame()
	{
		// Restores the cached VN variables before FromDict replays the saved chapter.
		DictionaryExtended gameStateInfo = new DictionaryExtended(GameUtility.GetGamePlayer().getVNState());
		GameUtility.GetGamePlayer().useCachedVNVariables();

		this.FromDict(gameStateInfo);
	}

	//OPEN ESCAPE MENU
	public void ChangePopup(VNUIManager.VNPopupScreen popup)
	{
		m_uiManager.changePopupScreen(popup);
	}

	/// <summary>
	/// Sets the flag and shows the sidebar marker for a new relationship.
	/// </summary>
	public void NewRelationshipFound()
	{
		m_NewRelationshipFound = true;
		vnSideBarScript.NewRelationshipTextObject.SetActive(true);
	}

	public void NewJournalFound()
	{
		m_NewJournalFound = true;
		vnSideBarScript.NewJournalTextObject.SetActive(true);
    }

    /// <summary>
    /// The two states in which items run without presentation and advance by themselves.
    /// </summary>
    bool isInSkipStates()
    {
        return m_currentState == VNManagerState.LOADING_GAME_DATA || m_currentState == VNManagerState.INSTANT_SKIP;
    }

	/// <summary>
	/// Values match item ids in the stage XML. Their names, via ToString, are also the keys
	/// registered in m_forceTransitionAction.
	/// </summary>
	private enum VNActions
	{
		none = 0,
		say = 1,
		charadd = 2,
		question = 3,
		choice = 4,
		condition = 5,
		@else = 6,
		conditionend = 7,
		gotochapter = 8,
		charmove = 9,
		chardel = 10,
		bgchange = 11,
		fadeout = 12,
		fadein = 13,
		wait = 14,
		playsound = 15,
		changebgm = 16,
		playsoundloop = 17,
		stopsoundloop = 18,
		charscale = 19,
		charemote = 20,
		portraitchange = 21,
		bgmove = 22,
		bgscale = 23,
		quicktime = 24,
		bgaction = 25,
		gameover = 26,
		checkpoint = 27,
		camerashake = 28,
		galleryunlock = 29,
		achievement = 30,
		addphonecall = 31,
		removephonecall = 32,
		playeffects = 33,
		unlockjournal = 34,
		playvoice = 35,
		unlockbranchtreenode = 36,
		setvariable = 37,
		charanim = 38,
		showgamenotification = 39,
		chardirection = 40,
		charchangearm = 41,
		charchangepose = 42,
		addfocusobject = 43,
		removefocusobject = 44,
		unlockending = 45,
		unlockrelationship = 46,
		eyeanim = 47,
		showingametitle = 48
	}

	/// <summary>
	/// END_MODE blocks changeInputMode unless it is forced.
	/// </summary>
	public enum VNManagerInputMode
	{
		NORMAL_MODE = 0,
		SKIP_MODE = 1,
		AUTO_MODE = 2,
		END_MODE = 3
	}

	private enum VNManagerState
	{
		IDLE = 0,
		TRANSITION = 1,
		FORCE_TRANSITION = 2,
		LOADING_GAME_DATA = 3,
		INSTANT_SKIP = 4
	}

	/// <summary>
	/// Ordered by narration length; the say handling picks one and AutoNextMode turns it into a
	/// delay.
	/// </summary>
	private enum VNSayType
	{
		NotSay = 0,
		NormalTalk = 1,
		NarrationTalkBarely = 2,
		NarrationTalkTiny = 3,
		NarrationTalkSmall = 4,
		NarrationTalk = 5,
		NarrationTalkLong = 6,
		NarrationTalkSuperLong = 7
	}
}
