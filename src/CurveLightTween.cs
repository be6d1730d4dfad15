/*
 * Drives the material's "_Light" float along an animation curve between fromValue and toValue,
 * then loops forever with a new random cycle length after each pass.
 */
using UnityEngine;

public class CurveLightTween : MonoBehaviour {

	[SerializeField]
	private AnimationCurve m_curve;
	[SerializeField]
	private float m_duration;
	private Material m_material;

	[SerializeField]
	float fromValue;

	[SerializeField]
	float toValue;
	float m_timeCounter;

	void Start () {
		m_material = this.GetComponent<Renderer>().material;
	}
	
	void Update () {
		m_timeCounter += Time.deltaTime;

		float value = m_curve.Evaluate(m_timeCounter / m_duration) * (toValue - fromValue);
        value += fromValue;

		m_material.SetFloat("_Light", value);
		Debug.LogError(value);

        if (m_timeCounter >= m_duration)
        {
            m_timeCounter = 0.0f;
            // Integer overload, so the next cycle lasts a whole 2, 3 or 4 seconds.
            m_duration = Random.Range(2, 5);
		}
	}
}
