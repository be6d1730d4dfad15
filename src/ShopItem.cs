/*
 * A shop tile that shows one product in one of four states and reports clicks to its owner. Init
 * resets every optional panel, then shows a lock cover, a price, or a PURCHASED or FREE label, and
 * sets whether the button can be pressed. OnClick passes the tile itself to the stored callback so
 * the owner can tell tiles apart. The getters expose the tile's texts and panels so the owner can
 * add titles, ribbons and timers after Init.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using ObriTro;

public class ShopItem : MonoBehaviour
{
	public enum State
	{
		Locked,
		Free,
		Available,
		Purchased,
	}

	[SerializeField]
	private Image m_ItemImage;

	[SerializeField]
	private Text m_TitleText;
	[SerializeField]
	private Text m_SubtitleText;
	[SerializeField]
	private Text m_DiscountText;
	[SerializeField]
	private Text m_PriceText;
	[SerializeField]
	private Text m_OriginalPriceText;

	[SerializeField]
	private Text m_TimerText;

	[SerializeField]
	private GameObject m_RibbonObject;
	[SerializeField]
	private GameObject m_ItemDetailsPanel;
	[SerializeField]
	private GameObject m_LockedCover;

	[SerializeField]
	private GameObject m_TimePanel;

	[SerializeField]
	private Button m_Button;

	private string productID;

	private float startTimeEpoch;
	private float endTimeEpoch;
	private float currentTimeEpoch;

	BELRENEXAction callback;


	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// productMetadata is read only in the Available state, so the other states accept null. This
	/// call hides the ribbon, details, cover, original price and time panel, so callers must set
	/// any extra visuals after it.
	/// </summary>
	public void Init(UnityEngine.Purchasing.ProductMetadata productMetadata, State state, BELRENEXAction callback = null)
	{
		m_RibbonObject.SetActive(false);
		m_ItemDetailsPanel.SetActive(false);
		m_LockedCover.SetActive(false);
		m_OriginalPriceText.gameObject.SetActive(false);
		m_TimePanel.gameObject.SetActive(false);

		this.callback = callback;

		switch (state)
		{
			case State.Locked:
				Debug.Log("Locked");
				m_LockedCover.SetActive(true);
				m_Button.interactable = false;
				break;
			case State.Available:
				Debug.Log("Available");
				m_ItemDetailsPanel.SetActive(true);
				m_PriceText.text = productMetadata.localizedPriceString;
				m_Button.interactable = true;
				break;
			case State.Purchased:
				Debug.Log("Already Purchased");
				m_ItemDetailsPanel.SetActive(true);
				m_PriceText.text = "PURCHASED";
				m_Button.interactable = false;
				break;
			case State.Free:
				m_ItemDetailsPanel.SetActive(true);
				Debug.Log("Already Purchased");
				m_PriceText.text = "FREE";
				m_Button.interactable = false;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Does nothing when Init was given no callback.
	/// </summary>
	public void OnClick()
	{
		if (callback != null)
		{
			callback(this);
		}
	}


	#region Getters
	public Text TitleText
	{
		get { return m_TitleText; }
	}

	public Text SubtitleText
	{
		get { return m_SubtitleText; }
	}

	public Text PriceText
	{
		get { return m_PriceText; }
	}

	public Text OriginalPriceText
	{
		get { return m_OriginalPriceText; }
	}

	public Text DiscountText
	{
		get { return m_DiscountText; }
	}

	public Text TimerText
	{
		get { return m_TimerText; }
	}

	public GameObject RibbonObject
	{
		get { return m_RibbonObject; }
	}

	public GameObject ItemDetailsPanel
	{
		get { return m_ItemDetailsPanel; }
	}

	public GameObject LockedCover
	{
		get { return m_LockedCover; }
	}

	public GameObject TimePanel
	{
		get { return m_TimePanel; }
	}

	public Image ItemImage
	{
		get { return m_ItemImage; }
	}

	#endregion
}
