/*
 * Exposes the main menu's widgets to other code through read-only properties and routes menu
 * clicks to game services. Start writes the version label once, and Update appends the player key
 * on the first frame one is available. Button clicks are ignored while Interactable is false,
 * which lets other code lock the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour {
	[SerializeField]
	private Button m_ContinueButton;
	public Button ContinueButton
	{
		get { return m_ContinueButton; }
	}

	[SerializeField]
	private Text m_VersionInfo;
	public Text VersionInfoText
	{
		get { return m_VersionInfo; }
	}
	
	[SerializeField]
	private Toggle m_SoundToggle;
	public Toggle SoundToggle
	{
		get { return m_SoundToggle; }
	}

	[SerializeField]
	private Button m_UpdateButton;
    public Button UpdateButton
    {
        get { return m_UpdateButton; }
    }

	[SerializeField]
	private GameObject m_specialBlackCover;
	public GameObject SpecialBlackCover
	{
		get { return m_specialBlackCover; }
	}

	[SerializeField]
	private GameObject m_ShopNotification;
	public GameObject ShopNotification
	{
		get { return m_ShopNotification; }
	}

	[SerializeField]
	private GameObject m_UpdateNotification;
	public GameObject UpdateNotification
    {
        get { return m_UpdateNotification; }
    }

	[SerializeField]
	private GameObject m_Banner;
	public GameObject Banner
	{
		get { return m_Banner; }
	}

	/// <summary>
	/// When false, OnButtonClick returns at once, with no action and no click sound.
	/// </summary>
	private bool interactable = true;

	public bool Interactable
	{
		get { return interactable; }
		set { interactable = value; }
	}

	void Awake()
	{
	}

	// Use this for initialization
	void Start () {
		// Each matching build type adds its own suffix, so a build flagged as more than one type
		// shows every tag, as in "V version (DEMO) (STEAM)".
		if (m_VersionInfo != null) {
			m_VersionInfo.text = "V " + GameData.GAME_VERSION;
			if(GameData.isBuildType (BUILD_TYPE_ENUM.DEMO))
			{
				m_VersionInfo.text += " (DEMO)";
			}
			if(GameData.isBuildType (BUILD_TYPE_ENUM.EXCLUSIVE))
			{
				m_VersionInfo.text += " (EXCLUSIVE)";
			}
			if(GameData.isBuildType (BUILD_TYPE_ENUM.DRM_FREE))
			{
				m_VersionInfo.text += " (PUBLIC)";
			}
			if(GameData.isBuildType (BUILD_TYPE_ENUM.STEAM))
			{
				m_VersionInfo.text += " (STEAM)";
			}
            if (GameData.isBuildType(BUILD_TYPE_ENUM.MOBILE))
            {
                m_VersionInfo.text += " (MOBILE)";
            }
		}
	}

	/// <summary>
	/// Keeps Update from appending the player key more than once. Start runs before the first
	/// Update, so the key always follows the build suffixes.
	/// </summary>
	private bool isPlayerKeyAddedToUi = false;
	// Update is called once per frame
	void Update () {
		// Polls each frame until the game data holds a player key, because the key may still be
		// null when Start runs.
		if (!isPlayerKeyAddedToUi && m_VersionInfo != null && GameUtility.GetGameData().playerKey != null) {
			m_VersionInfo.text += "(" + GameUtility.GetGameData ().playerKey + ")";
			isPlayerKeyAddedToUi = true;
		}
	}

	/// <summary>
	/// Maps the id set on each menu button's click event to an action. 0 loads the autosave slot, 1
	/// starts a new game, 2 to 6 open save/load, options, gallery, extras and shop, and 7 exits. An
	/// id outside 0 to 7 does nothing but still plays the click sound.
	/// </summary>
	public void OnButtonClick(int id)
	{
		if (!interactable) {
			return;
		}
		switch (id) {
		case 0:
			{
				VNSaveLoadHandler.LoadGameFlow(GameConstants.GAME_AUTOSAVE_SAVE_SLOT);
			}

			break;
		case 1:
			SceneStarter.Instance.StartGame();
			break;
		case 2:
			ObriTro.Service.Get<PopupService> ().ShowSaveLoadCanvas (true, null);
			break;
		case 3:
			ObriTro.Service.Get<PopupService> ().ShowOptionsCanvas ();
			break;
		case 4:
				SceneStarter.Instance.ShowGalleryCanvas ();
			break;
		case 5:
			SceneStarter.Instance.ShowExtrasCanvas ();
			break;
		case 6:
			ObriTro.Service.Get<PopupService> ().ShowShopCanvas ();
			break;

		case 7:
			SceneStarter.Instance.Exit ();
			break;
			
		}
		ObriTro.Service.Get<SoundService> ().PlayOneShot ("MouseButtonClick", null, 1.0f, 1.0f, 128);

	}

	public void OnSoundToggleClick()
	{
		ObriTro.Service.Get<SoundService> ().ToogleSounds ();
	}

    public void OnUpdateClick()
    {
        // Opens the download popup and initialises it with the highest chapter the player has
        // unlocked.
        ObriTro.Service.Get<PopupService>().ShowDLCDownloadCanvas().Init(GameUtility.GetGameData().GetHighestUnlockedChapter(), true);
    }
}
