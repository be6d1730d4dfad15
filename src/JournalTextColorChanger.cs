using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colours a toggle's label white when the toggle is on and brown when it is off.
/// </summary>
public class JournalTextColorChanger : MonoBehaviour {

    public Text text;
    public Toggle toggle;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Switcher()
    {
        if(toggle.isOn)
        {
            text.color = Color.white;
        }
        else
        {
            // RGB 127, 108, 96 out of 255, for the off state.
            text.color = new Color(127f / 255f, 108f / 255f, 96f / 255f);
        }
    }
}
