using UnityEngine;
using UnityEngine.UI;
using UnityExtensions;
public class QuestionButton : MonoBehaviour {

    [SerializeField] GameObject m_GlowObject;
    [SerializeField] Image m_ImageComponent;

    /// <summary>
    /// Static and shared by all buttons. Whichever question display is enabled listens and receives
    /// this button's id.
    /// </summary>
    public static BELRENEXAction ClickedAction;

    /// <summary>
    /// Overwritten with the choice index when the question display builds the button.
    /// </summary>
    public int id = 1;

	// Use this for initialization
	void Start () {
        m_GlowObject.SetActive(false);
    }

    public void OnClick()
    {
        ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

        ClickedAction.InvokeEvent(id);
    }

    public void RadioButtonOnClick()
    {
    }

    /// <summary>
    /// Function when mouse enter hover on the button
    /// </summary>
    public void OnMouseEnter ()
    {
        ObriTro.Service.Get<SoundService>().PlayOneShot("MouseHoverButton", null, 0.35f, 1f, 128);
        m_GlowObject.SetActive(true);
        // Glow and base image are swapped, so only one shows at a time.
        m_ImageComponent.enabled = false;
    }

    /// <summary>
    /// Function when mouse exit the button
    /// </summary>
    public void OnMouseExit()
    {
        m_GlowObject.SetActive(false);
        m_ImageComponent.enabled = true;
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
