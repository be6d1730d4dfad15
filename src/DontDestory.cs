/*
 * Keeps the attached object alive when a new scene loads.
 */
using UnityEngine;

public class DontDestory : MonoBehaviour {
	void Awake () {
		DontDestroyOnLoad (this);
	}
}
