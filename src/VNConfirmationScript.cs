 /*
  * A reusable yes/no popup. Init fills in the question, the optional button labels and the two
  * callbacks. Yes and Cancel each play a click sound, close the top popup and then run the
  * matching callback if one was given.
  */
 using UnityEngine;
using ObriTro;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityExtensions;

public class VNConfirmationScript : MonoBehaviour 
{
	#region General

    [SerializeField]
    private GameObject m_questionText;
    [SerializeField]
    private Text m_ButtonTextYes;
    [SerializeField]
    private Text m_ButtonTextNo;

	#endregion

	#region Scene Specific

    BELRENEXAction onYes;
    BELRENEXAction onNo;

    #endregion
    public void Init(string message, BELRENEXAction yesAction = null, BELRENEXAction noAction = null, string buttonTextYes = null, string buttonTextNo = null)
    {
        m_questionText.GetComponent<Text>().text = message;
        onYes = yesAction;
        onNo = noAction;
        // A label changes only when both the new text and its Text reference are present;
        // otherwise the button keeps the label it already shows.
        if (buttonTextYes != null && m_ButtonTextYes != null)
        {
            m_ButtonTextYes.text = buttonTextYes;
        }
        if (buttonTextNo != null && m_ButtonTextNo != null)
        {
            m_ButtonTextNo.text = buttonTextNo;
        }
    }

	void Update()
	{
		
	}

	public void Yes()
	{
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        // The popup is closed before the callback runs, so any popup the callback opens is shown
        // after this one has gone.
        Service.Get<PopupService>().CloseTopestPopup();
        if (onYes != null)
        onYes.InvokeEvent();
	}
	
	public void Cancel()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        Service.Get<PopupService>().CloseTopestPopup();
        if (onNo != null)
        onNo.InvokeEvent();
	}
}
