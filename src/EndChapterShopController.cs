/*
 * Sells the next chapter at a chapter's end, offering the single chapter and, for chapters 2 to 4,
 * a multi-chapter bundle. Init checks the network and passes the raw chapter number to InitUI.
 * InitUI maps that number to a product ID, looks up store metadata, picks the bundle and fills the
 * texts; no network or missing metadata leads to HandleRetry, whose popup calls Init again. For
 * the all-chapters bundle, Update counts down a 24-hour discount and switches to the regular
 * bundle ID when it ends. A pending purchase blocks further buy clicks; a completed one fades the
 * panel out, advances to the next chapter and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityExtensions;
using ObriTro;

public class EndChapterShopController : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Ribbon;
	[SerializeField]
	private GameObject m_BundleArea;
	[SerializeField]
	private GameObject m_TimeContainer;

	[SerializeField]
	private Image m_CharacterImage;
	[SerializeField]
	private Image m_Background;

	[SerializeField]
	private Text m_DiscountText;
	[SerializeField]
	private Text m_ChapterNumber;
	[SerializeField]
	private Text m_ChapterName;
	[SerializeField]
	private Text m_ChapterPrice;

	[SerializeField]
	private Text m_BundleOriginalPrice;
	[SerializeField]
	private Text m_BundleName;
	[SerializeField]
	private Text m_BundlePrice;
	[SerializeField]
	private Text m_Timer;

	[SerializeField]
	private Button m_BuyChapterButton;
	[SerializeField]
	private Button m_BuyAllChaptersButton;

	[SerializeField]
	private RectTransform m_ChapterDetailsRectTransform;

	[SerializeField]
	private Text[] m_Chapters;

	[SerializeField]
	private Sprite[] m_CharacterSprites;
	[SerializeField]
	private Sprite[] m_BGSprites;

	[SerializeField]
	private TweenFade m_Contents;

	/// <summary>
	/// Discount window bounds and remaining time, all in seconds since the Unix epoch.
	/// </summary>
	private float startTimeEpoch;
	private float endTimeEpoch;
	private float secondsLeft;

	/// <summary>
	/// Keeps the raw chapter number passed to Init so HandleRetry can replay it.
	/// </summary>
	private string chapterId;
	private string bundleId;
	/// <summary>
	/// Store ID of the single chapter, built in InitUI as "chap" plus the chapter number.
	/// </summary>
	private string productId;

	private ChapterBundle chapterBundle;

	private bool hasDiscount;

	private UnityEngine.Purchasing.ProductMetadata chapterProductMetadata;
	private UnityEngine.Purchasing.ProductMetadata bundleProductMetadata;

	/// <summary>
	/// Cleared when a purchase starts and set again only on failure, so repeated clicks cannot
	/// start a second purchase.
	/// </summary>
	private bool interactable = true;

	enum ChapterBundle
	{
		None,
		AllChapters,
		Chapter3Onwards,
		Chapter4Onwards
	}

	/// <summary>
	/// These subscriptions are paired with OnDisable, so a disabled or destroyed shop no longer
	/// reacts to purchase events.
	/// </summary>
	private void OnEnable()
	{
		VNIAPLoadingScript.OnPurchaseEnd += OnPurchaseComplete;
		IAPService.OnPurchaseFailed += OnPurchasedFailed;
	}

	private void OnDisable()
	{
		VNIAPLoadingScript.OnPurchaseEnd -= OnPurchaseComplete;
		IAPService.OnPurchaseFailed -= OnPurchasedFailed;
	}

	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
		// Only the all-chapters sale sets hasDiscount. Example: 82400 seconds left shows
		// "22:53:20". Once the time reaches zero, later bundle purchases use the regular
		// all-chapters ID.
		if (hasDiscount)
		{
			secondsLeft -= Time.deltaTime;
			if (secondsLeft > 0)
			{
				m_Timer.text = TimerString((int)secondsLeft);
			}
			else
			{
				m_TimeContainer.gameObject.SetActive(false);

				bundleId = IAPService.kChapterAllID.id;
				hasDiscount = false;
			}
		}
	}

	public void Init(string p_chapterId)
	{
		chapterId = p_chapterId;

		// Store prices can't be loaded without a network, so the retry popup is shown instead of
		// the UI.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			HandleRetry();
			return;
		}

		InitUI (p_chapterId);
	}

	/// <summary>
	/// The parameter shadows the field, so the IDs assigned in the switch change only this local
	/// copy; the field keeps the raw number for retries.
	/// </summary>
	private void InitUI (string chapterId)
	{
		m_TimeContainer.gameObject.SetActive(false);

		int charIndex = 0;
		string chapNum = string.Empty;
		string charName = string.Empty;

		// Example: "3" gives productId "chap3", character sprite 1 and the Chapter 3 Onwards
		// bundle. Chapters 5 to 7 leave chapterBundle unset, so on a fresh controller it stays
		// None. An unknown number leaves productId as "chap" with sprite 0.
		productId = "chap";
		switch (chapterId)
		{
			case ("2"):
				charIndex = 0;
				chapNum = "Chapter 2";
				charName = "Hannah";
				chapterId = IAPService.kChapter2Object.id;
				chapterBundle = ChapterBundle.AllChapters;
				productId += "2";
				break;
			case ("3"):
				charIndex = 1;
				chapNum = "Chapter 3";
				charName = "Zachary";
				chapterId = IAPService.kChapter3Object.id;
				chapterBundle = ChapterBundle.Chapter3Onwards;
				productId += "3";
				break;
			case ("4"):
				charIndex = 2;
				chapNum = "Chapter 4";
				charName = "Marianne";
				chapterId = IAPService.kChapter4Object.id;
				chapterBundle = ChapterBundle.Chapter4Onwards;
				productId += "4";
				break;
			case ("5"):
				charIndex = 3;
				chapNum = "Chapter 5";
				charName = "Rebecca";
				chapterId = IAPService.kChapter5Object.id;
				productId += "5";
				break;
			case ("6"):
				charIndex = 4;
				chapNum = "Chapter 6";
				charName = "Ashton";
				chapterId = IAPService.kChapter6Object.id;
				productId += "6";
				break;
			case ("7"):
				charIndex = 5;
				chapNum = "Chapter 7";
				charName = "Luke";
				chapterId = IAPService.kChapter7Object.id;
				productId += "7";
				break;
			default:
				break;
		}

		chapterProductMetadata = Service.Get<IAPService>().GetProductInfo(productId);
		// A null result means the store has no data for this product, and it is handled the same
		// way as being offline.
		if (chapterProductMetadata == null)
		{
			HandleRetry();
			return;
		}

		switch (chapterBundle) 
		{
			// With no bundle, the chapter panel is scaled up by 1.2 to fill the space of the
			// hidden bundle area.
			case ChapterBundle.None:
				m_Background.sprite = m_BGSprites[1];
				m_ChapterDetailsRectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
				m_BundleArea.SetActive(false);
				break;
			case ChapterBundle.AllChapters:
				{
					m_BundleName.text = "All Chapters";

					// Without a saved timer, startTimeEpoch stays 0, so the window ends 86400
					// seconds after the epoch and the regular -20% branch is taken.
					if (GameUtility.GetGameData().DiscountTimer != null)
					{
						startTimeEpoch = float.Parse (GameUtility.GetGameData().DiscountTimer);
					}
					// The sale lasts 24 hours from the saved start and is active only while start
					// <= now < start + 86400.
					endTimeEpoch = startTimeEpoch + (3600 * 24);
					secondsLeft = endTimeEpoch - EpochTimeNow();
	    			if (EpochTimeNow() < endTimeEpoch && EpochTimeNow() >= startTimeEpoch)
					{
						hasDiscount = true;

						m_Ribbon.gameObject.SetActive(true);
						m_DiscountText.text = "-35%";
						bundleId = IAPService.kChapterAllSaleID.id;

						m_TimeContainer.gameObject.SetActive(true);
						// The original price is the first character of the chapter's localized
						// price string followed by six times the chapter price, e.g. "$2.99" gives
						// "$17.94".
						m_BundleOriginalPrice.text = chapterProductMetadata.localizedPriceString.Substring (0, 1) + (chapterProductMetadata.localizedPrice * 6).ToString ();
					}
					else
					{
						hasDiscount = false;
						m_Ribbon.gameObject.SetActive(true);
						m_DiscountText.text = "-20%";
						bundleId = IAPService.kChapterAllID.id;

						m_BundleOriginalPrice.text = chapterProductMetadata.localizedPriceString.Substring (0, 1) + (chapterProductMetadata.localizedPrice * 6).ToString ();
					}
				}
				break;
			case ChapterBundle.Chapter3Onwards:
				{
					m_BundleName.text = "Chapter 3 Onwards";

					m_Ribbon.gameObject.SetActive(false);
					m_BundleOriginalPrice.gameObject.SetActive(false);
					bundleId = IAPService.kChapter3OnwardsID.id;

					// Dims the first chapter list entry to grey 140/255 for this bundle; the
					// Chapter 4 case dims the first two.
					m_Chapters[0].color = new Color (140f / 255f, 140f / 255f, 140f / 255f);
				}
				break;
			case ChapterBundle.Chapter4Onwards:
				{
					m_BundleName.text = "Chapter 4 Onwards";

					m_Ribbon.gameObject.SetActive(false);
					m_BundleOriginalPrice.gameObject.SetActive(false);
					bundleId = IAPService.kChapter4OnwardsID.id;

					m_Chapters[0].color = new Color (140f / 255f, 140f / 255f, 140f / 255f);
					m_Chapters[1].color = new Color (140f / 255f, 140f / 255f, 140f / 255f);
				}
				break;
			default:
				break;
		}

		// The bundle price is fetched only after bundleId is chosen above; a missing entry returns
		// before the chapter texts are filled.
		if (chapterBundle != ChapterBundle.None) 
		{
			bundleProductMetadata = Service.Get<IAPService>().GetProductInfo(bundleId);
			if (bundleProductMetadata == null)
			{
				HandleRetry();
				return;
			}
			
			m_BundlePrice.text = bundleProductMetadata.localizedPriceString;
		}

		m_CharacterImage.gameObject.SetActive(true);
		m_CharacterImage.sprite = m_CharacterSprites [charIndex];
		m_ChapterNumber.text = chapNum;
		m_ChapterName.text = charName;
		m_ChapterPrice.text = chapterProductMetadata.localizedPriceString;
	}

	private void HandleRetry()
	{
		Service.Get<PopupService>().ShowNotificationCanvas("Please connect to internet before proceeding.", "Retry", (object[] param) =>
		{
			Init (chapterId);
		});
	}

	/// <summary>
	/// Current UTC time as float seconds since 1970-01-01.
	/// </summary>
	private float EpochTimeNow()
	{
		TimeSpan span = (System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		return (float)span.TotalSeconds;
	}

	/// <summary>
	/// Formats seconds as HH:MM:SS with hours not capped at 24, e.g. 3725 gives "01:02:05".
	/// </summary>
	private string TimerString(int totalSeconds)
	{
		int hours = totalSeconds / 3600;
		int mins = ((totalSeconds % 3600) / 60);
		int seconds = ((totalSeconds % 3600) % 60);
		return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, mins, seconds);
	}

	public void OnBuyChapterClick()
	{
		if (!interactable)
			return;
		
		// Buys with the same key InitUI used for the price lookup.
		Service.Get<IAPService>().BuyProductID(productId);
		interactable = false;
	}

	public void OnBuyBundleClick()
	{
		if (!interactable)
			return;

		Service.Get<IAPService>().BuyProductID(bundleId);
		interactable = false;
	}

	/// <summary>
	/// Any purchase-end event, whether for the chapter or the bundle, closes the panel.
	/// </summary>
	private void OnPurchaseComplete(params object[] param)
	{
		StartCoroutine(Close());
	}

	private void OnPurchasedFailed(params object[] param)
	{
		interactable = true;
	}

	/// <summary>
	/// Waits for the one-second fade to finish before advancing the story, then destroys this
	/// panel.
	/// </summary>
	private IEnumerator Close()
	{
		yield return this.StartTask(m_Contents.FadeOutCoroutine(1f)).UntilDone;

		VNManager.Instance.handleNextChapter();

		Destroy(gameObject);
	}
}
