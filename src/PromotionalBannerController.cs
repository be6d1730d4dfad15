/*
 * Shows an all-chapters sale banner with its price, a computed original price and a countdown to
 * the end of the 24-hour discount window. Init runs from Start and starts the countdown only when
 * a saved discount start exists. When time runs out, Close is pressed or a purchase completes, the
 * banner either calls the callback set by AddCallback and destroys itself, or just hides. A
 * purchase locks the buy and close buttons until a failure event unlocks them.
 */
using UnityEngine;
using ObriTro;
using UnityEngine.UI;
using System;

public class PromotionalBannerController : MonoBehaviour
{
	[SerializeField]
	Text m_Price;
	[SerializeField]
	Text m_OriginalPrice;
	[SerializeField]
	Text m_Discount;

	[SerializeField]
	Text m_Timer;

	float startTimeEpoch;
	float endTimeEpoch;
	float secondsLeft;

	/// <summary>
	/// Set only when a saved discount start time was found; without it, Update does nothing and the
	/// banner never times out.
	/// </summary>
	bool isInit;
	BELRENEXAction callback;

	private bool interactable = true;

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
		Init();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isInit)
		{
			secondsLeft -= Time.deltaTime;
			if (secondsLeft > 0)
			{
				m_Timer.text = TimerString ((int)secondsLeft);
			}
			else
			{
				// If the window had already ended when Init ran, secondsLeft starts negative and
				// the banner closes on the first frame.
				if (callback != null)
				{
					callback.Invoke();
					Destroy(gameObject);
				}
				else
				{
					this.gameObject.SetActive(false);
				}
			}
		}
	}

	public void AddCallback(BELRENEXAction callback)
	{
		this.callback = callback;
	}

	private string TimerString(int totalSeconds)
	{
		int hours = totalSeconds / 3600;
		int mins = ((totalSeconds % 3600) / 60);
		int seconds = ((totalSeconds % 3600) % 60);
		return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, mins, seconds);
	}

	private void Init()
	{
		UnityEngine.Purchasing.ProductMetadata product1Meta = Service.Get<IAPService>().GetProductInfo (IAPService.kChapter2Object.id);
		UnityEngine.Purchasing.ProductMetadata product2Meta = Service.Get<IAPService>().GetProductInfo (IAPService.kChapterAllSaleID.id);
		// The original price is six times the chapter 2 price, prefixed with the first character
		// of that price string.
		m_OriginalPrice.text = product1Meta.localizedPriceString.Substring (0, 1) + (product1Meta.localizedPrice * 6).ToString ();
		m_Price.text = product2Meta.localizedPriceString;
		m_Discount.text = "-35%*";

		if (GameUtility.GetGameData().DiscountTimer != null)
		{
			startTimeEpoch = float.Parse (GameUtility.GetGameData().DiscountTimer);
			endTimeEpoch = startTimeEpoch + (3600 * 24);
			secondsLeft = endTimeEpoch - (float)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			isInit = true;
		}
	}

	public void OnBuyClick()
	{
		if (!interactable)
			return;
		
		Service.Get<IAPService>().BuyProductID(IAPService.kChapterAllSaleID.id);
		interactable = false;
	}

	public void Close()
	{
		// Closing is ignored while a purchase is in progress.
		if (!interactable)
			return;
		
		if (callback != null)
		{
			callback.Invoke();
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	private void OnPurchaseComplete(params object[] param)
	{
		if (callback != null)
		{
			callback.Invoke();
			Destroy(gameObject);
		}
		else
		{
			// With no callback, a completed purchase also hides the main menu's shop notification.
			if (SceneStarter.Instance != null && SceneStarter.Instance.mainMenuController.ShopNotification != null)
			{
				SceneStarter.Instance.mainMenuController.ShopNotification.SetActive(false);
			}

			this.gameObject.SetActive(false);
		}
	}

	private void OnPurchasedFailed(params object[] param)
	{
		interactable = true;
	}
}
