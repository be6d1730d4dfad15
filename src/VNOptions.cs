/*
 * Drives the options screen. Start reads each setting from PlayerPrefs under keys prefixed with
 * GameData.PLAYER_PREFS_VERSION, writes defaults for some missing keys, and sets the sliders and
 * toggles to match. While the screen is open, the music and effects sliders change volume at once.
 * Nothing else is stored or applied until SaveSettings writes every control back under the same
 * keys, applies the screen, quality and background settings, and closes the popup. Close and the
 * Escape key restore the saved volumes instead. The public static resolution helpers filter a
 * fixed size table against the desktop size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.Analytics;
using ObriTro;


/// <summary>
/// One screen size. m_index is a fixed id from the size table, not a position in any filtered list,
/// and it is the value saved as the chosen resolution.
/// </summary>
[System.Serializable]
public class ScreenResolutionSize
{
	public int m_Width;
	public int m_Height;
	public int m_index;

	public ScreenResolutionSize(int _Width, int _Height, int _Index)
	{
		m_Width = _Width;
		m_Height = _Height;
		m_index = _Index;
	}
}

public class VNOptions : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so it is null until this component's Start has run; the latest instance to
	/// start replaces it.
	/// </summary>
	public static VNOptions m_Instance;
	[SerializeField]
	private Slider m_textSpdSlider;
	[SerializeField]
	private Slider m_AutoPlaySpdSlider;
	[SerializeField]
	private Slider m_BGMSoundSlider;
	[SerializeField]
	private Slider m_soundFXSlider;
	[SerializeField]
	private Toggle m_fullScreenDisplay;
	[SerializeField]
	private Toggle m_windowScreenDisplay;
	[SerializeField]
	private Toggle m_SkipAllToggle;
	[SerializeField]
	private Toggle m_SkipOnlyReadTextToggle;

	[SerializeField]
	private Toggle m_SkipNormalToggle;
	[SerializeField]
	private Toggle m_SkipInstantToggle;

	[SerializeField]
	private Toggle m_highQualityToggle;
	[SerializeField]
	private Toggle m_midQualityToggle;
	[SerializeField]
	private Toggle m_lowQualityToggle;

	[SerializeField]
	private Toggle m_SkipQTEToggle;
	[SerializeField]
	private Toggle m_EasyDifficultyToggle;
	[SerializeField]
	private Toggle m_NormalDifficultyToggle;

	[SerializeField]
	private Toggle m_runInBackgroundToggle;

	[SerializeField]
	private Toggle m_debugInfoToggle;

	[SerializeField]
	private Toggle m_ScreenResolutionToggle;

	[SerializeField]
	private RectTransform m_ScreenResoTogglesTransform;

	[SerializeField]
	private Slider[] m_CharacterVoiceSlider;

	[SerializeField]
	private GameObject m_ScreenSizesPanel;
	[SerializeField]
	private GameObject m_ExplainationTextPanel;
	/// <summary>
	/// Filled by InitiateScreenSizePanel in the same order as the filtered size list, so the same
	/// position in both refers to the same size; it stays empty in VNScene.
	/// </summary>
	private List<Toggle> m_ResolutionToggles = new List<Toggle>();

	[SerializeField]
	private Toggle m_TextSettingsToggle;

	[SerializeField]
	private Toggle m_SoundSettingsToggle;

	[SerializeField]
	private Toggle m_DisplaySettingsToggle;

	[SerializeField]
	private Toggle m_QTESettingsToggle;

	[SerializeField]
	private RectTransform m_TextSettingsRect;

	[SerializeField]
	private RectTransform m_SoundSettingsRect;

	[SerializeField]
	private RectTransform m_DisplaySettingsRect;

	[SerializeField]
	private RectTransform m_QTESettingsRect;

	/// <summary>
	/// Index of the shown sub-settings page, as used by OpenSubSettings and Start: 0 display, 1
	/// text, 2 sound, 3 QTE. If OpenSubSettings is never called, OnDestroy saves -1, which the
	/// default case in Start turns back into the display page.
	/// </summary>
	private int m_OptionsLastMenuOpened = -1;
    private bool disableTextSkips = false;

	/// <summary>
	/// Makes the first PlayButtonClickSound call silent.
	/// </summary>
	private bool justOpened = true;
    
	void Start()
	{
		m_Instance = this;

		int l_VoiceIdx;
		// Slider i pairs with the VolumeName member whose value is i, and its key is built from
		// that member's name, the same key SaveSettings writes.
		for (l_VoiceIdx = 0; l_VoiceIdx < m_CharacterVoiceSlider.Length; l_VoiceIdx++)
		{
			// A missing key stores 0.5, which the slider shows.
			float l_Value = 0.5f;

			if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "VolumeName_" + Enum.GetName(typeof(VolumeName), l_VoiceIdx)))
			{
				Debug.Log("Set Default!");
				PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "VolumeName_" + Enum.GetName(typeof(VolumeName), l_VoiceIdx), 0.5f);
			}
			else
			{
				l_Value = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "VolumeName_" + Enum.GetName(typeof(VolumeName), l_VoiceIdx));
			}

			m_CharacterVoiceSlider[l_VoiceIdx].value = l_Value;
		}

		// In VNScene the resolution list is neither shown nor built, so m_ResolutionToggles stays
		// empty and SaveSettings then leaves the resolution unchanged.
		if (Application.loadedLevelName == "VNScene")
		{
			m_ScreenSizesPanel.SetActive(false);
			m_ExplainationTextPanel.SetActive(true);
		}
		else
		{
			m_ScreenSizesPanel.SetActive(true);
			m_ExplainationTextPanel.SetActive(false);

			InitiateScreenSizePanel();
		}

		// Unlike the auto-play speed, a missing TextSpeed key is not written here;
		// PlayerPrefs.GetFloat returns 0 and the slider clamps that to its range.
		m_textSpdSlider.value = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "TextSpeed");
		float l_AutoPlaySpeed = 0.33f;

		// A first run stores 0.33, so the slider and the saved key agree before any save.
		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "AutoPlaySpeed"))
		{
			PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "AutoPlaySpeed", l_AutoPlaySpeed);
		}
		else
		{
			l_AutoPlaySpeed = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "AutoPlaySpeed");
		}
		m_AutoPlaySpdSlider.value = l_AutoPlaySpeed;

		m_BGMSoundSlider.value = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "BGMVolume");
		// These listeners preview volume while the slider is dragged; the values reach PlayerPrefs
		// only in SaveSettings, and Close or Escape puts the saved ones back.
		m_BGMSoundSlider.onValueChanged.AddListener(delegate
		{
			ObriTro.Service.Get<SoundService>().OnMusicVolumeChanged(m_BGMSoundSlider.value);
		});

		m_soundFXSlider.value = PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "SoundVolume");
		m_soundFXSlider.onValueChanged.AddListener(delegate
		{
			ObriTro.Service.Get<SoundService>().OnSFXVolumeChanged(m_soundFXSlider.value);
		});

		//Run In Background
		if (PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "RunInBackground") == 0)
		{
			m_runInBackgroundToggle.isOn = false;
		}
		else
		{
			m_runInBackgroundToggle.isOn = true;
		}

		//Debug Info
		if (PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "DebugInfo") == 0)
		{
			m_debugInfoToggle.isOn = false;
		}
		else
		{
			m_debugInfoToggle.isOn = true;
		}

		//only skip read text
		m_SkipOnlyReadTextToggle.isOn = false;
		m_SkipAllToggle.isOn = false;
		// Both toggles were cleared above, so exactly one ends on: a stored 1 means skip all,
		// while 0, a missing key or any other number selects skip only read text.
		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "SkipText"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipText", 0);
			m_SkipOnlyReadTextToggle.isOn = true;
		}
		else
		{
			int l_SkipIdx = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "SkipText");
			switch (l_SkipIdx)
			{
				case 1:		//is skip all
					m_SkipAllToggle.isOn = true;
					break;
				default:
					m_SkipOnlyReadTextToggle.isOn = true;
					break;
			}
		}

		//instant skip
		m_SkipInstantToggle.isOn = false;
		m_SkipNormalToggle.isOn = false;
		// Same pattern as the skip text setting: 1 is instant skip and anything else is normal
		// skip; a missing key stores 0.
		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "SkipMode"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipMode", 0);
			m_SkipNormalToggle.isOn = true;
		}
		else
		{
			int l_SkipIdx = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "SkipMode");
			switch(l_SkipIdx)
			{
				case 1:		//instant skip
					m_SkipInstantToggle.isOn = true;
					break;
				default:
					m_SkipNormalToggle.isOn = true;
					break;
			}
        }

        if (this.disableTextSkips)
        {
            m_SkipAllToggle.interactable = false;
            m_SkipInstantToggle.interactable = false;
        }

		// Follows the current window state, not the saved IsDisplayFullscreen key.
		if (Screen.fullScreen)
		{
			m_fullScreenDisplay.isOn = true;
			m_windowScreenDisplay.isOn = false;
		}
		else
		{
			m_fullScreenDisplay.isOn = false;
			m_windowScreenDisplay.isOn = true;
		}

		// Quality level 0 shows as low and 3 as mid. Every other level, such as 1 or 5, shows as
		// high, so saving from here would then set level 5.
		m_midQualityToggle.isOn = false;
		m_highQualityToggle.isOn = false;
		m_lowQualityToggle.isOn = false;
		if (QualitySettings.GetQualityLevel() == 0)
		{
			m_lowQualityToggle.isOn = true;
		}
		else if (QualitySettings.GetQualityLevel() == 3)
		{
			m_midQualityToggle.isOn = true;
		}
		else
		{
			m_highQualityToggle.isOn = true;
		}

		// A stored 1 means QTEs are skipped; a missing key stores 0, and any other value shows the
		// toggle off.
		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "SkipQuickTime"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipQuickTime", 0);
			m_SkipQTEToggle.isOn = false;
		}
		else
		{
			int l_SPIdx = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "SkipQuickTime");
			switch (l_SPIdx)
			{
				case 1:
					m_SkipQTEToggle.isOn = true;
					break;
				default:
					m_SkipQTEToggle.isOn = false;
					break;
			}
		}

		// A stored 1 is normal difficulty and any other value is easy; a missing key stores 1, so
		// normal is the default.
		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty", 1);
			m_EasyDifficultyToggle.isOn = false;
			m_NormalDifficultyToggle.isOn = true;
		}
		else
		{
			int l_QTDIdx = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty");
			switch (l_QTDIdx)
			{
				case 1:
					m_EasyDifficultyToggle.isOn = false;
					m_NormalDifficultyToggle.isOn = true;
					break;
				default:
					m_EasyDifficultyToggle.isOn = true;
					m_NormalDifficultyToggle.isOn = false;
					break;
			}
		}

		// All four page toggles are cleared, then the one for the saved page index is turned on;
		// 0, unknown values and a missing key all give the display page.
		m_TextSettingsToggle.isOn = false;
		m_SoundSettingsToggle.isOn = false;
		m_DisplaySettingsToggle.isOn = false;
		m_QTESettingsToggle.isOn = false;

		if (!PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "OptionsLastMenuOpened"))
		{
			PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "OptionsLastMenuOpened", 0);
			m_DisplaySettingsToggle.isOn = true;
		}
		else
		{
			int l_SPIdx = PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "OptionsLastMenuOpened");
			switch (l_SPIdx)
			{
				case 0:
					m_DisplaySettingsToggle.isOn = true;
					break;
				case 1:
					m_TextSettingsToggle.isOn = true;
					break;
				case 2:
					m_SoundSettingsToggle.isOn = true;
					break;
				case 3:
					m_QTESettingsToggle.isOn = true;
					break;
				default:
					m_DisplaySettingsToggle.isOn = true;
					break;
			}
		}

		
	}

	/// <summary>
	/// Returns the sizes from the fixed table whose width and height both fit the desktop, largest
	/// first, as a new list on each call. Example: a 1600x900 desktop drops 3840x2160 through
	/// 1680x1050 and keeps the ten sizes from 1600x900 down, with ids 9 to 0. A desktop smaller
	/// than 640x480 in either dimension gives an empty list.
	/// </summary>
	static List<ScreenResolutionSize> getAvailableResolutions()
	{
		List<ScreenResolutionSize> AvailableResolutions = new List<ScreenResolutionSize>();

		AvailableResolutions.Add(new ScreenResolutionSize(3840, 2160, 13));
		AvailableResolutions.Add(new ScreenResolutionSize(2560, 1440, 12));
		AvailableResolutions.Add(new ScreenResolutionSize(1920, 1080, 11));
		AvailableResolutions.Add(new ScreenResolutionSize(1680, 1050, 10));
		AvailableResolutions.Add(new ScreenResolutionSize(1600, 900, 9));
		AvailableResolutions.Add(new ScreenResolutionSize(1440, 900, 8));
		AvailableResolutions.Add(new ScreenResolutionSize(1366, 768, 7));
		AvailableResolutions.Add(new ScreenResolutionSize(1360, 768, 6));
		AvailableResolutions.Add(new ScreenResolutionSize(1280, 768, 5));
		AvailableResolutions.Add(new ScreenResolutionSize(1280, 720, 4));
		AvailableResolutions.Add(new ScreenResolutionSize(1152, 864, 3));
		AvailableResolutions.Add(new ScreenResolutionSize(1024, 768, 2));
		AvailableResolutions.Add(new ScreenResolutionSize(800, 600, 1));
		AvailableResolutions.Add(new ScreenResolutionSize(640, 480, 0));

		List<ScreenResolutionSize> AvailableToPlay = new List<ScreenResolutionSize>();

		int l_DWidth = SceneStarter.DesktopSize.m_Width;
		int l_DHeight = SceneStarter.DesktopSize.m_Height;

		for (int i = 0; i < AvailableResolutions.Count; i++)
		{
			if (l_DHeight >= AvailableResolutions[i].m_Height && l_DWidth >= AvailableResolutions[i].m_Width)
			{
				AvailableToPlay.Add(AvailableResolutions[i]);
			}
		}

		return AvailableToPlay;
	}

	/// <summary>
	/// Takes a size id (m_index), not a list position. It returns true only when that id survives
	/// the desktop filter, and false for an unknown id.
	/// </summary>
	public static bool checkIfResolutionSupported(int index)
	{
		List<ScreenResolutionSize> l_resolutions = getAvailableResolutions();

		int l_FoundIdx = l_resolutions.FindIndex(x => x.m_index == index);
		if (l_FoundIdx == -1)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns the filtered size with that id, or null when the id is unknown or the size does not
	/// fit the desktop.
	/// </summary>
	public static ScreenResolutionSize getResolutionByIndex(int index)
	{
		List<ScreenResolutionSize> l_resolutions = getAvailableResolutions();

		return l_resolutions.Find(x => x.m_index == index);
	}

	/// <summary>
	/// Picks the fitting size with the smallest summed width and height gap to the desktop; the
	/// strict less-than keeps the earlier, larger size on a tie. Example: a 1700x1000 desktop rules
	/// out 1680x1050 by height, and 1600x900 wins with a gap of 100 + 100 = 200 against 360 for
	/// 1440x900. With no fitting size the list is empty and indexing it throws.
	/// </summary>
	public static ScreenResolutionSize getOptimalScreenResolution()
	{
		int l_desktopWidth = SceneStarter.DesktopSize.m_Width;
		int l_desktopHeight = SceneStarter.DesktopSize.m_Height;

		List<ScreenResolutionSize> LResolutions = getAvailableResolutions();

		int l_BestScreenSizesIdx = 0;
		int l_BestDifference = int.MaxValue;

		for (int i = 0; i < LResolutions.Count; i++)
		{
			int l_CurrentDifference = Mathf.Abs(l_desktopHeight - LResolutions[i].m_Height) + Mathf.Abs(l_desktopWidth - LResolutions[i].m_Width);
			if (l_CurrentDifference < l_BestDifference)
			{
				l_BestDifference = l_CurrentDifference;
				l_BestScreenSizesIdx = i;
			}
		}

		return LResolutions[l_BestScreenSizesIdx];
	}

	private void InitiateScreenSizePanel()
	{
		// The template itself stays hidden, so only the clones appear in the list.
		m_ScreenResolutionToggle.gameObject.SetActive(false);

		List<ScreenResolutionSize> LResolutions = getAvailableResolutions();
		for (int i = 0; i < LResolutions.Count; i++)
		{
			GameObject l_Go = Instantiate(m_ScreenResolutionToggle.gameObject);
			l_Go.SetActive(true);
			// Passing false keeps the clone's local layout values instead of its world position.
			l_Go.transform.SetParent(m_ScreenResoTogglesTransform, false);

			ScreenResoToggleScript l_ScreenResoScript = l_Go.GetComponent<ScreenResoToggleScript>();
			l_ScreenResoScript.InitiateToggle(LResolutions[i]);

			m_ResolutionToggles.Add(l_Go.GetComponent<Toggle>());
		}

		// Until a size is saved, the one nearest the desktop shows as chosen. int.Parse throws if
		// the saved string is not a number, which aborts the rest of Start.
		string l_ScreenResoIdx = PlayerPrefs.GetString(GameData.PLAYER_PREFS_VERSION + "ScreenResolutionV2", getOptimalScreenResolution().m_index.ToString());
		// The saved id is looked up in the filtered list; if that size no longer fits the desktop,
		// no toggle is turned on.
		int l_CurrentResoIdx = LResolutions.FindIndex(x => x.m_index == int.Parse(l_ScreenResoIdx));
		if (l_CurrentResoIdx != -1)
		{
			m_ResolutionToggles[l_CurrentResoIdx].isOn = true;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// Escape drops the previewed volumes by reapplying the saved ones.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ObriTro.Service.Get<SoundService>().OnMusicVolumeChanged(PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "BGMVolume"));
			ObriTro.Service.Get<SoundService>().OnSFXVolumeChanged(PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "SoundVolume"));
		}
	}

	/// <summary>
	/// Hides all four pages and shows the one for index. An index outside 0 to 3 leaves all pages
	/// hidden but is still stored, and OnDestroy saves it.
	/// </summary>
	public void OpenSubSettings(int index)
	{
		m_TextSettingsRect.gameObject.SetActive(false);
		m_SoundSettingsRect.gameObject.SetActive(false);
		m_QTESettingsRect.gameObject.SetActive(false);
		m_DisplaySettingsRect.gameObject.SetActive(false);

		m_OptionsLastMenuOpened = index;
		if (index == 0)
		{
			m_DisplaySettingsRect.gameObject.SetActive(true);
		}
		else if (index == 1)
		{
			m_TextSettingsRect.gameObject.SetActive(true);
		}
		else if (index == 2)
		{
			m_SoundSettingsRect.gameObject.SetActive(true);
		}
		else if (index == 3)
		{
			m_QTESettingsRect.gameObject.SetActive(true);
		}

		PlayButtonClickSound();
	}

	/// <summary>
	/// Leaves without saving. It restores the saved volumes, then closes through VNManager when one
	/// exists, otherwise only the topmost popup, unlike SaveSettings, which closes all popups.
	/// </summary>
	public void Close()
	{
		ObriTro.Service.Get<SoundService>().OnMusicVolumeChanged(PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "BGMVolume"));
		ObriTro.Service.Get<SoundService>().OnSFXVolumeChanged(PlayerPrefs.GetFloat(GameData.PLAYER_PREFS_VERSION + "SoundVolume"));

		if (VNManager.Instance != null)
		{
			VNManager.Instance.ChangePopup(VNUIManager.VNPopupScreen.NONE);
		}
		else
			ObriTro.Service.Get<PopupService>().CloseTopestPopup();

		ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
	}

	void OnDestroy()
	{
		// Stores the page index on teardown and flushes PlayerPrefs.
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "OptionsLastMenuOpened", m_OptionsLastMenuOpened);
        PlayerPrefs.Save();
	}

	/// <summary>
	/// Resets the controls only; nothing is stored or applied until SaveSettings runs, and the
	/// resolution toggles keep their state.
	/// </summary>
	public void SetDefault()
	{
		ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

		m_textSpdSlider.value = 0.5f;

		m_AutoPlaySpdSlider.value = 0.33f;

		m_BGMSoundSlider.value = 0.5f;

		m_soundFXSlider.value = 0.6f;

		m_SkipOnlyReadTextToggle.isOn = true;
		m_SkipAllToggle.isOn = false;

		m_SkipNormalToggle.isOn = true;
		m_SkipInstantToggle.isOn = false;

		m_windowScreenDisplay.isOn = true;
		m_fullScreenDisplay.isOn = false;

		m_highQualityToggle.isOn = true;
		m_midQualityToggle.isOn = false;
		m_lowQualityToggle.isOn = false;

		m_NormalDifficultyToggle.isOn = true;
		m_EasyDifficultyToggle.isOn = false;

		m_SkipQTEToggle.isOn = false;

		m_runInBackgroundToggle.isOn = false;

		m_debugInfoToggle.isOn = false;

		//character voice
		int l_VoiceIdx;
		for (l_VoiceIdx = 0; l_VoiceIdx < m_CharacterVoiceSlider.Length; l_VoiceIdx++)
		{
			m_CharacterVoiceSlider[l_VoiceIdx].value = 1f;
		}

		// Voice slider 7 is set after the loop, so it ends at 0.7 while the rest stay at 1; there
		// must be at least eight sliders, or this index throws.
		m_CharacterVoiceSlider[7].value = 0.7f;
	}

	/// <summary>
	/// Writes every control to PlayerPrefs, applies the display, quality and background settings,
	/// then closes the options popup.
	/// </summary>
	public void SaveSettings()
	{
		ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

		// Lerp maps the slider to a value that falls as the slider rises, clamped: 0 gives 0.02,
		// 0.5 gives 0.01 and 1 gives 0. It stores both the raw slider value, which Start reads
		// back, and this derived value.
		float l_textSpdVal = Mathf.Lerp(0.02f, 0f, m_textSpdSlider.value);
		PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "TextSpeed", m_textSpdSlider.value);
		PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "TextSpeedValue", l_textSpdVal);

		// Same mapping for auto-play speed, so the default 0.33 gives 0.02 × 0.67 = 0.0134.
		float l_ApSpdVal = Mathf.Lerp(0.02f, 0f, m_AutoPlaySpdSlider.value);
		PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "AutoPlaySpeed", m_AutoPlaySpdSlider.value);
		PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "AutoPlaySpeedValue", l_ApSpdVal);


		PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "BGMVolume", m_BGMSoundSlider.value);
		PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "SoundVolume", m_soundFXSlider.value);


		//index 0 : skip only read texts
		//index 1 : skip all (including unread texts)

		int l_SkipIndex = 0;
		if (m_SkipAllToggle.isOn)
		{
			l_SkipIndex = 1;
		}
		else
		{
			l_SkipIndex = 0;
		}
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipText", l_SkipIndex);

		int l_SkipModeIndex = 0;
		if (m_SkipInstantToggle.isOn)
		{
			l_SkipModeIndex = 1;
		}
		else
		{
			l_SkipModeIndex = 0;
		}
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipMode", l_SkipModeIndex);

		int l_SkipQuickTime = 0;
		if (m_SkipQTEToggle.isOn)
		{
			l_SkipQuickTime = 1;
		}
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "SkipQuickTime", l_SkipQuickTime);

		// Only the normal toggle is checked, so any state without it on saves 0, which Start reads
		// back as easy.
		int l_QuickTimeDifficulty = 0;
		if (m_NormalDifficultyToggle.isOn)
		{
			l_QuickTimeDifficulty = 1;
		}
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "QuickTimeDifficulty", l_QuickTimeDifficulty);

		Screen.fullScreen = m_fullScreenDisplay.isOn;
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "IsDisplayFullscreen", m_fullScreenDisplay.isOn ? 1 : 0);

		// Low saves level 0, mid 3 and high 5, matching the levels Start recognises; with no
		// quality toggle on, level 0 is used.
		int l_QualityLevelIndex = 0;
		if (m_midQualityToggle.isOn)
		{
			l_QualityLevelIndex = 3;
		}
		else if (m_highQualityToggle.isOn)
		{
			l_QualityLevelIndex = 5;
		}

		QualitySettings.SetQualityLevel(l_QualityLevelIndex);
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "QualityLevels", l_QualityLevelIndex);

		// The first resolution toggle that is on decides the size. With none on, as in VNScene,
		// neither the screen size nor the ScreenResolutionV2 key changes.
		for (int i = 0; i < m_ResolutionToggles.Count; i++)
		{
			if (m_ResolutionToggles[i].isOn)
			{
				ScreenResoToggleScript l_ScreenResoScript = m_ResolutionToggles[i].GetComponent<ScreenResoToggleScript>();
				Screen.SetResolution(l_ScreenResoScript.size.m_Width, l_ScreenResoScript.size.m_Height, m_fullScreenDisplay.isOn);
				PlayerPrefs.SetString(GameData.PLAYER_PREFS_VERSION + "ScreenResolutionV2", l_ScreenResoScript.size.m_index.ToString());
				break;
			}
		}

		// Uses the same enum-name keys that Start reads, so slider i and its key stay paired.
		for (int i = 0; i < m_CharacterVoiceSlider.Length; i++)
		{
			PlayerPrefs.SetFloat(GameData.PLAYER_PREFS_VERSION + "VolumeName_" + Enum.GetName(typeof(VolumeName), i), m_CharacterVoiceSlider[i].value);
		}

		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "RunInBackground", m_runInBackgroundToggle.isOn ? 1 : 0);
		PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "DebugInfo", m_debugInfoToggle.isOn ? 1 : 0);

		Application.runInBackground = m_runInBackgroundToggle.isOn;
		ObriTro.Service.Get<PopupService>().ShowDebugInfo(m_debugInfoToggle.isOn);

		// Flushes all the writes above to storage before the popup closes.
		PlayerPrefs.Save();


		// With a VNManager present, the popup closes through it; otherwise every popup is closed,
		// not just the top one.
		if (VNManager.Instance != null)
		{
			VNManager.Instance.ChangePopup(VNUIManager.VNPopupScreen.NONE);
		}
		else
			ObriTro.Service.Get<PopupService>().CloseAllPopups();
		

		Debug.Log("Options done!");
	}

	public void PlayMouseEnterSound()
	{
		ObriTro.Service.Get<SoundService>().PlayOneShot("MouseHoverButton", null, 0.35f);
	}

	/// <summary>
	/// The first call after this component is created plays nothing; later calls play the click.
	/// </summary>
	public void PlayButtonClickSound()
	{
		if (justOpened)
		{
			justOpened = false;
			return;
		}

		ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
	}
}
