/*
 * Binds a toggle to one screen resolution, labels it "width X height" and starts it switched off.
 */
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

public class ScreenResoToggleScript : MonoBehaviour 
{
	[SerializeField]
	Toggle m_ToggleComponent;
	[SerializeField]
	Text m_ToggleCaption;

	public ScreenResolutionSize size;

	public void InitiateToggle ( ScreenResolutionSize _size)
	{
		m_ToggleComponent.isOn = false;

		m_ToggleCaption.text = _size.m_Width + " X " + _size.m_Height;

		size = _size;
	}
}
