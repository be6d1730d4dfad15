using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game side bar: its menu buttons are wired in the scene to VNManager.ChangePopup, and
/// VNManager and VNUIManager light its parts to show the reading mode, the next-line cue and new
/// entries.
/// </summary>
public class VNSideBarScript : MonoBehaviour
{
    public GameObject SkipHighlight;
    public GameObject AutoHighlight;
    public GameObject NextLineQue;
    public GameObject NewRelationshipTextObject;
    public GameObject NewJournalTextObject;
    public Toggle SoundToggle;
}
