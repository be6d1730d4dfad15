/*
 * Exposes the dialog box's inspector-assigned UI pieces through read-only properties for other
 * code to fill and toggle. It also forwards clicks to the VNManager singleton as a request for the
 * next command.
 */
using UnityEngine;
using UnityEngine.UI;

public class VNDialogController : MonoBehaviour 
{
	[SerializeField]
	private Text m_NameTag;

	[SerializeField]
	private Text m_TextBox;

	[SerializeField]
	private Text m_TextBoxTemporary;

	[SerializeField]
	private RectTransform m_ScrollRect;

	[SerializeField]
	private Image m_Portrait;

	[SerializeField]
	private GameObject m_TextBoxContainer;

	[SerializeField]
	private VNPhoneCallScript m_PhoneCall;

	[SerializeField]
	private GameObject m_VisualQue;

	/// <summary>
	/// Each property only returns its field, so the references can be set only in the inspector.
	/// </summary>
	public Text NameTag
	{
		get
		{
			return m_NameTag;
		}
	}
	
	public Text TextBox
	{
		get
		{
			return m_TextBox;
		}
	}
	
	public Text TextBoxTemporary
	{
		get
		{
			return m_TextBoxTemporary;
		}
	}
	
	public RectTransform ScrollRect
	{
		get
		{
			return m_ScrollRect;
		}
	}
	
	public Image Portrait
	{
		get
		{
			return m_Portrait;
		}
	}
	
	public GameObject TextBoxContainer
	{
		get
		{
			return m_TextBoxContainer;
		}
	}
	
	public VNPhoneCallScript PhoneCall
	{
		get
		{
			return m_PhoneCall;
		}
	}
	
	public GameObject VisualQue
	{
		get
		{
			return m_VisualQue;
		}
	}

	private void Awake()
	{

	}
	
	/// <summary>
	/// VNManager.Instance must already exist when a click arrives.
	/// </summary>
	public void OnClick()
	{
		VNManager.Instance.NextCommandReceived(false);
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
