using UnityEngine;

/// <summary>
/// A skeleton slot and the colour it is tinted with.
/// </summary>
[System.Serializable]
public class SlotForOpacity
{
	public string m_GetSlotName;
	public Color m_GetColor = Color.white;
}
