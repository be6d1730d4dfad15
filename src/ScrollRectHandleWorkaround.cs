using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollRectHandleWorkaround : MonoBehaviour, IPointerDownHandler
{
	public ScrollRectWorkaround m_scrollRect;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Pressing the handle tells the linked ScrollRectWorkaround to take its next-frame update from
	/// the ScrollRect.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		m_scrollRect.nextFrameUpdate = ScrollRectWorkaround.UpdateValue.ScrollRect;
	}
}
