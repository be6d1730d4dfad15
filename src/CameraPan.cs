/*
 * Turns the object about its own up axis at a speed set by a value of about -1 to 1, taken either
 * from the mouse's horizontal offset from screen center or from SetAxis.
 */
using UnityEngine;

public class CameraPan : MonoBehaviour {

    public enum InputMode
    {
        Mouse,
        Axis
    }

    public InputMode m_InputMode;

    [SerializeField]
    private float m_Sensitisity = 1;
    private float mouseAxis;
    private float axis;
    private float rate = 45;
    private bool active = true;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        if (active)
        {
            if (m_InputMode == InputMode.Mouse)
            {
                float mouseOffsetX = Input.mousePosition.x - Screen.width / 2;
                // Example: width 1920 and mouse x 1440 give 480 / 960 = 0.5, so at sensitivity 1
                // the turn is 22.5 degrees per second.
                axis = mouseOffsetX / (Screen.width / 2);
            }
            transform.rotation *= Quaternion.AngleAxis((axis) * m_Sensitisity * rate * Time.deltaTime, Vector3.up);
            
           
        }
    }

    public void SetAxis(float value)
    {
        axis = value;
    }

    public void SetActive(bool value)
    {
        active = value;
    }
}
