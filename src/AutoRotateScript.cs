using UnityEngine;

public class AutoRotateScript : MonoBehaviour {
	float t;
	public float speed = 6;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// The angle accumulates in degrees per second, so a speed of 6 gives one full turn every
		// 60 seconds.
		t += speed * Time.deltaTime;
			transform.localEulerAngles = new Vector3(0, 0, t);	
	}
}
