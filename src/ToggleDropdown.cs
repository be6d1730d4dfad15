/*
 * Shows or hides a dropdown object to match its Toggle's state.
 */
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

[RequireComponent (typeof(Toggle))]
public class ToggleDropdown : MonoBehaviour
{
	[SerializeField]
	GameObject m_DropDownObject;

	Toggle toggle;

	// Use this for initialization
	void Start () 
	{
		// The toggle is cached in Start, so OnToggleChangeState and SetState need Start to have
		// run first.
		toggle = GetComponent<Toggle>();
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

	public void OnToggleChangeState ()
	{
		if (toggle.isOn) 
		{
			m_DropDownObject.SetActive (true);
		}

		else 
		{
			m_DropDownObject.SetActive (false);
		}
	}

	public void SetState (bool value)
	{
		toggle.isOn = value;
	}
}
