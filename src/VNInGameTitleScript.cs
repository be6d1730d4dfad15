/*
 * Shows a title and subtitle that fade in, stay for m_waitTimeTillFade seconds, then fade out,
 * close their popup and invoke the callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityExtensions;

public class VNInGameTitleScript : MonoBehaviour {

	[SerializeField] private Text m_text;
	[SerializeField] private Text m_subText;
	[SerializeField] private float m_waitTimeTillFade;
	[SerializeField] private TweenFade m_fadeScript;

	private BELRENEXAction m_callback;
	private bool haveFadedIn;

	public void Init(string text, string subText, BELRENEXAction callback)
	{
		m_text.text = text;
		m_subText.text = subText;
		m_callback = callback;

		haveFadedIn = false;

		m_fadeScript.isInverse = false;
		m_fadeScript.enabled = true;
	}

	IEnumerator waitAndFade()
	{
		yield return new WaitForSeconds(m_waitTimeTillFade);

		m_fadeScript.isInverse = true;
		m_fadeScript.enabled = true;
	}

	public void OnFadeComplete()
	{
		// The same handler ends both fades; haveFadedIn tells them apart, so the first call starts
		// the timed fade-out and the second closes.
		if (haveFadedIn)
		{
			ObriTro.Service.Get<PopupService>().CloseTopestPopup();
			m_callback(true, "showingametitle");
		}
		else
		{
			this.StartTask(waitAndFade());
			haveFadedIn = true;
		}
	}
}
