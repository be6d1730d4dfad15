/*
 * Opens and stacks the game's UI popups and holds a few persistent overlays. Most Show methods
 * call CreateUiLayer, which loads a prefab by name from an asset bundle, instantiates it, gives
 * its canvas a sorting order from one of two counters and pushes it on m_popupStack; the caller
 * then fetches a script from the new object and calls its Init. CloseTopestPopup and
 * CloseAllPopups pop and destroy in last-in, first-out order and lower the layer counter. The fade
 * screen, debug overlay and transition block are loaded from the Persistent resources on first use
 * and reused, and the polling indicator is driven by a counter.
 */
using UnityEngine;
using System.Collections.Generic;
using ObriTro;

public class PopupService : CSingleton {
    //A stack to store all active popups.
    Stack<GameObject> m_popupStack = new Stack<GameObject>();

    private GameObject m_pollingObject = null;
    private GameObject m_blockingObject = null;
    private GameObject m_fadeObject = null;
	private GameObject m_forceTransitionBlock = null;
    private GameObject m_DebugInfoObject = null;

	public GameObject FadeObject {
		get {
			if (m_fadeObject == null) {
				// Created on first access; if that instance is destroyed, Unity's null check makes
				// the next access create a new one.
				m_fadeObject = Instantiate(Service.Get<AssetService>().LoadFromResource("Persistent", "Fade")) as GameObject;
			}
			return m_fadeObject;
		}
	}

	private TweenFade m_fadeComponent;
	public TweenFade FadeComponent {
		get {
			if (m_fadeComponent == null) {
				// Taken from FadeObject, so reading this property also creates the fade object
				// when needed.
				m_fadeComponent = FadeObject.GetComponent<TweenFade> ();
			}
			return m_fadeComponent;
		}
	}

    int m_showPollingCount = 0;

    /// <summary>
    /// LayerManagement information
    /// </summary>
    int m_currentLayer = 0;
    /// <summary>
    /// Above-everything popups count up from this value, so the first gets sorting order 1002 and
    /// sits above normal popups, which count up from 1.
    /// </summary>
    int m_currentAboveEverythingDepth = 1001;
    Dictionary<string, GameObject> m_layerMap = new Dictionary<string, GameObject>();

	private VNToastScript m_toastObject;

	public VNToastScript ToastObject{
		get{
			// Read from the static controller on every access rather than cached, so it follows
			// whatever VNToastScript.m_VNToastController currently holds.
			m_toastObject = VNToastScript.m_VNToastController;
			return m_toastObject;
		}
	}

	public bool IsBlocking {
        get {
            return m_blockingObject != null && m_blockingObject.activeSelf;
        }
    }

    public GameObject Polling {
        get {
            return m_pollingObject;
        }
    }

    public bool IsPolling {
        get {
            return m_showPollingCount > 0;
        }
    }

	private GameObject m_IAPProcessScreen;

	public void ShowDebugInfo(bool isShow){

		// The overlay is instantiated once and afterwards only toggled active or inactive.
		if (m_DebugInfoObject == null) {
			m_DebugInfoObject = Instantiate(Service.Get<AssetService>().LoadFromResource("Persistent", "DebugInfo")) as GameObject;
		}

		if(isShow)
		{
			m_DebugInfoObject.SetActive(true);
		}
		else
		{
			m_DebugInfoObject.SetActive(false);
		}
	}
    public void ShowToast(string text, string imagePath, float duration)
    {
		// Depends on ToastObject returning a live controller; text, image path and duration are
		// passed through unchanged.
		ToastObject.InitiateNewNotification (text, imagePath, duration);
    }
	public GameObject ForceTransitionBlock {
		get {
			if (m_forceTransitionBlock == null) {
				m_forceTransitionBlock = Instantiate(Service.Get<AssetService>().LoadFromResource("Persistent", "ForceTransitionBlock")) as GameObject;
			}
			return m_forceTransitionBlock;
		}
	}

	public GameObject ShowErrorPopup(string title, string message, GameErrorType errorType = GameErrorType.OtherErrors, string buttonName = "", BELRENEXAction action = null, bool aboveEverything = false)
	{
		return CreateUiLayer ("General_InfoPopup", aboveEverything);
	}
		
	public GameObject ShowGeneralInfoPopup(string title, string message, string buttonLabelName = "", bool aboveEverything = false, BELRENEXAction action = null, bool useLabelTextAsKey = false)
	{
		return CreateUiLayer("General_InfoPopup", aboveEverything);
	}

    public void ShowPolling()
    {
        // Each call raises the count that IsPolling reports; the indicator is activated only if it
        // exists and is currently hidden.
        m_showPollingCount++;
        if (m_showPollingCount > 0 && m_pollingObject != null && !m_pollingObject.activeSelf) {
            m_pollingObject.SetActive(true);
        }

    }

	public void ForceTransitionBlocking(bool isEnabled)
	{
		ForceTransitionBlock.SetActive (isEnabled);
	}

	public void FadeOut(float fadingTime = 1f, BELRENEXAction callback = null){

		// FadeIn and FadeOut share one TweenFade, so a call made during another fade overwrites
		// its callback, time and alphas.
		FadeComponent.finishAction = callback;

		// A zero time becomes 0.5 seconds; any other value, including a negative one, is used as
		// given.
		if (fadingTime == 0f) {
			FadeComponent.fadeTime = 0.5f;
		} else {
			FadeComponent.fadeTime = fadingTime;
		}

		FadeComponent.fromAlpha = 1f;
		FadeComponent.toAlpha = 0f;
		FadeComponent.enabled = true;
	}

	public void FadeIn(float fadingTime = 0.5f, BELRENEXAction callback = null){

		FadeComponent.finishAction = callback;

		if (fadingTime == 0f) {
			FadeComponent.fadeTime = 0.5f;
		} else {
			FadeComponent.fadeTime = fadingTime;
		}

		FadeComponent.fromAlpha = 0f;
		FadeComponent.toAlpha = 1f;
		FadeComponent.enabled = true;
	}

	public GameObject ShowSaveLoadCanvas(bool isLoad, BELRENEXAction callback = null){
		GameObject obj = CreateUiLayer ("MobileSaveLoadCanvas", true);

		// Unity's object-to-bool conversion is false for null or destroyed objects, so Init is
		// skipped when no popup was created.
		if (obj) {
			obj.GetComponent<VNSaveLoadHandler> ().Init (isLoad, callback);
		}

		return obj;
	}

	public void ShowConfirmationCanvas(string message, BELRENEXAction yesAction = null, BELRENEXAction noAction = null){
		GameObject obj = CreateUiLayer ("MobileConfirmationCanvas", true);

		if (obj) {
			obj.GetComponent<VNConfirmationScript> ().Init (message, yesAction, noAction);
		}
	}

	public void ShowNotificationCanvas(string message, string buttonText = "Ok", BELRENEXAction yesAction = null){
		GameObject obj = CreateUiLayer ("MobileNotificationCanvas", true);

		if (obj) {
			obj.GetComponent<VNConfirmationScript> ().Init (message, yesAction, null, buttonText);
		}
	}

	public DLCDownloader ShowDLCDownloadCanvas(){
		GameObject obj = CreateUiLayer ("DLCDownloadCanvas", true);

		if (obj) {
			return obj.GetComponent<DLCDownloader>();
		}
		return null;
	}

	public void ShowIAPLoadingCanvas(){

		// Only one IAP loading screen can exist until IAPLoadingCanvasEnd clears this field;
		// further calls return without showing anything.
		if(m_IAPProcessScreen != null)return;//To ensure multipel screens don't apear 

		GameObject popup = CreateUiLayer ("MobileIAPLoadingCanvas", true);

		m_IAPProcessScreen = popup;

		if (popup) {
			popup.GetComponent<VNIAPLoadingScript>().Init();
		}
	}

	public void IAPLoadingCanvasEnd(){
		// Must be called when the IAP loading screen ends, otherwise ShowIAPLoadingCanvas keeps
		// returning early.
		m_IAPProcessScreen = null;
	}
	public void ShowWarningCanvas(string message, BELRENEXAction yesAction = null, BELRENEXAction noAction = null){
		GameObject obj = CreateUiLayer ("WarningCanvas", true);

		if (obj) {
			obj.GetComponent<VNConfirmationScript> ().Init (message, yesAction, noAction);
		}
	}
	public void ShowOptionsCanvas(){
		GameObject obj = CreateUiLayer ("OptionsCanvas", true);
		if (obj) {
			Debug.Log("Options Canvas loaded");
		}
	}
	public void ShowExtrasCanvas(){
		GameObject extrasCanvas = CreateUiLayer ("ExtrasCanvas", true);
		if (extrasCanvas) {
			Debug.Log("Extras Canvas loaded");
		}
	}

	public void ShowGalleryCanvas(){
		GameObject galleryCanvas = CreateUiLayer ("GalleryCanvas", true);
		if (galleryCanvas) {
			Debug.Log("Gallery Canvas loaded");
		}
	}

	public void ShowAchievementCanvas(){
		GameObject achievementObject = CreateUiLayer ("AchievementCanvas", true);
		if (achievementObject) {
			achievementObject.GetComponent<VNAchievementScript> ().Init ();
			Debug.Log ("Achievement Canvas loaded");
		}
	}
	public void ShowCreditsCanvas(BELRENEXAction OnEnd, bool isFromExtras) {
		GameObject creditsObj = CreateUiLayer ("CreditsCanvas", true);
		if (creditsObj) {
			creditsObj.GetComponent<CreditsController>().Init(OnEnd, isFromExtras);
			Debug.Log ("Credits Canvas loaded");
		}
	}

	public void ShowSideBarCanvas(){
		GameObject sidebarCanvas = CreateUiLayer ("SideBarCanvas", true);
		if (sidebarCanvas) {
			Debug.Log ("SideBar Canvas loaded");
		}
	}
	public void ShowShopCanvas(){
		GameObject shopCanvasObject = CreateUiLayer ("ShopCanvas", true);
		if (shopCanvasObject) {
			Debug.Log ("Shop Canvas loaded");
		}
	}
	public void ShowTitleTransitionPopup(string text, BELRENEXAction callback){
		
		GameObject popup = CreateUiLayer ("MobileTitleTransitionPopup", true);
		if (popup) {
			popup.GetComponent<VNTitleTransitionScreen> ().Init (text, callback);
		}
	}

	public void ShowInGameTitleCanvas(string text, string subtext, BELRENEXAction callback){

		GameObject titleObject = CreateUiLayer ("InGameTitleCanvas", true);
		if (titleObject) {
			titleObject.GetComponent<VNInGameTitleScript> ().Init (text, subtext,callback);
		}
	}
	public void ShowRelationshipPopup(){

		GameObject popup = CreateUiLayer ("MobileRelationshipCanvas", true);
	}
	public void ShowControlsPopup(){
		
		GameObject popup = CreateUiLayer ("ControlsCanvas", true);
	}
	public void ShowGalleryFullScreen(string resourcePath, float posX, float posY, string action, VNGalleryItem.VNGalleryItemType itemType){
		GameObject popup = CreateUiLayer ("GallergyFullScreenCanvas", true);
		if (popup) {
			// The path is prefixed with BackgroundPrefab/, so callers pass a path relative to that
			// folder.
			popup.GetComponent<GalleryFullScreenScript> ().Init ("BackgroundPrefab/" + resourcePath, posX, posY, action, itemType);
		}
	}

	public void ShowGalleryFocusObjectFullScreen(string resourcePath){

		GameObject popup = CreateUiLayer ("GalleryFocusObjectFullScreenCanvas", true);
		if (popup) {
			popup.GetComponent<GalleryFocusObjectFullScreen> ().Init (resourcePath);
		}
	}

	public void ShowExtrasEpilogue(VNEndingsItems item){
		GameObject epilogueObj = CreateUiLayer ("EndingsPopup", true);
		if (epilogueObj) {
			epilogueObj.GetComponent<EndingVN> ().Init (item);
			Debug.Log ("Endings VN loaded");
		}
	}
	public void ShowTrailerFullScreen(RotationPingPongScript chandelierScript = null){

		GameObject popup = CreateUiLayer ("TrailerFullScreenCanvas", true);
		if (popup) {
			popup.GetComponent<TrailerFullScreenScript> ().Init (chandelierScript);
		}
	}

	public VNQuicktimeEventControl ShowQuickTimeEvent(VNItem p_item)
	{
		// The item's Value names the prefab to load, so each quick-time event can use its own
		// layer; the method returns null when no popup was created.
		GameObject popup = CreateUiLayer (p_item.Value, true);
		VNQuicktimeEventControl qtEv = null;
		if (popup) {
			qtEv = popup.GetComponent<VNQuicktimeEventControl> ();
			qtEv.Init (p_item);
		}
		return qtEv;
	}

	public void ShowQuestionPopup(VNQuestion question){
		GameObject popup = CreateUiLayer ("QuestionCanvas", true);
		if (popup) {
			popup.GetComponent<VNQuestionDisplay> ().Init (question);
		}
	}
	public void ShowGameOverCanvas()
	{
		GameObject gameOverObject = CreateUiLayer ("GameOverCanvas", true);
		if (gameOverObject) {
			gameOverObject.GetComponent<VNGameOverScript> ().Init ();
		}
	}
	public void ShowSplashScreenCanvas(SceneStarter scenestarter)
	{
		GameObject splashScreenCanvas = CreateUiLayer ("SplashCanvas", true);
		if (splashScreenCanvas) {
			splashScreenCanvas.GetComponent<SplashScreenScript> ().Init (scenestarter);
		}
	}
	public void ShowEndOfGameLetterCanvas(bool fromExtras){
		GameObject obj = CreateUiLayer ("EndOfGameLetterCanvas", true);

		if (obj) {
			obj.GetComponent<EndOfGameLetterScript> ().Init (fromExtras);
		}
	}
	public void ShowEndOfDemoCanvas(){
		CreateUiLayer("EndingOfDemoCanvas", true);
	}
	public void ShowVideoCanvas(string path, BELRENEXAction callback, float xpos = 0f, float ypos = 0f){

		GameObject canvasObject = CreateUiLayer ("VideoCanvas", true);
		if (canvasObject) {
			VideoPlayer player = canvasObject.GetComponent<VideoPlayer> ();
			// The extension is appended here, e.g. intro becomes intro.mp4, and the offset is
			// added to the canvas world position after Init.
			player.Init (path + ".mp4", callback);
			canvasObject.transform.position += new Vector3 (xpos, ypos, 0f);
		}
	}
	public void CloseAllPopups() {

        //Close all popups.
        while (m_popupStack.Count > 0) {
            //remove the popup and destroy it from the hierachy.			
			GameObject popup = m_popupStack.Pop();
			// Each pop lowers m_currentLayer by one, so closing every popup returns it to its
			// value before they opened; m_currentAboveEverythingDepth is not lowered and keeps
			// rising.
			m_currentLayer--;

            GameObject.DestroyObject(popup);
        }
    }
	public void CloseTopestPopup(){
		// Only the most recently pushed popup is destroyed; an empty stack does nothing.
		if (m_popupStack.Count > 0) {
			//remove the popup and destroy it from the hierachy.			
			GameObject popup = m_popupStack.Pop();
			m_currentLayer--;

			GameObject.DestroyObject(popup);
		}
	}
    public void HidePolling() {
        //Decrement the counter.
        m_showPollingCount--;
        //Lower bound.
        if (m_showPollingCount <= 0) {
            // Clamped at zero so extra Hide calls cannot drive the count negative; e.g. count 0,
            // Hide gives -1, reset to 0, and the next ShowPolling makes IsPolling true again.
            m_showPollingCount = 0;
        }

        // The indicator is deactivated on every call when it exists and is active, whatever count
        // remains.
        if (m_pollingObject != null && m_pollingObject.activeSelf) {
            m_pollingObject.SetActive(false);
        }
    }

    void CleanLayerMap() {
        if (m_layerMap == null || m_layerMap.Count <= 0)
            return;
        // Keys are collected first and removed after the loop because changing a Dictionary while
        // enumerating it throws.
        List<string> removedKeys = new List<string>();
        foreach (KeyValuePair<string, GameObject> pair in m_layerMap) {
            // Unity's == treats destroyed GameObjects as null, so entries whose object was
            // destroyed are removed too.
            if (pair.Value == null) {
                removedKeys.Add(pair.Key);
            }
        }
        foreach (string key in removedKeys) {
            m_layerMap.Remove(key);
        }
    }
    #region Helper functions - Private Functions
    //Separate layers and change depth.
    GameObject CreateUiLayer(string uilayerName, bool aboveEverything = false) {
        // The mobileuilayers bundle is searched first, and AssetBundleConstants.UI_LAYERS only
        // when the name is not found there.
        UnityEngine.Object popupObject = Service.Get<AssetService>().GetRegularAsset<Object>("mobileuilayers", uilayerName);
        if (popupObject == null)
        {
            popupObject = Service.Get<AssetService>().GetRegularAsset<Object>(AssetBundleConstants.UI_LAYERS, uilayerName);
        }
        GameObject popup = Instantiate(popupObject) as GameObject;
        // A prefab saved inactive would otherwise stay hidden after instantiation.
        if (!popup.activeSelf) {
            popup.SetActive(true);
        }

        // m_currentLayer rises for every popup, above-everything ones included, but only normal
        // popups use it for sorting; e.g. two normal popups then one above-everything popup get
        // orders 1, 2 and 1002, leaving m_currentLayer at 3.
        m_currentLayer++;
        if (aboveEverything) {
            m_currentAboveEverythingDepth++;
        }

        // Only the first Canvas in the popup's hierarchy gets the sorting order; a popup without
        // one is still stacked.
        Canvas canvasComponent = popup.GetComponentInChildren<Canvas>();
        if (canvasComponent != null) {
            canvasComponent.sortingOrder = aboveEverything ? m_currentAboveEverythingDepth : m_currentLayer;
        }

		Debug.Log (uilayerName);
		Debug.Log (m_currentAboveEverythingDepth);
		Debug.Log (m_currentLayer);

        if (m_popupStack.Contains(popup))
            return null;
        if (!m_popupStack.Contains(popup)) {
            // Pushing lets CloseTopestPopup and CloseAllPopups destroy popups later in reverse
            // order of opening.
            m_popupStack.Push(popup);
        }
        return popup;
    }

    void ApplyBlurEffect() {
        // Blurs the camera of the popup currently on top of the stack, adding a Blur component on
        // first use; nothing happens when the stack is empty or that popup has no camera.
        if (m_popupStack.Count > 0) {
            GameObject previousPopup = m_popupStack.Peek();
            Camera previousCamera = previousPopup.GetComponentInChildren<Camera>();
            if (previousCamera != null) {
                Blur cameraBlurEffect = previousCamera.gameObject.GetComponent<Blur>();
                if (cameraBlurEffect == null) {
                    cameraBlurEffect = previousCamera.gameObject.AddComponent<Blur>();
                }
                cameraBlurEffect.enabled = true;
                cameraBlurEffect.downsample = 1;
                cameraBlurEffect.blurSize = 2.0f;
                cameraBlurEffect.blurIterations = 1;
            }
        }
    }

	public void EndDemo(){
		CreateUiLayer ("EndDemoCanvas", true);
	}
	public void ShowControls(){
		CreateUiLayer ("ControlsCanvas", true);
	}

    void removeBlurEffect() {
        if (m_popupStack.Count > 0) {
            GameObject previousPopup = m_popupStack.Peek();
            if (previousPopup != null) {
                // Expects the top popup to hold a camera with a Blur component, as ApplyBlurEffect
                // leaves it; the component is only disabled, not removed.
                previousPopup.GetComponentInChildren<Camera>().gameObject.GetComponent<Blur>().enabled = false;
            }
        }
    }
    #endregion
}
