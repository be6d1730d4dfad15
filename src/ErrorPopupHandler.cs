/*
 * Unity component whose Init receives a popup's button action, title, message, button label and
 * error type.
 */
using UnityEngine;

using ObriTro;


public class ErrorPopupHandler : MonoBehaviour
{
	public void Init(BELRENEXAction buttonAction, string title, string message, string buttonName, GameErrorType errorType)
	{
	}

	private void OnButtonAction1Clicked()
	{
	}
}
