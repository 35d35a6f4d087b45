// Stand-in for UnityEngine.EventSystems: EventSystem, pointer event data and the handler interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                s_Enabled.RemoveAll(e => e == null);
                // The most recently enabled EventSystem wins here; Unity's own list returns the
                // first one enabled unless current is set.
                return s_Enabled.Count > 0 ? s_Enabled[s_Enabled.Count - 1] : null;
            }
        }

        void OnEnable() { s_Enabled.Remove(this); s_Enabled.Add(this); }
        void OnDisable() { s_Enabled.Remove(this); }

        // True while the host holds a pointer down on a UI object.
        public bool IsPointerOverGameObject() { return UnityEngine.StandIn.Pointer.AnyDownOnUI(); }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5 }

    // The inspector's per-event callbacks on a UI object (a hold-to-fire button: down and up).
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in triggers) if (e.eventID == id) e.callback.Invoke(data);
        }

        /// <summary>
        /// Only PointerDown and PointerUp entries are ever reached here; Unity's EventTrigger also
        /// dispatches click, drag, enter and exit entries.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}
