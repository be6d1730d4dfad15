/*
 * Component for a quick-time event: the virtual Init keeps the item and logs an analytics event
 * with its value, and OnQuickTimeEnd destroys this object, passes the status and item to
 * VNManager, and hides the QTE toast.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class VNQuicktimeEventControl : MonoBehaviour
{
	public enum Status
	{
		Failed,
		Completed,
		Skipped
	}

	private VNItem m_Item;
	
	public virtual void Init(VNItem p_Item)
	{
		m_Item = p_Item;

		Analytics.CustomEvent("quicktime started", new Dictionary<string, object>
		{
			{ "name", m_Item.Value }
		});
	}

	public void OnQuickTimeEnd(Status status)
	{
		Destroy(gameObject);
		VNManager.Instance.QuicktimeResolve(status, m_Item);
		VNToastScript.m_VNToastController.ForceDisappearNotification(VNToastMode.QTE);
	}
}
