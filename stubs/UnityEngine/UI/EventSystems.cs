// Stand-in for UnityEngine.EventSystems: EventSystem, pointer event data and the handler interfaces.
using System;
using System.Collections.Generic;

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

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}
