/*
 * Gives a main menu button its hover look. MouseEnter shows the line decoration, fades the label
 * to 55 percent alpha and plays a quiet hover sound, and MouseExit undoes both.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuButtonScript : MonoBehaviour {

	[SerializeField]
	private GameObject m_Lines;

	[SerializeField]
	private Text m_TextComponent;

	[SerializeField]
	private Button m_ButtonComponent;

	void Start () {
		m_Lines.SetActive (false);

		m_TextComponent.color = new Color(1f, 1f, 1f, 1f);;
	}

	public void MouseEnter()
	{
		// Both handlers do nothing on a non-interactable button, so a disabled entry neither
		// highlights nor sounds.
		if (m_ButtonComponent.interactable) 
		{
			m_Lines.SetActive (true);
			m_TextComponent.color = new Color (1f, 1f, 1f, 0.55f);
			ObriTro.Service.Get<SoundService> ().PlayOneShot ("MouseHoverButton", null, 0.35f, 1.0f, 128);
		}
	}

	public void MouseExit()
	{
		if (m_ButtonComponent.interactable) 
		{
			m_Lines.SetActive (false);
			m_TextComponent.color = new Color (1f, 1f, 1f, 1f);;
		}
	}
}
