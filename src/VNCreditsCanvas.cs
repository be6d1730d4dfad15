using UnityEngine;
using ObriTro;
using UnityEngine.Analytics;


public class VNCreditsCanvas : MonoBehaviour {


    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	
	}
    public void Close()
    {
        // Closes every open popup, not just the top one, so anything stacked under the credits
        // goes too.
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        Service.Get<PopupService>().CloseAllPopups();

    }
}
