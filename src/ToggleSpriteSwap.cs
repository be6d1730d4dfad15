using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script can be attached to a Unity UI Toggle.
/// When toggled on or off, the image sprite will be changed.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class ToggleSpriteSwap : MonoBehaviour
{
	[SerializeField]
	private Sprite m_OffSprite;
	
	[SerializeField]
	private Sprite m_OnSprite;

	[SerializeField]
	private Image m_TargetImage;

	private Toggle toggle;

	private void Awake()
	{
		toggle = GetComponent<Toggle>();
	}

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}

	/// <summary>
	/// Nothing here subscribes this method, so it must be wired to the toggle's value-changed event
	/// in the inspector or the sprite never changes.
	/// </summary>
	public void OnToggleChangeState()
	{
		if(toggle.isOn)
		{
			m_TargetImage.sprite = m_OnSprite;
		}
		
		else
		{
			m_TargetImage.sprite = m_OffSprite;
		}
	}
}
