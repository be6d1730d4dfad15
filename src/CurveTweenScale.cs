/*
 * Scales the object's x and/or y by a curve factor applied to its starting scale over a duration.
 * When the duration is reached it disables itself and fires an event. Play, or any enable,
 * restarts the run from time zero.
 */
using UnityEngine;
using UnityEngine.Events;

public class CurveTweenScale : MonoBehaviour {

	[SerializeField]
    AnimationCurve m_curve;
    [SerializeField]
    float m_duration;
    [SerializeField]
    UnityEvent m_trigger;

    float m_timeCounter;
    CanvasGroup m_canvasGroup;
    UnityEngine.UI.MaskableGraphic m_maskableGraphic;
    SpriteRenderer m_spriteRenderer;

    [SerializeField]
    bool m_isX;
    [SerializeField]
    bool m_isY;

    public Vector2 m_initialSize;

    public float duration
    {
        get
        {
            return m_duration;
        }
        set
        {
            m_duration = value;
        }
    }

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

	void Start()
	{
		// Captured once in Start, so every later play scales relative to this first size, not the
		// scale at play time.
		m_initialSize = this.transform.localScale;	
	}
	
    public void Play()
    {
        this.enabled = true;
    }

    void OnEnable()
    {
        m_timeCounter = 0.0f;
    }

    void Update()
    {
        m_timeCounter += Time.deltaTime;

        float t = m_curve.Evaluate(m_timeCounter / m_duration);
        // Axes that are not selected keep the initial size; e.g. initial (2,3), only x selected,
        // curve value 0.5 gives (1,3).
        Vector2 result = m_initialSize;

		if (m_isX)
		{
            result.x = t * m_initialSize.x;
		}
		if (m_isY)
		{
            result.y = t * m_initialSize.y;
		}

        // objectScale sets x and y only; z keeps its scale.
        objectScale = result;

        // The frame that passes the duration still applies the curve before stopping.
        if (m_timeCounter >= m_duration)
        {
            OnEnd();
        }
    }

    void OnEnd()
    {
        this.enabled = false;
        m_trigger.Invoke();
    }
}
