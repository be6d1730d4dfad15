/*
 * Draws an immediate-mode GUI scroll view over the middle 60% of the screen holding a grid of four
 * rows of five buttons labelled A.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewTrial : MonoBehaviour {
	float hscrollbarval;
	Vector2 buttonpos;
	public int number;
	int ypos;
	int xpos;
	Vector2 scrollposition = new Vector2();
	public int selGridInt;
	public string[] selStrings = new string[] {"radio1", "radio2", "radio3", "radio4"};

	// Use this for initialization
	void Start () {
		ypos = 0;
		xpos = 0;
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnGUI()
	{
		// The content rect is half the screen wide and one screen width tall; the returned scroll
		// position is kept so the view keeps its scroll on the next OnGUI call.
		scrollposition = GUI.BeginScrollView(new Rect(Screen.width * 0.2f, Screen.height * 0.2f, Screen.width * 0.6f, Screen.height * 0.6f), scrollposition, new Rect(0, 0, Screen.width * 0.5f, Screen.width));
		Debug.Log(scrollposition);

		for(int i=0; i<4; i++)
		{
			GUILayout.BeginHorizontal();
			for(int j=0; j<5; j++)
			{
				GUILayout.BeginVertical();
				// Each button is at least 20% of the screen wide and a quarter of its height, so
				// five in a row are wider than the 60% view.
				GUILayout.Button("A", GUILayout.MinWidth(Screen.width * 0.2f), GUILayout.MinHeight(Screen.height /4));
				GUILayout.EndVertical();

			}
			GUILayout.EndHorizontal();
		}

		GUI.EndScrollView ();
	}
}
