/*
 * Full-screen gallery viewer. Init starts an async load, using the last path segment for
 * backgrounds and the full path otherwise. Update polls the load, showing a loading object, then
 * instantiates the asset, applies the numeric action as a background state and fades in. A click
 * or Escape, or a failed load, runs the reversed fade through Close. FinishAnimating then destroys
 * the viewer and the instantiated object.
 */
using UnityEngine;
using ObriTro;

public class GalleryFullScreenScript : MonoBehaviour {

	[SerializeField]
    TweenFade m_fadeScript;
    [SerializeField]
    GameObject m_containerObject;
    [SerializeField]
    GameObject m_loadingObject;

    GameObject currentObject;

	private string m_action;
	private float m_posX;
	private float m_posY;
	
	private bool isAnimating = false;
	private bool isOpened = false;

	private float loadTime = 0;
	private float projectedLoadTime = 0;
	private LoadAssetOperationFull assetOperation;

	public void Init(string resourcePath, float posX, float posY, string action, VNGalleryItem.VNGalleryItemType itemType)
	{
		loadTime = 0;
		// A tiny first threshold makes the first poll, and the loading indicator, happen on the
		// first Update.
		projectedLoadTime = 0.0001f;

        isAnimating = true;
        // The fade stays off until the asset is ready to show.
        m_fadeScript.enabled = false;

		if (itemType == VNGalleryItem.VNGalleryItemType.BACKGROUNDS)
		{
			string[] pathSplit = resourcePath.Split('/');
			// A path without '/' only logs; the last element is still used, which is then the
			// whole path.
			if (pathSplit.Length < 2)
			{
				Debug.LogError("NOT A VALID PATH FOR ASSET: " + resourcePath);
			}
			string assetIndex = pathSplit[pathSplit.Length - 1];

			this.assetOperation = Service.Get<AssetService>().GetAsyncBackgroundAsset(assetIndex);
		}
		else
		{
			this.assetOperation = Service.Get<AssetService>().GetAsyncAsset(resourcePath);
		}
		this.m_action = action;
        this.m_posX = posX;
        this.m_posY = posY;
	}

    public void InstantiateAsset(Object asset)
    {
        currentObject = Instantiate(asset) as GameObject;
		Vector3 t = currentObject.transform.position;

		// Offsets the prefab's own position by 10000 plus posX on x and by posY on y.
		currentObject.transform.position = new Vector3(t.x + 10000f + m_posX, t.y + m_posY, t.z);
          
		// Ensures a VNBackgroundControl exists so the action can set its state.
		VNBackgroundControl bgReference = currentObject.GetComponent<VNBackgroundControl>();
		if (bgReference == null)
		{
			bgReference = currentObject.AddComponent<VNBackgroundControl>();
		}
		
		int val = 0;
		// A non-numeric action leaves the state unchanged.
		if (int.TryParse(m_action, out val))
		{
			bgReference.changeState(val);
		}
	}

	public void Update()
	{
		// && binds before ||: a click closes only when no fade runs, but Escape always closes.
		if (!isAnimating && Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape))
		{
			Close();
		}

        if (this.assetOperation != null)
        {
            this.loadTime += Time.deltaTime;
            if (this.loadTime >= this.projectedLoadTime)
            {
                if (!this.m_loadingObject.activeSelf)
                {
                    this.m_loadingObject.SetActive(true);
                }

                if (this.assetOperation.IsDone())
                {
                    Object asset = this.assetOperation.GetAsset<Object>();
                    // A load that finishes with no asset closes the viewer instead of showing it.
                    if (asset == null)
                    {
                        this.assetOperation = null;
                        this.Close();
                        return;
                    }
                    this.InstantiateAsset(asset);

                    // Cleared so polling stops after this frame.
                    this.assetOperation = null;

                    this.m_loadingObject.SetActive(false);

                    m_fadeScript.isInverse = false;
                    m_fadeScript.enabled = true;
                }
                else
                {
                    // Not done yet: the next poll waits about 0.5 s more, e.g. a first check at
                    // 0.02 s moves the next to 0.5001 s.
                    projectedLoadTime += 0.5f;
                }
            }
        }
    }
    
	public void Close()
    {
        m_fadeScript.isInverse = true;
        m_fadeScript.enabled = true;
        isAnimating = true;
	}

	public void FinishAnimating()
	{
		isAnimating = false;
	
		// A fade that ends after Close, even the first one, closes the viewer.
		if (isOpened || m_fadeScript.isInverse)
		{
			GameObject.Destroy(gameObject);
            GameObject.Destroy(currentObject);
		}

		isOpened = true;
	}
}
