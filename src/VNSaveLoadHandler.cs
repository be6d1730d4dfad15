using System;
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

/// <summary>
/// The save and load screen: one page of SaveLoadButton slots at a time, the page kept in
/// PlayerPrefs. Saving writes the player to the slot and labels it "title_unixSeconds"; loading
/// goes through LoadGameFlow.
/// </summary>
public class VNSaveLoadHandler : MonoBehaviour
{
    [SerializeField] private SaveLoadButton[] m_slotButtons;
    [SerializeField] private PageButtonHandler[] m_pageButtons;
    [SerializeField] private Text m_titleText;

    private bool m_isLoad;
    private BELRENEXAction m_callback;

    /// <summary>
    /// The callback gets the slot id after a save, e.g. to take the slot's screenshot.
    /// </summary>
    public void Init(bool isLoad, BELRENEXAction callback)
    {
        m_isLoad = isLoad;
        m_callback = callback;
        m_titleText.text = isLoad ? "LOAD" : "SAVE";

        InitSaveLoadPanelData(PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "save_currentpage", 1));
    }

    /// <summary>
    /// Page 1 shows slots 1 to the number of buttons, page 2 the next ones, and so on.
    /// </summary>
    public void InitSaveLoadPanelData(int pageId)
    {
        PlayerPrefs.SetInt(GameData.PLAYER_PREFS_VERSION + "save_currentpage", pageId);

        for (int i = 0; i < m_slotButtons.Length; i++)
        {
            m_slotButtons[i].Init((pageId - 1) * m_slotButtons.Length + i + 1, OnSlotClicked, m_isLoad);
        }

        for (int i = 0; i < m_pageButtons.Length; i++)
        {
            if (i + 1 == pageId)
            {
                m_pageButtons[i].ButtonColorOn();
            }
            else
            {
                m_pageButtons[i].ButtonColorOff();
            }
        }
    }

    private void OnSlotClicked(params object[] param)
    {
        int slot = (int)param[0];

        if (m_isLoad)
        {
            LoadGameFlow(slot);
            return;
        }

        GameUtility.GetGameStateManager().saveData(slot);
        long seconds = ObriTroUtilities.CurrentTimeStamp();
        GameUtility.GetGameData().setSaveData(slot, GameUtility.GetGamePlayer().getStageTitle() + "_" + seconds);
        GameUtility.GetGameStateManager().persistSaveData();

        if (m_callback != null)
        {
            m_callback(slot);
        }
        else
        {
            InitSaveLoadPanelData(PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "save_currentpage", 1));
        }
    }

    public void Close()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

        if (VNManager.Instance != null)
        {
            VNManager.Instance.ChangePopup(VNUIManager.VNPopupScreen.NONE);
        }
        else
        {
            Service.Get<PopupService>().CloseTopestPopup();
        }
    }

    /// <summary>
    /// Loads the slot's player and enters the story scene, which resumes at the saved line.
    /// </summary>
    public static void LoadGameFlow(int slot)
    {
        GameLoader.Instance.LoadGame(slot);
        GameUtility.GetGamePlayer().isLoadGame = true;
        Service.Get<SceneService>().VNSceneScreen(true);
    }
}
