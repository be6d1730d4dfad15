/*
 * Builds the shop screen: a bundle tile chosen from which chapters are already unlocked, and a row
 * of single-chapter tiles for chapters 2 to 7. Init sets tile states and prices from store
 * metadata and saved game data. Tile clicks come back through PurchaseProduct, which buys the
 * matching product and blocks further purchases until that one ends or fails; a success reruns
 * Init so the tiles show their new state. Update counts down the all-chapters sale, swaps the
 * bundle to the regular price when it expires, and handles Escape when no VNManager instance
 * exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

public class ShopController : MonoBehaviour
{
	[SerializeField]
	private ShopItem bundleItem;
	[SerializeField]
	private ShopItem[] shopItems;

	[SerializeField]
	private GameObject m_RestorePurchaseButton;

	private string bundleId;
	private float startTimeEpoch;
	private float endTimeEpoch;
	private float secondsLeft;

	private string discount;

	/// <summary>
	/// Index i is chapter i + 2 and must line up with shopItems, which may not be longer than this
	/// array.
	/// </summary>
	private string[] productIds = new string[]
	{
		IAPService.kChapter2Object.id,
		IAPService.kChapter3Object.id,
		IAPService.kChapter4Object.id,
		IAPService.kChapter5Object.id,
		IAPService.kChapter6Object.id,
		IAPService.kChapter7Object.id
	};

	private bool hasBundleButton = true;
	private bool interactable = true;

	private void OnEnable()
	{
		VNIAPLoadingScript.OnPurchaseEnd += PurchaseCompleted;
		IAPService.OnPurchaseFailed += OnPurchasedFailed;
	}

	private void OnDisable()
	{
		VNIAPLoadingScript.OnPurchaseEnd -= PurchaseCompleted;
		IAPService.OnPurchaseFailed -= OnPurchasedFailed;
	}

	void PurchaseCompleted(params object[] param)
	{
		Init();
		interactable = true;

		// Hides the main menu shop notification once chapter 2 is unlocked.
		if (GameUtility.GetGameData().isDLCUnlocked("2") && SceneStarter.Instance != null && SceneStarter.Instance.mainMenuController.ShopNotification != null)
		{
			SceneStarter.Instance.mainMenuController.ShopNotification.SetActive(false);
		}
	}

	void OnPurchasedFailed(params object[] param)
	{
		interactable = true;
	}

	void Start()
	{
		Init();
	}

	private void Init()
	{
		m_RestorePurchaseButton.SetActive(false);
		bundleId = null;
		Debug.Log("Initializing Shop");

		// Chapter 2 not owned gives the all-chapters bundle, at the sale price inside the 24-hour
		// window. Owning 2 but not 3 gives Chapter 3 Onwards, and owning 2 and 3 but not 4 gives
		// Chapter 4 Onwards. Anything else leaves bundleId null, which hides the tile.
		if (GameUtility.GetGameData().isDLCUnlocked("2"))
		{
			if (GameUtility.GetGameData().isDLCUnlocked("3"))
			{
				if (!GameUtility.GetGameData().isDLCUnlocked("4"))
				{
					bundleId = IAPService.kChapter4OnwardsID.id;
				}
			}
			else
			{
				Debug.Log("Chapter 2 is unlocked, bundle button will be  Chap 3 Onwards");

				bundleId = IAPService.kChapter3OnwardsID.id;
			}
		}
		else
		{
			bundleId = IAPService.kChapterAllID.id;

			// Without a saved timer, startTimeEpoch keeps its last value (0 on first use), which
			// puts the window in the past.
			if (GameUtility.GetGameData().DiscountTimer != null)
			{
				startTimeEpoch = float.Parse(GameUtility.GetGameData().DiscountTimer);
			}

			endTimeEpoch = startTimeEpoch + (3600 * 24);
			secondsLeft = endTimeEpoch - EpochTimeNow();

			if (EpochTimeNow() < endTimeEpoch && EpochTimeNow() >= startTimeEpoch)
			{
				bundleId = IAPService.kChapterAllSaleID.id;
				discount = "-35%";
			}
			else
			{
				discount = "-20%";
			}
		}

		if (bundleId != null)
		{
			string title = string.Empty;
			string subtitle = string.Empty;
			ShopItem.State state = ShopItem.State.Available;

			bundleItem.gameObject.SetActive(true);

			var product = Service.Get<IAPService>().GetProductInfo(bundleId);

			if (bundleId == IAPService.kChapterAllSaleID.id)
			{
				title = "All";
				subtitle = "CHAPTERS";
			}
			else if (bundleId == IAPService.kChapterAllID.id)
			{
				title = "All";
				subtitle = "CHAPTERS";
			}
			else if (bundleId == IAPService.kChapter3OnwardsID.id)
			{
				title = "Chapter 3";
				subtitle = "ONWARDS";
			}
			else if (bundleId == IAPService.kChapter4OnwardsID.id)
			{
				title = "Chapter 4";
				subtitle = "ONWARDS";
			}

			// ShopItem.Init hides the ribbon and time panel, so the sale and discount visuals can
			// only be set after it.
			bundleItem.Init(product, state, PurchaseProduct);
			bundleItem.TitleText.text = title;
			bundleItem.SubtitleText.text = subtitle;

			if (bundleId == IAPService.kChapterAllSaleID.id)
			{
				bundleItem.TimePanel.SetActive(true);
				bundleItem.RibbonObject.SetActive(true);
				bundleItem.DiscountText.text = discount;
			}
			else if (bundleId == IAPService.kChapterAllID.id)
			{
				bundleItem.RibbonObject.SetActive(true);
				bundleItem.DiscountText.text = discount;
			}
		}
		else
		{
			bundleItem.gameObject.SetActive(false);
		}

		// Tiles before the first chapter not yet unlocked show Purchased, that chapter shows
		// Available and every later one is Locked. Example: chapters 2 and 3 unlocked gives
		// Purchased, Purchased, Available, Locked, Locked, Locked.
		var firstItemIsAvailable = true;

		for (int i = 0; i < shopItems.Length; i++)
		{
			var productData = Service.Get<IAPService>().GetProductInfo(productIds[i]);

			ShopItem.State state;

			if (firstItemIsAvailable)
			{
				state = ShopItem.State.Purchased;
			}
			else
			{
				state = ShopItem.State.Locked;
			}

			if (firstItemIsAvailable)
			{
				if (!GameUtility.GetGameData().isDLCUnlocked((i + 2).ToString()))
				{
					state = ShopItem.State.Available;
					firstItemIsAvailable = false;
				}
			}

			Debug.Log(i);
			shopItems[i].Init(productData, state, PurchaseProduct);
		}
	}

	public void RestorePurchase()
	{
		Service.Get<IAPService>().RestorePurchases();
	}

	private void PurchaseProduct(params object[] param)
	{
		if (!interactable)
			return;

		try
		{
			// param[0] is the tile itself, passed by ShopItem.OnClick. The bundle tile buys
			// bundleId; every other tile buys the product at its own index.
			ShopItem shopItem = (ShopItem)param[0];

			if (shopItem == bundleItem)
			{
				Service.Get<IAPService>().BuyProductID(bundleId);
				interactable = false;
				return;
			}

			for (int i = 0; i < shopItems.Length; i++)
			{
				if (shopItems[i] == shopItem)
				{
					Debug.Log("Product ID: " + productIds[i]);

					Service.Get<IAPService>().BuyProductID(productIds[i]);
					interactable = false;
					return;
				}
			}
		}
		catch
		{
		}
	}

	private float EpochTimeNow()
	{
		TimeSpan span = (System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		return (float)span.TotalSeconds;
	}

	private string TimerString(int totalSeconds)
	{
		int hours = totalSeconds / 3600;
		int mins = ((totalSeconds % 3600) / 60);
		int seconds = ((totalSeconds % 3600) % 60);
		return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, mins, seconds);
	}

	void Update()
	{
		// The countdown runs only for the sale bundle, and the timer text is set before the
		// decrement. On expiry the tile is rebuilt at the regular all-chapters price with "-20%".
		if (bundleId == IAPService.kChapterAllSaleID.id)
		{
			if (secondsLeft > 0)
			{
				bundleItem.TimerText.text = TimerString((int)secondsLeft);
				secondsLeft -= Time.deltaTime;
			}
			else
			{
				bundleId = IAPService.kChapterAllID.id;

				var product = Service.Get<IAPService>().GetProductInfo(bundleId);
				bundleItem.Init(product, ShopItem.State.Available, PurchaseProduct);

				bundleItem.RibbonObject.SetActive(true);
				bundleItem.DiscountText.text = "-20%";
			}
		}

		if (VNManager.Instance == null)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Service.Get<PopupService>().CloseTopestPopup();
			}
		}
	}

	public void Close()
	{
		Service.Get<PopupService>().CloseTopestPopup();

		Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
	}

	/// <summary>
	/// Rebuilds all tiles from the current unlock state.
	/// </summary>
	public virtual void OnPurchaseComplete(params object[] param)
	{
		Init();
	}
}
