/*
 * Gates start-up on the Android storage read permission. If it is granted, MobileStartScene loads;
 * otherwise a confirmation canvas asks to request it. A denial reuses the canvas to offer the app
 * settings page or quitting, and on resuming from settings the check runs again. Quit closes the
 * app at each prompt.
 */
using UnityEngine;
using System.Collections;

public class MobileSpecialSplashScreenScript : MonoBehaviour {
    [SerializeField]
    private VNConfirmationScript m_SpecialAndroidConfirmationCanvas;
    private bool m_isInSettings = false;
    private void Awake()
    {
        Debug.LogError("starting");
        CheckAndroidPermission();
    }

    private void OnApplicationPause(bool isPaused)
    {
        // Back from the settings page that Fix opened, the permission is checked again.
        if (!isPaused && m_isInSettings)
        {
            m_isInSettings = false;
            CheckAndroidPermission();
        }
    }

    void OnFinishPermission(bool doWait)
    {
        StartCoroutine(FinishTask(doWait));
    }

    /// <summary>
    /// Hides the canvas, then waits three seconds after a fresh grant, or one frame when the
    /// permission was already held, before loading the next scene.
    /// </summary>
    IEnumerator FinishTask(bool doWait)
    {
        m_SpecialAndroidConfirmationCanvas.gameObject.SetActive(false);
        if (doWait)
        {
            yield return new WaitForSeconds(3);
        }
        else
        {
            yield return null;
        }
        Application.LoadLevel("MobileStartScene");
    }

    void CheckAndroidPermission()
    {
        // The same permission is queried twice here, once only for the log.
        Debug.LogError("CHECKING PERMISSION: " + AndroidPermissionsManager.IsPermissionGranted("android.permission.READ_EXTERNAL_STORAGE"));
        if (AndroidPermissionsManager.IsPermissionGranted("android.permission.READ_EXTERNAL_STORAGE"))
        {
            OnFinishPermission(false);
        }
        else
        {
            m_SpecialAndroidConfirmationCanvas.gameObject.SetActive(true);
            m_SpecialAndroidConfirmationCanvas.Init("In order to play this game, you have to give permission to read and write data on your SD Card.", param => OnGrantPermission(), param => Application.Quit(), "Yes", "Quit");
        }
    }

    void OnGrantPermission()
    {
        // If the request is denied, the same canvas is reused to offer the app settings page or
        // quit. It checks again on returning from settings.
        AndroidPermissionsManager.RequestPermission(new[] {"android.permission.READ_EXTERNAL_STORAGE"}, new AndroidPermissionCallback(
                (string grantedPermission) =>
                {
                    m_SpecialAndroidConfirmationCanvas.gameObject.SetActive(false);
                    OnFinishPermission(true);
                },
                (string deniedPermission) => m_SpecialAndroidConfirmationCanvas.Init("You have denied permission. You can change permission settings in the Settings -> Application -> The Letter", param => RedirectToSettings(), param => Application.Quit(), "Fix", "Quit")
        ));
    }

    void RedirectToSettings()
    {
        // Set before opening settings so that OnApplicationPause rechecks on resume; it stays set
        // even if the intent fails.
        m_isInSettings = true;
        try
        {
            using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    string str_PackageName = obj_Activity.Call<string>("getPackageName");

                    using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
                    {
                        // Builds a "package:<name>" URI for this app so the intent opens its
                        // details page.
                        using (AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", str_PackageName, null))
                        {
                            using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS", uriObject))
                            {
                                intentObject.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                                // 0x10000000 is Intent.FLAG_ACTIVITY_NEW_TASK.
                                intentObject.Call<AndroidJavaObject>("setFlags", 0x10000000);
                                obj_Activity.Call("startActivity", intentObject);
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            // Failures are only logged, not rethrown.
            Debug.LogException(ex);
        }
    }
}
