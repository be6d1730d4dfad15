/*
 * Holds the row and logo templates cloned to build a grid of logos.
 */
using UnityEngine;

public class CreditsImages : MonoBehaviour {

    public GameObject Row;
    public GameObject Logo;

}
