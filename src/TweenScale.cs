/*
 * Scales the object's x and y from fromScale to toScale, or back when isInverse is set, at
 * scaleSpeed of the range per second. Each enable restarts the scale from the start. The end
 * disables the component and raises finishAction.
 */
using UnityEngine;
using System.Collections;
using UnityExtensions;

public class TweenScale : MonoBehaviour
{
	public Vector2 fromScale = new Vector2(1.0f, 1.0f);
	public Vector2 toScale = new Vector2(1.0f, 1.0f);

	private float LerpT = 0;

	public float scaleSpeed = 1;

	private float currentSpeed = 0.0f;

	public bool isInverse = false;

	private Vector2 fromScaleValue;
	private Vector2 toScaleValue;

    public Vector2 objectScale
    {
        get
        {
            return this.transform.localScale;
        }
        set
        {
            this.transform.localScale = new Vector3(value.x, value.y, this.transform.localScale.z);
        }
    }
   	
    public BELRENEXAction finishAction;

	void OnEnable()
	{
		LerpT = 0.0f;

        if (this.isInverse)
        {
            this.fromScaleValue = this.toScale;
            this.toScaleValue = this.fromScale;
        }
        else
        {
            this.fromScaleValue = this.fromScale;
            this.toScaleValue = this.toScale;
        }

		// Stops a scale still running from an earlier enable, so one coroutine drives LerpT.
		StopAllCoroutines();
		StartCoroutine(Scale());
	}

	private IEnumerator Scale()
	{
		while (true)
		{ 
			// Yields first, so the scale is unchanged until the frame after enabling.
			yield return null;
			// scaleSpeed 1 takes about 1 s; 2 takes about 0.5 s.
			LerpT += this.scaleSpeed * Time.deltaTime;

			if (LerpT >= 1.0f)
			{
				// Only x and y are interpolated; z keeps its scale.
				this.objectScale = this.toScaleValue;
			
				OnceFinished();
				break;
			}
			else
			{
				this.objectScale = Vector2.Lerp(this.fromScaleValue, this.toScaleValue, this.LerpT);
			}
		}
	}
	
	private void OnceFinished()
	{
		enabled = false;
		this.finishAction.InvokeEvent(false, "bgscale");
	}

	void Awake()
	{
		// Starts disabled; enabling it runs one scale.
		this.enabled = false;
	}

	void Update()
	{
	}
}
