/*
 * Offsets the object from its start position by two animation curves sampled over a repeating
 * period, on whichever of the x and y axes are enabled.
 */
using UnityEngine;

public class CameraWiggle : MonoBehaviour {

    [SerializeField]
    AnimationCurve xCurve;
    [SerializeField]
    AnimationCurve yCurve;
    public float duration;

    [SerializeField]
    bool xMove = true;
    [SerializeField]
    bool yMove = true;

    float counter;

    Vector3 initialPosition;

	// Use this for initialization
	void Start () {
        initialPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        counter += Time.deltaTime;
        // Subtracting rather than resetting keeps the overshoot, so counter/duration stays in 0 to
        // 1 and the loop keeps its timing.
        if (counter >= duration)
            counter -= duration;
        float _x = xCurve.Evaluate(counter/duration);
        float _y = yCurve.Evaluate(counter/duration);
        Vector3 _finalPosition = initialPosition;
        
        if (xMove)
        {
            _finalPosition.x += _x;
        }

        if (yMove)
        {
            _finalPosition.y += _y;
        }

        // Lerp with t 1 returns the target, so the position is set exactly each frame.
        transform.position = Vector3.Lerp(transform.position, _finalPosition,1.0f);
	}
}
