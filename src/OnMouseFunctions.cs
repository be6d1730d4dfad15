/*
 * Hover feedback for a UI button: entering makes its Image fully opaque and, if its Selectable is
 * interactable, plays a quiet hover sound, and leaving makes the Image transparent again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class OnMouseFunctions : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnMouseEnter()
	{
		var col = gameObject.GetComponent<Image>().color;
		col.a = 1;
		gameObject.GetComponent<Image>().color = col;
        // A non-interactable button still lights up on hover but stays silent.
        if (gameObject.GetComponent<Selectable>().IsInteractable())
        {
            ObriTro.Service.Get<SoundService>().PlayOneShot("MouseHoverButton", null, 0.35f, 1f, 128);
        }
    }

	public void OnMouseExit()
	{
		var col = gameObject.GetComponent<Image>().color;
		col.a = 0;
		gameObject.GetComponent<Image>().color = col;
	}

    public void MouseClickSound()
    {
        ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
    }
}
