/*
 * Holds the parts of a credits role entry: the role label, name template and name parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsRoleContent : MonoBehaviour {

    public GameObject NameParent;
    public GameObject NameText;
    public Text RoleText;
}
