/*
 * On load, starts the letter theme music, then shows the end-of-demo canvas in demo builds or the
 * end-of-game letter otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndOfGameScript : MonoBehaviour {
	
	void Awake()
	{
        ObriTro.Service.Get<SoundService>().playBGM("LetterMainTheme", 1f, 1f, 128);
        if (GameData.isBuildType(BUILD_TYPE_ENUM.DEMO))
		{
			ObriTro.Service.Get<PopupService>().ShowEndOfDemoCanvas();
		}
		else
		{
			ObriTro.Service.Get<PopupService>().ShowEndOfGameLetterCanvas(false);
		}
	}

}
