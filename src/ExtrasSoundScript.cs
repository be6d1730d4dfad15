/*
 * Plays UI sounds through the sound service: a quieter hover sound, only while the referenced
 * button is interactable, and a full-volume click sound whether or not the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

using ObriTro;

public class ExtrasSoundScript : MonoBehaviour
{
    [SerializeField]
    private Button m_ButtonComponent;
    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnMouseEnter ()
    {
        if (m_ButtonComponent.interactable == true)
        {
            Service.Get<SoundService>().PlayOneShot("MouseHoverButton",
                                                            null, 0.35f, 1f, 128);
        }
    }

    public void OnMouseClick ()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick",
                                                        null, 1f, 1f, 128);
    }
}
