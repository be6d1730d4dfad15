/*
 * Fills one gallery panel with a grid of cells for a chosen batch of the gallery data. Selector
 * buttons reach it through the static VNGallerySelectorScript.clickAction, which it joins while
 * enabled. Start hides selector buttons whose batch has no unlocked item, lights the first glow
 * and builds the starting batch set in the inspector. SelectedBatch then moves the glow and
 * rebuilds the grid only when the batch changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;
using ObriTro;

public class VNGalleryScript : MonoBehaviour
{
    //This will dynamically populate the collection view.
    [SerializeField] private Image[] m_glowImg;
    //To hide Lock Buttons as the player unlocks the unlockables in a specific batch.
    [SerializeField] private UnlockableButtonScript[] m_SelectionButtons;
	[SerializeField] private GameObject m_SingleImage;
    [SerializeField] private RectTransform m_ImagesRect;
    /// <summary>
    /// Set in the inspector as the batch built at Start; SelectedBatch skips the rebuild when asked
    /// for this same batch.
    /// </summary>
    [SerializeField] private int m_CurrentBatch = 0;
    /// <summary>
    /// Maps batch numbers to glow images: the position of a batch number in this list is the index
    /// of its glow in m_glowImg.
    /// </summary>
    [SerializeField] private List<int> m_glowIds;

    private List<GameObject> m_CurrentImages = new List<GameObject>();

    private void OnEnable()
    {
        // Because the handler is added on enable and removed on disable, every enabled gallery
        // panel reacts to any selector click and hidden panels react to none.
        VNGallerySelectorScript.clickAction += selectorClickButton;
    }

    private void OnDisable()
    {
        VNGallerySelectorScript.clickAction -= selectorClickButton;
    }

    //For buttons.
    private void selectorClickButton(object[] param)
    {
        SelectedBatch((int)param[0]);
    }
	void Start ()
    {
		//------------
		for (int i = 1; i < m_SelectionButtons.Length; i++)
		{
            // The button's own batchNo, not its position in the array, picks the batch that is
            // scanned.
            int groupIndex = m_SelectionButtons[i].GetComponent<VNGallerySelectorScript>().batchNo;
            VNGalleryBatch batch = GameUtility.GetGalleryData().VNGalleryBatches[groupIndex];

            bool foundUnlockedItem = false;
            if (!GameData.isBuildType(BUILD_TYPE_ENUM.DEMO))
            {
                for (int j = 0; j < batch.VNGalleryItems.Count; j++)
                {
                    if (GameUtility.GetGameData().isGalleryUnlocked(batch.VNGalleryItems[j].AssetName))
                    {
                        foundUnlockedItem = true;
                        break;
                    }
                }
            }
			if (!foundUnlockedItem)
			{
				m_SelectionButtons[i].CheckToUnlock(false);
			}
		}
		//------------------------------

		m_SingleImage.SetActive(false);
        ResetGlow();
        m_glowImg[0].enabled = true;
        PopulateCollection(m_CurrentBatch);
    }

	private void PopulateCollection(int _GetBatch)
	{
		foreach (GameObject _Images in m_CurrentImages)
		{
			Destroy(_Images);
		}
		m_CurrentImages.Clear();

		//to access specific batch of images, the gallery scene collection is saved in 2D list form.
		//Gets the chosen batch from all batches... then checks their stage save value...
		if (_GetBatch+1 > GameUtility.GetGalleryData().VNGalleryBatches.Count)
		{
			// An index equal to or above the batch count is refused; for example, with 5 batches,
			// index 5 gives 6 > 5.
			D.Error("WARNING NO SUCH BATCH AVAILABLE", true);
			return;
		}
		VNGalleryBatch currentBatch = GameUtility.GetGalleryData().VNGalleryBatches[_GetBatch];
		for ( int i = 0; i < currentBatch.VNGalleryItems.Count; i++)
		{
			GameObject newImage = Instantiate(m_SingleImage);
			newImage.SetActive(true);
			newImage.transform.SetParent(m_ImagesRect, false);
			m_CurrentImages.Add(newImage);

			VNGalleryItem currentItem = currentBatch.VNGalleryItems[i];
            

            if (GameUtility.GetGameData().isGalleryUnlocked(currentItem.AssetName))
			{
                string spritePath = "Gallery/" + currentItem.ThumbnailName;

                Sprite sprite_gallery = Service.Get<AssetService>().GetSharedAsset(spritePath);
				float posX = 0;
				float posY = 0;
				string BGAction = string.Empty;
                
				if (currentItem.posX != null)
				{
					// Positions are parsed with the invariant culture, so a value like 1.5 reads
					// the same under any system locale; a null position stays 0.
					posX = float.Parse(currentItem.posX, CultureInfo.InvariantCulture);
				}
				if (currentItem.posY != null)
				{
					posY = float.Parse(currentItem.posY, CultureInfo.InvariantCulture);
                }
				if (currentItem.BGAction != null)
				{
					BGAction = currentItem.BGAction;
				}
                
                newImage.GetComponent<VNGalleryImage>().Init(sprite_gallery, currentItem.AssetName, posX, posY, BGAction, currentItem.ItemType);
			}
			else //<- This will lock Cgs and BG that are not yet available.
			{
				Debug.Log("Item is still locked: " + currentItem.AssetName);
				newImage.GetComponent<VNGalleryImage>().Init(null);
			}
		}
	}
    public void SelectedBatch(int _WhichSelected)
    {
        ResetGlow();
        // A batch missing from m_glowIds leaves every glow off.
        if( m_glowIds.Contains(_WhichSelected))
        {
            m_glowImg[m_glowIds.IndexOf(_WhichSelected)].enabled = true;
        }
        if (_WhichSelected != m_CurrentBatch)
        {
            m_ImagesRect.anchoredPosition = new Vector2(0, 0);
            m_CurrentBatch = _WhichSelected;
            PopulateCollection(_WhichSelected);
        }
    }

    private void ResetGlow()
    {
        foreach (Image img in m_glowImg)
        {
            img.enabled = false;
        }
    }
}
