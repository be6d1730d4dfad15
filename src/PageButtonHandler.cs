using UnityEngine;
using UnityEngine.UI;

public class PageButtonHandler : MonoBehaviour
{
    [SerializeField] private int m_id;
    [SerializeField] private VNSaveLoadHandler m_SaveLoadController;

    [SerializeField] private GameObject m_GlowObject;
    [SerializeField] private Image m_ImageComponent;
    [SerializeField] private Text m_TextComponent;
    // Use this for initialization
    void Start ()
    {
        // The key carries the version prefix, and page 1 is assumed when nothing is stored. Only
        // pages other than the stored one are greyed, and the current page keeps its editor look.
        if (m_id != PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "save_currentpage", 1))
        {
            m_TextComponent.color = Color.grey;
            m_GlowObject.SetActive(false);
        }
        
    }
    public void onClickPageNo()
    {
        ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

        // Without a controller the click only plays the sound.
        if (m_SaveLoadController != null)
        {
            m_SaveLoadController.InitSaveLoadPanelData(m_id);
        }
    }

    /// <summary>
    /// Function to turn off button colour and text colour to grey
    /// </summary> 
    public void ButtonColorOff()
    {
        m_GlowObject.SetActive(false);
        m_TextComponent.color = Color.grey;
        Color tempColor = m_ImageComponent.color;
        tempColor.a = 0;
        m_ImageComponent.color = tempColor;
    }

    /// <summary>
    /// Function to turn on button colour and text colour to white
    /// </summary> 
    public void ButtonColorOn()
    {
        m_GlowObject.SetActive(true);
        m_TextComponent.color = Color.white;
        Color tempColor = m_ImageComponent.color;
        tempColor.a = 1;
        m_ImageComponent.color = tempColor;
    }
}
