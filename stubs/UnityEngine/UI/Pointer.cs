// Stand-in for the EventSystem's input module: the host delivers pointer events to UI objects through it.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class Pointer
    {
        class Press { public GameObject go; public PointerEventData data; public GameObject dragTarget; }

        static readonly List<Press> s_Down = new List<Press>();

        internal static bool AnyDownOnUI()
        {
            Prune();
            return s_Down.Exists(p => p.go.GetComponentInParent<Canvas>() != null);
        }

        // Clicks go as the pointer-click path does: down, up, then click. Null on success, else why not.
        public static string Click(GameObject go)
        {
            string why = Blocked(go);
            if (why != null) return why;
            Down(go);
            Up(go);
            GameObject target = Handler<IPointerClickHandler>(go);
            if (target == null)
            {
                for (Transform t = go.transform; t != null; t = t.parent)
                    foreach (Selectable s in t.gameObject.GetComponents<Selectable>())
                        if (!s.enabled) return "disabled";
                return "nothing to click";
            }
            foreach (Selectable s in target.GetComponents<Selectable>())
                if (s.enabled && !s.IsInteractable()) why = "not interactable";
            Execute<IPointerClickHandler>(target, h => h.OnPointerClick(NewData(Position(go))));
            return why;
        }

        public static string Down(GameObject go) { return go == null ? "missing" : Down(go, Position(go)); }

        public static string Down(GameObject go, Vector2 position)
        {
            string why = Blocked(go);
            if (why != null) return why;
            Prune();
            s_Down.RemoveAll(p => ReferenceEquals(p.go, go));
            var press = new Press { go = go, data = NewData(position), dragTarget = Handler<IDragHandler>(go) };
            s_Down.Add(press);
            Input.mouse = position; // the pointer is the mouse on a desktop player
            GameObject target = Handler<IPointerDownHandler>(go);
            if (target == null) return press.dragTarget == null ? "nothing to press" : null;
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(press.data));
            return null;
        }

        static Press Pressed(GameObject go)
        {
            Prune();
            return s_Down.Find(p => ReferenceEquals(p.go, go));
        }

        public static string Up(GameObject go)
        {
            Press press = Pressed(go);
            if (press == null) return "not pressed";
            s_Down.Remove(press);
            GameObject target = Handler<IPointerUpHandler>(go);
            if (target != null) Execute<IPointerUpHandler>(target, h => h.OnPointerUp(press.data));
            return null;
        }

        public static string Drag(GameObject go, Vector2 delta)
        {
            Press press = Pressed(go);
            if (press == null) return "not pressed";
            press.data.position += delta;
            Input.mouse = press.data.position;
            if (press.dragTarget == null || !press.dragTarget.activeInHierarchy) return "nothing to drag";
            // OnDrag runs on the first move, with no drag threshold and no begin-drag or end-drag
            // calls, unlike Unity's input module.
            Execute<IDragHandler>(press.dragTarget, h => h.OnDrag(press.data));
            return null;
        }

        static string Blocked(GameObject go)
        {
            if (go == null) return "missing";
            if (!go.activeInHierarchy) return "inactive";
            if (EventSystem.current == null) return "no active EventSystem";
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Canvas c = t.gameObject.GetComponent<Canvas>();
                if (c != null && !c.enabled) return "hidden (canvas disabled)";
            }
            return null;
        }

        static void Prune() { s_Down.RemoveAll(p => p.go == null || !p.go.activeInHierarchy); }

        static PointerEventData NewData(Vector2 position)
        {
            return new PointerEventData(EventSystem.current) { position = position };
        }

        static Vector2 Position(GameObject go)
        {
            Vector3 p = go.transform.position;
            return new Vector2(p.x, p.y);
        }

        // As ExecuteEvents.ExecuteHierarchy: the object itself or the nearest parent with a live handler.
        static GameObject Handler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            var list = new List<T>();
            if (!go.activeInHierarchy) return list;
            foreach (Component c in go.GetComponents<Component>())
            {
                T h = c as T;
                Behaviour b = c as Behaviour;
                if (h != null && (b == null || b.isActiveAndEnabled)) list.Add(h);
            }
            return list;
        }

        static void Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            foreach (T h in Handlers<T>(go))
            {
                try { call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
