/*
 * Runs the start menu scene: it boots game services once per process, shows the splash and an
 * optional DLC download screen, starts music and in-app purchases when loading ends, and plays a
 * random scare animation before a new game. Awake defers Init to the CacheDesktopSize coroutine,
 * and Init ends in Configure, whose LoadGame sets m_isLoadingDone. Update waits for both
 * m_isLoadingDone and m_onSplashDone, then runs its one-time setup. The static ServicesLoaded flag
 * survives scene reloads, so returning here skips Init and marks both flags done directly.
 */
using ObriTro;
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using UnityEngine.Analytics;
using Firebase.Messaging;
using System.Collections.Generic;
using Spine;
using JsonFx.Json;


public class SceneStarter : MonoBehaviour
{

	bool _showFBLogin = false;
	bool _userInitiatedSignIn = false;

	float m_targetProgress;
	MultiDownloader m_downloader;
	int m_downloadTaskCnt = 0;
	int m_retryCount = 0;
	bool m_isConnectSuccess = true;

	SkeletonAnimation m_mainSkeleton;

	/// <summary>
	/// Set by LoadGame after the database check; with m_onSplashDone it gates the one-time setup
	/// and the Escape handling in Update.
	/// </summary>
	public bool m_isLoadingDone = false;
	public bool m_onSplashDone = false;
	/// <summary>
	/// Guards Update so the IAP or DLC start, button refresh, music and banner run once per scene
	/// instance.
	/// </summary>
	bool m_isBGMInitialized;

	public bool m_isWholeImageOn;

	private ServerService m_gamestate;

	public static ScreenResolutionSize DesktopSize;

	public static SceneStarter Instance;

	/// <summary>
	/// Cleared when the scene is re-entered after services loaded, so the promo banner can appear
	/// only on the first visit per process.
	/// </summary>
	bool showBanner = true;

	//DLC
	DLCDownloader dlcDownloader;

	#region Gimmicks
	[SerializeField]
	private GameObject[] m_GimmickObjects;
	[SerializeField]
	private GameObject m_CrossObject;
	[SerializeField]
	public MainMenuController mainMenuController;
	[SerializeField]
	private Gimmicks m_CurrentGimmick;
	/// <summary>
	/// Values index m_GimmickObjects, so the inspector array must keep this order; GimmicksCount
	/// counts the real gimmicks and serves as the exclusive upper bound of the random pick.
	/// </summary>
	private enum Gimmicks
	{
		GlassBreak,
		GhostGlitch,
		FallingCross,
		RunningCat,
		HangingCharlotte,
		GimmicksCount
	}

	/// <summary>
	/// Static so it outlives this component: set in Init and checked by Awake and CacheDesktopSize
	/// so service setup runs once.
	/// </summary>
	public static bool ServicesLoaded = false;
	/// <summary>
	/// Tracks whether Escape opened the quit prompt, so the next Escape closes it instead of
	/// opening another.
	/// </summary>
	private bool onExitScreen = false;

	#endregion
	[SerializeField]
	private GameObject m_extraCanvas;
	[SerializeField]
	private GameObject m_galleryCanvas;

	public void ShowGalleryCanvas() {

		m_galleryCanvas.SetActive (true);
	}

	public void ShowExtrasCanvas() {
		
		m_extraCanvas.SetActive (true);
	}


	#region DLC
	/// <summary>
	/// Paired with OnDisable so a disabled or destroyed starter is no longer called when the DLC
	/// screen closes.
	/// </summary>
	void OnEnable() {
		DLCDownloader.OnClose += ShowPromotionalBanner;
	}


	void OnDisable() {
		DLCDownloader.OnClose -= ShowPromotionalBanner;
	}

	#endregion




	#region INITIALIZATION

	/// <summary>
	///
	/// Unity Methods
	///
	/// </summary>
	void Awake()
	{
		Instance = this;

		// Scene re-entry: services, data and splash already ran, so loading and splash are marked
		// done for Update and Init is skipped.
		if(ServicesLoaded == true) {
			m_isLoadingDone = true;
			m_onSplashDone = true;
			showBanner = false;

			return;
		}

		mainMenuController.SpecialBlackCover.SetActive(true);

		StartCoroutine(CacheDesktopSize());
	}

	void Init()
	{
		InitAssetBundles();

		// Init PlayerPrefs data
		InitPlayerPrefs();

		GameUtility.InitializeGameServices();

		// Set here, before the remaining steps, so any later Awake of this scene skips Init.
		ServicesLoaded =  true;

		GameLoader.Instance.LoadGameStateDatas();

		Service.Get<PopupService>().ShowSplashScreenCanvas(this);

		InitializeGame();

		// A null playerKey opens the DLC download screen; Update then calls its Init instead of
		// starting IAP and leaves the banner to the OnClose event.
		if(GameUtility.GetGameData().playerKey == null) {
			dlcDownloader = Service.Get<PopupService>().ShowDLCDownloadCanvas();
		}

		AnalyticsManager.Init();
		SetScreenOrientation();
		// InitPlayerPrefs has just stored 0 under DebugInfo, so this passes false.
		Service.Get<PopupService>().ShowDebugInfo(PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "DebugInfo") == 1);

		Configure();
	}


	void Start()
	{
		foreach(GameObject go in m_GimmickObjects)
			go.SetActive(false);

		// Unity's integer Random.Range excludes the max, so this picks 0 to 4, one per real
		// gimmick.
		m_CurrentGimmick = (Gimmicks)UnityEngine.Random.Range(0, (int)Gimmicks.GimmicksCount);

		InitFirebase();
		if (mainMenuController != null && mainMenuController.SoundToggle!= null)
			mainMenuController.SoundToggle.isOn = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "Mute") == 0;
	}

	public void Quit()
	{

	}

	#endregion

	#region LOCALIZATION
	/// <summary>
	/// 
	/// Localization Methods
	/// 
	/// </summary>


	private void InitLocalizedText()
	{
	}
	#endregion

	#region FIREBASE

	private void InitFirebase()
	{
		// These are static events; OnDestroy removes both handlers so a destroyed starter is not
		// called.
		FirebaseMessaging.TokenReceived += OnTokenReceived;
		FirebaseMessaging.MessageReceived += OnMessageReceived;
	}

	public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
	{
		UnityEngine.Debug.Log("Received Registration Token: " + token.Token);
	}

	public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
	{
		// A data-only message has no notification part.
		UnityEngine.Debug.Log("Received a new message: " + (e.Message.Notification != null ? e.Message.Notification.Body : "") + " from: " + e.Message.From);
	}

	void OnDestroy()
	{
		FirebaseMessaging.TokenReceived -= OnTokenReceived;
		FirebaseMessaging.MessageReceived -= OnMessageReceived;
	}

	#endregion

	#region CONFIGURATION

	/// <summary>
	///
	/// Configuration Methods
	///
	/// </summary>
	private void Configure()
	{
		Service.Get<SqlText>().LoadLanguageSetting();

		Debug.Log("StartScene Configure() called");

		Service.Get<SqlText>().ConfigureDb(GameConstants.SQLITE_DB_FILE_NAME);

		try
		{
			// Probes the database with a known text key; on a SqliteException the file in
			// persistentDataPath is deleted and ConfigureDb runs again.
			Service.Get<SqlText>().CheckDBConnection(LocalizationConstant.START_TEXT);
		}
		catch (Mono.Data.Sqlite.SqliteException excep)
		{
			D.Warn("Sqlite Exception catched " + excep.Message);
			string dbFile = Path.Combine(Application.persistentDataPath, GameConstants.SQLITE_DB_FILE_NAME);
			File.Delete(dbFile);
			Service.Get<SqlText>().ConfigureDb(GameConstants.SQLITE_DB_FILE_NAME);
		}

		// On this path m_isLoadingDone becomes true only after the database check.
		LoadGame();
	}

	private void InitializeGame()
	{
		HttpTask.security_salt = "<security-salt>";
		HttpTask.e_token = "<encryption-key>";
		HttpTask.e_iv = "<encryption-iv>";
		GameLoader.Instance.Configure();

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		//Ensure that ServerStateData has a publisher id
		GameUtility.GetGameStateManager().m_GB_DEFAULT.publisher_id = "JP";
	}

	private void LoadGame()
	{
		m_isLoadingDone = true;
		Service.Get<SoundService>().LoadSoundSettings();
	}
	#endregion

	#region ASSETBINDLE
	/// <summary>
	/// 
	/// AssetBundle Methods
	/// 
	/// </summary>
	void InitAssetBundles()
	{
		Service.Get<AssetService>().LoadAndGetBundle(AssetBundleConstants.BG_CG_SHARED);
	}

	#endregion

	IEnumerator CacheDesktopSize() {

		// Waits one frame so Init runs after every Awake and Start in the scene, then keeps the
		// desktop size the options screen offers resolutions up to.
		yield return new WaitForEndOfFrame();
		DesktopSize = new ScreenResolutionSize(Screen.currentResolution.width, Screen.currentResolution.height, -1);
		if (ServicesLoaded == false) {
			Init();
		}
		else {
			
			m_onSplashDone = true;
			m_isLoadingDone = true;
		}

		mainMenuController.SpecialBlackCover.SetActive(false);
	}

	#region PLAYERPREFS DATA

	/// <summary>
	/// 
	/// PlayerPrefs Methods
	/// 
	/// </summary>
	void InitPlayerPrefs()
	{
		// Defaults below are written only when a key is missing, so player choices survive
		// relaunches.
		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "TextSpeed"))
		{
			PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "TextSpeed", 0.5f);
		}

		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "TextSpeedValue"))
		{
			PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "TextSpeedValue", 0.01f);
		}

		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "BGMVolume"))
		{
			PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "BGMVolume", 0.5f);
		}

		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "SoundVolume"))
		{
			PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "SoundVolume", .6f);
		}

		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "SkipQuickTime"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipQuickTime", 0);
		}

		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "QualityLevels"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "QualityLevels", 5);
		}

		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "SkipText"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipText", 0);
		}

		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "SkipMode"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipMode", 0);
		}

		// Written on every launch, so SkipText starts as 1 and SkipMode, SkipQuickTime and
		// DebugInfo as 0.
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipText", 1);
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipMode", 0);
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipQuickTime", 0);
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipQuickTime", 0);

		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "DebugInfo", 0);


		// FirstStart is 1 only on the launch that creates the key and 0 on every later one;
		// ShowPromotionalBanner shows the banner only when it is 0.
		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "FirstStart"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "FirstStart", 1);
		}else{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "FirstStart", 0);
		}


		QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "QualityLevels"));

		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "RunInBackground"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "RunInBackground", 0);
		}

		QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "QualityLevels"));
		if (PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "RunInBackground") == 0)
		{
			Application.runInBackground = false;
		}
		else
		{
			Application.runInBackground = true;
		}

		//Sounds Settings
		for (int i = 0; i < (int)VolumeName.Max; i++)
		{
			// Builds keys such as the prefs version prefix plus "VolumeName_Voice"; Voice defaults
			// to 0.7 and every other channel to 1.
			string key = GameData.PLAYER_PREFS_VERSION + "VolumeName_" + Enum.GetName(typeof(VolumeName), i);
			if (!PlayerPrefs.HasKey(key))
			{
				if (i == (int)VolumeName.Voice)
				{
					PlayerPrefs.SetFloat(key, 0.7f);
				}
				else
				{
					PlayerPrefs.SetFloat(key, 1f);
				}
			}
		}
	}




	private void SetScreenOrientation() {

		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToLandscapeLeft = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
	}
	#endregion

	/// <summary>
	/// 
	/// START SCENE FUNCTIONALITY
	/// 
	/// </summary>

	public void StartGame()
	{
		// Blocks menu input, which also stops Update's Escape handling, while the gimmick plays.
		DisableButtons();

		Analytics.CustomEvent("startgame", new Dictionary<string, object>());

		Service.Get<SoundService>().stopBGM();

		// The very first new game always shows GhostGlitch instead of the random pick.
		if(!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "FirstNewGame")) {
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "FirstNewGame", 1);
			m_CurrentGimmick = Gimmicks.GhostGlitch;
		}


		//Check for Don't Blink Achievement
		if(!GameUtility.GetGameData().isAchivementUnlocked("5")) {
			// Records each gimmick seen until achievement "5" is unlocked.
			int gimmickIndex = (int)m_CurrentGimmick;
			if(!GameUtility.GetGameData().isGimmickEncountered(gimmickIndex.ToString())) {
				GameUtility.GetGameData().SetGimmickEncountered(gimmickIndex.ToString());
				Debug.LogError("New Gimmick Encountered!");
			}

			// Claims once the encountered count reaches the gimmick array length minus one; with
			// five objects that is four distinct gimmicks.
			if(GameUtility.GetGameData().GetGimmicksDict.Count >= m_GimmickObjects.Length-1) {
				GameUtility.GetGameData().setAchivementClaimed("5");

				Service.Get<SoundService>().PlayOneShot("GameNotificationSFX");

				VNToastScript.m_VNToastController.InitiateNewNotification("Achievement Unlocked: Don’t Blink", "GameNotification/Circle_Achievement", 4f);
				Debug.Log("Achievement Unlocked: Don’t Blink");
			}
		}

		// GimmickSFX later reads m_CurrentGimmick, so the gimmick started here must be that field.
		InitiateGimmick(m_CurrentGimmick);

	}

	private void PlayGhostSound() {
		Service.Get<SoundService>().PlayOneShot("GhostFlapOnWindow");
	}

	/// <summary>
	/// Matches the Spine AnimationState end-event signature so it can be attached to a gimmick
	/// animation; ForceStartNewGame passes null and 0.
	/// </summary>
	private void StartNewGame(Spine.AnimationState state, int trackIndex) {
		GameLoader.Instance.LoadGame(99999);
		GameUtility.GetGamePlayer().isLoadGame = false;
		InitializeRelationshipVariables();
		Service.Get<SceneService>().VNSceneScreen(true);
	}


	private void InitializeRelationshipVariables()
	{
		foreach (VNRelationshipStatus relationship in GameUtility.GetRelationshipData().relationshipstatus)
		{
			GameUtility.GetGamePlayer().setPlayerVNVariable(relationship.variable, relationship.initialvalue, true);
		}
	}

	public void Exit()
	{
		string message = "Are you sure you want to quit?";
		Service.Get<PopupService>().ShowConfirmationCanvas(message, ForceExit);
	}

	private void ForceExit(object[] param)
	{
		Application.Quit();
	}

	private void DisableButtons()
	{
		mainMenuController.Interactable = false;
	}

	public void EnableButtons()
	{
		//Hide/Show Buttons
		string data = null;
		// Continue is disabled when there is no game data or no autosave slot data; this method
		// never enables it.
		if(GameUtility.GetGameData() != null)
			data = GameUtility.GetGameData().getSaveData(GameConstants.GAME_AUTOSAVE_SAVE_SLOT);

		if(data == null) {
			mainMenuController.ContinueButton.interactable = false;
		}
	}

	public void ShowPopup(StatusCode code)
	{
		Debug.Log("StartScene ShowPopup called and Error code is " + code);
		switch (code)
		{
			case StatusCode.PLAYING_FROM_OTHER_DEVICE:
				break;
			case StatusCode.SOCIAL_ALREADY_BOUND:
				break;
			case StatusCode.FORCE_UPDATE:
				break;
			case StatusCode.GAME_STATE_RESET:
				break;
		}
	}

	public void OnAndroidBackClicked()
	{
	}

	#region INPUT
	void Update()
	{
		// Runs once after loading and splash both finish; the DLC screen, when present, takes the
		// place of IAP initialization and the immediate banner.
		if (m_onSplashDone == true && !m_isBGMInitialized && m_isLoadingDone == true)
		{
			if(dlcDownloader != null) {
				dlcDownloader.Init(1);
			}else{
				Service.Get<IAPService>().Initialize();
			}
			EnableButtons();
			Service.Get<SoundService>().playBGM("LetterMainTheme", 1F, 1F, 128);
			m_isBGMInitialized = true;
			if(dlcDownloader == null) {
				ShowPromotionalBanner();
			}
		}

		// Escape is ignored while the DLC screen is open or buttons are disabled; otherwise it
		// alternates between opening the quit prompt and closing the top popup.
		if (m_onSplashDone == true && m_isLoadingDone == true  && Input.GetKeyDown(KeyCode.Escape) && mainMenuController.Interactable && dlcDownloader == null)
		{
			if (!onExitScreen)
			{
				Exit();
				onExitScreen = true;
			}
			else
			{
				Service.Get<PopupService>().CloseTopestPopup();
				onExitScreen = false;
			}
		}


	}
	#endregion
	/// <summary>
	/// Also bound to DLCDownloader.OnClose, hence the params signature.
	/// </summary>
	void ShowPromotionalBanner(params object[] param) {

		if(GameUtility.GetGameData().discountTimer != null && !GameUtility.GetGameData().isDLCUnlocked("2")) {
			float discountTimer = float.Parse(GameUtility.GetGameData().DiscountTimer);
			float currentTimestamp = (float)(System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

			// The shop notice shows during the 86400 seconds, one day, from the discount
			// timestamp; for a timestamp of 1000 it shows from 1000 up to but not including 87400.
			if(currentTimestamp < (discountTimer + 86400) && currentTimestamp >= (discountTimer)) {
				if(mainMenuController.ShopNotification != null && mainMenuController.ShopNotification != null) {
					mainMenuController.ShopNotification.SetActive(true);
				}
			}

			if (PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "FirstStart") == 0) {
				StartCoroutine(ShowPromoBannerCoroutine());
			}
		}
	}

	IEnumerator ShowPromoBannerCoroutine() {
		// Polls each frame until IAPService.IsInitialized returns true before the banner may
		// appear.
		while(!Service.Get<IAPService>().IsInitialized()) {
			yield return null;
		}

		if(showBanner && mainMenuController.Banner != null) {
			mainMenuController.Banner.SetActive(true);
		}
	}

	private void InitiateGimmick(Gimmicks _WhichGimmick)
	{
		// Casts the enum to index m_GimmickObjects, so the array needs an entry for every value
		// used.
		GameObject activeGimmick = m_GimmickObjects[(int)_WhichGimmick];
		activeGimmick.SetActive(true);


		
		switch (_WhichGimmick)
		{
		case Gimmicks.GlassBreak:
			// The Spine end event starts the new game; RunningCat leaves this to its own script
			// and HangingCharlotte to a timed ForceStartNewGame.
			activeGimmick.GetComponent<SkeletonAnimation>().state.End += StartNewGame;
			// Invoke finds methods by name, so renaming GimmickSFX or ForceStartNewGame breaks
			// these calls without a compile error.
			Invoke ("GimmickSFX", 0.565f);
			break;
		case Gimmicks.GhostGlitch:
			activeGimmick.GetComponent<SkeletonAnimation>().state.End += StartNewGame;
			Invoke ("GimmickSFX", 0.010f);
			break;
		case Gimmicks.FallingCross:
			activeGimmick.GetComponent<SkeletonAnimation>().state.End += StartNewGame;
			m_CrossObject.SetActive(false);
			Invoke ("GimmickSFX", 1.2f);
			break;
		case Gimmicks.RunningCat:
			activeGimmick.GetComponent<RunningCatScript>().InitiateCat();
			break;
		case Gimmicks.HangingCharlotte:
			Invoke ("GimmickSFX", 0.1f);
			// HangingCharlotte attaches no end event here, so the game starts after a fixed three
			// seconds.
			Invoke ("ForceStartNewGame", 3f);
			break;
		}
	}

	private void GimmickSFX() {

		switch (m_CurrentGimmick)
		{
		case Gimmicks.GlassBreak:
			Service.Get<SoundService>().PlayOneShot("GimmickGlassSFX");
			break;
		case Gimmicks.GhostGlitch:
			Service.Get<SoundService>().PlayOneShot("GimmickGhostGlitchSFX");
			break;
		case Gimmicks.FallingCross:
			Service.Get<SoundService>().PlayOneShot("GimmickWoodSFX");
			break;
		case Gimmicks.HangingCharlotte:
			Service.Get<SoundService>().PlayOneShot("WindSwooshSFX");
			break;
		}
	}

	public void ForceStartNewGame()
	{
		StartNewGame(null, 0);
	}
}
