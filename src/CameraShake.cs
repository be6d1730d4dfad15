using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes its object around where it stands, then puts it back and reports the end through
/// endShake as a transition completion, { false, "camerashake" }, which does not advance the story
/// by itself.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public BELRENEXAction endShake;

	private Vector3 m_originalPosition;
	private IEnumerator m_shake;

	/// <summary>
	/// Moves up to amount away from the rest position, every frame for duration seconds.
	/// </summary>
	public void DoShake(float amount, float duration)
	{
		Stop();
		m_originalPosition = transform.localPosition;
		m_shake = Shake(amount, duration);
		StartCoroutine(m_shake);
	}

	public void Stop()
	{
		if (m_shake != null)
		{
			StopCoroutine(m_shake);
			m_shake = null;
			transform.localPosition = m_originalPosition;
		}
	}

	IEnumerator Shake(float amount, float duration)
	{
		float time = 0f;
		while (time < duration)
		{
			transform.localPosition = m_originalPosition + (Vector3)(Random.insideUnitCircle * amount);
			time += Time.deltaTime;
			yield return null;
		}

		transform.localPosition = m_originalPosition;
		m_shake = null;
		if (endShake != null)
		{
			endShake(false, "camerashake");
		}
	}
}
