/*
 * Draws one relationship thumbnail. The avatar and name are set once from a profile, and the
 * controller updates the fill bar, slider and "new" marker on each selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class RelationshipThumbnailScript : MonoBehaviour 
{
    [SerializeField]
    private Image m_Avatar;

    [SerializeField]
    private Text m_NameText;

    [SerializeField]
    private Image m_BarImage;

	[SerializeField]
	private Slider m_SliderComponent;

	[SerializeField]
	private GameObject m_NewText;

    public void InitiateRelationshipThumbnail(RelationshipProfile _GetProfile)
    {
        m_Avatar.sprite = _GetProfile.m_Avatar;

        m_NameText.text = _GetProfile.m_Name;
    }

    /// <summary>
    /// The default colour 323232FF hides the slider, and any other colour shows it. The slider
    /// marks the initial value while the image fill shows the current value, both as fractions from
    /// 0 to 1.
    /// </summary>
    public void RefillBar(string _GetHexColor = "323232FF", float _GetBarMeter = 1f, float _GetInitialValue = 0f)
    {
		m_SliderComponent.gameObject.SetActive ((_GetHexColor == "323232FF")? false:true);
		this.m_SliderComponent.value = _GetInitialValue;

		Color tempColor;
        // The colour strings have no leading #, so one is added for the HTML colour parser.
        ColorUtility.TryParseHtmlString("#" + _GetHexColor, out tempColor);
        m_BarImage.fillAmount = _GetBarMeter;
        m_BarImage.color = tempColor;
    }

	public void SetNewRelationship(bool isNew)
	{
		m_NewText.SetActive (isNew);
	}
}
