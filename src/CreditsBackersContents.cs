/*
 * Holds the three column parents and the text template used to lay out backer names.
 */
using UnityEngine;

public class CreditsBackersContents : MonoBehaviour {

    public GameObject Column1;
    public GameObject Column2;
    public GameObject Column3;
    public GameObject TextObject;

}
