/*
 * When the object starts, Limping gives the attached TweenMove and TweenScale the current local
 * position and scale as start values, fixed targets and speed 0.1, then enables both.
 */
using UnityEngine;

public class GhostLimpingHandlerQTEOne : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        Limping();
	}
	
    private void Limping()
    {
        // Both tween components must already be on this object, and their values are set before
        // each is enabled.
        TweenMove _TweenMove = GetComponent<TweenMove>();
        _TweenMove.fromPosition = transform.localPosition;
        _TweenMove.toPosition = new Vector2(0.08f, -1.9f);
        _TweenMove.objSpeed = 0.1f;
        _TweenMove.enabled = true;

        TweenScale _TweenScale = GetComponent<TweenScale>();
        _TweenScale.fromScale = transform.localScale;
        _TweenScale.toScale = new Vector2(0.061f, 0.061f);
        _TweenScale.scaleSpeed = 0.1f;
        _TweenScale.enabled = true;
    }

	// Update is called once per frame
	void Update () {
		
	}
}
