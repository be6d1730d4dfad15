// Stand-in for the Unity engine's UnityEngine.EventSystems: the pointer handler interfaces the scripts
// implement, the event data passed to them, EventTrigger (which keeps its entries) and UIBehaviour,
// the base of the UI components. No pointer is tracked: a host or test calls the handlers
// (OnPointerEnter ...) of the object it means.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    /// <summary>A press of the left button: the only kind a host or test sends.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    /// <summary>The current event system: the last one enabled. The stand-in has no input module: hosts call handlers themselves.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { s_systems.RemoveAll(s => s == null); return s_systems.LastOrDefault(); }
        }

        void OnEnable() { s_systems.Remove(this); s_systems.Add(this); }
        void OnDisable() { s_systems.Remove(this); }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerClick = 4 }

    /// <summary>Keeps the entries whose listeners an event of their type would call.</summary>
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates;

        public List<Entry> triggers { get { return m_Delegates ?? (m_Delegates = new List<Entry>()); } }
    }
}
