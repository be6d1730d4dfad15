/*
 * Fades the alpha of one component on the same object along an animation curve over a set
 * duration: a CanvasGroup, else a UI graphic, else a SpriteRenderer. Play enables the component,
 * and OnEnable resets the clock. Update then writes the curve value as alpha each frame. Once the
 * duration is reached, OnEnd disables the component and fires the serialized event. The curve
 * output is written as alpha with no remapping.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CurveTweenAlpha : MonoBehaviour {

    [SerializeField]
    AnimationCurve m_curve;
    [SerializeField]
    float m_duration;
    [SerializeField]
    UnityEvent m_trigger;

    float m_timeCounter;
    CanvasGroup m_canvasGroup;
    MaskableGraphic m_maskableGraphic;
    SpriteRenderer m_spriteRenderer;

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

	public float alpha
    {
        get
        {
            // Components are looked up lazily on first access; if none is found, the lookup runs
            // again on every access.
            if (m_canvasGroup == null && m_maskableGraphic == null && m_spriteRenderer == null)
            {
                m_canvasGroup = this.GetComponent<CanvasGroup>();
                m_maskableGraphic = this.GetComponent<MaskableGraphic>();
                m_spriteRenderer = this.GetComponent<SpriteRenderer>();
            }

            // Only the first component found in this order is read or written, even if several
            // exist.
            if (m_canvasGroup)
            {
                return m_canvasGroup.alpha;
            }
            else if (m_maskableGraphic)
            {
                return m_maskableGraphic.color.a;
            }
            else if (m_spriteRenderer)
            {
                return m_spriteRenderer.color.a;
            }

            // With no supported component the alpha reads as 0 and writes do nothing.
            return 0.0f;            
        }
        set
        {
            if (m_canvasGroup == null && m_maskableGraphic == null && m_spriteRenderer == null)
            {
                m_canvasGroup = this.GetComponent<CanvasGroup>();
                m_maskableGraphic = this.GetComponent<MaskableGraphic>();
                m_spriteRenderer = this.GetComponent<SpriteRenderer>();
            }

            if (m_canvasGroup)
            {
                m_canvasGroup.alpha = value;
            }
            else if (m_maskableGraphic)
            {
                // Color is a struct, so it is copied, changed and assigned back for the change to
                // take effect.
                Color color = m_maskableGraphic.color;
                color.a = value;
                m_maskableGraphic.color = color;
            }
            else if (m_spriteRenderer)
            {
                Color color = m_spriteRenderer.color;
                color.a = value;
                m_spriteRenderer.color = color;
            }
        }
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

        // Example: with duration 2 and 0.5 s elapsed, the curve is sampled at 0.25.
        alpha = m_curve.Evaluate(m_timeCounter / m_duration);

        // The last frame can overshoot, so the curve may be sampled slightly past 1 before the
        // tween stops.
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
