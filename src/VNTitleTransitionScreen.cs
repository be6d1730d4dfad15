using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityExtensions;

/// <summary>
/// Shows a stage's title, fades it out, closes itself and calls back with { autoNext, actionName }
/// like the other transitions, so the stage starts.
/// </summary>
public class VNTitleTransitionScreen : MonoBehaviour
{
	[SerializeField] private Text m_titleText;
	[SerializeField] private float m_waitTimeTillFade = 2f;
	[SerializeField] private TweenFade m_fadeScript;

	private BELRENEXAction m_callback;

	public void Init(string text, BELRENEXAction callback)
	{
		m_titleText.text = text;
		m_callback = callback;
		this.StartTask(ShowTitle());
	}

	IEnumerator ShowTitle()
	{
		yield return new WaitForSeconds(m_waitTimeTillFade);
		yield return this.StartTask(m_fadeScript.FadeOutCoroutine(1f)).UntilDone;

		ObriTro.Service.Get<PopupService>().CloseTopestPopup();
		m_callback(true, "titletransition");
	}
}
