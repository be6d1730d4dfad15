/*
 * Pulses a sprite so its scale and alpha follow one sine wave, with m_Magnitude speeding up time
 * and m_Amplitude setting the frequency.
 */
using UnityEngine;

public class SpriteRendererPingPongAlphaScale : MonoBehaviour 
{

	float m_StartFloat;

	float m_DeltaTime;

	[SerializeField]
	float m_Amplitude;

	[SerializeField]
	float m_Magnitude;

	[SerializeField]
	SpriteRenderer m_SpriteRenderer;

	[SerializeField,Range (0f, 0.5f)]
	float m_NormalAlpha;

	Color m_GetColor;

	// Use this for initialization
	void Start ()
	{
		m_StartFloat = transform.localScale.x;

		m_GetColor = m_SpriteRenderer.color;
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_DeltaTime += Time.deltaTime * m_Magnitude;

		// Both axes use the starting x scale and swing up to 1 either side of it.
		transform.localScale = new Vector2 (m_StartFloat + Mathf.Sin (m_DeltaTime * m_Amplitude), m_StartFloat + Mathf.Sin (m_DeltaTime * m_Amplitude));

		// Alpha peaks at m_NormalAlpha when the scale is at its largest.
		m_SpriteRenderer.color = new Color (m_GetColor.r, m_GetColor.g, m_GetColor.b, m_NormalAlpha * Mathf.Sin (m_DeltaTime * m_Amplitude));
	}
}
