using UnityEngine;

/// <summary>
/// Flickers the sprite alpha between 0.15 and 0.35, taking the absolute sine, so it repeats about
/// every 3.14 seconds.
/// </summary>
public class CandleLightScript : MonoBehaviour {

    [SerializeField]
    private SpriteRenderer m_SpriteRenderer;
    private Color m_Color;

    private float m_Phase;

	// Use this for initialization
	void Start () {
        // A random phase keeps several candles from flickering in step.
        m_Phase = Random.Range(0, 999);
        m_Color = m_SpriteRenderer.color;
	}
	
	// Update is called once per frame
	void Update () {
        m_Phase += Time.deltaTime;
        m_Color.a = 0.15f + (0.2f * Mathf.Abs(Mathf.Sin(m_Phase)));
        m_SpriteRenderer.color = m_Color;
	}
}
