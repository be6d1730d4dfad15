/*
 * Shows and reports the quick-time-event skip setting with two toggles: index 0 means don't skip
 * and index 1 means skip. The value is stored in PlayerPrefs under a key prefixed with the prefs
 * version.
 */
using UnityEngine;
using UnityEngine.UI;

public class QTEsettingsScript : MonoBehaviour {

	enum QTEsettings
	{	
		DontSkip,
		Skip
	}

	public Toggle[] m_Toggles;

	[SerializeField]
	private ToggleGroup m_ToggleGroup;

	// Use this for initialization
	void Start () {
		if (PlayerPrefs.GetInt (GameData.PLAYER_PREFS_VERSION + "SkipQuickTime") == 1) {
			m_Toggles [1].isOn = true;
		} else {
			m_Toggles [0].isOn = true;

		}
	}

	public void SetDefault()
	{
		PlayerPrefs.SetInt (GameData.PLAYER_PREFS_VERSION + "SkipQuickTime", 0);
		m_Toggles [0].isOn = true;

	}

	/// <summary>
	/// Returns the index of the first toggle that is on, or 0 when none is.
	/// </summary>
	public int CheckForSetting ()
	{
		int setting = 0;

		for (int i = 0; i < m_Toggles.Length; i++) {
			if (m_Toggles [i].isOn) {
				setting = i;
				break;
			}
		}

		return setting;
	}
}
