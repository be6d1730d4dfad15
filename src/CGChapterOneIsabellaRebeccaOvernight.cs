/*
 * Shows a blush overlay on a CG from the start. When action_1 reaches changeState, it plays that
 * overlay's TweenFade inverted and unlocks the matching gallery entry.
 */
using UnityEngine;

public class CGChapterOneIsabellaRebeccaOvernight : VNBackgroundControl
{
	[SerializeField]
	private GameObject m_IsabellaBlush;

	// Use this for initialization
	void Start ()
	{
		if (m_IsabellaBlush != null) {
			m_IsabellaBlush.SetActive (true);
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

			// The overlay is already active from Start, so this step only sets the inverse
			// direction and starts the tween.
			m_IsabellaBlush.GetComponent<TweenFade> ().isInverse = true;
			m_IsabellaBlush.GetComponent<TweenFade> ().enabled = true;
					
					// Unlock Gallery
			if (!GameUtility.GetGameData ().isGalleryUnlocked ("CGChapter1/CGChapterOneIsabellaRebeccaOvernight1")) {
				GameUtility.GetGameData ().setGalleryUnlocked ("CGChapter1/CGChapterOneIsabellaRebeccaOvernight1");
			}
			break;
		}
	}
	
	public override void action_1 ()
	{
		changeState (1);
	}
}
