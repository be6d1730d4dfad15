/*
 * Flies a Spine bird across the screen with a TweenMove. Start records the local start position,
 * sets the skeleton's alpha and launches the flight to x = m_toPos. RepositionBirds snaps the bird
 * back and relaunches it after a delay.
 */
using UnityEngine;
using Spine;

public class BirdsScript : MonoBehaviour {

	TweenMove m_birdsTween;
	Vector3 m_startPos;
	public float m_toPos;
	public float m_birdSpeed;
	public float m_alphaValue;
	// Use this for initialization
	void Start () {
		m_birdsTween = GetComponent<TweenMove> ();
		m_birdsTween.isLocalPosition = true;
		m_startPos = this.transform.localPosition;
		BirdsFly ();
		Skeleton skeleton = GetComponent<SkeletonAnimation> ().skeleton;
		skeleton.a = m_alphaValue;

	}

	void BirdsFly() {
		m_birdsTween.fromPosition = m_startPos;
		m_birdsTween.toPosition = new Vector3(m_toPos,this.transform.localPosition.y,this.transform.localPosition.z);
		m_birdsTween.objSpeed = m_birdSpeed;
		m_birdsTween.enabled = true;
	}

	public void RepositionBirds() {
		this.transform.localPosition = m_startPos;
		// The integer overload of Random.Range excludes the maximum, so the delay is 2 to 5 whole
		// seconds.
		int delay = Random.Range (2, 6);

		// Invoke finds the method by its name string, so renaming BirdsFly breaks this call
		// without a compile error.
		Invoke ("BirdsFly",delay) ;
	}
}
