/*
 * Fades the alpha of the first supported target on the object, from fromAlpha to toAlpha over
 * fadeTime, or the reverse when isInverse is set. Targets are tried in order: Spine skeleton,
 * CanvasGroup, UI graphic, SpriteRenderer, then mesh material. Enabling the component starts the
 * fade through ForceExecuteFade, and the FadeSequence coroutine lerps alpha each frame. At the end
 * OnceFinished disables the component and raises finishAction and finishEvent. FadeInCoroutine and
 * FadeOutCoroutine set fixed 0-to-1 or 1-to-0 endpoints and run the sequence as a task.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityExtensions;

public class TweenFade : MonoBehaviour
{
	public bool isInverse;
	public float fadeTime = 0.50f;
	public float defaultFadeTime = 0.50f;
	public float fromAlpha = 1.0f;
	public float toAlpha = 0;

	private float fromAlphaValue;
	private float toAlphaValue;

	private float LerpT = 0;

	private CanvasGroup m_canvasGroup;
    private UnityEngine.UI.MaskableGraphic m_maskableGraphic;
    private SpriteRenderer m_spriteRenderer;
	private MeshRenderer m_meshRenderer;
	private Spine.Skeleton m_skel;

	public BELRENEXAction finishAction;
	public UnityEngine.Events.UnityEvent finishEvent;

    public float alpha
    {
        get
        {
            // Lookup runs lazily and repeats on every access while no target is found.
            if (m_canvasGroup == null && m_maskableGraphic == null && m_spriteRenderer == null && m_meshRenderer == null && m_skel == null)
            {
                m_canvasGroup = GetComponent<CanvasGroup>();
                m_maskableGraphic = GetComponent<MaskableGraphic>();
                m_spriteRenderer = GetComponent<SpriteRenderer>();
				m_meshRenderer = GetComponent<MeshRenderer>();

				SkeletonRenderer renderer = GetComponent<SkeletonRenderer>();
				if (renderer != null)
				{
					m_skel = renderer.skeleton;
				}
            }

			// The skeleton takes priority over every other target found on the object.
			if (m_skel != null)
			{
				return m_skel.A;
			}
            else if (m_canvasGroup)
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
			else if (m_meshRenderer)
			{
				return m_meshRenderer.material.color.a;
			}
            return 0.0f;            
        }
        set
        {
            if (m_canvasGroup == null && m_maskableGraphic == null && m_spriteRenderer == null && m_meshRenderer == null && m_skel == null)
            {
                m_canvasGroup = GetComponent<CanvasGroup>();
                m_maskableGraphic = GetComponent<MaskableGraphic>();
                m_spriteRenderer = GetComponent<SpriteRenderer>();
				m_meshRenderer = GetComponent<MeshRenderer>();

				SkeletonRenderer renderer = GetComponent<SkeletonRenderer>();
				if (renderer != null)
				{
					m_skel = renderer.skeleton;
				}
			}

			if (m_skel != null)
			{
				m_skel.A = value;
			}
            else if (m_canvasGroup)
            {
                m_canvasGroup.alpha = value;
            }
            else if (m_maskableGraphic)
            {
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
			else if (m_meshRenderer)
			{
				Color color = m_meshRenderer.material.color;
				color.a = value;
				m_meshRenderer.material.color = color;
			}
        }
    }

    void OnEnable () {
		ForceExecuteFade();
	}

	void Init ()
	{
		enabled = true;
	}

	IEnumerator FadeSequence()
	{
		// Rate per second: fadeTime 0.5 gives 2, so LerpT reaches 1 after about 0.5 s.
		float fadingSpeed = 1.0f / fadeTime;

		while (true)
		{
			this.LerpT += Time.deltaTime * fadingSpeed;

			if (this.LerpT >= 1.0f)
			{
				// The last step sets the exact target value, then finishes.
				this.alpha = this.toAlphaValue;
				this.OnceFinished();
				break;
			}
			else
			{
				this.alpha = Mathf.Lerp(this.fromAlphaValue, this.toAlphaValue, LerpT);
				// The first step runs in the same frame the coroutine starts, so alpha changes at
				// once.
				yield return null;
			}
		}
	}

	private void OnceFinished()
	{
		// Disabled before the events fire, so a handler that re-enables the component starts a new
		// fade through OnEnable.
		this.enabled = false;
		this.finishAction.InvokeEvent(true);

		if (this.finishEvent != null)
		{
			this.finishEvent.Invoke();
		}
	}

	public void ForceExecuteFade ()
	{
		this.LerpT = 0;

		// Inverse swaps the endpoints, e.g. 1→0 becomes 0→1, without changing the public fields.
		if (this.isInverse)
		{
			this.fromAlphaValue = this.toAlpha;
			this.toAlphaValue = this.fromAlpha;
		}
		else
		{
			this.fromAlphaValue = this.fromAlpha;
			this.toAlphaValue = this.toAlpha;
		}

		this.FadeInOut(this.fadeTime);
	}

	void FadeInOut(float newFadeTime)
	{
		// Ends any running fade so only one coroutine drives LerpT.
		StopAllCoroutines();
		// Started by name, which lets StopCoroutine("FadeSequence") stop it.
		StartCoroutine("FadeSequence", newFadeTime);
	}

	public IEnumerator FadeInCoroutine(float time = 1.0f)
	{
		// Also overwrites the public endpoints, so a later enable fades 0 to 1, or back when
		// isInverse is set.
		fromAlpha = 0.0f;
		toAlpha = 1.0f;

		this.fromAlphaValue = fromAlpha;
		this.toAlphaValue = toAlpha;
		this.fadeTime = time;

		// Init enables the component, which runs OnEnable and its own fade as well; that fade is
		// stopped so only the sequence the task below waits on runs.
		this.Init();
		this.StopCoroutine("FadeSequence");

		// Reset after stopping, since the stopped fade already took its first step on LerpT.
		this.LerpT = 0;

		yield return this.StartTask(FadeSequence()).UntilDone;
	}

	public IEnumerator FadeOutCoroutine(float time = 1.0f)
	{
		// As in FadeInCoroutine, the public endpoints stay at 1 and 0 afterwards.
		fromAlpha = 1.0f;
		toAlpha = 0.0f;

		this.fromAlphaValue = fromAlpha;
		this.toAlphaValue = toAlpha;
		this.fadeTime = time;

		this.Init();
		this.StopCoroutine("FadeSequence");

		this.LerpT = 0;

		yield return this.StartTask(FadeSequence()).UntilDone;
	}
}
