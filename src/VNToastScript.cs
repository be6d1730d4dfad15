/*
 * Manages a pool of toast notifications under one panel. InitiateNewNotification reuses the first
 * inactive toast, or clones the hidden template when none is free. Negative durations mark mode
 * toasts: -1 is auto-next, -2 is skip and -3 is QTE. Each mode toast is kept in its own field so
 * ForceDisappearNotification can fade it out and clear that field. The instance whose Awake ran
 * last is exposed through the static field.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class VNToastScript : MonoBehaviour 
{
	public static VNToastScript m_VNToastController;
	[HideInInspector] public VNToastSingleNotifScript m_CurrentSkipNotification;
	[HideInInspector] public VNToastSingleNotifScript m_CurrentAutoNextNotification;
	[HideInInspector] public VNToastSingleNotifScript m_QTENotification;
	[SerializeField] private RectTransform m_NotificationsTransform;
	[SerializeField] private GameObject m_SingleNotification;
	List<VNToastSingleNotifScript>	m_NotificationObjects = new List<VNToastSingleNotifScript>();

	void Awake ()
	{
		m_SingleNotification.SetActive (false);
		m_VNToastController = this;
	}

	public void InitiateNewNotification (string text, string iconPath, float duration)
	{
		// A new auto-next or skip toast is refused while one is still tracked; QTE (-3) has no
		// such check, so a new QTE toast replaces the tracked reference.
		if(duration < 0)
		{
			if(duration == -1.0f && m_CurrentAutoNextNotification != null)
			{
				return;
			}
			else if(duration == -2.0f && m_CurrentSkipNotification != null)
			{
				return;
			}
		}
		bool foundNotification = false;

		// A pooled toast is free only while it is inactive, and toasts deactivate themselves after
		// they fade out.
		if (m_NotificationObjects.Count > 0) {
			for (int i = 0; i < m_NotificationObjects.Count; i++) {
				if (!m_NotificationObjects [i].gameObject.activeSelf) {
					m_NotificationObjects [i].gameObject.SetActive (true);
					m_NotificationObjects [i].Init (text, iconPath, duration);
					foundNotification = true;
					if(duration < 0)
					{
						SetModeNotification(m_NotificationObjects[i],duration);
					}
					break;
				}
			}
			if (!foundNotification) {
				ForceCreateNewNotification (text, iconPath, duration);
			}
		} else {
			ForceCreateNewNotification (text, iconPath, duration);
		}
	}

	/// <summary>
	/// The clone joins the pool, so once it hides, later calls can reuse it.
	/// </summary>
	void ForceCreateNewNotification (string text, string iconPath, float duration)
	{
		GameObject newNotif = Instantiate (m_SingleNotification);
		newNotif.transform.SetParent (m_NotificationsTransform, false);
		newNotif.SetActive (true);
		newNotif.GetComponent<VNToastSingleNotifScript> ().Init (text, iconPath, duration);
		m_NotificationObjects.Add (newNotif.GetComponent<VNToastSingleNotifScript> ());
		if(duration < 0)
		{
			SetModeNotification(newNotif.GetComponent<VNToastSingleNotifScript> (),duration);
		}
	}

	/// <summary>
	/// Any other negative value, such as -4, still shows a toast, but no field tracks it.
	/// </summary>
	void SetModeNotification(VNToastSingleNotifScript notification, float duration)
	{
		if(duration == -1.0f)
		{
			m_CurrentAutoNextNotification = notification;
		}
		else if(duration == -2.0f)
		{
			m_CurrentSkipNotification = notification;
		}
		else if(duration == -3.0f)
		{
			m_QTENotification = notification;
		}
	}

	/// <summary>
	/// The mode fields are cleared only here, so a new toast of a mode can be created only after
	/// this call clears the old one.
	/// </summary>
	public void ForceDisappearNotification(VNToastMode mode)
	{
		switch(mode)
		{
			case VNToastMode.Next:
				if(m_CurrentAutoNextNotification != null)
				{
					m_CurrentAutoNextNotification.ForceDisappear ();
					m_CurrentAutoNextNotification = null;
				}
			break;
			case VNToastMode.Skip:
				if(m_CurrentSkipNotification != null)
				{
					m_CurrentSkipNotification.ForceDisappear ();
					m_CurrentSkipNotification = null;
				}
			break;

			case VNToastMode.QTE:
				if(m_QTENotification != null)
				{
					m_QTENotification.ForceDisappear ();
					m_QTENotification = null;
				}
			break;
		}
	}
}
