/*
 * Component on each cloned journal header: WriteNewDate sets its label text, and
 * SetNewIndicatorActive shows or hides its "new" marker object.
 */
using UnityEngine;
using UnityEngine.UI;

public class JournalTimelineHeader : MonoBehaviour 
{
	#region Serialized Fields
	[SerializeField]
	private Text m_TextComponent;

    [SerializeField]
    private GameObject m_NewIndicator;
    #endregion

    #region Public Implementations
    public void WriteNewDate(string _DateString)
	{
		m_TextComponent.text = _DateString;
	}

    public void SetNewIndicatorActive(bool value)
    {
        m_NewIndicator.gameObject.SetActive(value);
    }
	#endregion
}
