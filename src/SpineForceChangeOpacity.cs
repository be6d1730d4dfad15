/*
 * Sets the color of each listed Spine slot once in Start, looking every slot up by name on the
 * skeleton of the assigned SkeletonAnimation.
 */
using UnityEngine;

public class SpineForceChangeOpacity : MonoBehaviour 
{
	[SerializeField]
	private SkeletonAnimation m_SkeletonAnimation;
	private Spine.Skeleton m_Skeleton;

	[SerializeField]
	private SlotForOpacity[] m_SlotsForOpacity;

	// Use this for initialization
	void Start () 
	{
		m_Skeleton = m_SkeletonAnimation.Skeleton;

		if (m_SlotsForOpacity.Length > 0) 
		{
			for(int i =0; i < m_SlotsForOpacity.Length; i++)
			{
				m_Skeleton.FindSlot(m_SlotsForOpacity[i].m_GetSlotName).SetColor(m_SlotsForOpacity[i].m_GetColor);
			}
		}
	}
}
