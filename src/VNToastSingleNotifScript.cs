/*
 * Shows one toast. Init sets the text and icon and starts a fade-in. The fade's finish callback
 * then either starts a timed wait that ends in a fade-out, or, once that wait has run, deactivates
 * the object. A duration of zero or less leaves the toast showing until ForceDisappear fades it
 * out and hides it after 0.5 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using ObriTro;

public class VNToastSingleNotifScript : MonoBehaviour {
	[SerializeField] private Text m_text;
	[SerializeField] private Image m_icon;
	[SerializeField] private TweenFade m_fadeScript;
	private IEnumerator waitTask;
	float m_duration;

	/// <summary>
	/// A missing icon is logged and the toast shows without changing its icon.
	/// </summary>
	public void Init(string text, string iconPath, float duration)
	{
		m_fadeScript.finishAction = FadeCallback;

		gameObject.SetActive (true);
		m_text.text = text;
		Sprite loadSprite = Service.Get<AssetService> ().GetSharedAsset("ToastIcons/" + iconPath);
		if(loadSprite == null)
		{
			D.Error("Error while initializing Toast image not found. Image:"+iconPath,true);
		}
		else
			m_icon.sprite = loadSprite;
		m_fadeScript.isInverse = false;
		m_fadeScript.ForceExecuteFade ();
		m_duration = duration;
		// FadeCallback uses a null waitTask to tell the fade-in finish apart from the fade-out
		// finish, so clearing it here makes a reused toast start over.
		if(waitTask != null)
		{
			StopCoroutine(waitTask);
			waitTask = null;
		}
	}

	public void ForceDisappear()
	{
		m_fadeScript.isInverse = true;
		m_fadeScript.ForceExecuteFade();
		// Hiding is scheduled here because, for untimed toasts, waitTask stays null and the
		// fade-out finish does nothing.
		Invoke("ToDisappear", 0.5f);
	}

	void ToDisappear()
	{
		gameObject.SetActive (false);
	}

	IEnumerator waitThenFadeOut(float duration)
	{
		yield return new WaitForSeconds (duration);
		m_fadeScript.isInverse = true;
		m_fadeScript.ForceExecuteFade ();
	}

	void FadeCallback(params object[] param)
	{
		if(waitTask == null)
		{
			// For example, a duration of 3 gives a fade-in, a 3-second wait, a fade-out, and then
			// this callback's else branch hides the toast.
			if(m_duration > 0)
			{
				waitTask = waitThenFadeOut(m_duration);
				StartCoroutine(waitTask);
			}
		}
		else
			gameObject.SetActive (false);
	}
}
