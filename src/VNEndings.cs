/*
 * Builds the endings gallery, where each selection button maps by index to an endings tab and one
 * tab at a time is shown as a grid of cloned image cells. Start hides the buttons of tabs with no
 * unlocked ending, opens the first tab that has one and lights its glow. SelectedBatch moves the
 * glow and rebuilds the grid through PopulateCollection only when the tab changes, since each
 * rebuild destroys all previous cells.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ObriTro;
using System;

public class VNEndings : MonoBehaviour {

    
    [SerializeField] private Image[] m_glowImg;
    [SerializeField] private GameObject m_SingleImage;
    [SerializeField] private UnlockableButtonScript[] m_SelectionButtons;
    [SerializeField] private RectTransform m_ImagesRect;

    private List<GameObject> m_CurrentImages = new List<GameObject>();
    /// <summary>
    /// Stays -1 until Start finds the first tab with an unlocked ending; after that it holds the
    /// index of the tab on screen.
    /// </summary>
    private int m_CurrentBatch = -1;
    private bool isFirstUnlocked = true;


    void Start()
    {
        //check hidden completey---------
        for (int i = 0; i < m_SelectionButtons.Length; i++)
        {
            VNEndingsTabs batchTab = GameUtility.GetEndingsData().VNEndingsTabs[i];
            bool foundUnlockedItem = false;
            // In a demo build the scan is skipped, so every selection button is hidden.
            if (!GameData.isBuildType(BUILD_TYPE_ENUM.DEMO))
            {
                for (int j = 0; j < batchTab.VNEndingsItems.Count; j++)
                {
                    if (GameUtility.GetGameData().isEndingUnlocked(batchTab.VNEndingsItems[j].id.ToString()))
                    {
                        if (m_CurrentBatch == -1)
                        {
                            // this will ensure the current page is the first non-empty, meaning unlocked page
                            m_CurrentBatch = i;
                        }
                        foundUnlockedItem = true;
                        // One unlocked item is enough to keep the button, so the scan of this tab
                        // stops there.
                        break;
                    }
                }
            }
            if (!foundUnlockedItem) // no unlocked items find, hide button
            {
                m_SelectionButtons[i].CheckToUnlock(false);
            }
        }

        //------------------------------

        m_SingleImage.SetActive(false);
        ResetGlow();
        m_glowImg[m_CurrentBatch].enabled = true;
        isFirstUnlocked = true;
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
		if (_GetBatch + 1 > GameUtility.GetEndingsData().VNEndingsTabs.Count)
		{
			// Any index at or past the tab count is rejected; for example, with 3 tabs, index 3
			// gives 4 > 3 and returns here.
			D.Error("WARNING NO SUCH BATCH AVAILABLE", true);
			return;
		}
		VNEndingsTabs currentBatch = GameUtility.GetEndingsData().VNEndingsTabs[_GetBatch];
		for (int i = 0; i < currentBatch.VNEndingsItems.Count; i++)
		{
			GameObject newImage = Instantiate(m_SingleImage);
			newImage.SetActive(true);
			// Passing worldPositionStays as false keeps the prefab's local layout under the grid
			// container.
			newImage.transform.SetParent(m_ImagesRect, false);
			m_CurrentImages.Add(newImage);

			VNEndingsItems currentItem = currentBatch.VNEndingsItems[i];

            if (GameUtility.GetGameData().isEndingUnlocked(currentItem.id.ToString()))
            {
                string assetPath = currentItem.GetAssetName();
                // The thumbnail is loaded from the cgepilogue bundle under the item's asset name
                // plus _Thumbnail, while the plain asset name is passed on as the cell's name.
                assetPath += "_Thumbnail";
                Sprite sprite_cg = Service.Get<AssetService>().GetRegularAsset<Sprite>("cgepilogue", assetPath);
                newImage.GetComponent<VNEndingsImage>().Init(currentItem, sprite_cg, currentItem.GetAssetName(), currentBatch.tabName, currentItem.EndingName);
            }
			else
			{
				Debug.Log("Item is still locked: " + currentItem.GetAssetName());
				newImage.GetComponent<VNEndingsImage>().Init(null);
			}
		}
	}
    public void SelectedBatch(int _WhichSelected)
    {
		isFirstUnlocked = true;

        ResetGlow();
        m_glowImg[_WhichSelected].enabled = true;
        if (_WhichSelected != m_CurrentBatch)
        {
            m_ImagesRect.anchoredPosition = new Vector2(0, 0);
            m_CurrentBatch = _WhichSelected;
            PopulateCollection(_WhichSelected);
        }
    }

    private void ResetGlow()
    {
        foreach(Image img in m_glowImg)
        {
            img.enabled = false;
        }
    }

}
