/*
 * Each frame, rebuilds a debug string from the active scene name and FPS, plus VNManager chapter
 * and line positions when scene build index 1 is active, and writes it to debugText; the object
 * survives scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugInfoScript : MonoBehaviour {

	[SerializeField]
	private Text debugText;

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad (this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		string debugString = string.Empty;

		debugString += "GameScene: " + SceneManager.GetActiveScene ().name + "\n";
		// FPS is the inverse of Unity's smoothed frame time, e.g. 0.02 seconds gives 50.
		debugString += "FPS: " + (1f/Time.smoothDeltaTime) + "\n";

		if (SceneManager.GetActiveScene ().buildIndex == 1) {
			
			debugString += "Current Scene No.: " + VNManager.Instance.CurrentChapter + "\n";
			debugString += "Current Line No.: " + VNManager.Instance.CurrentStageIndex + "\n";
			debugString += "Current Line Index: " + VNManager.Instance.CurrentStageLineIndex + "\n";

		}

		debugText.text = debugString;
	}

	
}
