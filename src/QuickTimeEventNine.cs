using UnityEngine;

/// <summary>
/// Placeholder behaviour with empty Start and Update methods.
/// </summary>
public class QuickTimeEventNine : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
