/*
 * Fills a labelled slider row: Init sets the label text and the slider position, both assigned in
 * the inspector, and Unity clamps the value to the slider's range.
 */
using ObriTro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VNVoicePanel : MonoBehaviour
{
    [SerializeField]
    private Text    m_sliderName;
    [SerializeField]
    private Slider  m_voiceSlider;


    public void Init(string name, float value)
    {
        m_sliderName.text   = name;
        m_voiceSlider.value = value;
    }
}
