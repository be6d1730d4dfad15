/*
 * Fades in one of two expression overlays on a still CG. Start hides both overlays. changeState,
 * reached from action_1 or action_2, then activates the smile or the angry overlay, enables its
 * TweenFade with isInverse false, and unlocks a gallery entry.
 */
using UnityEngine;

public class CGChapterOneIsabellaMarianneCat : VNBackgroundControl
{
	[SerializeField]
	private GameObject m_MarrianneSmile;

	[SerializeField]
	private GameObject m_MarrianneAngry;

	// Use this for initialization
	void Start ()
	{
		if (m_MarrianneSmile != null) {
			// Both overlays start hidden, so only the one picked later appears. Each null check
			// lets Start run with an overlay left unassigned.
			m_MarrianneSmile.SetActive (false);
		}
		
		if (m_MarrianneAngry != null) {
			m_MarrianneAngry.SetActive (false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public override void changeState (int state)
	{
		if (state != m_state) {
			base.changeState (state);
		}
		
		switch (state) {
		case 1:
			m_MarrianneSmile.SetActive (true);
			m_MarrianneSmile.GetComponent<TweenFade> ().isInverse = false;
			m_MarrianneSmile.GetComponent<TweenFade> ().enabled = true;
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter1/CGChapterOneIsabellaMarianneCat2")) {
				// State 1 unlocks entry 2 and state 2 unlocks entry 1, so the entry numbers run
				// opposite to the state numbers.
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter1/CGChapterOneIsabellaMarianneCat2");
			}
			break;
		case 2:
			m_MarrianneAngry.SetActive (true);
			m_MarrianneAngry.GetComponent<TweenFade> ().isInverse = false;
			m_MarrianneAngry.GetComponent<TweenFade> ().enabled = true;
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter1/CGChapterOneIsabellaMarianneCat1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter1/CGChapterOneIsabellaMarianneCat1");
			}
			break;
		}
	}
	
	public override void action_1 ()
	{
		changeState (1);
	}

	public override void action_2 ()
	{
		changeState (2);
	}

}
