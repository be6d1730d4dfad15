/*
 * Two public methods that both play the same TickSFX one-shot through the sound service.
 */
using UnityEngine;
using ObriTro;

public class QuicktimeEventThreeTickTockSound : MonoBehaviour {

	public void PlayTick()
    {
        Service.Get<SoundService>().PlayOneShot("TickSFX");
	}

	public void PlayTock()
    {
        Service.Get<SoundService>().PlayOneShot("TickSFX");
    }
}
