/*
 * One cell in the endings grid. Init shows either the thumbnail and ending name or a padlock, and
 * a click opens the epilogue popup for the stored item only when the cell was given a name.
 */
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

public class VNEndingsImage : MonoBehaviour
{

    [SerializeField] private Image m_ImageComponent;
    [SerializeField] private Text m_TextComponent;
    [SerializeField] private GameObject m_Padlock;


    private string m_Name;
    private VNGalleryItem.VNGalleryItemType m_ItemType;
    private VNEndingsItems epilogueItems;

    public void Init(VNEndingsItems epiItems, Sprite _GetImage = null,string name = "", string tab = "", string endingName = "")
    {
        // The item is stored even for a locked cell, where Init is called with null.
        epilogueItems = epiItems;

        if (_GetImage != null)
        {
            m_ImageComponent.sprite = _GetImage;
            m_ImageComponent.gameObject.SetActive(true);
            m_Padlock.SetActive(false);
            m_Name = name;
            m_TextComponent.text = endingName;
            m_TextComponent.gameObject.SetActive(true);
        }
        else
        {
            m_ImageComponent.enabled = false;
            m_ImageComponent.enabled = true;
            m_Padlock.SetActive(true);
        }
    }

    public void OnClick()
    {
        // Locked cells never set a name, so clicks on them do nothing.
        if (!string.IsNullOrEmpty(m_Name))
        {
            Service.Get<PopupService>().ShowExtrasEpilogue(epilogueItems);
        }
    }
}
