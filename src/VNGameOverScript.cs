/*
 * Game-over screen: Init fades it in, and its two buttons log the player's choice to Unity
 * Analytics. Continue then reloads the checkpoint save, and Quit asks before returning to the main
 * menu.
 */
using UnityEngine;
using ObriTro;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class VNGameOverScript : MonoBehaviour {

    [SerializeField] GameObject m_continueButton;
    [SerializeField] GameObject m_quitButton;

    public void Init()
    {
        // Init needs a TweenFade on the same object; it sets the tween to run from alpha 0 to 1
        // and then enables it.
        TweenFade alphaTween = GetComponent<TweenFade>();
        alphaTween.fromAlpha = 0.0f;
        alphaTween.toAlpha = 1.0f;
        alphaTween.enabled = true;
    }

    // Use this for initialization
    void Start () 
    {
        m_continueButton.GetComponent<Button>().onClick.AddListener(() => Continue());
        m_quitButton.GetComponent<Button>().onClick.AddListener(() => Quit());
    }

    private void Continue()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

        string eventName = "quicktimefailedchoice";
        var logEvent = new Dictionary<string, object>(){
            {"Choice", "Continue"}
        };
        Analytics.CustomEvent(eventName, logEvent);


        // The checkpoint slot is loaded first, then isLoadGame is set, and only then is the VN
        // scene opened, so the scene starts with the load already flagged.
        GameLoader.Instance.LoadGame(GameConstants.GAME_CHECKPOINT_SAVE_SLOT);
        GameUtility.GetGamePlayer().isLoadGame = true;
        Service.Get<SceneService>().VNSceneScreen(true);
    }
    private void Quit()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

        string eventName = "quicktimefailedchoice";
        var logEvent = new Dictionary<string, object>(){
            {"Choice", "Quit"}
        };
        Analytics.CustomEvent(eventName, logEvent);

        string message = "Return to main menu? You will lose all unsaved progress.";
        // The restart happens only in onQuitYes, which the confirmation popup runs after its Yes
        // button closes it; choosing no just closes the popup.
        Service.Get<PopupService>().ShowConfirmationCanvas(message, new BELRENEXAction(onQuitYes));

    }
    void onQuitYes(object[] param)
    {
        Service.Get<SceneService>().Restart(string.Empty);
    }

    // Update is called once per frame
    void Update () 
    {
	
	}

}
