using UnityEngine;
using ObriTro;

public class AlphaPingPongScript : MonoBehaviour {
	private const float halfPI = Mathf.PI * 0.5f;

	[SerializeField]
	private float m_Amplitude;
	[SerializeField]
	private float m_AdditionalMagnitude;
	private float m_DeltaTime;

	[SerializeField]
	private bool isPlaySound;

	[SerializeField]
	private SpriteRenderer spriteAlpha;
	
	// Update is called once per frame
	void Update () {
		float previousDeltaTime = m_DeltaTime;
		
		// Adding half pi before taking the remainder makes it wrap back once per peak and trough
		// of the sine, so the sound plays once at each extreme. Beyond pi in the 2 pi cycle is the
		// trough.
		m_DeltaTime += Time.deltaTime * m_AdditionalMagnitude;
		//Play sound effect if it reaches half of the sine
		if (isPlaySound && (m_DeltaTime + halfPI) % Mathf.PI < (previousDeltaTime + halfPI) % Mathf.PI) {
			if (m_DeltaTime % (Mathf.PI * 2) > Mathf.PI) {
				Service.Get<SoundService>().PlayOneShot("chandelier");
			} else {
				Service.Get<SoundService>().PlayOneShot("chandelier2");
			}
		}

		// sin(x) -> [-amplitude, amplitude] --> [-m_Amplitude, m_Amplitude]
		spriteAlpha.color = new Color (spriteAlpha.color.r, spriteAlpha.color.g, spriteAlpha.color.b, m_Amplitude*Mathf.Sin(m_DeltaTime));
	}
}
