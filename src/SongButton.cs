/*
 * Holds one music room entry, either a category or a song, with its display text, asset name and
 * image name, and passes clicks to the callback given in Init. Pointer enter and exit go to events
 * assigned in the inspector. Init must run before OnClick, because the callback is unset until
 * then.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SongButton : MonoBehaviour,IPointerEnterHandler, IPointerExitHandler {

	[SerializeField]
	private Text m_SongNameText;

	[SerializeField]
	private Image m_glowImage;

	[SerializeField]
	private UnityEvent m_OnPointerEnterEvent;
	[SerializeField]
	private UnityEvent m_OnPointerExitEvent;

	string songName;
	string assetName;
	string imageName;
	BELRENEXAction callback;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init(string songName, string assetName, string imageName, BELRENEXAction callback)
	{
		m_SongNameText.text = songName;
		this.songName = songName;
		this.assetName = assetName;
		this.imageName = imageName;
		this.callback = callback;
	}

	public void SetGlow(bool value)
	{
		m_glowImage.gameObject.SetActive (value);
	}

	/// <summary>
	/// Passes itself as param[0], which the receiver compares against its button lists by
	/// reference.
	/// </summary>
	public void OnClick()
	{
		callback(new object[] { this });
	}

	public string SongName 
	{
		get 
		{
			return songName;
		}
	}

	public string AssetName
	{
		get
		{
			return assetName;
		}
	}

	public string ImageName
	{
		get
		{
			return imageName;
		}
	}

	public void OnPointerEnter (PointerEventData eventData)
	{
		if (m_OnPointerEnterEvent != null)
			m_OnPointerEnterEvent.Invoke();
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		if (m_OnPointerExitEvent != null)
			m_OnPointerExitEvent.Invoke();
	}
}
