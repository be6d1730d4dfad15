/*
 * Plays the opening video as a full-screen sequence. Init fades in, then OnStart toggles the
 * optional chandelier sound, stops the music and shows the video. When the video ends, OnEnd fades
 * out; after that, OnDoneFadeOutEnd toggles the chandelier sound back, starts the main theme and
 * destroys this object.
 */
using UnityEngine;
using ObriTro;

public class TrailerFullScreenScript : MonoBehaviour 
{
	RotationPingPongScript chandelier;
  [SerializeField] private GameObject blackBG;

	// Use this for initialization
	void Start () 
	{
    	
	}

	// Update is called once per frame
	void Update () {
	}

	public void Init(RotationPingPongScript chandelierScript = null)
	{
		chandelier = chandelierScript;
		Service.Get<PopupService> ().FadeIn (1f, OnStart);
	}

	void OnStart (params object[] param)
	{
		if(chandelier != null)
		{
			chandelier.ToggleSound ();
		}

    // The black background covers the screen while the video plays, and OnEnd hides it again as
    // the fade-out starts.
    blackBG.SetActive(true);
    Service.Get<SoundService>().stopBGM();
		Service.Get<PopupService> ().ShowVideoCanvas ("opening", OnEnd);
		Service.Get<PopupService> ().FadeOut (1f);

	
	}

	void OnEnd (params object[] param)
	{
		
		Service.Get<PopupService> ().FadeOut (1f, OnDoneFadeOutEnd);
    blackBG.SetActive(false);
  }

	void OnDoneFadeOutEnd (params object[] param)
    {
        if (chandelier != null) {
            chandelier.ToggleSound();
        }
        Service.Get<SoundService>().playBGM("LetterMainTheme");
        Destroy(this.gameObject);
    }
}
