using UnityEngine;
using ObriTro;

public class FrameRate : MonoBehaviour {
	
	/// <summary>
	/// Average FPS is taken over half-second windows.
	/// </summary>
	float                   m_updateInterval = 0.5F;
	float                   m_accum          = 0; 
	int                     m_frames         = 0; 
	/// <summary>
	/// m_timeLeft starts at 0, so the first frame closes a one-frame window at once.
	/// </summary>
	float                   m_timeLeft; 

	// Use this for initialization
	void Start () {
		transform.localPosition = new Vector3(ObriTroUtilities.RootScreenWidth()/2, ObriTroUtilities.RootScreenHeight()/2, 0);
	}
	
	// Update is called once per frame
	void Update () { 
		m_timeLeft -= Time.deltaTime; 
		// Adds this frame's rate scaled by timeScale; e.g. deltaTime 0.02 at timeScale 1 adds 50.
		m_accum += Time.timeScale/Time.deltaTime; 
		m_frames++; 
		
		// Interval ended - start new interval 
		if( m_timeLeft <= 0.0 ) 
		{ 
			// display two fractional digits (f2 format) 
			float fps = m_accum / m_frames; 
			// The formatted text is built but not shown anywhere by this component.
			string format = System.String.Format("{0:F2} FPS",fps); 

			m_timeLeft = m_updateInterval; 
			m_accum = 0; 
			m_frames = 0; 
		} 
	}
}
