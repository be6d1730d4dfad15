/*
 * Runs the gallery menu, where category buttons and panels are indexed by the order of
 * VNGalleryCategory. Start greys out the epilogue category in demo builds or when no ending is
 * unlocked, records each button's default sprite and opens BG. Each selection hides all panels,
 * shows the chosen one and asks its VNGalleryScript to show a fixed or remembered batch. It then
 * resets every button and highlights the selected one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ObriTro;

public class VNGallery : MonoBehaviour {

	[SerializeField] private Button[] m_CategoryButtons;
	[SerializeField] private GameObject[] m_CategoryPanels;
    [SerializeField] private RotationPingPongScript chandelierScript;
    [SerializeField] private VNGalleryScript m_VNBGGalleryScript;
    [SerializeField] private VNGalleryScript m_VNItemGalleryScript;
    [SerializeField] private VNGalleryScript m_VNBChapterGalleryScript;

    private enum VNGalleryCategory
    {
        BG,
        ItemSprites,
        CG,
        EpilogueCG
    }
	/// <summary>
	/// Start opens BG before any click, so this initial value matters only if SelectCategory runs
	/// before Start.
	/// </summary>
	private VNGalleryCategory m_CurrentCategory = VNGalleryCategory.EpilogueCG;
	private List<Sprite> m_ExtrasDefaultSprite = new List<Sprite>();
    private int lastCGSelection;

    void Start () {
        //code to check demo if has epilogue, if none made true
        if (GameData.isBuildType(BUILD_TYPE_ENUM.DEMO) || !GameUtility.GetGameData().isAnyEndingUnlocked())
        {
            m_CategoryButtons[(int)VNGalleryCategory.EpilogueCG].interactable = false;
            m_CategoryButtons[(int)VNGalleryCategory.EpilogueCG].GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }
		for (int i = 0; i < m_CategoryButtons.Length; i++)
		{
			m_ExtrasDefaultSprite.Add(m_CategoryButtons[i].image.sprite);
		}
		InitiateSelectedSection(VNGalleryCategory.BG);
	}

	private void InitiateSelectedSection(VNGalleryCategory _WhatSelected)
	{
		m_CurrentCategory = _WhatSelected;
		int selectedPanelIndex;

		for (selectedPanelIndex = 0; selectedPanelIndex < m_CategoryPanels.Length; selectedPanelIndex++)
		{
			m_CategoryPanels[selectedPanelIndex].SetActive(false);
		}
		int selectedGroupIndex = 0;
		// Each branch maps a category to its own ordinal, so the panel shown is the one at that
		// category's index.
		if (_WhatSelected == VNGalleryCategory.BG)
		{
			selectedGroupIndex = (int)VNGalleryCategory.BG;
		}
		if (_WhatSelected == VNGalleryCategory.ItemSprites)
		{
			selectedGroupIndex = (int)VNGalleryCategory.ItemSprites;
		}
		else if (_WhatSelected == VNGalleryCategory.CG)
		{
			selectedGroupIndex = (int)VNGalleryCategory.CG;
		}
		else if (_WhatSelected == VNGalleryCategory.EpilogueCG)
		{
			selectedGroupIndex = (int)VNGalleryCategory.EpilogueCG;
		}
		m_CategoryPanels[selectedGroupIndex].SetActive(true);

		switch (_WhatSelected)
		{
			case VNGalleryCategory.BG:
				{
					m_VNBGGalleryScript.SelectedBatch(9);
					break;
				}
			case VNGalleryCategory.ItemSprites:
				{
					m_VNItemGalleryScript.SelectedBatch(16);
					break;
				}
			case VNGalleryCategory.CG:
				{
                    // The CG tab reopens the batch held in lastCGSelection rather than a fixed
                    // one.
                    m_VNBChapterGalleryScript.SelectedBatch(lastCGSelection);
					break;
				}
			case VNGalleryCategory.EpilogueCG:
				{
					// The epilogue panel has no gallery script here, so showing the panel is all
					// it needs.
					break;
				}
		}

		for (int i = 0; i < m_CategoryButtons.Length; i++)
		{
            // Buttons greyed out in Start are not interactable, so they keep their half alpha
            // while the others return to full opacity.
            if(m_CategoryButtons[i].IsInteractable())
            {
                m_CategoryButtons[i].image.color = new Color(1, 1, 1, 1);
            }
            
            m_CategoryButtons[i].image.sprite = m_ExtrasDefaultSprite[i];
        }
		Button selectedButton = m_CategoryButtons[(int)_WhatSelected];
		selectedButton.image.sprite = m_CategoryButtons[(int)_WhatSelected].spriteState.highlightedSprite;
		selectedButton.image.color = new Color(1, 1, 1, 0.75f);
	}

	public void SelectCategory(int _IndexSelected)
	{
		if (_IndexSelected != (int)m_CurrentCategory)
		{
			InitiateSelectedSection((VNGalleryCategory)_IndexSelected);
		}
	}

	public void ClosePanel()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
		gameObject.SetActive(false);
	}
}
