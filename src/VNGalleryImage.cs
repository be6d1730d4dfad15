/*
 * One cell in a gallery grid. Init shows either a thumbnail or a padlock and stores the data
 * needed to open the full-size view, and OnClick picks that view by item type.
 */
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

public class VNGalleryImage : MonoBehaviour {
	
	[SerializeField] private Image m_ImageComponent;
    [SerializeField] private GameObject m_Padlock;

	private string m_resPath;
	private float m_posX;
	private float m_posY;
	private string m_BGAction;
    private VNGalleryItem.VNGalleryItemType m_ItemType;
	
	public void Init(Sprite _GetImage = null, string resPath = "", float posX = 0, float posY = 0, string BGAction = "", VNGalleryItem.VNGalleryItemType itemType = VNGalleryItem.VNGalleryItemType.CGS)
	{
		if (_GetImage != null)
		{
			m_ImageComponent.sprite = _GetImage;
            m_Padlock.SetActive(false);
            // Only an unlocked cell stores a resource path, and OnClick uses that path as the sign
            // that the cell can be opened.
            m_resPath = resPath;
		}
		else
		{
			m_Padlock.SetActive(true);

		}
		m_posX = posX;
		m_posY = posY;
		m_BGAction = BGAction;
        m_ItemType = itemType;
    }

	public void OnClick()
	{
		if (!string.IsNullOrEmpty(m_resPath))
		{
            // Backgrounds and CGs open with their position and background action, and focus
            // objects open with the path alone. Any other type is ignored.
            switch (m_ItemType)
            {
                case VNGalleryItem.VNGalleryItemType.CGS:
                    Service.Get<PopupService>().ShowGalleryFullScreen(m_resPath, m_posX, m_posY, m_BGAction, m_ItemType);
                    break;
                case VNGalleryItem.VNGalleryItemType.BACKGROUNDS:
                    Service.Get<PopupService>().ShowGalleryFullScreen(m_resPath, m_posX, m_posY, m_BGAction, m_ItemType);
                    break;
                case VNGalleryItem.VNGalleryItemType.FOCUSOBJECTS:
                    Service.Get<PopupService>().ShowGalleryFocusObjectFullScreen(m_resPath);
                    break;
                default:
                    break;
            }
		}
	}
}
