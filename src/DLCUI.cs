/*
 * Shows DLC progress every frame. A slider follows the downloader's Progress, and three texts are
 * chosen from its dlcState until the downloader turns off selfUpdate at close.
 */
using UnityEngine;
using UnityEngine.UI;

public class DLCUI : MonoBehaviour {

    DLCDownloader downloader;
    public Slider slider;
    public Text statusText;
    public Text progressText;
    public Text filesText;
    public TweenFade blackBackgroundTweenFade;
    public TweenFade contentCanvasGroup;
    string prefix = string.Empty;

    /// <summary>
    /// Cleared by DLCDownloader.HandleClose so the final texts it writes stay on screen.
    /// </summary>
    public bool selfUpdate = true;

    void OnEnable()
    {
        // Expects a DLCDownloader on the same GameObject; Update reads it every frame while
        // selfUpdate is true.
        downloader = GetComponent<DLCDownloader>();
    }

	// Update is called once per frame
	void Update () {
        if (selfUpdate)
        {
            slider.value = downloader.Progress;
            // States without a case, such as the session and manifest steps, fall to default.
            switch (downloader.dlcState)
            {
                case DLCDownloader.DLCStates.DELETING:
                    statusText.text = "Deleting DLC Archive " + downloader.CurrentFileName;
                    // Shown 1-based: index 0 of 3 reads "1/3".
                    filesText.text = (downloader.CurrentFileIndex + 1) + "/" + downloader.TotalFiles;
                    break;
                case DLCDownloader.DLCStates.DONE:
                    statusText.text = "DLC Download done";
                    progressText.text = "DONE";
                    filesText.text = (downloader.CurrentFileIndex + 1) + "/" + downloader.TotalFiles;
                    break;
                case DLCDownloader.DLCStates.DOWNLOADING:
                    prefix = "Downloading... ";
                    progressText.text = this.GetProgress();
                    statusText.text = prefix + downloader.CurrentFileName;
                    filesText.text = prefix + (downloader.CurrentFileIndex + 1) + "/" + downloader.TotalFiles;
                    break;
                case DLCDownloader.DLCStates.DECOMPRESSING:
                    prefix = "Decompressing... ";
                    progressText.text = this.GetProgress();
                    statusText.text = prefix + downloader.CurrentFileName;
                    filesText.text = prefix + (downloader.CurrentFileIndex + 1) + "/" + downloader.TotalFiles;
                    break;

                case DLCDownloader.DLCStates.RETRIEVE_DL_LINK:
                    filesText.text = "Cleaning up the mansion...";
                    progressText.text = this.GetProgress();
                    break;
                default:
                    filesText.text = "Opening the locks...";
                    progressText.text = this.GetProgress();
                    break;
            }
        }
    }

    private string GetProgress()
    {
        // Progress times 100, rounded and clamped: 0.456 gives "46%", and values above 1 show
        // "100%".
        int progress = Mathf.RoundToInt(this.downloader.Progress * 100);
        progress = Mathf.Clamp(progress, 0, 100);
        return progress + "%";
    }
}
