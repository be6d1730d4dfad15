/*
 * Animates an in-game menu button. On pointer enter it shows its label, bumps its scale to 1.1 and
 * plays a hover sound, and every frame the scale eases back to 1. The Journal and Relationship
 * buttons also hide the sidebar's "new" marker while hovered and show it again on exit, as long as
 * the matching flag on the VN manager is still set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuButtonScript : MonoBehaviour {

	/// <summary>
	/// Selects which sidebar "new" marker, if any, the button hides while hovered.
	/// </summary>
	public enum SpecialButton
	{	
		Normal,
		Journal,
		Relationship
	}

	public CanvasGroup m_CanvasGroup;

	[SerializeField]
	private GameObject m_ButtonText;

	[SerializeField]
	private RectTransform m_RectTransform;

	[HideInInspector]
	public bool m_ToInitiate = false;

	[SerializeField]
	public SpecialButton specialButton = SpecialButton.Normal;
	

	// Update is called once per frame
	void Update ()
	{
		// Moves a fraction deltaTime*4 of the way to one each frame. At 60 frames a second that is
		// about 0.067, so the 1.1 set on hover shrinks to about 1.05 within ten frames.
		m_RectTransform.localScale = Vector3.Lerp(m_RectTransform.localScale, Vector3.one, Time.deltaTime * 4.0f);
	}
	
	void OnEnable ()
	{
		// The label starts hidden each time the button is enabled and only appears while the
		// pointer is over it.
		m_ButtonText.SetActive (false);
	}

	void Start()
	{
        // Attaches the pointer listeners in code. Both the enter and the exit entry call
        // HoveredFunction.
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerEnter;
		entry.callback.AddListener(delegate(BaseEventData eventData) 
				{
					HoveredFunction(true);
				});
		trigger.triggers.Add(entry);
		
		EventTrigger.Entry exit = new EventTrigger.Entry();
		exit.eventID = EventTriggerType.PointerExit;
		exit.callback.AddListener(delegate(BaseEventData eventData) {HoveredFunction(false);});
		trigger.triggers.Add(exit);
	}

	void HoveredFunction(bool _isEntered)
	{
		m_ButtonText.SetActive (_isEntered);
		if (_isEntered) { 
			m_RectTransform.localScale = new Vector3 (1.1f, 1.1f, 1f);
			if (specialButton == SpecialButton.Relationship & VNManager.Instance.m_NewRelationshipFound) {
				if (VNManager.Instance.vnSideBarScript != null && VNManager.Instance.vnSideBarScript.NewRelationshipTextObject != null) {
					VNManager.Instance.vnSideBarScript.NewRelationshipTextObject.SetActive (false);
				}
			} else if (specialButton == SpecialButton.Journal & VNManager.Instance.m_NewJournalFound) {
				if (VNManager.Instance.vnSideBarScript != null && VNManager.Instance.vnSideBarScript.NewJournalTextObject != null) {
					VNManager.Instance.vnSideBarScript.NewJournalTextObject.SetActive (false);
				}
			}
			// Needs a Button on the same object. The hover sound plays only when the button can be
			// clicked, but the scale and label change either way.
			if (this.gameObject.GetComponent<UnityEngine.UI.Button>().IsInteractable()) {
				ObriTro.Service.Get<SoundService> ().PlayOneShot ("MouseHoverButton", null, 0.35f, 1.0f, 128);
			}
		} 
		else {
			if (specialButton == SpecialButton.Relationship & VNManager.Instance.m_NewRelationshipFound) {
				if (VNManager.Instance.vnSideBarScript != null && VNManager.Instance.vnSideBarScript.NewRelationshipTextObject != null) {
					VNManager.Instance.vnSideBarScript.NewRelationshipTextObject.SetActive (true);
				}
			} else if (specialButton == SpecialButton.Journal & VNManager.Instance.m_NewJournalFound) {
				if (VNManager.Instance.vnSideBarScript != null && VNManager.Instance.vnSideBarScript.NewJournalTextObject != null) {
					VNManager.Instance.vnSideBarScript.NewJournalTextObject.SetActive (true);
				}
			}
		}
	}
}
