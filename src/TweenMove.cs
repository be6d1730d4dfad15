/*
 * Moves the object between fromPosition and toPosition in world or local space, or the reverse
 * when isInverse is set. The component starts disabled. DoMove enables it and starts the Movement
 * coroutine, and any other enable also starts a move through OnEnable. When the target is reached,
 * OnceFinished disables the component and raises finishAction and finishEvent.
 */
using UnityEngine;
using System.Collections;
using UnityExtensions;

public class TweenMove : MonoBehaviour
{
	public Vector3 fromPosition;
	public Vector3 toPosition;

	private float LerpT = 0;

	public bool isLocalPosition;

    public Vector3 objectPosition
    {
        get
        {
            return this.transform.position;
        }
        set
        {
            this.transform.position = value;
        }
    }

    public Vector3 localPosition
    {
        get
        {
            return this.transform.localPosition;
        }
        set
        {
            this.transform.localPosition = value;
        }
    }

	public bool isInverse = false;
	public float objSpeed = 0.5f;

	public BELRENEXAction finishAction;
	public UnityEngine.Events.UnityEvent finishEvent;

	private IEnumerator coroutine = null;

	private bool justEnabled = false;
    
	void OnEnable()
	{
		// justEnabled marks an enable done by DoMove itself, so OnEnable does not start a second
		// move.
		if (!justEnabled)
		{
			DoMove(objSpeed);
		}

		else
		{
			justEnabled = false;
		}
	}

    private IEnumerator Movement()
	{
		// Endpoints are read once at start; later changes to the fields affect only the next move.
		Vector3 fPos = this.fromPosition;
		Vector3 tPos = this.toPosition;

		if (this.isInverse)
		{
            fPos = this.toPosition;
            tPos = this.fromPosition;
		}


		while (true) {


			// objSpeed is the fraction of the path per second: 0.5 takes about 2 s.
			this.LerpT += this.objSpeed * Time.deltaTime;

			if (this.LerpT >= 1.0f) {
                if (this.isLocalPosition)
                {
                    this.transform.localPosition = tPos;
                }
                else
                {
                    this.objectPosition = tPos;
                }

				this.OnceFinished();

				break;
			} else {
                if (this.isLocalPosition)
                {
                    this.transform.localPosition = Vector3.Lerp(
                        fPos,
                        tPos,
                        LerpT
                    );
                }
                else
                {
                    this.objectPosition = Vector3.Lerp(
                        fPos,
                        tPos,
                        LerpT
                    );
                }

				yield return null;
			}
		}
		// Reached after break; clears the handle so DoMove has nothing left to stop.
		this.coroutine = null;
	}

	public void DoMove(float speed = 0.5f)
	{
		this.objSpeed = speed;
		// Resetting LerpT restarts from the start point even if a move was midway.
		this.LerpT = 0;

		if (!this.enabled)
		{
			this.justEnabled = true;
			this.enabled = true;
		}
	
		// Stops a move in progress so only one coroutine drives the position.
		if (this.coroutine != null)
		{
			this.StopCoroutine(this.coroutine);
			this.coroutine = null;
		}

		this.coroutine = Movement();

		StartCoroutine(this.coroutine);
	}

	private void OnceFinished()
	{
		this.enabled = false;
		this.finishAction.InvokeEvent(false, "bgmove");

		if (this.finishEvent != null)
		{
			this.finishEvent.Invoke();
		}
	}

	void Awake()
	{
		// Starts disabled so nothing moves until DoMove or an explicit enable.
		enabled = false;
	}

	void Update()
	{
	}
}
