/*
 * Runs the extras menu, where buttons and panels are indexed by the order of VNExtrasList. Awake
 * unlocks the first button when Steam reports the DLC as installed. Start records each button's
 * default sprite, opens the Achievements panel and greys out Trailer and TheLetter until their
 * game variables are set. Selecting MusicRoom or Achievements swaps panels and highlights the
 * button, while the other entries only open a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ObriTro;
using Steamworks;
using UnityEngine.Analytics;

public class VNExtras : MonoBehaviour {

	[SerializeField] private Button[] m_ExtrasButtons;
	[SerializeField] private GameObject[] m_ExtrasPanels;
    [SerializeField] private RotationPingPongScript chandelierScript;

    // Steam app id of the DLC (placeholder)
    private const uint DLC_APP_ID = 0u;

    /// <summary>
    /// The member order must match the order of m_ExtrasButtons and m_ExtrasPanels, because
    /// ExtrasButtonSelected casts a button index straight to this enum.
    /// </summary>
    private enum VNExtrasList
    {
        MusicRoom,
        Trailer,
        Achievements,
        Credits,
        TheLetter
    }
    private VNExtrasList m_CurrentSection;
    private List<Sprite> m_ExtrasDefaultSprite = new List<Sprite>();


    private void Awake()
    {
        // SteamManager.Initialized is checked first, so the DLC query is made only while Steam is
        // running.
        if (SteamManager.Initialized && SteamApps.BIsDlcInstalled(new AppId_t(DLC_APP_ID)))
        {
            m_ExtrasButtons[0].GetComponent<Image>().color = new Color(1, 1, 1, 1);
            m_ExtrasButtons[0].interactable = true;
        }
    }

    void Start () {
		for (int i = 0; i < m_ExtrasButtons.Length; i++)
		{
			// The default sprites are kept so that a later selection can restore every button
			// before highlighting the new one.
			m_ExtrasDefaultSprite.Add(m_ExtrasButtons[i].image.sprite);
		}
		InitiateSelectedSection(VNExtrasList.Achievements);

        if (GameUtility.GetGameData().getGameVNVariable("GameTrailer") == 0)
        {
            m_ExtrasButtons[(int)VNExtrasList.Trailer].interactable = false;
            m_ExtrasButtons[(int)VNExtrasList.Trailer].GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }
        if (GameUtility.GetGameData().getGameVNVariable("GameLetter") == 0)
        {
            m_ExtrasButtons[(int)VNExtrasList.TheLetter].interactable = false;
            m_ExtrasButtons[(int)VNExtrasList.TheLetter].GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }
    }

	private void InitiateSelectedSection(VNExtrasList _WhatSelected)
	{
		// m_CurrentSection changes only for the two panel sections. As a result, Trailer, Credits
		// and TheLetter can be opened again and again, while clicking the current panel does
		// nothing.
		if(_WhatSelected == VNExtrasList.Achievements || _WhatSelected == VNExtrasList.MusicRoom)
		{
			int buttonindex = 0;
			m_CurrentSection = _WhatSelected;

			foreach (Button button in m_ExtrasButtons)
			{
				button.image.sprite = m_ExtrasDefaultSprite[buttonindex];
				buttonindex++;
			}

			foreach (GameObject panel in m_ExtrasPanels)
			{
				if (panel!=null)
				{
					panel.SetActive(false);
				}
			}
			//check for no panel
			if (m_ExtrasPanels[(int)_WhatSelected] != null)
			{
				m_ExtrasPanels[(int)_WhatSelected].SetActive(true);
			}
			Button selectedButton = m_ExtrasButtons[(int)_WhatSelected];
			selectedButton.image.sprite = m_ExtrasButtons[(int)_WhatSelected].spriteState.highlightedSprite;
			selectedButton.image.color = new Color(1, 1, 1, 0.75f);
		}
        switch (_WhatSelected)
        {
            case VNExtrasList.Trailer:
                //  Play the trailer video in full screen mode.
                Service.Get<PopupService>().ShowTrailerFullScreen(chandelierScript);
                break;

            case VNExtrasList.Achievements:
                m_ExtrasPanels[(int)_WhatSelected].GetComponent<VNAchievementScript>().Init();
                break;

            case VNExtrasList.Credits:
                // The chandelier sound is toggled once before the credits and once more in the
                // callback after the main theme restarts, so the two calls must stay paired.
                chandelierScript.ToggleSound();
                
                // Show Credits.
                Service.Get<PopupService>().ShowCreditsCanvas(new BELRENEXAction((object[] param) =>
                {
                    // After the user press the confirmation button,
                    // Play the main theme again.
                    Service.Get<SoundService>().playBGM("LetterMainTheme", 1f, 1f);
                    chandelierScript.ToggleSound();
                    return;
                }), true);
                break;
            case VNExtrasList.TheLetter:
                Service.Get<PopupService>().ShowEndOfGameLetterCanvas(true);
                break;
        }
    }

	public void ExtrasButtonSelected(int _IndexSelected)
	{
		if (_IndexSelected != (int)m_CurrentSection)
		{
			InitiateSelectedSection((VNExtrasList)_IndexSelected);
		}
	}

	public void ClosePanel()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
		gameObject.SetActive(false);
	}
}
