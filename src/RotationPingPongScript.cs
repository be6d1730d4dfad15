/*
 * Swings the object about its z axis by amplitude times the sine of a phase that grows each frame
 * by deltaTime times the extra magnitude. Once scene loading is done, it can play a chandelier
 * sound at each end of the swing.
 */
using UnityEngine;

public class RotationPingPongScript : MonoBehaviour {

    private const float halfPI = Mathf.PI / 2.0f;

    [SerializeField]
    private float m_Amplitude;

    [SerializeField]
    private float m_AdditionalMagnitude;

    private float m_DeltaTime = 0.0f;

    [SerializeField]
    private bool isPlaySound;

    void Update ()
	{
		float previousDeltaTime = m_DeltaTime;
        m_DeltaTime += Time.deltaTime * m_AdditionalMagnitude;
		if (isPlaySound && SceneStarter.Instance.m_isLoadingDone) {
			// Going from phase 1.5 to 1.6, (phase + π/2) mod π drops from 3.07 to 0.03, marking a
			// turning point; 1.6 mod 2π is below π, so the second sound plays.
			if ((m_DeltaTime + halfPI) % Mathf.PI < (previousDeltaTime + halfPI) % Mathf.PI) {
				if (m_DeltaTime % (Mathf.PI * 2) > Mathf.PI) {
					ObriTro.Service.Get<SoundService> ().PlayOneShot ("chandelier", null, 1.0f, 1f, 128);
				} else {
					ObriTro.Service.Get<SoundService> ().PlayOneShot ("chandelier2", null, 1.0f, 1f, 128);
				}
			}
		}

        transform.rotation = Quaternion.Euler(0, 0, m_Amplitude * Mathf.Sin(m_DeltaTime));
    }

    /// <summary>
    /// Flips whether the turning-point sounds play.
    /// </summary>
    public void ToggleSound()
    {
        if (isPlaySound != !isPlaySound)
        {
            isPlaySound = !isPlaySound;
        }
    }
}
