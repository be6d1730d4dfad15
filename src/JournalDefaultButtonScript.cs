/*
 * Keeps one chosen toggle selected: Start switches it on, and ToggleDefault switches every child
 * toggle off and then turns it back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class JournalDefaultButtonScript : MonoBehaviour {
    [SerializeField]
    private Toggle toggleDefault;
    // Use this for initialization
    void Start()
    {
        toggleDefault.isOn = true;
    }

    // Update is called once per frame
    void Update () {
	
	}

    public void ToggleDefault()
    {
        Toggle[] _Toggles = this.GetComponentsInChildren<Toggle>();
        foreach(Toggle _Toggle in _Toggles)
        {
            _Toggle.isOn = false;
        }
        toggleDefault.isOn = true;
    }
}
